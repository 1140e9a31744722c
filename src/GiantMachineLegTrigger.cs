/*
 * Latches HasHitBigTower when a leg touches a non-floor block connected to any block held by the
 * height-check trigger, and only while the machine is walking. The flag is never cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiantMachineLegTrigger : MonoBehaviour {

	//This is set to true when the machine is about to fall over
	private bool _hasHitBigTower = false;
    public bool HasHitBigTower { get { return _hasHitBigTower; } }

    public TriggerVolumeBlock _heightCheckTrigger;
	GoblinWalkerAnimations _machine;

	// Use this for initialization
	void Start () {
		_machine = transform.root.GetComponentInChildren<GoblinWalkerAnimations>();
		if(_heightCheckTrigger == null)
		{
			Debug.LogError("Giant machine's leg does not have a TriggerVolumeBlock defined for it.");
		}
		_toProcess = new Stack<Block>();
	}

	void OnTriggerEnter(Collider other)
    {
        GameObject go = other.gameObject;

		// Contacts are ignored while the machine is standing still.
		if(!_machine.IsWalking)
		{
			return;
		}
		Block b = go.GetComponent<Block>();
		if (b != null)
		{
			blockCheck( b );
			return;
		}
    }
	
	private Stack<Block> _toProcess;
	private void blockCheck( Block b )
	{
		if(!b.IsFloor)
		{
			bool connected = false;
			
			foreach(Block block in _heightCheckTrigger._connectedBlocks)
			{
				// _toProcess is created once in Start and reused for every connection check.
				if(b.isConnectedTo(block, _toProcess))
				{
					connected = true;
					break;
				}
			}
			
			if(connected == true)
				_hasHitBigTower = true;
		}
	}
}
