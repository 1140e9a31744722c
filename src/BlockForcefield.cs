using UnityEngine;

public class BlockForcefield : MonoBehaviour
{
	private void LateUpdate( )
	{
		// Push any players away.
		foreach ( Player p in Globals._players.Values )
		{
			if ( p._mover )
			{
				GameObject player = p._mover.gameObject;
				// Only players carrying an object are pushed out; this assumes every mover has a
				// PlayerCarryManager.
				if ( player && player.GetComponent<PlayerCarryManager>().isCarryingObject() )
				{
					// Runs in LateUpdate so it overrides this frame's movement and moves a player
					// inside the box to the nearest point on its surface.
					player.transform.position = PushedOut( player.transform.position );
				}
			}
		}
		
		// Push any blocks away.
		foreach ( Block block in Block.AllNonfloorBlocks )
		{
			// Every non-floor block inside is pushed out, whatever it is carrying.
			block.transform.position = PushedOut( block.transform.position );			
		}
	}

	// A point inside the box moves to the nearest of its side, top and bottom faces; a point
	// outside stays where it is.
	private Vector3 PushedOut( Vector3 position )
	{
		if ( !Gnomath.IsPointInsideOOBBExclusive( transform, position ) )
		{
			return position;
		}
		Vector3 local = transform.worldToLocalMatrix * ( position - transform.position );
		if ( ( 0.5f - Mathf.Abs( local.x ) ) * transform.localScale.x < ( 0.5f - Mathf.Abs( local.y ) ) * transform.localScale.y )
		{
			local.x = 0.5f * Mathf.Sign( local.x );
		}
		else
		{
			local.y = 0.5f * Mathf.Sign( local.y );
		}
		return transform.position + (Vector3)( transform.localToWorldMatrix * local );
	}
}
