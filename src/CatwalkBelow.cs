/*
 * While a player carrying a block stays inside this trigger, the carried block is let through the
 * one-way wall.
 */
using UnityEngine;


public class CatwalkBelow : OneWayWallOutside {

	void OnTriggerStay(Collider other)
	{
		PlayerCarryManager carryManager = other.gameObject.GetComponent<PlayerCarryManager>();
		if(carryManager != null)
		{
			Block block = carryManager.Block;
			if( block != null )
			{
				_oneWayWall.passObject(block.gameObject);
			}
		}
	}
}
