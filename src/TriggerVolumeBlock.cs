using UnityEngine;
using System.Collections;
using System.Collections.Generic;

	
public class TriggerVolumeBlock : TriggerVolume
{
	public List<Block>	_connectedBlocks;
	private Stack<Block>	_processingStack;
	public List<Block>	_unattachedBlocks;
	
	private float _stabilityCountdownLeft;
	private bool  _countingDown;
	private bool  _triggerIsActivated;
	private bool _triggerHasActivated;
	
	public float _stabilityCheckTime = 5.0f;
	
	public int NumBlocksInTrigger
	{
		get { return _connectedBlocks.Count + _unattachedBlocks.Count; }
	}
	
	public float StabilityCountdownLeft
	{
		get { return _stabilityCountdownLeft; }
	}
	
	public bool TriggerIsActivated
	{
		get { return _triggerIsActivated; }
	}
	
	public bool TriggerHasActivated
	{
		get {return _triggerHasActivated; }
	}
	
	void Start () 
	{
        _processingStack = new Stack<Block>();
		_connectedBlocks = new List<Block>();
		_unattachedBlocks = new List<Block>();
	}
	
	void FixedUpdate()
	{
		updateUnattachedBlocks();
		updateCountdown(Time.deltaTime);
	}
	
	/**
		Searches the list _unattachedBlocks.
		
		Any time it finds a valid block that is now attached
		to the appropriate tower, it stops tracking it.
		
		Any time it finds an invalid block (excluded, destroyed, etc)
		it counts it as no longer importing and removes it from the list
	**/
	public void updateUnattachedBlocks()
	{
		// Index loop because entries are removed while scanning; the index advances only when the
		// block stays.
		int i = 0;
		while(i < _unattachedBlocks.Count)
		{
			Block currentBlock = _unattachedBlocks[i];
			
			if(currentBlock == null)
			{
				_unattachedBlocks.RemoveAt(i);
			}
			else if(!containsObjectBounds(currentBlock.collider.bounds))
			{
				_unattachedBlocks.RemoveAt(i);
			}
			else if(currentBlock.towerIsConnectedToGround(_processingStack))
			{
				trackBlockAndCountdown(currentBlock);
				_unattachedBlocks.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
	}
	
	/**
		Search the _connectedBlocks list. Valid blocks get counted.
		Invalid blocks that fall off the specified tower (which can
		happen mid-fall in a lot of gameplay cases) get moved to
		unattached blocks.
		
		Invalid blocks that are just invalid blocks get dropped and
		counted as no longer importing.
	**/
	public void updateCountdown(float deltaTime)
	{
		int i = 0;
		while(i < _connectedBlocks.Count)
		{
			Block currentBlock = _connectedBlocks[i];
			
			if(currentBlock == null)
			{
				_connectedBlocks.RemoveAt(i);
			}
			else if(!containsObjectBounds(currentBlock.collider.bounds))
			{
				_connectedBlocks.RemoveAt(i);
			}
			else if(!currentBlock.towerIsConnectedToGround(_processingStack))
			{
				_connectedBlocks.RemoveAt(i);
				trackUnattachedBlock(currentBlock);
			}
			else
			{
				i++;
			}
		}
		
		// Losing every grounded block cancels both the countdown and the active state, but
		// TriggerHasActivated stays true once set.
		if(_connectedBlocks.Count == 0)
		{
			_countingDown = false;
			_triggerIsActivated = false;
		}
		else if(_countingDown)
		{
			_stabilityCountdownLeft -= deltaTime;
			// With the default 5 seconds and a 0.02 second fixed step, activation comes after
			// about 250 steps of continuous grounded contact.
			if(_stabilityCountdownLeft <= 0)
			{
				_countingDown = false;
				_triggerIsActivated = true;
				_triggerHasActivated = true;
			}
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		Block block = other.GetComponent<Block>();
		if(block != null)
		{
			if(block.towerIsConnectedToGround(_processingStack))
			{
				trackBlockAndCountdown(block);
			}
			else
			{
				trackUnattachedBlock(block);
			}
				
			return;
		}
		
	}
	
	void OnTriggerStay(Collider other)
	{
		PlayerCarryManager carryManager = other.GetComponent<PlayerCarryManager>();
		if(carryManager != null)
		{
			Block block = carryManager.Block;
			// Held blocks are tracked as unattached while carried, so they are checked for
			// grounding once placed inside the zone.
			if(block != null && !_unattachedBlocks.Contains(block))
			{
				_unattachedBlocks.Add(block);
			}
		}
	}
	
	private void trackBlockAndCountdown(Block b)
	{
		if(!_connectedBlocks.Contains(b))
		{
			_connectedBlocks.Add(b);
		}
		
		// Adding blocks while the countdown runs does not restart it; the timer only resets after
		// all grounded blocks are lost.
		if(!_countingDown)
		{
			_stabilityCountdownLeft = _stabilityCheckTime;
			_countingDown = true;
		}
	}
	
	private void trackUnattachedBlock(Block b)
	{
		if(!_unattachedBlocks.Contains(b))
		{
			_unattachedBlocks.Add(b);
		}
	}
}
