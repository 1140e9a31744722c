/*
 * Melee hit volume for a Peon. SetPeon must run before any hit, since it supplies the peon and its
 * audio source. Activate opens a window of activationLength seconds. Objects entering after
 * timeout seconds are struck at most once each, and Update closes the window and clears the hit
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyAttackTriggerVolume : MonoBehaviour
{
	Peon _myPeon;
	float _timeSinceActivated;
	float _activationLength;
	float _timeout;
	bool _isActive;
	int _damageToDeal;

    AudioSource _audioSource;
	
	static GameObject _sliceEffect;

	List<GameObject> objectsHit;
	
	void Awake()
	{
		if (_sliceEffect == null)
		{
			_sliceEffect = Resources.Load("Effects/Slice") as GameObject;
		}
	}
	
	void Start()
	{
		objectsHit = new List<GameObject>();
	}
	
	void Update () 
	{
		if ( _isActive )
		{
			_timeSinceActivated += Time.deltaTime;
			
			if (_timeSinceActivated >= _activationLength)
			{
				objectsHit.Clear();
				_isActive = false;
			}
		}
	}
	
	
	void OnTriggerEnter( Collider other )
	{
		// Don't do anything if the trigger volume wasn't activated OR we aren't past the timeout yet (time
		// between attacks)
		if ( !_isActive || _timeSinceActivated < _timeout )
		{
			return;
		}


		if (IsValid( other.gameObject ) )
		{
			objectsHit.Add( other.gameObject );
			
			Vector3 panOffset = new Vector3();
			// The slash effect appears 1.5 units ahead in the peon's move direction and 1 unit
			// back on z.
			panOffset.x = _myPeon.MoveDirection * 1.5f;
			panOffset.y = 0; panOffset.z = -1;
			Globals.CreateEffect(_sliceEffect, transform.position + panOffset);
			
			Globals.PlaySound(GnomadSound.PE_HIT, _audioSource, false);
			
			// Is the collider part of a player?
			PlayerKillableControls controls;
			// Only a collider with a parent is checked for a player: the parent first, then the
			// collider itself. A landed attack makes the director pick a new goal for the peon.
			if(other.transform.parent)
			{
				controls = other.transform.parent.GetComponent<PlayerKillableControls>();
				if(controls == null)
					controls = other.GetComponent<PlayerKillableControls>();
				if (controls != null && controls.MonsterAttack( _damageToDeal, _myPeon.transform.position, _myPeon ))
				{
					Globals._game.Director.AssignNewGoal(_myPeon);
				}
			}
			// Is the collider part of a block?
			Block blockHit = other.gameObject.GetComponent<Block>();
			if(blockHit != null)
			{
				blockHit.MonsterAttack(_damageToDeal);
			}
		}
	}
	
	
	public void SetPeon(Peon peon)
	{
		_myPeon = peon;
        _audioSource = _myPeon.GetComponent<AudioSource>();
	}
	
	
	bool IsValid( GameObject obj )
	{
		// Rejects anything already struck in this window, so one object takes damage once per
		// activation.
		if (objectsHit.Contains(obj))
			return false;
		return obj.GetComponent<PlayerAttack>() != null 
			|| obj.GetComponent<SkinnedMeshRenderer>() != null
				|| obj.GetComponent<Block>() != null;
	}
	
	//Activation and deactivation
	public void Activate(int damageToDeal, float timeout, float activationLength)
	{
		_activationLength = activationLength;
		_damageToDeal = damageToDeal;
		_timeout = timeout;
		_isActive = true;
		_timeSinceActivated = 0.0f;
	}
}
