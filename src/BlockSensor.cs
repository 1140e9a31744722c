using UnityEngine;

public class BlockSensor : MonoBehaviour {

	Block _block;

	int _index;
	public int Index
	{
		get
		{
			return _index;
		}
		set
		{
			_index = value;
		}
	}

	// Use this for initialization
	void Start () {
		// The sensor must be a child of a Block; the block's own collider is ignored so the sensor
		// never reports its own block.
		_block = transform.parent.gameObject.GetComponent<Block>();
		Physics.IgnoreCollision(collider, _block.collider);

		if(!Block._debugMode)
		{
			MeshRenderer renderer = GetComponent<MeshRenderer>();
			renderer.enabled = false;
		}
	}

	/// <summary>
	/// Contacts with another sticky block or its sensor are handed to the owning block; non-sticky
	/// blocks never join.
	/// </summary>
	void OnTriggerStay(Collider otherCollider)
	{
		// If I am a floor block and the collision is to be ignored, stop here
		if( _block.IsFloor && FloorBlockPhysicsIgnoreCheck(otherCollider) )
		{
			return;
		}
		
		// Check if it is a block, or a block sensor from a block
		if(_block.Sticky) {
			Block otherBlock = otherCollider.GetComponent<Block>();
			if( !otherBlock )
			{
				// A sensor touching another block's sensor counts as touching that block.
				BlockSensor otherSensor = otherCollider.gameObject.GetComponent<BlockSensor>();
				if(otherSensor) {
					otherBlock = otherSensor._block;
				}
			}
			if( otherBlock && otherBlock.Sticky )
			{
				// make the block handle it
				_block.OnBlockCollision( otherBlock, this );
			}
		}
	}

	// Returns true if floor blocks aren't supposed to collide, false otherwise.
	bool FloorBlockPhysicsIgnoreCheck(Collider otherCollider)
	{
		Block otherBlock = otherCollider.GetComponent<Block>();
		if( otherBlock == null )
		{
			BlockSensor otherSensor = otherCollider.GetComponent<BlockSensor>();
			if(otherSensor) {
				otherBlock = otherSensor._block;
			}
		}
		
		if(otherBlock)
		{
			// Ignore stuff if connected to another floor block
			if( otherBlock.IsFloor && IsConnectedToBlock(otherBlock) )
			{
				Physics.IgnoreCollision(collider, otherCollider);
				return true;
			}			
			return false;
		}
		else
		{
			// Not a block, so ignore it
			Physics.IgnoreCollision(collider, otherCollider);
			return true;
		}
	}

	// Returns true if the passed block is a direct neighbor of this block.
	bool IsConnectedToBlock( Block other )
	{
		foreach(Block connectedBlock in _block.Neighbors)
		{
			if( connectedBlock == other )
			{
				return true;
			}
		}
		return false;
	}

}
