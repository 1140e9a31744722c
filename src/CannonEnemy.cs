/*
 * Runs a ground enemy that carries a turret, once per physics step. While the game is not paused,
 * timers advance first. When the base class flag allows, twelve short raycasts around the trigger
 * collider fill `_proximity`. InterpretProximityData turns those slots into movement, retreat,
 * target and jump flags, and DetermineState reads the flags to pick one State, whose branch sets
 * mover input or fires. A goal director picks which side it walks toward, and facing only flips
 * when the director grants a new goal. Damage first dazes it and hides the turret; zero health
 * while dazed turns it into a block.
 */
using UnityEngine;

public class CannonEnemy : Enemy 
{
	public enum State
	{
		IDLE,
		MOVING,
		TURNING,
		ATTACKING,
		RETREATING,
		DAZED
	}
	
	/// <summary>
	/// Slot layout: 0/1/11 are upward rays at top center, top right and top left. 5/6/7 are
	/// downward rays at bottom right, center and left. 2/3/4 and 10/9/8 are side rays to the right
	/// and left at the top, center and bottom edges. Both loops over this array hardcode 12 as the
	/// count.
	/// </summary>
	public GameObject[] _proximity = new GameObject[12];
	public float _attackDistance = 10;
	/// <summary>
	/// Compared against horizontal (x) distance to the closest player only, ignoring height.
	/// </summary>
	public float _retreatDistance = 5;
	/// <summary>
	/// Seconds between shots; `_currentAttackCooldown` counts up by deltaTime and is reset to 0
	/// only when a shot fires.
	/// </summary>
	public float _attackCooldown = 2;
	/// <summary>
	/// Fed to the mover only while airborne; grounded steps set mover gravity to 0.
	/// </summary>
	public float _gravity = 7;
	public Turret _turret;
	
	private PeonMover _mover;
	/// <summary>
	/// Maximum length of every proximity ray except the two outer downward ones, which are cast
	/// unbounded and compared against this afterwards.
	/// </summary>
	private float _proximityDistance = 1;
	private PeonTrigger _myTrigger;
	
	protected float _currentAttackCooldown;
	/// <summary>
	/// Horizontal distance under which the current goal counts as reached, triggering a turn.
	/// </summary>
	protected float _reachedGoalDistance = 5;
	protected CannonEnemyAnimationManager _animationManager;
	
	public bool _canMoveForward, _canMoveBack;
	public bool _beingClimbed;
	public bool _hasTarget;
	public bool _shouldRetreat;
	private bool _shouldJump;
	
	/// <summary>
	/// After a jump `_currentBounceDelay` drops to 0, so another jump can only be requested once it
	/// climbs back to 0.8 seconds.
	/// </summary>
	protected float _bounceDelay = .8f;
	protected float _currentBounceDelay;
	
	public bool DEBUG = true;
	
	public GameObject TARGET;
	
	/// <summary>
	/// Firing requires the turret's IntendedAngle to lie in [_minAngle, _maxAngle]; with the
	/// defaults, 30 is rejected and 90 passes.
	/// </summary>
	public float _minAngle = 45f;
	public float _maxAngle = 135f;
	
	/// <summary>
	/// Set every DetermineState call: true only when the state differs from the previous call's.
	/// </summary>
	public bool _stateJustChanged;
	/// <summary>
	/// While true, FixedUpdate skips DetermineState, the jump and every per-state action; this
	/// class only reads it.
	/// </summary>
	public bool _waitingForAnimation;
	
	public State _myState;
	
	void Start () 
	{
		base.Start();
		
		_director.AssignCloserGoal(this);
		
		// Direction is first aimed at the closer goal. TurnAround then flips it only if the
		// director grants a new goal, and the farther goal is assigned last.
		if(_optimalGoal == _director._rightTarget.gameObject)
		{
			_moveDirection = 1;
		}
		else if (_optimalGoal == _director._leftTarget.gameObject)
		{
			_moveDirection = -1;
		}
		else
		{
			Debug.LogError("Cannon enemy created without getting a goal set up properly.");
		}
		
		TurnAround();
		
		_director.AssignFartherGoal(this);
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		_mover = GetComponent<PeonMover>();
		
		if(!_turret) // If this was explicitly assigned through inspector, don't break it
		{
			_turret = GetComponentInChildren<Turret>();
		}
		// Every later method dereferences `_turret` without a check, so a turret must exist on
		// this object or a child.
		_turret.SetAttackRateMultiplier(1);
		_turret._rotationTime = 0;
		
		_myTrigger = GetComponentInChildren<PeonTrigger>();
		_animationManager = GetComponent<CannonEnemyAnimationManager>();
		
		// Copies `_speed` once; later changes to `_speed` do not reach the mover.
		_mover._velocityMultiplier = _speed;
		
		// Starts at the full delay so a jump can be requested on the very first step.
		_currentBounceDelay = _bounceDelay;
	}
	
	protected override void FixedUpdate () 
	{
		base.FixedUpdate();

		// When paused, input is zeroed and the turret hidden. The early return also skips the
		// grounding and gravity handling below.
		if(Globals._isGamePaused)
		{
			_mover.HorizontalInput = 0;
			_mover.VerticalInput = 0;

			_turret.gameObject.active = false;
			return;
		}

		_turret.gameObject.active = true;
		
		UpdateTimers();
		
		// When raycasting is skipped, the flags from the last raycast step are reused unchanged.
		if(_needToRaycast)
		{
			CheckProximity();
			InterpretProximityData();
		}
		
		if(_waitingForAnimation == false)
		{
			DetermineState();
			
			// `_shouldJump` is only recomputed in InterpretProximityData; zeroing the bounce delay
			// keeps it from requesting again for `_bounceDelay` seconds.
			if(_shouldJump)
			{
				_mover.Jump();
				_currentBounceDelay = 0;
			}
			
			// DAZED sets no input, so the mover keeps whatever horizontal input it last had.
			// TURNING calls TurnAround on every step the state persists.
			switch (_myState) 
			{
			case State.DAZED:
				break;
			case State.RETREATING:
				AttemptToRetreat();
				AttemptToFire();
				break;
			case State.ATTACKING:
				_mover.HorizontalInput = 0;
				AttemptToFire();
				break;
			case State.TURNING:
				TurnAround();
				break;
			case State.MOVING:
				_animationManager.PlayAnimation("move");
				_mover.HorizontalInput = MoveDirection;
				break;
			case State.IDLE:
				_mover.HorizontalInput = 0;
				_animationManager.PlayAnimation("idle");
				break;
			}
		}
		
		// Grounded: gravity is disabled and vertical velocity halted so the body rests on the
		// surface. Airborne: both Unity gravity and the mover's own gravity apply, and mover
		// updates stop.
		if(_mover.isGrounded)
		{
			rigidbody.useGravity = false;
			_mover._gravity = 0;
			_mover.HaltVerticalVelocity();
			_mover._shouldUpdate = true;
		}
		else
		{
			rigidbody.useGravity = true;
			_mover._gravity = _gravity;
			_mover._shouldUpdate = false;		
		}
		
		if(InSpawner || _cachedWall) // Always let the daze objects keep goin!
		{
			// I know I should do this in another place, but I don't want to remember it if I need to change it later
			_mover.HorizontalInput = MoveDirection;
			
			_animationManager.StartInvincibilityFrames();
		}
		else if(_myState != State.DAZED)
		{
			_turret.gameObject.active = true;
			_animationManager.StopInvincibilityFrames();
		}
		
		// Turret visibility is settled last by the daze state alone, overriding the earlier
		// assignments in this method.
		if(_myState == State.DAZED)
		{
			_turret.gameObject.active = false;
		}
		else
		{
			_turret.gameObject.active = true;
		}
		
		// Runs after all input was set, so a climbed enemy stays still regardless of state.
		if(_beingClimbed)
		{
			_mover.HaltVelocity();
		}
	}
	
	
	
	/// <summary>
	/// Each ray starts on the trigger collider's bounds, inset by 0.3 toward the body so it does
	/// not start inside the surface being probed. Slots are cleared first, so a slot with no hit
	/// this step reads null.
	/// </summary>
	protected void CheckProximity()
	{
		// Clear Proximity Values
		for(int i = 0; i < 12; i++)
		{
			_proximity[i] = null;
		}
		
		// Send a raycast as far as it needs to go and use the layermask to filter out things that aren't walls
		RaycastHit hit;
		float smallAmount = .3f;
		Vector3 rayStart;
		
		Ray myRay = new Ray();

		// One fixed layer mask shared by every ray; hits on layers it excludes are never reported.
		int layermask = 2147474427;
		
		// Bottom Left
		rayStart.x = _myTrigger.collider.bounds.min.x;
		rayStart.y = _myTrigger.collider.bounds.min.y + smallAmount;
		rayStart.z = _myTrigger.collider.bounds.center.z;
		myRay.origin = rayStart;
		// This direction is reused by the next two rays until it is changed for the top rays.
		myRay.direction = -transform.up;
		Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance,Globals.sBlue);
		
		
		if(Physics.Raycast(myRay, out hit, Mathf.Infinity, layermask))
		{
			// A hit within range that is not a KillVolume fills slot 7. Otherwise, when walking
			// left, a KillVolume at any depth asks the director for a new goal before stepping
			// off. For example, a KillVolume 20 units below the left edge while MoveDirection is
			// -1 triggers AssignNewGoal.
			if(hit.distance <= _proximityDistance && (!hit.collider.gameObject.GetComponent<KillVolume>()))
			{
				Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance, Globals.sRed);
				_proximity[7] = hit.collider.gameObject;
			}
			else if (MoveDirection == -1 && _myState == State.MOVING && hit.collider.gameObject.GetComponent<KillVolume>())
			{
				Debug.DrawRay(myRay.origin, myRay.direction * hit.distance, Color.black);
				_director.AssignNewGoal(this);
			}
		}
		
		// Bottom Center
		rayStart.x = _myTrigger.collider.bounds.center.x;
		rayStart.y = _myTrigger.collider.bounds.min.y + smallAmount;
		rayStart.z = _myTrigger.collider.bounds.center.z;
		myRay.origin = rayStart;
		Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance,Globals.sBlue);
		
		if(Physics.Raycast(myRay, out hit, _proximityDistance, layermask))
		{
			Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance, Globals.sRed);
			_proximity[6] = hit.collider.gameObject;
		}
		
		// Bottom Right
		rayStart.x = _myTrigger.collider.bounds.max.x;
		rayStart.y = _myTrigger.collider.bounds.min.y + smallAmount;
		rayStart.z = _myTrigger.collider.bounds.center.z;
		myRay.origin = rayStart;
		Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance,Globals.sBlue);
		
		// Unlimited like the left side, so a KillVolume far below is seen too.
		if(Physics.Raycast(myRay, out hit, Mathf.Infinity, layermask))
		{
			if(hit.distance <= _proximityDistance && (!hit.collider.gameObject.GetComponent<KillVolume>()))
			{
				Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance, Globals.sRed);
				_proximity[5] = hit.collider.gameObject;
			}
			else if (MoveDirection == 1 && _myState == State.MOVING && hit.collider.gameObject.GetComponent<KillVolume>())
			{
				Debug.DrawRay(myRay.origin, myRay.direction * hit.distance, Color.black);
				_director.AssignNewGoal(this);
			}
		}

		// Top Left
		rayStart.x = _myTrigger.collider.bounds.min.x;
		rayStart.y = _myTrigger.collider.bounds.max.y - smallAmount;
		rayStart.z = _myTrigger.collider.bounds.center.z;
		myRay.origin = rayStart;
		
		// The three top rays point upward; the side rays below switch to transform.right and then
		// -transform.right.
		myRay.direction = transform.up;
		Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance,Globals.sBlue);
		if(Physics.Raycast(myRay, out hit, _proximityDistance, layermask))
		{
			Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance, Globals.sRed);
			_proximity[11] = hit.collider.gameObject;
		}
		
		// Top Center
		rayStart.x = _myTrigger.collider.bounds.center.x;
		rayStart.y = _myTrigger.collider.bounds.max.y - smallAmount;
		rayStart.z = _myTrigger.collider.bounds.center.z;
		myRay.origin = rayStart;
		Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance,Globals.sBlue);
		
		if(Physics.Raycast(myRay, out hit, _proximityDistance, layermask))
		{
			Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance, Globals.sRed);
			_proximity[0] = hit.collider.gameObject;
		}

		// Top Right
		rayStart.x = _myTrigger.collider.bounds.max.x;
		rayStart.y = _myTrigger.collider.bounds.max.y - smallAmount;
		rayStart.z = _myTrigger.collider.bounds.center.z;
		myRay.origin = rayStart;
		Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance,Globals.sBlue);
		
		if(Physics.Raycast(myRay, out hit, _proximityDistance, layermask))
		{
			Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance, Globals.sRed);
			_proximity[1] = hit.collider.gameObject;
		}
		
		// Middle Right
		rayStart.x = _myTrigger.collider.bounds.max.x - smallAmount;
		rayStart.y = _myTrigger.collider.bounds.max.y;
		rayStart.z = _myTrigger.collider.bounds.center.z;
		myRay.origin = rayStart;
		myRay.direction = transform.right;
		Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance,Globals.sBlue);
		
		if(Physics.Raycast(myRay, out hit, _proximityDistance, layermask))
		{
			Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance, Globals.sRed);
			_proximity[2] = hit.collider.gameObject;
		}
		
		// Center Right
		rayStart.x = _myTrigger.collider.bounds.max.x - smallAmount;
		rayStart.y = _myTrigger.collider.bounds.center.y;
		rayStart.z = _myTrigger.collider.bounds.center.z;
		myRay.origin = rayStart;
		Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance,Globals.sBlue);
		
		if(Physics.Raycast(myRay, out hit, _proximityDistance, layermask))
		{
			Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance, Globals.sRed);
			_proximity[3] = hit.collider.gameObject;
		}

		// Bottom Right
		rayStart.x = _myTrigger.collider.bounds.max.x - smallAmount;
		rayStart.y = _myTrigger.collider.bounds.min.y ;
		rayStart.z = _myTrigger.collider.bounds.center.z;
		myRay.origin = rayStart;
		Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance,Globals.sBlue);
		
		if(Physics.Raycast(myRay, out hit, _proximityDistance, layermask))
		{
			Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance, Globals.sRed);
			_proximity[4] = hit.collider.gameObject;
		}

		// Middle Left
		rayStart.x = _myTrigger.collider.bounds.min.x + smallAmount;  
		rayStart.y = _myTrigger.collider.bounds.max.y;
		rayStart.z = _myTrigger.collider.bounds.center.z;
		myRay.origin = rayStart;
		myRay.direction = -transform.right;
		Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance,Globals.sBlue);
		if(Physics.Raycast(myRay, out hit, _proximityDistance, layermask))
		{
			Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance, Globals.sRed);
			_proximity[10] = hit.collider.gameObject;
		}
		
		// Center Left
		rayStart.x = _myTrigger.collider.bounds.min.x + smallAmount;
		rayStart.y = _myTrigger.collider.bounds.center.y;
		rayStart.z = _myTrigger.collider.bounds.center.z;
		myRay.origin = rayStart;
		Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance,Globals.sBlue);
		
		if(Physics.Raycast(myRay, out hit, _proximityDistance, layermask))
		{
			Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance, Globals.sRed);
			_proximity[9] = hit.collider.gameObject;
		}

		// Bottom Left
		rayStart.x = _myTrigger.collider.bounds.min.x + smallAmount;
		rayStart.y = _myTrigger.collider.bounds.min.y;
		rayStart.z = _myTrigger.collider.bounds.center.z;
		myRay.origin = rayStart;
		Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance,Globals.sBlue);
		
		if(Physics.Raycast(myRay, out hit, _proximityDistance, layermask))
		{
			Debug.DrawRay(myRay.origin, myRay.direction * _proximityDistance, Globals.sRed);
			_proximity[8] = hit.collider.gameObject;
		}
		
		// Check to see if these proximity objects are children of anything else
		for(int i = 0; i < 12; i++)
		{
			if(_proximity[i] == null)
				continue;
			
			if(_proximity[i].gameObject.name == "DeathTrigger")
			{
				_proximity[i] = null;
				continue;
			}
			
			AIGetParent possibleParent = _proximity[i].gameObject.GetComponent<AIGetParent>();
			if(possibleParent != null)
			{
				// The substituted parent skips the remaining filters in this loop.
				_proximity[i] = possibleParent._parent;
			}
			else if(_proximity[i].gameObject.GetComponent<PlayerCarryTrigger>() != null)
			{
				_proximity[i] = null;
				continue;
			}
			else if (_proximity[i].gameObject.GetComponent<PeonBarrier>() != null)
			{
				_proximity[i] = null;
			}
			else
			{
				BlockingVolume bv = _proximity[i].gameObject.GetComponent<BlockingVolume>();
				if(bv != null && bv._collideWithEnemies == false)
				{	// Buzzards should be able to fly over volumes that prevent them from walking
					_proximity[i] = null;
					continue;
				}
				else if(_proximity[i].GetComponent<HitPoints>() && _proximity[i].GetComponent<HitPoints>().GetHealth() <= 0)
				{	// Don't pay attention to dead things
					_proximity[i] = null;
					continue;
				}
				else if(_proximity[i].GetComponent<PeonTrigger>() == _myTrigger)
				{
					_proximity[i] = null;
					continue;
				}
				else
				{
					Peon peon = _proximity[i].GetComponent<Peon>();
					if(peon != null)
					{
						// Maps a peon's body and its trigger to the same object, so later checks
						// see one kind of hit.
						_proximity[i] = peon._myTrigger.gameObject;
					}
				}
			}
		}
	}
	
	protected void InterpretProximityData()
	{
		int forward, forwardUp, forwardDown, backward, backwardUp, backwardDown;

		
		// Maps the side slots to facing: moving right (1) treats slots 2/3/4 as ahead and 8/9/10
		// as behind, and any other value swaps them.
		if(_moveDirection == 1)
		{
			forward = 2;
			forwardUp = 3;
			forwardDown = 4;
			backward = 10;
			backwardUp = 9;
			backwardDown = 8;
		}
		else
		{
			forward = 10;
			forwardUp = 9;
			forwardDown = 8;
			backward = 2;
			backwardUp = 3;
			backwardDown = 4;
		}
		OneWayWall oww, owwup, owwdown;
		// A one-way wall is only cached while none is cached already. A forward slot is cleared
		// and cached when its OneWayWall lists this object as passing.
		if(_cachedWall == null)
		{
			if(_proximity[forward])
			{
				oww = _proximity[forward].GetComponent<OneWayWall>();
				if(oww && oww._passingObjects.Contains(gameObject))
				{
					_proximity[forward] = null;
					_canMoveForward = true;
					_cachedWall = oww;
				}
			}
			
			if(_proximity[forwardUp])
			{
				owwup = _proximity[forwardUp].GetComponent<OneWayWall>();
				if(owwup && owwup._passingObjects.Contains(gameObject))
				{
					_proximity[forwardUp] = null;
					_canMoveForward = true;
					_cachedWall = owwup;
				}
			}
			
			if(_proximity[forwardDown])
			{
				owwdown = _proximity[forwardDown].GetComponent<OneWayWall>();
				if(owwdown && owwdown._passingObjects.Contains(gameObject))
				{
					_proximity[forwardDown] = null;
					_canMoveForward = true;
					_cachedWall = owwdown;
				}
			}
		}
		
		_beingClimbed = _myTrigger.IsBeingClimbed;
		
		// Being climbed blocks movement both ways regardless of the rays.
		if(_beingClimbed == false)
		{
			if(_proximity[forward] == null 
				&& _proximity[forwardUp] == null
				&& _proximity[forwardDown] == null)
			{
				_canMoveForward = true;
			}
			else
			{
				_canMoveForward = false;
			}
			
			// Inside a spawner the enemy can never move backward.
			if(_proximity[backward] == null 
				&& _proximity[backwardUp] == null
				&& _proximity[backwardDown] == null
				&& !_inSpawner)
			{
				_canMoveBack = true;
			}
			else
			{
				_canMoveBack = false;
			}
		}
		else
		{
			_canMoveForward = false;
			_canMoveBack = false;
		}
		
		// The turret owns target selection; a target is ignored while in a spawner.
		if(_turret.Target != null && !_inSpawner)
		{
			_hasTarget = true;
		}
		else
		{
			_hasTarget = false;
		}
		
		PlayerMovement myPlayer = GetClosestPlayer();
		
		
		if(myPlayer != null)
		{
			Vector3 myPosition = transform.position;
			// Example: enemy at x=10 and a player at x=13 gives distance 3, which is within 5, so
			// it retreats. A player at x=16 gives 6, so it does not.
			float distance = Mathf.Abs(myPosition.x - myPlayer.transform.position.x);
			if(distance <= _retreatDistance && !_inSpawner)
			{
				_shouldRetreat = true;
			}
			else
			{
				_shouldRetreat = false;
			}
		}
		else
		{
			_shouldRetreat = false;
		}
		
		// The cache is dropped once the wall no longer lists this object. While it stays cached,
		// the enemy is forced forward with no target, retreat or backing up.
		if(_cachedWall != null)
		{
			if(_cachedWall._passingObjects.Contains(gameObject) == false)
			{
				_cachedWall = null;
			}
			else
			{
				_hasTarget = false;
				_shouldRetreat = false;
				_canMoveBack = false;
				_canMoveForward = true;
			}
		}
		
		// Reset each call, so a jump is requested only while a downward ray (slots 5 to 7) rests
		// on a player, peon, peon trigger or another cannon enemy and the bounce delay has
		// elapsed.
		_shouldJump = false;
		
		if(_currentBounceDelay >= _bounceDelay)
		{
			for(int i = 5; i < 8; i++)
			{
				if(_proximity[i])
				{
					if(_proximity[i].GetComponent<PlayerMovement>() || _proximity[i].GetComponent<Peon>() || _proximity[i].GetComponent<PeonTrigger>() || _proximity[i].GetComponent<CannonEnemy>())
					{
						_shouldJump = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Priority order: DAZED sticks until ExitDaze, then RETREATING, ATTACKING, and finally turn,
	/// move or idle. Example: blocked ahead, free behind and not in a spawner gives TURNING. In a
	/// spawner it never turns; it moves if free ahead, otherwise idles.
	/// </summary>
	protected void DetermineState()
	{
		State prevState = _myState;
		if(_myState == State.DAZED)
		{
			// Already set
			_myState = State.DAZED;
		}
		else if(_shouldRetreat)
		{
			_myState = State.RETREATING;
		}
		else if(_hasTarget)
		{
			_myState = State.ATTACKING;
		}
		else if((_canMoveForward == false && _canMoveBack == true) || HasReachedGoalNode())
		{
			if(_inSpawner == false)
			{
				_myState = State.TURNING;
			}
			else if(_canMoveForward == true)
			{
				_myState = State.MOVING;
			}
			else
			{
				_myState = State.IDLE;
			}
		}
		else if(_canMoveForward)
		{
			_myState = State.MOVING;
		}
		else
		{
			_myState = State.IDLE;
		}
		
		if(_myState == prevState)
		{
			_stateJustChanged = false;
		}
		else
		{
			_stateJustChanged = true;
		}
	}
	
	public override void TakeDamageFromPlayer (int damage, GameObject player, bool affectsIfDazed, bool attackPlayerBack, Turret turret)
	{
		base.TakeDamageFromPlayer (damage, player, affectsIfDazed, attackPlayerBack, turret);
		// Plays the hit reaction after the base class has applied the damage.
		_animationManager.GetHit();
	}
	
	public override void OnDeath ()
	{
		base.OnDeath ();
		// Makes anything climbing this enemy fall when it dies.
		_myTrigger.TellClimberToFall();
	}
	
	public override void UpdateDazedCount(int playerNumber)
	{
		// Adds 1 to both the general and the turret-enemy counters for that player.
		Globals.IncrementStats(Stats.pgplayerenemiesdazed, 1, playerNumber);
		Globals.IncrementStats(Stats.pgturretemysdazed, 1, playerNumber);
	}
	
	public override void UpdateUnconsciousCount(int playerNumber)
	{
		// Adds 1 to both the general and the turret-enemy counters for that player.
		Globals.IncrementStats(Stats.pgenemieskilled, 1, playerNumber);
		Globals.IncrementStats(Stats.pgturretemyskilled, 1, playerNumber);
	}
	
	protected PlayerMovement GetClosestPlayer()
	{
		PlayerMovement closestPlayer = null;
		foreach (Player p in Globals._players.Values) 
		{
			if(p != null && p._gameObject != null && p._gameObject.GetComponentInChildren<PlayerMovement>())
			{
				PlayerMovement pm = p._gameObject.GetComponentInChildren<PlayerMovement>();
				if(closestPlayer == null)
				{
					closestPlayer = pm;
				}
				else
				{
					Vector3 myPosition = transform.position;
					if(Mathf.Abs(myPosition.x - pm.transform.position.x) < Mathf.Abs(transform.position.x - closestPlayer.transform.position.x))
					{
						closestPlayer = pm;
					}
				}
			}
		}
		return closestPlayer;
	}
	
	protected bool HasReachedGoalNode()
	{
		if(_optimalGoal)
		{
			Vector3 goalPosition = _optimalGoal.transform.position;
			if(Mathf.Abs(goalPosition.x - transform.position.x) < _reachedGoalDistance)
			{
				return true;
			}
		}
		return false;
	}
	
	public void AttemptToRetreat()
	{
		if(_canMoveBack)
		{
			// Backs away opposite to facing without flipping facing or the turret, so the cannon
			// keeps pointing at the threat side.
			_mover._desiredHorizontalVelocity = -MoveDirection;
		}
		else
		{
			_mover.HaltHorizontalVelocity();
		}
		
		if(_turret.Target != null)
		{
		}
	}
	
	public void SelectTarget()
	{

	}
	
	public void AimAtTarget()
	{
		if(_turret.Target != null)
		{
			// Aim Cannon
			Vector3 cannonRotation = new Vector3(0,0,_turret.IntendedAngle * MoveDirection);
			_turret.transform.rotation = Quaternion.Euler(cannonRotation);
		}
	}
	
	public void AttemptToFire()
	{
		// Fires only with a target, an elapsed cooldown and an angle inside the allowed window.
		// Otherwise the cooldown keeps accumulating.
		if(_turret.Target != null && _currentAttackCooldown >= _attackCooldown && _turret.IntendedAngle <= _maxAngle && _turret.IntendedAngle >= _minAngle)
		{
			_turret.Fire();
			_currentAttackCooldown = 0;
		}
	}
	
	public void TurnAround()
	{
		// Facing flips only when the director grants a new goal; the flip is then passed to the
		// animation and the turret.
		if(_director.AssignNewGoal(this))
		{
			_moveDirection = _moveDirection * -1;
			
			_animationManager.TurnAround();
			// The _moveDirection has been changed above by flipping the sign
			if(_moveDirection == 1)
			{
				_turret.ChangeFacingDirection(_moveDirection);
			}
			else
			{
				_turret.ChangeFacingDirection(_moveDirection);
			}
		}
	}
	
	public void UpdateTimers()
	{
		// Grows without bound; AttemptToFire compares it with `>=`, so a long wait still allows
		// just one shot.
		_currentAttackCooldown += Time.deltaTime;
		
		// The daze timer only runs while below its maximum. Crossing it calls ExitDaze once;
		// OnDaze resets it to 0 to start a new count.
		if(_currentDazeTimer < _maxDazeTimer)
		{
			_currentDazeTimer += Time.deltaTime;
			if(_currentDazeTimer >= _maxDazeTimer)
			{
				ExitDaze();
			}
		}
		
		if(_currentBounceDelay < _bounceDelay)
		{
			_currentBounceDelay += Time.deltaTime;
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		
	}
	void OnTriggerExit(Collider other)
	{
		
	}
	
	protected override void ExitDaze ()
	{
		// Leaves the daze state to IDLE, shows the turret again, and copies the turret's current
		// target into TARGET.
		base.ExitDaze ();
		_turret.gameObject.active = true;
		TARGET = _turret.Target;
		_myState = State.IDLE; // Should be some sort of returning state but that's weird and I don't have time to make such a state unique.
		GetComponent<Hookshotable>().myCanBeHitBy = Hookshotable.CanBeHitBy.NO_HOOKSHOTS;
	}
	protected override	void OnDaze	(int extraXP)
	{
		// DAZED holds until UpdateTimers calls ExitDaze. The dazed enemy becomes grabbable by
		// upgraded hookshots, and ExitDaze sets it back to NO_HOOKSHOTS.
		base.OnDaze(extraXP);
		
		_myState = State.DAZED;
		_isDazed = true;
		_currentDazeTimer  = 0;
		_turret.gameObject.active = false;
		GetComponent<Hookshotable>().myCanBeHitBy = Hookshotable.CanBeHitBy.UPGRADED_GRAB_ENEMIES;
	}
	
	public override	void OnZeroHealth()
	{
		base.OnZeroHealth();
		// The first zero health only dazes (with 0 extra XP); reaching zero health again while
		// dazed kills the enemy and creates a block.
		if(_myState == State.DAZED)
		{
			KillEnemyAndCreateBlock();
		}
		else
		{
			OnDaze(0); // 0 is extraXP
		}
		
	}
	
}
