/*
 * Extends CameraFlyThrough with a private helper that appends an object to _waypoints.
 */
using UnityEngine;

public class BlockFlyThrough : CameraFlyThrough
{
	private void AddWaypoint( GameObject ob )
	{
		_waypoints.Add( ob );
	}
}
