using UnityEngine;

/// <summary>
/// Keeps _surface at the point on _target's box nearest to this object.
/// </summary>
public class NearestPoint : MonoBehaviour 
{
	public Transform _target;	// Will be the player for our purpose
	public Transform _surface;	// Should be us

	// Update is called once per frame
	private void Update()
	{
		_surface.position = Gnomath.NearestPointOnOOBB( _target, transform.position );
	}
}
