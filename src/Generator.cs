/*
 * Heals blocks connected to this generator block, at a rate set by their distance from it in the
 * block graph. Each FixedUpdate ages every connected block's timer and turns off its healing-fire
 * emission, then rebuilds the set of blocks in range, keeping timers for blocks still present.
 * Blocks connected longer than _healthRegenDelay then gain health, and when that regen returns
 * true their healing-fire effect is created if needed and its emission set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Generator : MonoBehaviour {
	
	// Settings
	public float _healthRegenDelay;
	public float[] _healthRegenPerLevel;
	private int _maxRange;									// The maximum range from this block for repairing (calculated)
	Block _block;
	Queue<Block> _toProcess;

	public class BlockInfo
	{
		public int _range;
		public float _timeSinceConnection;
		public BlockHitPoints _hp;
	}
	Dictionary<Block, BlockInfo> _connectedBlocks;
	Dictionary<Block, BlockInfo> _previouslyConnectedBlocks;
	private static GameObject _healingEffect;
	float _maxRegen;

	void Start () 
	{
		// Each entry is the regen per second at that range, so a 3-entry array gives a maximum
		// range of 2.
		_maxRange = _healthRegenPerLevel.Length - 1;
		_block = GetComponent<Block>();
		if(_healingEffect==null) {
			_healingEffect = Resources.Load("Effects/HealingFire", typeof(GameObject)) as GameObject;
		}
		
		foreach(float a in _healthRegenPerLevel) {
			_maxRegen = Mathf.Max(_maxRegen,a);
		}

		// For a range of 2, width is 5 and area 25, used only as the dictionaries' starting
		// capacity.
		int width = _maxRange * 2 + 1;
		int area = width * width;

		_connectedBlocks = new Dictionary<Block, BlockInfo>(area);
		_previouslyConnectedBlocks = new Dictionary<Block, BlockInfo>(area);

		_toProcess = new Queue<Block>();

		// Show the tutorial fly-through the first time a generator is seen
		if(!PlayerProfile.HaveAllDoneAction("seenGenerator"))
		{
			CameraFlyThrough flythrough = Globals._game.GetTutorialFlythrough();
			if(flythrough)
			{
				flythrough.ClearWaypoints();
				flythrough.AddWaypoint(gameObject, 3f, "Repair Block", "Heals nearby damaged blocks");
				flythrough.StartFlythrough();
			}
			PlayerProfile.DoAction("seenGenerator");
		}
	}
	
	void FixedUpdate () 
	{
		foreach(var p in _connectedBlocks)
		{
			if(p.Key==null)
			{
				continue;
			}

			// Time it has been connected
			p.Value._timeSinceConnection += Time.deltaTime;

			HealingFire healingFireCheck = p.Key.GetComponentInChildren<HealingFire>();
			if(healingFireCheck != null)
			{
				healingFireCheck._cross.emit = false;
			}
		}
		
		updateBlocksInRange();
		
		foreach(var p in _connectedBlocks)
		{
			if(p.Key==null)
			{
				continue;
			}
			
			if(p.Value._timeSinceConnection > _healthRegenDelay)
			{
				float healthGain = _healthRegenPerLevel[p.Value._range] * Time.deltaTime;
				if( p.Value._hp.GeneratorRegen(healthGain) )
				{
					HealingFire healingFire = p.Key.GetComponentInChildren<HealingFire>();
					if(healingFire == null) {
						GameObject fireObj = Globals.CreateEffect(_healingEffect, Vector3.zero);
						fireObj.transform.parent = p.Key.transform;
						fireObj.transform.position = p.Key.transform.position;
						healingFire = fireObj.GetComponent<HealingFire>();
					}
					// Emission scales with this range's share of the highest rate; with rates 3, 2
					// and 1, a block at range 1 gets 2/3.
					float amt = _healthRegenPerLevel[p.Value._range] / _maxRegen;
					healingFire.UpdateEmitAmt(amt);
				}
			}
		}
	}



	void updateBlocksInRange(){
		// The dictionaries are swapped rather than reallocated, so last frame's entries are still
		// there to copy timers from after the new set is filled.
		Dictionary<Block, BlockInfo> newList = _previouslyConnectedBlocks;
		_previouslyConnectedBlocks = _connectedBlocks;
		_connectedBlocks = newList;
		_connectedBlocks.Clear();

		_block.getConnectedBlocksInRange(_maxRange, _connectedBlocks, _toProcess);

		foreach(var p in _previouslyConnectedBlocks)
		{
			BlockInfo info;
			if(_connectedBlocks.TryGetValue(p.Key, out info))
			{
				info._timeSinceConnection = p.Value._timeSinceConnection;
			}
		}
	}
}
