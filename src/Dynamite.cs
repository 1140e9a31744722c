/*
 * A thrown projectile that, when able to bounce, reflects off walls and loses speed each time,
 * then turns into a stationary mine once it is too slow or has sat inside a wall for several
 * physics steps. Anything it damages, or any non-wall contact, destroys it; destroying it deals
 * area damage if enabled and removes it from its source bow's lists.
 */
using UnityEngine;

/*
 * This class is used to store specific data relevant to a dynamite (as a new projectile type).
 */

public class Dynamite : Projectile
{
    public float _bounciness    = 0.75f;
    public float _velocityDeadzone = 5;
	
	private bool _isAMine;
	private bool _canBounce;
	private int _framesStuckInWall;
	private int _becomeMineAfterFramesStuck = 3;

	private Bow _sourceBow;

	public Bow SourceBow
	{
		set
		{
			_sourceBow = value;
		}
	}
	
	public bool IsAMine()
	{
		return _isAMine;
	}

	private void Start()
	{
		base.Start ();
		Globals.IgnoreCollisionsWithPlayers(this.collider);
	}
	
	protected void FixedUpdate()
	{
		// sit still once you've become a mine
		if (_isAMine)
		{
			transform.position = _startPosition;
		}
		else
		{
			base.FixedUpdate();
		}
	}
	
	protected void OnTriggerEnter(Collider other)
	{		
		// A stick that has gone off does not blow up again on a second contact in the same step.
		if (_hasHit || ignoredObjectCheck(other))
		{
			return;
		}
		
		if (CheckAndDoDamage(other))
		{
			destroyObject();
		}
		else
		{
			if (_canBounce)
			{
				if (other.GetComponent<Wall>() || other.GetComponent<OneWayWall>())
				{
					if (_isAMine)
					{
						return;
					}
                    
                    // With speed 20 and bounciness 0.75 the bounces give 15, 11.25, 8.44, 6.33,
                    // then 4.75, which is under the default deadzone of 5 and makes it a mine.
                    _speed *= _bounciness;
                    
					if (_speed < _velocityDeadzone)
					{
		                becomeMine();
					}
                    
                    // The direction from the last position to the nearest point on the wall box
                    // serves as the wall normal; the start position is then moved 0.1 back along
                    // it, out of the wall.
                    Vector3 normV = (Gnomath.NearestPointOnOOBB(other.transform,_lastPosition) - _lastPosition);
                    
                    normV.Normalize();
                    _forwardMovementVector.Normalize();
                    
                    _startPosition = _lastPosition;
                    _lastHitTime = Time.time;
                    
					_direction = Vector3.Reflect(_forwardMovementVector, normV);
					_startPosition -= (normV*0.1f);
					// A fresh bounce restarts the stuck count that OnTriggerStay uses.
					_framesStuckInWall = 0;
				}
				else
				{
					destroyObject();
				}
			}
			else
			{
				destroyObject();
			}
		}
	}

	public override void destroyObject()
	{
		if (_doesAOE)
		{
			Player playerWithID;
			GameObject shooterObject = null;
			// If no player has the shooter's id, null is passed as the shooter.
			if (Globals._players.TryGetValue(this._shooter, out playerWithID))
				shooterObject = playerWithID._mover.gameObject;

			Gnomath.AOEDamage<Enemy>( shooterObject, _turret, transform.position, _minAOERadius, _maxAOERadius, _minAOEDamage, _maxAOEDamage, _canKillEnemies, _shootsFire);
		}
		
		if (_sourceBow != null)
		{
			_sourceBow.removeDynamiteFromLists(this);
		}

		base.destroyObject();
	}
	
	public void SetBounceAbility(bool canBounce)
	{
		_canBounce = canBounce;
	}
	
	public void OnTriggerStay(Collider other)
	{
		if (!_canBounce || other.GetComponent<Wall>() == null)
		{
			return;
		}
        
        // Only Wall counts here, not OneWayWall; after three stay steps without a new bounce it
        // becomes a mine at its last position.
        if (_framesStuckInWall < _becomeMineAfterFramesStuck)
        {
            _framesStuckInWall++;
            Vector3 normV = (Gnomath.NearestPointOnOOBB(other.transform,_lastPosition) - _lastPosition);
            
            normV.Normalize();
            
            _startPosition = _lastPosition - (normV*0.1f);
            _lastHitTime = Time.time;
        }
		else if (!_isAMine)
		{
            _startPosition = _lastPosition;
            _lastHitTime = Time.time;
		    becomeMine();
		}
	}
	
	private void becomeMine()
	{
		_isAMine = true;
		_speed = 0;
	}
}
