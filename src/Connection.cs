/*
 * Joins two blocks with a fixed joint and tracks stress on the bond, breaking it when the stress
 * gets too high. The constructor registers the connection with both blocks and with one shared
 * ConnectionManager, which calls Update every frame. Update either recomputes break force, heat
 * and a debug line, or calls Destroy once a block or the joint is gone. Destroy unlinks both
 * blocks, removes the joint, re-enables their collision and forms a new group if the neighbor
 * graph no longer links them.
 */
using UnityEngine;

public class Connection {
	// Used to set the strength of the bond
	const float _maxStress = 0.1f;
	const float _stressDecrementPerSecond = 0.05f;
	
	Block _blockA;
	Block _blockB;
	FixedJoint _joint;
	
	// Value 0 to _maxStress - when this broken, it kills the connection
	float _heat;
	bool _destroyByStress = true;

	static ConnectionManager _connectionManager;
	
	public Connection( Block blockA, Block blockB )
	{
		_blockA = blockA;
		_blockB = blockB;
		_blockA.AddConnection (this);
		_blockB.AddConnection (this);
		_joint = _blockA.gameObject.AddComponent<FixedJoint>();
		_joint.connectedBody = _blockB.rigidbody;
		UpdateBreakForce();

		// The manager is created on the first connection and shared by all connections through
		// this static field.
		if(_connectionManager == null)
		{
			GameObject mgrObj = new GameObject("Connection Manager");
			_connectionManager = mgrObj.AddComponent<ConnectionManager>();
		}
		_connectionManager.AddConnection(this);
	}

	public FixedJoint Joint
	{
		get
		{
			return _joint;
		}
	}

	public Block BlockA
	{
		get
		{
			return _blockA;
		}
	}

	public Block BlockB
	{
		get
		{
			return _blockB;
		}
	}
	
	public void Update()
	{
		if( _joint != null && _blockA != null && _blockB != null )
		{
			UpdateBreakForce();
			if(_heat > 0f)
			{
				_heat -= _stressDecrementPerSecond * Time.deltaTime;
			}

			bool doHeat = !_blockA.IsFloor || !_blockB.IsFloor;
			float distanceBetweenBlocks = 1.0f;
			if(doHeat){
				// Dividing by the joint object's x scale measures the distance in block sizes, the
				// same units as the idle multiplier.
				distanceBetweenBlocks = Vector3.Distance(_joint.transform.position, _joint.connectedBody.transform.position) / _joint.transform.localScale.x;
			}
			if(doHeat)
			{
				// Heat grows each second by the relative deviation from the idle distance, and
				// decays by 0.05 per second; a joint held 10% off idle gains 0.1 and loses 0.05
				// each second, passing _maxStress of 0.1 after about two seconds.
				_heat += Mathf.Abs(distanceBetweenBlocks - Block._idleDistanceMultiplier) / Block._idleDistanceMultiplier * Time.deltaTime;
			}
			Color col;
			if(_joint.breakForce != Mathf.Infinity){
				col = Color.Lerp(Globals.sBlue, Globals.sRed, _heat / _maxStress);
			}else{
				col = Globals.sGreen;
			}
			Vector3 drawOffset = new Vector3(0.05f, 0.05f, 0f);
			Debug.DrawLine(_joint.transform.position + drawOffset, _joint.connectedBody.transform.position + drawOffset, col);
			
			// Break it into pieces if heat is too high, making sure we don't have an intentional connection
			if( _heat > _maxStress && _destroyByStress )
			{
				_blockA.Disconnect();
				_blockB.Disconnect();
				Destroy();
			}
		}
		else
		{
			Destroy();
		}
	}
	
	public void Destroy()
	{
		_connectionManager.RemoveConnection(this);
	
		_blockA.RemoveNeighbor(_blockB);
		_blockB.RemoveNeighbor(_blockA);
		_blockA.RemoveConnection(this);
		_blockB.RemoveConnection(this);
		if( _joint ) {
			GameObject.Destroy(_joint);
		}
		
		if(_blockA!=null && !_blockA.rigidbody.isKinematic) {
			_blockA.rigidbody.velocity = Vector3.zero;
			_blockA.rigidbody.angularVelocity = Vector3.zero;
		}
		if(_blockB!=null && !_blockB.rigidbody.isKinematic){
			_blockB.rigidbody.velocity = Vector3.zero;
			_blockB.rigidbody.angularVelocity = Vector3.zero;
		}
		
		if( _blockA != null && _blockB != null )
		{
			Physics.IgnoreCollision(_blockA.collider, _blockB.collider, false);
			// Check that the breaking resulted in two groups of blocks, and not just one.
			if(!_blockA.IsConnectedByNeighborGraph(_blockB))
			{
				_blockA.FormNewGroup();
			}
		}
	}
	
	public void UpdateBreakForce()
	{
		if(_joint != null)
		{
			// A bond between two floor blocks never breaks under force, and its debug line is
			// drawn green.
			if(_blockA.IsFloor && _blockB.IsFloor) {
				_joint.breakForce = Mathf.Infinity;
			}else{
				_joint.breakForce = Mathf.Max(_blockA.BreakForce, _blockB.BreakForce);
			}
		}
	}
	
	public Block OtherBlock( Block block )
	{
		if( _blockA == block )
		{
			return _blockB;
		}
		else if( _blockB == block )
		{
			return _blockA;
		}
		return null;
	}
}
