using UnityEngine;

/// <summary>
/// Marker for a goal position, drawn as a cyan sphere in the editor.
/// </summary>
public class PeonTargetPoint : MonoBehaviour 
{
	// Use this for initialization
	private void Start()
	{
	}
	
	// Update is called once per frame
	private void Update()
	{
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		Gizmos.DrawSphere( transform.position, 0.5f );
	}
}
