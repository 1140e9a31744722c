/*
 * Runs a cannon through a state machine in Update. In IDLE, SelectBestTarget looks for a target
 * and, on success, calls CalculateOptimalAngle and SetCannonAngle to enter ACQUIRING. ACQUIRING
 * rotates toward the intended angle until _rotationTime has passed, then switches to FIRING.
 * FIRING calls Fire and moves to COOLDOWN, which returns to IDLE after _cooldownTime /
 * _attackRateMultiplier. Player-owned turrets aim at destructibles, then enemies, and drop to
 * DAMAGED while their block's health is low. Enemy turrets aim at living players, then blocks, on
 * their facing side. Separately, CheckRange probes eight directions, one per frame, before the
 * range planes fade in and out.
 */
using System.Collections.Generic;
using UnityEngine;

public class Turret : MonoBehaviour
{
	/// <summary>
	/// Sizes _uiObjects and _rangedBlocked and bounds _currentRangeCheckIndex. IndexToDirection
	/// maps only indices 0–7.
	/// </summary>
	private const int NUM_DIRECTIONS = 8;
	public GameObject _shotType;

	public bool shakeWithTurretBase;
	public Transform turretBaseTransform;
	private Vector3 originalPos;

	public List<Texture2D> _pieTextures;
	public GameObject _turretFireEffect;
	private Transform _shotSpawner;

	public float _rotationTime = 2.0f;
	public float _cooldownTime = 0.5f;
	public float _minActivationRange = 12.0f;
	public float _maxActivationRange = 20.0f;
	public float _activationRangeScale = 1.0f;
	public float _rangeCheckDistance = 1.0f;
	public float _rangeDisplayTime = 1.0f;
	public float _rangeFadeTime = 1.0f;
	public float _rangeMaxOpacity = 0.5f;
	public float _pieTextureScale = 0.4f;

	/// <summary>
	/// A player-owned turret enters DAMAGED when its rounded health percent is at or below this
	/// value. It returns to IDLE once the percent rises above it.
	/// </summary>
	public int _breakAtHealthPercent = 25;

	private float _intendedAngle = 0.0f;
	private float _acquireRotation = 0.0f;
	private float _timeThroughCooldown = 0.0f;
	private float _attackRateMultiplier = 1.0f;


	public enum CannonState
	{
		IDLE,
		ACQUIRING,
		FIRING,
		COOLDOWN,
		DAMAGED
	}

	private CannonState _currentState = CannonState.IDLE;
	private AIDirector _director;
	private GameObject _target;
	public float IntendedAngle
	{
		get
		{
			return _intendedAngle;
		}
	}

	public GameObject Target
	{
		get
		{
			return _target;
		}
	}

	private float _rotationStartTime;
	private AudioSource _audioSource;
	public bool _isOwnedByPlayer = false;

	private BlockHitPoints _blockHP;
    /// <summary>
    /// Player id used for the range colour and passed to projectiles as the shooter. While it is 0,
    /// the range checks are skipped and no display is started.
    /// </summary>
    private int _upgradingPlayer;

    private GameObject[] _uiObjects = new GameObject[NUM_DIRECTIONS];
	private bool _doesAOE = false;
	private bool _shootsMissiles = false;
	private bool _shootsFire = false;

	private float _cannonSpeed = 0.0f;

	/// <summary>
	/// One flag per direction. A blocked direction hides its range plane.
	/// </summary>
	private bool[] _rangedBlocked = new bool[NUM_DIRECTIONS];
	/// <summary>
	/// Keeps the nearest candidate that has a clear ray, lies within _activationRange and is not a
	/// dazed Enemy. For enemy turrets it skips candidates behind the facing side, and it skips
	/// inactive candidates for all turrets. _target is only overwritten when a better candidate is
	/// found, and it is set to null when none qualifies.
	/// </summary>
	public void SelectBestTarget<T>( List<T> targets, int layerMask ) where T : MonoBehaviour
	{
		float bestDistance = _activationRange;
		bool hasTarget = false;
		
		for ( int i = 0; i < targets.Count; ++i )
		{	
			T possibleTarget = targets[i];
			
			if ( possibleTarget && !_isOwnedByPlayer )
			{
				// While _facingDirection is still 0, neither test matches, so no candidate is
				// skipped for facing.
				if ( ( _facingDirection == 1.0f && possibleTarget.transform.position.x < transform.position.x ) ||
				     ( _facingDirection == -1.0f && possibleTarget.transform.position.x > transform.position.x ) )
				{
					continue; //Target is not in the direction we are facing
				}
			}

			// A hidden target, such as a gear while the machine walks, is not picked.
			if ( possibleTarget && possibleTarget.gameObject.active )
			{	
				Ray ray = new Ray();
				ray.origin = transform.position;
				
				Vector3 ray_direction = possibleTarget.transform.position - transform.position;
				CapsuleCollider target_collider = possibleTarget.GetComponent<CapsuleCollider>();
				
				// Aims at the capsule's center offset. A SpecialHitPoints target instead aims half
				// its box height below its position.
				if ( target_collider )
					ray_direction += target_collider.center;
				else if ( possibleTarget.GetComponent<SpecialHitPoints>() )
				{
					BoxCollider box_collider = possibleTarget.collider as BoxCollider;
					ray_direction = ray_direction + ( Vector3.down * box_collider.bounds.extents.y );
				}
				
				float ray_length = ray_direction.magnitude;
				
				Debug.DrawLine ( ray.origin, ray.origin + ray_direction );
				
				ray.direction = ray_direction.normalized;
				
				bool is_clear = true;
				
				RaycastHit[] hit_list;
				hit_list = Physics.RaycastAll( ray, ray_length, layerMask );
					
				if ( hit_list.Length > 0 )
				{
					for ( int j = 0; j < hit_list.Length; ++j )
					{
						// Any hit other than the candidate before the candidate's own hit blocks the
						// shot; the candidate's hit gives its distance and ends the scan.
						if ( hit_list[j].collider != possibleTarget.collider )
						{
							is_clear = false;
						}
						else if ( targets.Contains ( hit_list[j].collider.gameObject.GetComponent<T>() ) )
						{
							ray_length = ( hit_list[j].point - transform.position ).magnitude;
							possibleTarget = hit_list[j].collider.gameObject.GetComponent<T>();
							j = hit_list.Length;
						}
					}
				}
				// Strict comparison, so on equal distance the earlier candidate is kept.
				if ( is_clear && ray_length < bestDistance )
				{
					Enemy enemy = possibleTarget.GetComponent<Enemy>();
					if ( !enemy || ( enemy && !enemy.IsDazed ) )
					{
						_target = possibleTarget.gameObject;
						bestDistance = ray_length;
						hasTarget = true;
					}
				}
			}
		}
		
		if ( !hasTarget )
			_target = null;        
		else
		{
			// CalculateOptimalAngle returns 0 when it finds no solution, so a result of 0 drops
			// the target instead of aiming.
			float optimal_angle = CalculateOptimalAngle();
			if ( optimal_angle != 0.0f )
				SetCannonAngle( optimal_angle );
			else
				_target = null;
		}
	}
	
	public void SetLinkedPlayer( int upgradingPlayer )
	{
		_upgradingPlayer = upgradingPlayer;
	}

	public int GetLinkedPlayer()
	{
		return _upgradingPlayer;
	}

	/// <summary>
	/// Only ever raises the multiplier: setting 2 and then 1.5 keeps 2.
	/// </summary>
	public void SetAttackRateMultiplier( float newMultiplier )
	{
		_attackRateMultiplier = Mathf.Max( _attackRateMultiplier, newMultiplier );
	}

	public void SetAOEStatus( bool doesAOE )
	{
		_doesAOE = doesAOE;
	}

	public void SetMissileStatus( bool shootsMissiles )
	{
		_shootsMissiles = shootsMissiles;
	}
    
	public void SetFireStatus( bool shootsFire )
	{
		_shootsFire = shootsFire;
	}

	void Start()
	{
		// Globals._game must exist by now. A player-owned turret also needs BlockHitPoints on its
		// parent, which Update reads.
		_director = Globals._game.Director;
		_audioSource = GetComponent<AudioSource>();

		SetupUIObjects();

		if ( _isOwnedByPlayer )
		{
			_blockHP = transform.parent.GetComponent<BlockHitPoints>();
		}
		
		originalPos = transform.localPosition;
		
        _shotSpawner = transform.FindChild( "Shot Spawner" );
        // Displays hint for tutorial.
        if (_isOwnedByPlayer && !PlayerProfile.HaveAllDoneAction("seenTurret"))
        {
            CameraFlyThrough cam_fly_through = Globals._game.GetTutorialFlythrough();

            if (cam_fly_through)
            {
                cam_fly_through.ClearWaypoints();
                cam_fly_through.AddWaypoint(gameObject, 3.0f, "Turret Block", "Shoots projectiles at enemies");
                cam_fly_through.StartFlythrough();
            }

            PlayerProfile.DoAction("seenTurret");
        }
		
	}

	/// <summary>
	/// Leads the target by _rotationTime / _attackRateMultiplier and picks a shell speed from the
	/// distance. It solves a quadratic for a first angle and converts that to a Z rotation where 0
	/// points up. Unless the angle is within 20 degrees of vertical, it then refines it against
	/// ballistic flight using the projectile's gravity. It returns 0 without a target or when the
	/// discriminant is negative.
	/// </summary>
	private float CalculateOptimalAngle()
	{
		//Compare our current velocity to the velocity of our target
		Vector3 target_position = Vector3.zero;
		Vector3 target_velocity = Vector3.zero;
		if ( _isOwnedByPlayer )
		{
			if ( _target.GetComponent<Peon>() )
			{
                // Leads the box center by velocity times time. For example, a velocity of (2,0,0),
                // a _rotationTime of 2 and a multiplier of 1 aim 4 units ahead.
                target_position = _target.gameObject.GetComponent<BoxCollider>().center + _target.transform.position + _target.GetComponent<Peon>().GetVelocity() * _rotationTime / _attackRateMultiplier;
				target_velocity = _target.GetComponent<Peon>().GetVelocity();
			}
			else if ( _target.GetComponent<CannonEnemy>() )
			{
                target_position = _target.gameObject.GetComponent<BoxCollider>().center + _target.transform.position + _target.GetComponent<CannonEnemy>().GetVelocity() * _rotationTime / _attackRateMultiplier;
				target_velocity = _target.GetComponent<CannonEnemy>().GetVelocity();
			}
			else if ( _target.GetComponent<Gyrocopter>() )
			{
                target_position = _target.gameObject.GetComponent<BoxCollider>().center + _target.transform.position + _target.GetComponent<Gyrocopter>().GetVelocity() * _rotationTime / _attackRateMultiplier;
				target_velocity = _target.GetComponent<Gyrocopter>().GetVelocity();
			}
			else if ( _target.GetComponent<SpecialHitPoints>() )
			{
				target_position = _target.transform.position;
			}
		}
		else if ( _target )
		{
			if ( _target.GetComponent<Block>() )
			{
				// Enemy turrets aim above the bounds center: 1.1 units for blocks and 0.8 for
				// anything else.
				target_position = _target.collider.bounds.center + new Vector3 ( 0.0f, 1.1f, 0.0f );
			}
			else
			{
				target_position = _target.collider.bounds.center + new Vector3 ( 0.0f, 0.8f, 0.0f );
			}	
		}
		else
		{
			return 0.0f;
		}
		
		Vector3 parent_velocity = Vector3.zero;
		Peon parent_peon = transform.parent.GetComponent<Peon>();
		if ( parent_peon )
		{
			parent_velocity = parent_peon.GetVelocity ();
		}
		
		// When mounted on a Peon, the turret's own position is led by the same time.
		Vector3 our_position = transform.position + _rotationTime / _attackRateMultiplier * parent_velocity;
		
		//...but also get our cannon speed -- it's based on the distance to the target
		Projectile shellProj = _shotType.GetComponent<Projectile>();
		
		Vector3 distance = target_position - our_position;
		
		float distMag = distance.magnitude;
		
		// The speed grows with distance. With a _speed of 1, a distance of 16 and a dy of 0, it is
		// 0.5 × (4 + 16) = 10.
		_cannonSpeed =  shellProj._speed * 0.5f * (Mathf.Sqrt(distMag) + distMag) + distance.y * 1.3f;
		
		float a = _cannonSpeed;
		float b = -1.0f * ( a * ( target_position.y - our_position.y ) / ( target_position.x - our_position.x ) );
		
		float c = target_velocity.y + ( target_velocity.x * b / a );
		float d = c + b;
		float e = -2.0f * a;
		float f = c - b;
		
		float discriminant = e * e - 4 * d * f;
		if ( discriminant < 0.0f ) 
		{
			return 0.0f;
		}
		
		float Z = -1.0f * e - Mathf.Sqrt( discriminant );
		
		// Two times the atan2 gives the launch angle in degrees, measured from the horizontal.
		float a1 = ( 2.0f * Mathf.Rad2Deg * Mathf.Atan2( Z, 2.0f * d ) );
		
		float a2 = a1;
		
		int flip = 1;
		// Shifts by 90 so that 0 means straight up, since Fire launches along transform.up. flip
		// sets the direction of the later corrections: -1 when the target is to the right.
		if ( distance.x < 0.0f )
		{
			a2 += 90.0f;
			flip = 1;
		}
		else if ( distance.x > 0.0f )
		{
			a2 -= 90.0f;
			flip = -1;
		}
		else
		{
			a2 = 0.0f;
		}
		
		//Convert to the right [0.0f, 360.0f] range
		while ( a2 < 0.0f )
		{
			a2 += 360.0f;
		}
		
		while ( a2 > 360.0f )
		{
			a2 -= 360.0f;
		}
		
		//Make sure the cannon can actually reach its target with these parameters.
		if ( 360.0f - a2 < 20.0f || (a2 - 0.0f) < 20.0f )
			return a2;
		
		float margin_of_error = 1.0f;
		
		int iteration_limit = 50;
		
		// Each pass finds the time to close the horizontal gap, then the shell's height at that
		// time, and compares it with the target's predicted height. The first miss jumps 3 degrees
		// per unit of error, and every miss also steps 0.5 degrees. With an error of +2 and flip =
		// -1, a2 first rises by 6 and then falls by 0.5.
		for ( int iterations = 0; iterations < iteration_limit; ++iterations )
		{
			float time_of_hit = ( target_position.x - our_position.x ) / ( _cannonSpeed * Mathf.Cos( Mathf.Deg2Rad * ( a2 + 90.0f ) ) - target_velocity.x);
			float vertical_position  = our_position.y + _cannonSpeed * Mathf.Sin ( Mathf.Deg2Rad * ( a2 + 90.0f ) ) * time_of_hit - 0.5f * (shellProj._gravity * time_of_hit * time_of_hit);
			
			margin_of_error = vertical_position - target_position.y - target_velocity.y * time_of_hit;
			
			if ( Mathf.Abs ( margin_of_error ) < 0.1f )
			{
				break;
			}
			else if ( iterations == 0 )
			{
				a2 -= flip * 3 * Mathf.Abs(margin_of_error);
			}
			
			if ( margin_of_error < 0.0f )
			{
				a2 -= flip * 0.5f;
			}
			else
			{
				a2 += flip * 0.5f;
			}
		}
		
		if ( Mathf.Abs ( margin_of_error ) > 1.0f )
		{
			return a2;
		}
		
		return a2;
	}
	
	void Update()
	{
		if ( shakeWithTurretBase )
		{
			// Adds the base's local offset to the starting position, so the cannon moves with a
			// shaking base.
			transform.localPosition = originalPos + turretBaseTransform.localPosition;
		}

		if ( _isOwnedByPlayer && _currentState != CannonState.DAMAGED && _blockHP && Gnomath.GetRoundedPercent( _blockHP.GetHealth(), _blockHP.GetFullHealth()) <= _breakAtHealthPercent )
		{
			_currentState = CannonState.DAMAGED;
		}

		// Range grows with height above the floor and is capped at the maximum. At height 5 with
		// scale 1 it is 12 + 5 = 17; at height 10 it is capped at 20.
		float targetFloorHeight = Mathf.Max( 0.0f, transform.parent.position.y - Globals._game.GetFloorHeight() );
		_activationRange = Mathf.Min( _maxActivationRange, _minActivationRange + targetFloorHeight * _activationRangeScale );


		// While DAMAGED, it only checks for recovery and returns, skipping targeting and the range
		// display.
		if ( _currentState == CannonState.DAMAGED )
		{
			if ( Gnomath.GetRoundedPercent( _blockHP.GetHealth(), _blockHP.GetFullHealth()) > _breakAtHealthPercent )
			{
				_currentState = CannonState.IDLE;
			}
			return;
		}
		else if ( _currentState == CannonState.ACQUIRING )
		{
			// With no rotation time it snaps to the angle. The elapsed-time check below then sets
			// FIRING once any time has passed.
			if ( _rotationTime <= 0.0f )
			{
				if ( turretBaseTransform )
				{
					transform.rotation = Quaternion.Euler( new Vector3 ( turretBaseTransform.rotation.x, turretBaseTransform.rotation.y, _intendedAngle ) );
				}
				else
				{
					transform.rotation = Quaternion.Euler( new Vector3 ( 0.0f, 0.0f, _intendedAngle ) );
				}
				_currentState = CannonState.IDLE;
			}
		
			float timeSinceAcquisitionStart = Time.time - _rotationStartTime;
			float timeToIntendedAngle = _rotationTime - timeSinceAcquisitionStart;
		
			//Make sure we're aren't over-rotating
			if ( timeToIntendedAngle < 0.0f )
			{
				if ( turretBaseTransform )
				{
					transform.rotation = Quaternion.Euler( new Vector3 ( turretBaseTransform.rotation.x, turretBaseTransform.rotation.y, _intendedAngle ) );
				}
				else
				{
					transform.rotation = Quaternion.Euler( new Vector3 ( 0.0f, 0.0f, _intendedAngle ) );
				}
				_currentState = CannonState.FIRING;
			}
			else
			{
				Quaternion currentRotation = transform.rotation;
				Vector3 currentAngles = currentRotation.eulerAngles;
				float angleRemaining = currentAngles.z - _intendedAngle;
				
				// Each frame covers deltaTime / timeLeft of the remaining gap. A 0.02 s frame with
				// 0.2 s left and 30 degrees remaining turns 3 degrees, in the direction given by
				// _acquireRotation.
				float interpolant = Gnomath.SafeDivide( Time.deltaTime, timeToIntendedAngle ) * -angleRemaining;
				
				if ( interpolant != double.NaN && _acquireRotation != double.NaN && _isOwnedByPlayer )
					transform.Rotate ( new Vector3 ( 0.0f, 0.0f, _acquireRotation * interpolant ) );
			}
		}
		else if ( _currentState == CannonState.IDLE )
		{
			// Destructible objects take priority; enemies are searched only when no destructible
			// is chosen.
			if ( _isOwnedByPlayer )
			{
				if ( Globals._game._destructibleObjects.Count > 0 )
					SelectBestTarget( Globals._game._destructibleObjects, 2147470075 );
				
				if ( _target == null )
					SelectBestTarget( _director._enemies, 2147470075 );
			}
			else
			{
                // Rebuilt on each IDLE frame. The id counted from 1 in enumeration order decides
                // whose _gameInfo is checked.
                List<Mover> targets = new List<Mover>();
                int playerID = 1;

                foreach (Player player in Globals._players.Values)
                {
                    if ( player._gameObject &&
                         Globals._players != null &&
                         Globals._players[playerID] != null && 
                         !Globals._players[playerID]._gameInfo._isDead)
                    {
                        targets.Add(player._mover);
                    }

                    playerID++;
                }
			
				SelectBestTarget( targets, 2147467771 );
				
				if ( !_target )
					SelectBestTarget( _director._blocks, 2147468027 );
			}
		}
		else if ( _currentState == CannonState.FIRING )
		{
			// An enemy turret fires only at a target on its facing side, but it still enters
			// COOLDOWN either way.
			if ( _isOwnedByPlayer )
			{	
				Fire();
			}
			else if ( _target )
			{
				if ( ( _facingDirection == 1.0f && _target.transform.position.x > transform.position.x ) ||
				     ( _facingDirection == -1.0f && _target.transform.position.x < transform.position.x ) )
				{
					Fire();
				}
				
			}
			_currentState = CannonState.COOLDOWN;
		}
		else if ( _currentState == CannonState.COOLDOWN )
		{
			// The wait shrinks with the multiplier: 0.5 s at ×2 becomes 0.25 s.
			_timeThroughCooldown += Time.deltaTime;
			
			if ( _timeThroughCooldown >= _cooldownTime / _attackRateMultiplier )
			{
				_timeThroughCooldown = 0.0f;
				_currentState = CannonState.IDLE;
			}
		}


		// After one full sweep of eight CheckRange calls, one per frame, the fade timer starts.
		if( _shouldDisplay )
		{
			// If player is upgrading, then show range.
			if (_upgradingPlayer != 0)
			{
				if (CheckRange())
				{
					_shouldDisplay = false;
					_drawRangeTime = Time.time;
				}
			}
			else
			{
				_shouldDisplay = false;
			}
		}

		// The display fades in over _rangeFadeTime, holds for _rangeDisplayTime, then fades out.
		// With defaults of 1, 1 and 1, opacity rises from 0 to 0.5 over the first second, holds
		// for one second, falls over the third and ends after 3 s.
		if (_drawRangeTime > 0.0f)
		{
			float opacity = _rangeMaxOpacity;
			
			// fade in
			if (Time.time < _drawRangeTime + _rangeFadeTime)
			{
				float multiplyer = (float)(Time.time - _drawRangeTime) / _rangeFadeTime;
				opacity = Mathf.Max(0.0f, opacity * multiplyer);
			}
			else if (Time.time > _drawRangeTime + _rangeFadeTime && Time.time < _drawRangeTime + _rangeDisplayTime + _rangeFadeTime)
			{
				
			}
			else // fade out
			{
				float multiplyer = (float)(Time.time - (_drawRangeTime + _rangeFadeTime + _rangeDisplayTime)) / _rangeFadeTime;
				opacity = Mathf.Max(0.0f, opacity * (1.0f - multiplyer));
			}

			for (int i = 0; i < NUM_DIRECTIONS; i++)
			{
				_uiObjects[i].gameObject.active = !_rangedBlocked[i];

				// Plane size follows the current activation range.
				_uiObjects[i].transform.localScale = (_activationRange * new Vector3(_pieTextureScale, _pieTextureScale, _pieTextureScale));

				if (Globals._players.ContainsKey(_upgradingPlayer))
				{
					_uiObjects[i].renderer.material.color = Globals._players[_upgradingPlayer]._color;
				}
				// Keeps the player's colour but replaces alpha with the computed opacity.
				_uiObjects[i].renderer.material.color = new Color(_uiObjects[i].renderer.material.color.r, _uiObjects[i].renderer.material.color.g, _uiObjects[i].renderer.material.color.b, opacity);
			}
			
			if (Time.time > _drawRangeTime + _rangeDisplayTime + 2.0f * _rangeFadeTime)
			{
				_drawRangeTime = 0.0f;
			}
		}
	}

	public void SetCannonAngle( float degrees )
	{
		// Wraps into 0–360: -30 becomes 330 and 370 becomes 10.
		_intendedAngle = degrees % 360.0f;
		if ( _intendedAngle < 0.0f )
			_intendedAngle += 360.0f;
		
		Quaternion test = Quaternion.Euler( transform.rotation.x, transform.rotation.y, degrees );
		float product = Quaternion.Dot( transform.rotation, test );

		// The sign of the quaternion dot product sets the turn direction used while ACQUIRING.
		_acquireRotation = product > 0.0f ? 1.0f : -1.0f;
		
		_currentState = CannonState.ACQUIRING;

		_rotationStartTime = Time.time;
	}
	
	public void Fire()
	{	
		// The shell speed is the _cannonSpeed from the last CalculateOptimalAngle. A player-owned
		// turret clears _target after firing, so the next IDLE frame picks a target afresh.
		GameObject shell = (GameObject)Instantiate(_shotType, transform.position, Quaternion.Euler(new Vector3(0,0,transform.rotation.z)));
		shell.transform.position = _shotSpawner.position;
		CannonBall projectile = shell.GetComponent<CannonBall>();
		projectile.SetDirection(transform.up);
		projectile.SetShooter(_upgradingPlayer, this);
		projectile._speed = _cannonSpeed;
		
		if ( _isOwnedByPlayer )
		{
			Globals.IgnoreCollisionsWithPlayers( shell.collider );
			projectile.SetFiredByEnemy( false );
		}
		else
		{
			projectile.SetFiredByEnemy( true );
		}
		
		projectile.SetAOEStatus( _doesAOE );
		projectile.SetMissileStatus( _shootsMissiles );
		projectile.SetTarget(_target);
		projectile.SetFireStatus(_shootsFire);
		
		Globals.CreateEffect( _turretFireEffect, shell.transform.position, Quaternion.Inverse(shell.transform.rotation) );
		if (_audioSource != null)
		{  //if we have audio, play turret shoot noise
			_audioSource.Play();
		}
		if ( _isOwnedByPlayer )
			_target = null;
	}

	public void SetCannonState( CannonState newState )
	{
		_currentState = newState;
	}

	void OnDrawGizmos ()
	{
	}

	/// <summary>
	/// Maps the index clockwise from up: 0 is up, 2 right, 4 down and 6 left, with the odd indices
	/// as normalized diagonals.
	/// </summary>
	private Vector3 IndexToDirection()
	{
		switch ( _currentRangeCheckIndex )
		{
			case 0:
				return Vector3.up;
			case 1:
				return ( Vector3.up + Vector3.right ).normalized;
			case 2:
				return Vector3.right;
			case 3:
				return ( Vector3.right + Vector3.down ).normalized;
			case 4:
				return Vector3.down;
			case 5:
				return ( Vector3.down + Vector3.left ).normalized;
			case 6:
				return Vector3.left;
			case 7:
				return ( Vector3.left + Vector3.up ).normalized;
			default:
				return Vector3.zero;
		}
	}

	private int _currentRangeCheckIndex = 0;
	/// <summary>
	/// Probes one direction per call, ignoring hits on the parent. It returns true on the call that
	/// completes the eighth direction and wraps the index to 0.
	/// </summary>
	private bool CheckRange()
	{
		Ray ray;
		ray = new Ray(transform.position, IndexToDirection());

		RaycastHit[] hits = Physics.RaycastAll(ray, _rangeCheckDistance, -1285);

		bool isBlocked = false;

		foreach ( RaycastHit hit in hits )
		{
			if ( hit.collider.gameObject == this.transform.parent.gameObject )
				continue;
			
			isBlocked = true;
			break;
		}

		_rangedBlocked[_currentRangeCheckIndex] = isBlocked;

		_currentRangeCheckIndex++;
		if (_currentRangeCheckIndex >= NUM_DIRECTIONS)
		{
			_currentRangeCheckIndex = 0;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Expected to be 1 or -1. At the default 0, enemy turrets skip no targets but never fire in
	/// FIRING.
	/// </summary>
	public void ChangeFacingDirection( float facingDirection )
	{
		_facingDirection = facingDirection;
	}

	private static GameObject _turretPlanePrefab;
	/// <summary>
	/// The prefab is loaded once and shared by every turret. Eight planes are parented to the
	/// turret's parent, each with texture TurretUI/i, starting fully transparent.
	/// </summary>
	private void SetupUIObjects()
	{
		if (_turretPlanePrefab == null)
		{
			_turretPlanePrefab = Resources.Load("TurretUI/TurretPlane", typeof(GameObject)) as GameObject;
		}
		for (int i = 0; i < NUM_DIRECTIONS; i++)
		{
			_uiObjects[i] = Instantiate(_turretPlanePrefab) as GameObject;
		
			_uiObjects[i].name = "TurretPlane" + i;
			_uiObjects[i].transform.parent = transform.parent.transform;
			_uiObjects[i].transform.localPosition = Vector3.zero;

			_uiObjects[i].renderer.material.mainTexture = Resources.Load("TurretUI/" + i) as Texture2D;
			_uiObjects[i].renderer.material.color = new Color(_uiObjects[i].renderer.material.color.r,_uiObjects[i].renderer.material.color.g,_uiObjects[i].renderer.material.color.b, 0.0f);
		}
	}
	
	private float _drawRangeTime = 0.0f;
	/// <summary>
	/// Restarts the sweep, so the range fades in again after eight more frames.
	/// </summary>
	public void DisplayRange()
	{
		_shouldDisplay = true;
		_drawRangeTime = 0.0f; // Dissabling distance check.
	}

	private float _activationRange = 0.0f;
	
    private float _facingDirection = 0.0f;

    bool _shouldDisplay = true;

}
