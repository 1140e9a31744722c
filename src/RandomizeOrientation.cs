/*
 * Adds a random offset to each Euler angle at start, up to plus or minus _maxRotationAxes in
 * degrees per axis; a y maximum of 30 on a 90-degree object gives 60 to 120.
 */
using UnityEngine;

public class RandomizeOrientation : MonoBehaviour 
{

	public Vector3 _maxRotationAxes;
	// Use this for initialization
	private void Start () 
	{
		Vector3 originalRotation = transform.rotation.eulerAngles;
		transform.rotation = Quaternion.Euler(
			new Vector3(originalRotation.x + Random.Range(-_maxRotationAxes.x, _maxRotationAxes.x),
			            originalRotation.y + Random.Range(-_maxRotationAxes.y, _maxRotationAxes.y),
			           	originalRotation.z + Random.Range(-_maxRotationAxes.z, _maxRotationAxes.z)));

	}
	

}
