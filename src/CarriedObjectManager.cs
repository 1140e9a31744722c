/*
 * Tracks which blocks, enemies and walls a carried object is touching, both through its own
 * trigger and through the carrier's PlayerCarryTrigger, which forwards contacts via the alert
 * methods. setPlayerCarryManager links the manager and trigger and must run before any contact,
 * since the handlers report side and top hits to that manager. Objects of other kinds go on an
 * ignore list and physics collisions with them are turned off; Stop turns those back on and
 * unlinks the trigger.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarriedObjectManager : MonoBehaviour
{
	private PlayerCarryManager  _playerCarryManager;
	private PlayerCarryTrigger _playerCarryTrigger;

	private List<GameObject> _ignoredObjects;
	private List<GameObject> _collidingObjects;

	private bool _isSilenced;

	public void Awake()
	{
		_collidingObjects = new List<GameObject>();
		_ignoredObjects = new List<GameObject>();
	}
	
	public void SetSilenced (bool isSilenced)
	{
		_isSilenced = isSilenced;
	}

	/// <summary>
	/// Undoes the collision ignoring: destroyed or inactive entries are skipped, each player's
	/// mover collider is re-enabled against this collider, and the carry trigger is unlinked.
	/// </summary>
	public void Stop () 
	{
		for (int i = 0; i < _ignoredObjects.Count; i++)
		{
			if (_ignoredObjects[i] && _ignoredObjects[i].active)
			{
				Physics.IgnoreCollision (_ignoredObjects[i].collider, this.collider, false);
				Physics.IgnoreCollision (_ignoredObjects[i].collider, _playerCarryTrigger.collider, false);
			}
		}

		if (Globals._players != null && Globals._players.Count > 0)
		{
			foreach (Player player in Globals._players.Values)
			{
				if (player._mover)
				{
					Physics.IgnoreCollision(player._mover.collider, this.collider, false);
				}
			}
		}

		if (_playerCarryTrigger)
		{
			_playerCarryTrigger.clearCarriedObjectManager();
			Physics.IgnoreCollision(this.collider, _playerCarryTrigger.collider, false);
		}
	}
	
	public void alertPlayerCarryTriggerEnter(GameObject other)
	{
		HandleCollisionEnter(other);
	}
	
	public void alertPlayerCarryTriggerExit(GameObject other)
	{
		HandleCollisionExit(other);
	}
	
	public void OnCollisionEnter(Collision other)
	{
		if (_isSilenced)
		{
			return;
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		// The carrier's own trigger is skipped here so it never counts as a colliding object.
		if (other.GetComponent<PlayerCarryTrigger>())
		{
			return;
		}
		
		HandleCollisionEnter(other.gameObject);
	}
	private void HandleCollisionEnter (GameObject other)
	{
		if (_isSilenced)
		{
			return;
		}
		
		if (ShouldCollideWith(other))
		{
			_collidingObjects.Add(other);
			// True when the other object's x is greater than ours, so the manager is told the
			// contact is on the right.
			_playerCarryManager.alertCollisionHappening(other.transform.position.x - this.transform.position.x > 0);
			
			// Counts as a hit on top when the vertical gap exceeds the horizontal one: an object 2
			// above and 1 to the side is on top, one 2 above and 3 to the side is not.
			if (other.transform.position.y - this.transform.position.y > Mathf.Abs(other.transform.position.x - this.transform.position.x))
			{
				_playerCarryManager.alertCollisionHappeningOnTop();
			}
		}
		else
		{
			IgnoreObject(other);
		}
	}
    
	public void OnTriggerExit(Collider other)
	{
		if (other.GetComponent<PlayerCarryTrigger>())
		{
			return;
		}
		
		HandleCollisionExit(other.gameObject);
	}
	
	private void HandleCollisionExit(GameObject other)
	{
		if (_isSilenced)
		{
			return;
		}
		
		if (ShouldCollideWith(other))
		{
			// List.Remove drops one occurrence, so an object added through both this trigger and
			// the carry trigger needs two exits before the count reaches zero.
			_collidingObjects.Remove(other);
			
			if (_collidingObjects.Count == 0)
			{
				_playerCarryManager.alertCollisionDone();
			}
			
			// Uses positions at exit time, which may differ from those at entry.
			if (other.transform.position.y - this.transform.position.y > Mathf.Abs(other.transform.position.x - this.transform.position.x))
			{
				_playerCarryManager.AlertCollisionDoneOnTop();
			}
		}
	}
	
	public bool IsColliding()
	{
        return (_collidingObjects.Count > 0);
	}
	
	private bool ShouldCollideWith(GameObject gameObject)
	{
		Block block = gameObject.GetComponent<Block>();
		
		// A block whose collider is a trigger is ignored even though blocks otherwise count.
		if (block && block.collider.isTrigger)
		{
			return false;
		}
		
		return (block || gameObject.GetComponent<Enemy>() || gameObject.GetComponent<Wall>());
	}
	
	private void IgnoreObject(GameObject gameObject)
	{
		if (gameObject)
		{
		    _ignoredObjects.Add(gameObject);
			
	        if (gameObject.collider && _playerCarryTrigger)
	        {
                Physics.IgnoreCollision(gameObject.collider, this.collider, true);
                Physics.IgnoreCollision(gameObject.collider, _playerCarryTrigger.collider, true);
	        }
		}
	}
    
	public void setPlayerCarryManager (PlayerCarryManager playerCarryManager)
	{
		_playerCarryManager = playerCarryManager;
		_playerCarryTrigger = _playerCarryManager._playerCarryTrigger;
		_playerCarryTrigger.setCarriedObjectManager(this);
		
		Physics.IgnoreCollision(this.collider, _playerCarryTrigger.collider, true);
	}
}
