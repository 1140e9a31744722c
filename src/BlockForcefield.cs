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
					// Runs in LateUpdate so it overrides this frame's movement and clamps the
					// position to the nearest point on the box surface.
					player.transform.position = Gnomath.NearestPointOnOOBB( transform, player.transform.position );
				}
			}
		}
		
		// Push any blocks away.
		foreach ( Block block in Block.AllNonfloorBlocks )
		{
			// Every non-floor block is pushed out, whatever it is carrying.
			block.transform.position = Gnomath.NearestPointOnOOBB( transform, block.transform.position );			
		}
	}
}
