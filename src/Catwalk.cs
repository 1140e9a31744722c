using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Catwalk : OneWayWall {
	// Used when moving objects not near blocks.
	public float _objectFallthroughDelay = 5f;
	/// <summary>
	/// _waitingObjects and _timeUntilFallthrough are parallel lists; every add or remove must touch
	/// both at the same index.
	/// </summary>
	public List<GameObject> _waitingObjects;
	public List<float> _timeUntilFallthrough;
	
	List<Block> _blockGroup;
	Queue<Block> _toProcess;
	List<Block> _visitedBlocks;
	
	/// <summary>
	/// Link count within which blocks joined to a passing block are pulled through with it.
	/// </summary>
	[SerializeField] int _maxRangeToForcePassthrough = 2;
	public bool _lockPlayerGoingUp;
	public bool _lockPlayerGoingDown;
	
	// Use this for initialization
	protected override void Start () {
		_waitingObjects = new List<GameObject>();
		_timeUntilFallthrough = new List<float>();
		_blockGroup = new List<Block>();
		_toProcess = new Queue<Block>();
		_visitedBlocks = new List<Block>();
		
		Globals._game._catwalks.Add(this);
		
		base.Start();
	}
	
	void OnCollisionEnter(Collision colInfo)
	{
		GameObject other = colInfo.gameObject;
		Collider otherCollider = colInfo.collider;
		
		if( PhysicsIgnoreCheck(collider, otherCollider) )
		{
			// Other wants to ignore physics
			return;
		}
		else
		{
			Block otherBlock = other.GetComponent<Block>();
			if(otherBlock != null) {
				// A block already inside the underside trigger is coming from below, so it passes
				// at once.
				if(_outside.containsObjectBounds(otherBlock.collider.bounds) )
				{
					Physics.IgnoreCollision(collider, otherBlock.collider, true);
					passObject(otherBlock.gameObject);
				}
				else
				{
					// Other is a block not in the trigger, so hold for a period of time
					trackBlock(otherBlock, _objectFallthroughDelay);
				}
			}
		}
	}
	
	/// <summary>
	/// Leaving contact cancels the fall-through countdown.
	/// </summary>
	void OnCollisionExit(Collision colInfo)
	{
		GameObject other = colInfo.gameObject;
		Block otherBlock = other.GetComponent<Block>();
		if(otherBlock != null) {
			int index = _waitingObjects.IndexOf(other);
			if( index >= 0 )
			{
				_waitingObjects.RemoveAt(index);
				_timeUntilFallthrough.RemoveAt(index);
			}
		}
	}
	
	protected override void FixedUpdate()
	{
		// Cleared every step so each block group is forced through at most once per physics step.
		_visitedBlocks.Clear();
		ProcessPassingObjects();
		ProcessWaitingObjects();
	}
	
	// Update passing objects, (ie check if they are still passing, and if so, also process their block group if it is a block)
	void ProcessPassingObjects()
	{
		// The index only advances when nothing is removed, so no entry is skipped.
		for(int i = 0; i < _passingObjects.Count; ){
			GameObject other = _passingObjects[i];
			if(other == null)
			{
				_passingObjects.RemoveAt(i);
			}
			else
			{
				Block otherBlock = other.GetComponent<Block>();
				Bounds otherBounds = other.collider.bounds;
				// Move back if we are no longer within either catwalk 
				if(!_outside.containsObjectBounds(otherBounds) && !Gnomath.IntersectAABB(collider.bounds, otherBounds))
				{
					Physics.IgnoreCollision(other.collider, collider, false);
					_passingObjects.RemoveAt(i);
					if(otherBlock != null)
					{
						// This block has been properly handled; no need to pass
						_visitedBlocks.Add(otherBlock);
					}
				}
				else
				{
					// Still passing, so check if we need to group pass too.
					if(otherBlock != null)
					{
						passBlockGroup(otherBlock);
					}
					++i;
				}
			}
		}
	}
	
	// Update objects that haven't hit the edge but are connected to a block or blocks.
	void ProcessWaitingObjects()
	{
		for(int i = 0; i < _waitingObjects.Count; ){
			GameObject other = _waitingObjects[i];
			// In case this guy was destoyed but nobody told us (because it can happen)
			if(other == null || _passingObjects.Contains(other))
			{
				_waitingObjects.RemoveAt(i);
				_timeUntilFallthrough.RemoveAt(i);
			}
			else
			{
				// Counts down in seconds; at zero or below the object is passed through.
				_timeUntilFallthrough[i] -= Time.deltaTime;
				if(_timeUntilFallthrough[i] <= 0f)
				{
					_waitingObjects.RemoveAt(i);
					_timeUntilFallthrough.RemoveAt(i);
					passObject(other);
				}
				else
				{
					++i;
				}
			}
		}
	}
	
	public override void objectInsideBottomTrigger(GameObject obj)
	{
		// A carried player can be kept from passing upward.
		if(_lockPlayerGoingUp && obj.GetComponent<PlayerName>())
		{
			return;
		}
		base.objectInsideBottomTrigger(obj);
	}
	
	void passBlockGroup(Block block)
	{
		// Skips group passing only for blocks both passing and already handled this step.
		if( _passingObjects.Contains(block.gameObject) && _visitedBlocks.Contains(block) ) {
			// This block is already processed so don't bother.
			return;
		}
	
		_blockGroup.Clear();
		block.getConnectedBlocksInRange(_maxRangeToForcePassthrough, _blockGroup, _toProcess);
		foreach(Block b in _blockGroup)
		{
			GameObject obj = b.gameObject;
			passObject(obj);
			_visitedBlocks.Add(b);
		}
	}
	
	void trackBlock(Block block, float delayTime)
	{
		GameObject obj = block.gameObject;
		// Duplicates are refused so the timer is not restarted by repeated contacts.
		if(_waitingObjects.Contains(obj) == false)
		{
			_waitingObjects.Add(obj);
			_timeUntilFallthrough.Add(delayTime);
		}
	}
}
