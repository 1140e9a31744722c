/*
 * Spins the propellor about its local x axis at a speed picked once at random between the minimum
 * and maximum rotations per second, converted to degrees.
 */
using UnityEngine;

public class GeneratorBlockAnimations : MonoBehaviour {
	public Transform _propellor;
	public float _minRotationsPerSecond;
	public float _maxRotationsPerSecond;
	private float _degreesPerSecond;

	void Start () 
	{
		_degreesPerSecond = Mathf.Lerp (_minRotationsPerSecond, _maxRotationsPerSecond, Random.value);
		_degreesPerSecond *= 360.0f;
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		if(_propellor)
		{
			_propellor.transform.Rotate(Vector3.right, _degreesPerSecond * Time.deltaTime, Space.Self);
		}
	}
}
