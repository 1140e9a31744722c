using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Trigger volume on an enemy that tracks what overlaps it and arbitrates climbing onto its parent.
/// </summary>
public class PeonTrigger : MonoBehaviour 
{
	public Enemy _parent;
	protected HitPoints _hitPoints;

	public List<GameObject> _objectsCollidingWithMe;

	private Peon _peonClimbingMe = null;


	// Use this for initialization
	private void Start()
	{
		if ( _parent == null )
		{
			// Falls back to the Enemy on the direct parent; Start fails if neither that nor an
			// assigned parent exists.
			_parent = transform.parent.gameObject.GetComponent<Enemy>();
		}
		_hitPoints = _parent.HitPoints;
		_objectsCollidingWithMe = new List<GameObject>();
	}
	
	// Update is called once per frame
	private void Update()
	{
	}


	public void OnTriggerEnter( Collider other )
	{
		// Overlaps changed, so the parent Peon re-raycasts next frame.
		if ( _parent && _parent.GetComponent<Peon>() )
		{
			_parent.GetComponent<Peon>().RaycastNextFrame();
		}

		// Add to our list
		if ( other.gameObject.GetComponent<Peon>() != _parent && 
		     !other.gameObject.GetComponent<Flesh>() &&
			 !other.gameObject.GetComponent<EnemyAttackTriggerVolume>() )
		{
			_objectsCollidingWithMe.Add( other.gameObject );
		}
	}

	public void OnTriggerExit( Collider other )
	{
		// Unlike OnTriggerEnter, this does not check _parent for null first.
		if ( _parent.GetComponent<Peon>() )
		{
			_parent.GetComponent<Peon>().RaycastNextFrame();
		}

		// Remove from our list
		_objectsCollidingWithMe.Remove( other.gameObject );
	}

	public bool SafeToTeleportInto
	{
		get
		{
			// Check everyone in our list to make sure they aren't anyone we don't want to teleport into
			bool safe = true;
			foreach ( GameObject obj in _objectsCollidingWithMe )
			{
				// Is this object safe?
				if ( obj )
				{
					// Is this a block or the player or an un-cleared peon?
					if ( obj.GetComponent<Block>() || 
						obj.GetComponent<PlayerMovement>() || 
						( obj.GetComponent<Peon>() && obj.GetComponent<Peon>() != _parent ) )
					{
						// Unsafe
						safe = false;
					}
				}
			}

			return safe;
		}
	}

	public bool TurretCanMove
	{
		get
		{
			// Check everyone in our list to make sure they aren't anyone we don't want to teleport into
			bool safe = true;
			foreach ( GameObject obj in _objectsCollidingWithMe )
			{
				// Is this object safe?
				if ( obj )
				{
					// Is this a block or the player or an un-cleared peon or a turret?
					if ( obj.GetComponent<Block>() || 
						obj.GetComponent<PlayerMovement>() || 
						obj.GetComponent<Peon>() ||
						( obj.GetComponent<TurretPeon>() && obj.GetComponent<TurretPeon>() != _parent ) )
					{
						// Unsafe
						return false;
					}
				}
			}

			if ( _peonClimbingMe != null )
			{
				return false;
			}

			return true;
		}
	}

	public bool IsBeingClimbed
	{
		get
		{
			if ( _peonClimbingMe == null )
				return false;
			return true;
		}
	}

	/// <summary>
	/// Accepts a climber only when the parent is attacking, idle, dazed or already being climbed,
	/// and faces the same way; on success the Peon parent crouches and counts the climber.
	/// </summary>
	public bool BeingClimbed( Peon climber )
	{
		Peon peonParent = _parent.GetComponent<Peon>();
		if ( peonParent )
		{
				// Also make sure you can climb on top of me, i.e. I'm not still in the middle of another climb
				if ( peonParent._myState == Peon.State.ATTACKING ||
					 peonParent._myState == Peon.State.IDLE ||
					 peonParent._myState == Peon.State.DAZED ||
					 peonParent.NumThingsClimbingMe > 0 )
				{
					if ( _parent.MoveDirection == climber.MoveDirection )
					{
						peonParent.WaitingForClimbingClearance = climber;
						peonParent.IsCrouching = true;
						peonParent.NumThingsClimbingMe++;
						_peonClimbingMe = climber;
						return true;
					}
				}
			return false;
		}

		CannonEnemy cannonParent = _parent.GetComponent<CannonEnemy>();
		if ( cannonParent )
		{
			if ( cannonParent._myState == CannonEnemy.State.ATTACKING ||
				cannonParent._myState == CannonEnemy.State.IDLE ||
				cannonParent._myState == CannonEnemy.State.DAZED )
			{
				if ( _parent.MoveDirection == climber.MoveDirection )
				{
					// Cannon parents grant clearance at once instead of waiting on the climber.
					climber._climbingClearance = true;
					_peonClimbingMe = climber;
					return true;
				}
			}
			return false;
		}
		return false;
	}

	public bool DoneClimbing( Enemy climber )
	{
		Peon peonParent = _parent.GetComponent<Peon>();
		if ( peonParent )
		{
			peonParent.RaycastNextFrame();
			// Undoes the count added in BeingClimbed, so each DoneClimbing should match one
			// successful BeingClimbed; the parent crouches until the last climber is done.
			peonParent.NumThingsClimbingMe--;
			if ( peonParent.NumThingsClimbingMe <= 0 )
			{
				peonParent.IsCrouching = false;
				peonParent.WaitingForClimbingClearance = null;
			}
			peonParent.RaycastNextFrame();
		}

		CannonEnemy cannonParent = _parent.GetComponent<CannonEnemy>();
		if ( cannonParent )
		{
		}

		// A climber still on the way stays known, so it can be told to fall.
		if ( _peonClimbingMe == climber )
		{
			_peonClimbingMe = null;
		}
		return true;
	}

	public void TellClimberToFall()
	{
		if ( _peonClimbingMe )
		{
			_peonClimbingMe.ClimbTargetIsDead();
		}
	}
}
