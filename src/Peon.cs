/*
 * Drives a ground enemy that walks along x toward a director-assigned goal, climbs over other
 * peons, bounces off players beneath it and melee-attacks players, turrets and blocks. Each
 * physics step FixedUpdate ticks the timers. When a scan is pending it runs three steps in order.
 * CheckProximity fills the twelve-slot _proximity ring with rays cast from this peon's trigger
 * bounds. InterpretProximityData turns those hits into the _canFall, _canMove, crouch and jump
 * flags. DetermineState then picks the next State. The rest of FixedUpdate acts on that state.
 * Peons coordinate climbs through each other's PeonTrigger: AttemptToClimb registers with the
 * target trigger, and the peon being climbed releases its waiting climber through
 * GrantClimbingClearance.
 */
using UnityEngine;


public class Peon : Enemy
{


	/// <summary>
	/// The climbing family is PREPARING_TO_CLIMB, CLIMBING, STUCK_CLIMBING, STARTING_SCUTTLE and
	/// CLIMBING_SCUTTLE. DetermineState resolves these states in their own branch. All but
	/// PREPARING_TO_CLIMB also make FixedUpdate freeze the body and make it kinematic.
	/// </summary>
	public enum State {MOVING, PREPARING_TO_CLIMB, CLIMBING, STUCK_CLIMBING, STARTING_SCUTTLE, CLIMBING_SCUTTLE, FALLING, STARTING_ATTACK, ATTACKING, STOMPING, DAZED, IDLE}
	protected float _currentGravity;
	public float _climbSpeed = 1f;	
	private EnemyAttackTriggerVolume _attackTrigger;
	/// <summary>
	/// Counts up in UpdateTimers. A swing needs it at or above _attackDelay, and
	/// ResetCurrentAttackDelay gives it a random head start.
	/// </summary>
	public float _currentAttackDelay = 0f;
	/// <summary>
	/// Upper bound of the random head start ResetCurrentAttackDelay puts into _currentAttackDelay.
	/// A head start that leaves less than 0.65 s of wait is discarded.
	/// </summary>
	public float _randomizedAttackDelay;
	public int _damageAmount = 20;
	public int _damageFromJump = 5;
	public int _damageToPlayerFromJump = 5;
	public float _gravity = 9.8f;
	public float _attackDelay = 1f;
	/// <summary>
	/// These two values and _damageAmount are passed to the attack trigger volume's Activate each
	/// time a swing starts.
	/// </summary>
	public float attackAnimStartDamageTime = 0.3f;
	public float attackAnimStopDamageTime = 0.5f;
	private float _maxInitialAttackDelay;
	private float _currentInitialAttackDelay;
	public bool _nextAttackIsQuickAttack = false;
	/// <summary>
	/// Compared against Random.Range(0f, 1f), so this is a 0 to 1 fraction rather than a percent.
	/// At the default of 1, every roll passes.
	/// </summary>
	public float _percentageChanceOfQuickAttack = 1f;
	/// <summary>
	/// Starts equal to its maximum, so the first STUCK_CLIMBING episode lets go on its first step.
	/// Later episodes start from 0 and wait the full 0.5 s.
	/// </summary>
	private float _currentReleaseClimbingTime = 0.5f;
	private float _maxReleaseClimbingTime = 0.5f;
	/// <summary>
	/// Zeroed by StunDefend and counted back up in UpdateTimers. Until it reaches _stunDefendDelay,
	/// FixedUpdate skips the PREPARING_TO_CLIMB, MOVING and ATTACKING actions. Start fills it, so a
	/// new peon is not stunned.
	/// </summary>
	private float _currentStunDefendDelay = 0f;
	public float _stunDefendDelay = 2f;
	/// <summary>
	/// Compared with x distance only. Beyond it, a player goal is replaced by a director target.
	/// Within it, the give-up timer is restarted.
	/// </summary>
	public float _stopAttackingPlayerDistance = 5f;
	public float _giveUpAttackingPlayerTime = 1f;
	public float _maxMeleeInvincibility = 0f;
	protected float _curMeleeInvincibility;
	/// <summary>
	/// Block speed at which a collision kills this peon outright. Slower non-floor blocks deal
	/// damage scaled by their speed divided by this value.
	/// </summary>
	public float _blockKillVelocityThreshhold = 3f;
	public float _deflectionForce = 200f;
	protected float _currentGiveUpAttackingPlayerTime = 0f;
	/// <summary>
	/// This peon's own climbable trigger. Proximity hits on a peon body are swapped for that peon's
	/// trigger object. Climbing moves this trigger above the body, and daze, hits and falls snap it
	/// back to localPosition zero.
	/// </summary>
	public PeonTrigger _myTrigger;
	
	protected PeonAnimationManager _animationManager;
	/// <summary>
	/// The other peon's trigger that this peon is climbing or preparing to climb. It is claimed
	/// through BeingClimbed and released through DoneClimbing.
	/// </summary>
	public PeonTrigger _climbTarget;
	/// <summary>
	/// Chosen by PickMeleeTarget from the side slots. ATTACKING only swings while this object still
	/// sits in some proximity slot.
	/// </summary>
	protected GameObject _meleeTarget = null;
	
	protected float	_currentTimeSinceLastRaycast;
	protected float	_proximityDistance = 1f;
	/// <summary>
	/// With this default, the elapsed-time branch in UpdateTimers is practically unreachable. Scans
	/// come from explicit requests, and a DAZED peon requests one every step.
	/// </summary>
	protected float _maxTimeTilRaycast = 999999f;
	
	/// <summary>
	/// When the optimal goal is a PeonTargetPoint closer than this on x, FixedUpdate picks a
	/// director target again.
	/// </summary>
	protected float _turnAroundFromTargetPointDistance = 2f;
	
	/// <summary>
	/// A nonzero count makes this peon crouch and keeps it from starting a climb of its own. Other
	/// code writes it through NumThingsClimbingMe.
	/// </summary>
	protected int _numThingsClimbingMe = 0;
	public bool _isClimbing = false;
	
	protected PeonMover _mover;
	protected EnemyHitEffects _effects;
	
	protected bool _canFall = true;
	protected bool _canMove = true;
	/// <summary>
	/// Set by InterpretProximityData when a player is under a bottom ray. FixedUpdate consumes it
	/// once.
	/// </summary>
	protected bool _needToJump;
	
	protected PlayerMovement _playerBounceTarget;
	protected float _currentPlayerBounceDelay = 0f;
	protected float _playerBounceDelay = 0.8f;
		
	/// <summary>
	/// While true, FixedUpdate skips the jump, every state action and goal reselection, and
	/// AttemptToClimb ignores new targets. OnDaze clears it.
	/// </summary>
	public bool _waitingForAnimation = false;
	public bool _isCrouching = false;
	/// <summary>
	/// The peon queued to climb onto this one. GrantClimbingClearance writes into that peon's
	/// _climbingClearance.
	/// </summary>
	public Peon _waitingForClimbingClearance;
	/// <summary>
	/// Written by the peon being climbed. PREPARING_TO_CLIMB advances to CLIMBING only while this
	/// is true and the animation reports it is ready.
	/// </summary>
	public bool _climbingClearance = false;
	
	/// <summary>
	/// Blocks both the climb search and the MOVING state in DetermineState.
	/// </summary>
	public bool _dontMove = false;
	public bool _shouldActOnGamePaused = false;
	
	public bool DEBUG = false;
	
	/// <summary>
	/// Slots run clockwise around _myTrigger's bounds like a clock face. 0 is top centre, 1 top
	/// max-x, and 2, 3, 4 the max-x side from top to bottom. 5 is bottom max-x, 6 bottom centre and
	/// 7 bottom min-x. 8, 9, 10 are the min-x side from bottom to top, and 11 is top min-x. Every
	/// scan clears and refills all twelve.
	/// </summary>
	public GameObject[] _proximity = new GameObject[12];
	
	public State _myState;
	private State _oldState;
	
	/// <summary>
	/// Starts true and is recomputed each step. It is true only when this step's decision changed
	/// _myState. It gates one-shot actions such as raising the trigger, the hop-fall animation and
	/// the start of a scuttle.
	/// </summary>
	private bool _justChangedState = true;
	
	private AudioSource _audioSource;
	
	/////////////////
	/////GETTERS/////
	/////////////////
	
	public float CurrentAttackDelay { get { return _currentAttackDelay;} set { _currentAttackDelay = value;} }
	public float CurrentInitialAttackDelay { get { return _currentInitialAttackDelay;} set { _currentInitialAttackDelay = value;} }
	public float CurMeleeInvincibility { get { return _curMeleeInvincibility;} set { _curMeleeInvincibility = value;} }
	
	public Peon ClimbTarget
	{
		get
		{
			// Resolves the trigger's _parent to its Peon. Returns null when there is no target or
			// the target has no parent.
			if (_climbTarget != null && _climbTarget._parent != null) return _climbTarget._parent.GetComponent<Peon>();
			else return null;
		}
	}
	
	/// <summary>
	/// Knocks this peon off its climb. It becomes FALLING with gravity allowed and movement
	/// disabled, the target is forgotten, and the trigger returns to the body.
	/// </summary>
	public void ClimbTargetIsDead()
	{
		_myState = State.FALLING;
		_canFall = true;
		_canMove = false;
		_isClimbing = false;
		_climbTarget = null;
		_animationManager.GotHitWhileClimbing();			
		_myTrigger.transform.localPosition = new Vector3();
	}
	
	public int NumThingsClimbingMe {get{return _numThingsClimbingMe;} set{_numThingsClimbingMe = value;}}

	public bool WaitingForAnimation {set{_waitingForAnimation = value;}}
	
	public bool IsCrouching
	{
		get
		{
			return _isCrouching;
		}
		set
		{
			_isCrouching = value;
		}
	}
	
	public Peon WaitingForClimbingClearance {set{_waitingForClimbingClearance = value;}}

	/////////////
	///METHODS///
	/////////////
	
	protected override void Awake()
	{
		base.Awake();
		_mover = GetComponent<PeonMover>();
		_animationManager = GetComponent<PeonAnimationManager>();
		// The animation manager gets its back-reference here, before any FixedUpdate runs.
		_animationManager.MyPeon = this;
		_audioSource = GetComponent<AudioSource>();
	}
	
	protected void Start ()
	{
		base.Start();
		_attackTrigger = GetComponentInChildren<EnemyAttackTriggerVolume>();
		_attackTrigger.SetPeon(this);
		_effects = GetComponentInChildren<EnemyHitEffects>();
		// Falls back to the game's global director when none was assigned.
		if (_director == null) _director = Globals._game.Director;

		if (_director)
		{
			Vector3 leftTargetPos = _director._leftTarget.transform.position;
			
			// Heads for whichever director target is farther away on x. Example: at x=2 with left
			// at 0 and right at 10, 2 < 8, so the peon moves right toward the right target. A tie
			// chooses the left target.
			if (Mathf.Abs(leftTargetPos.x - transform.position.x) < Mathf.Abs(_director._rightTarget.transform.position.x - transform.position.x))
			{
				_moveDirection = 1;
				_optimalGoal = _director._rightTarget.gameObject;
			}
			else
			{
				_moveDirection = -1;
				_optimalGoal = _director._leftTarget.gameObject;
			}
		}
		if (_effects == null) Debug.Log("No EnemyHitEffects component found in children");
			
		_currentGiveUpAttackingPlayerTime = _giveUpAttackingPlayerTime;
		_currentStunDefendDelay = _stunDefendDelay;
		_currentGoal = _optimalGoal;
		// The peon stays IDLE until a scan's DetermineState picks another state.
		_myState = State.IDLE;

		Animation peonAnimation = GetComponentInChildren<Animation>();
		if (peonAnimation == null) Debug.Log("anim == null in " + gameObject.name);
		_animationManager.MyAnimation = peonAnimation;
	}
	
	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		
		// Input is cleared before the pause check so a paused peon keeps no stale input. Only the
		// MOVING action below sets HorizontalInput again.
		_mover.HorizontalInput = 0f;
		_mover.VerticalInput = 0f;
		
		if (Globals._isGamePaused && !_shouldActOnGamePaused) return;
			
		UpdateTimers();
		
		// In these climbing states the body is stopped and made kinematic, because climbing moves
		// it by setting positions directly.
		if (_myState == State.CLIMBING_SCUTTLE || _myState == State.CLIMBING || _myState == State.STUCK_CLIMBING || _myState == State.STARTING_SCUTTLE)
		{
			_mover.HaltVelocity();
			rigidbody.isKinematic = true;
		}
		else
		{
			rigidbody.isKinematic = false;
			// Faces the current goal on x. With no goal it defaults to the right.
			if (_currentGoal)
			{
				if (_currentGoal.transform.position.x < transform.position.x) 
				{
					_moveDirection = -1;
				}
				else
				{
					_moveDirection = 1;
				}
			}
			else _moveDirection = 1;
		}
		
		// A DAZED peon keeps its last facing. Otherwise the model's parent turns to +90 or -90
		// degrees around y to match _moveDirection.
		if (_myState != State.DAZED)
		{
			if (_moveDirection == 1)
			{
				_model.transform.parent.transform.localRotation = Quaternion.Euler(new Vector3(0,90,0));
			}
			else if (_moveDirection == -1)
			{
				_model.transform.parent.transform.localRotation = Quaternion.Euler(new Vector3(0,-90,0));
			}
		}
		
		// _oldState is captured before the scan, so _justChangedState reflects only changes made
		// by this step's decision.
		_oldState = _myState;

		// The order matters. InterpretProximityData reads the fresh slots and sets _canFall,
		// _canMove and _isClimbing, which DetermineState relies on. It can also end a daze, after
		// which DetermineState runs in the same step.
		if (_needToRaycast)
		{
			CheckProximity();
			_needToRaycast = false;
			InterpretProximityData();
			if (_myState != State.DAZED) DetermineState();
		}
		
		if (_myState == _oldState)
		{
			_justChangedState = false;
		}
		else
		{
			_justChangedState = true;
		}
		
		// Clearance is withdrawn every step. Only the crouching IDLE and ATTACKING branches below
		// grant it again, so a waiting climber proceeds only while this peon crouches.
		GrantClimbingClearance(false);
		
		// A peon whose object is named PeonIdle is forced back to IDLE every step unless it is
		// dazed.
		if (name == "PeonIdle" && _myState != State.DAZED) 
		{
			_myState = State.IDLE;
			Globals.StopSound(_audioSource);
		}
		
		if (!_waitingForAnimation)
		{
			// If we just left climbing state, reset the animation components position so they don't get offset.
			if (_oldState == State.CLIMBING_SCUTTLE)
			{
				_animationManager.MyAnimation.transform.localPosition = Vector3.zero;
			}
			
			// A bounce costs this peon _damageFromJump and deals _damageToPlayerFromJump through
			// the PlayerControls on the player's parent. Zeroing _currentPlayerBounceDelay makes
			// the next bounce wait _playerBounceDelay.
			if (_needToJump)
			{
				if (DEBUG) _model.renderer.material.color = new Color(0,0,1,0);
				
				_hitPoints.TakeDamage(_damageFromJump);
				
				if (_playerBounceTarget && _playerBounceTarget.transform.parent && _playerBounceTarget.transform.parent.GetComponent<PlayerControls>())
				{
					_playerBounceTarget.transform.parent.GetComponent<PlayerControls>().MonsterAttack(_damageToPlayerFromJump, transform.position, this);
				}
				else Debug.LogError("Peon " + name + " at position " + transform.position + " bounced off a player without knowing who the player was.");
				
				if (_justChangedState)
				{
					_animationManager.PlayHopFallAnimationNow();
				}
				_mover.Jump();
				_needToJump = false;
				_currentGoal = _optimalGoal;
				_currentPlayerBounceDelay = 0;
			}
			
			// These if statements have the animations play here in FixedUpdate, but there are more if statements to determine what which state the Peon wants to be running.
			// These if statements are all sorted out, so the highest if statements have the highest priority
			if (_canFall)
			{
				// Falling overrides every state action: rigidbody gravity takes over and the mover
				// stops updating. When the peon is supported, the mover runs with zero gravity
				// instead.
				_animationManager.PlayAnimation("fall");
				rigidbody.useGravity = true;
				_mover._gravity = _gravity;
				_mover._shouldUpdate = false;
			}
			else
			{
				_mover._shouldUpdate = true;
				rigidbody.useGravity = false;
				_mover._gravity = 0;
				// Walking toward the climb start waits for the stun delay and needs the peon to be
				// free to move. The start-point move is triggered only once, on entry.
				if (_myState == State.PREPARING_TO_CLIMB && _canMove && _currentStunDefendDelay >= _stunDefendDelay)
				{
					if (DEBUG) _model.renderer.material.color = new Color(.5f,.5f,0,0);
					
					if (_justChangedState)
					{
						_animationManager.MoveToClimbStartPoint();
					}
				}
				else if (_myState == State.CLIMBING)
				{
					if (DEBUG) _model.renderer.material.color = new Color(1,1,0,0);
				
					_mover.HaltHorizontalVelocity();
				
					// _isClimbing was computed from the state before this decision. On the first
					// CLIMBING step it is therefore false, and the climb starts from the ground.
					if (!_isClimbing)
					{
						if (_animationManager)
						{
							_animationManager.ClimbFromGroundToPeon();
						}
					
						if (_justChangedState)
						{
							// The trigger is raised by its own height plus 0.1 to mark the next
							// spot. Example: a trigger 1 unit tall moves up 1.1.
							_myTrigger.transform.Translate(0, _myTrigger.collider.bounds.size.y + 0.1f, 0);
						}
					}
					else
					{
						// Each later step moves the body up into the trigger once that spot is
						// free. The animation's world position is kept so the model does not pop,
						// then the trigger is raised again.
						if (_myTrigger.SafeToTeleportInto && _animationManager)
						{
							Vector3 animationPosition = _animationManager.MyAnimation.transform.position;
							transform.position = _myTrigger.transform.position;
							_myTrigger.transform.localPosition = new Vector3();
							_animationManager.MyAnimation.transform.position = animationPosition;
							_animationManager.ClimbToNextClimbingPoint();
							_myTrigger.transform.Translate(0, _myTrigger.collider.bounds.size.y + 0.1f, 0);
						}
					}
				}
				else if (_myState == State.STUCK_CLIMBING)
				{
					// After _maxReleaseClimbingTime of being stuck, the peon releases its target,
					// falls and asks the director for a new goal.
					_currentReleaseClimbingTime += Time.deltaTime;
					if (_currentReleaseClimbingTime >= _maxReleaseClimbingTime)
					{
						_currentReleaseClimbingTime = 0f;
						if (_climbTarget)
						{
							_climbTarget.DoneClimbing(this);
						}
						_isClimbing = false;
						_myState = State.FALLING;
						_myTrigger.transform.localPosition = new Vector3();
						_animationManager.PlayAnimation("fall");
						_director.AssignNewGoal(this);
					}
				}
				else if (_myState == State.MOVING && _canMove && _currentStunDefendDelay >= _stunDefendDelay)
				{
					if (DEBUG) _model.renderer.material.color = new Color(1,1,1,0);
				
					if (_animationManager)
					{
						_animationManager.PlayAnimation("run");
					}
					
					// HorizontalInput becomes -1 or 1, matching the facing chosen above.
					_mover.HorizontalInput = _moveDirection;
				}
				else if (_myState == State.CLIMBING_SCUTTLE)
				{
					if (DEBUG) _model.renderer.material.color = new Color(0,1,0,0);
				
					// The scuttle animation starts only on the step the state was entered.
					if (_justChangedState && _animationManager) 
					{
						_animationManager.ScuttleOnTop();
					}
				} 
				else if (_myState == State.ATTACKING && _currentStunDefendDelay >= _stunDefendDelay)
				{
					_mover.HaltVelocity();
					
					if (DEBUG) _model.renderer.material.color = new Color(1,0,0,0);
				
					// Check to see if the attack i trying to play is actually valid
					if (_currentInitialAttackDelay >= _maxInitialAttackDelay && _currentAttackDelay >= _attackDelay)
					{
						// A swing needs the melee target to still be in one of the twelve slots
						// from the last scan, and no attack animation already running.
						bool canAttack = false;
					
						// Check all of our directional raycast targets
						RaycastNextFrame();
						for (int i=0; i < 12; i++)
						{
							if (_proximity[i] == _meleeTarget)
							{
								canAttack = true;
							}
						}
					
						if (_animationManager._isAttacking)
						{
							canAttack = false;
						}
					
						// Attack or stop attacking if the attack is invalid
						if (canAttack)
						{
							// A standing swing withdraws clearance. A crouching swing grants it,
							// so a climber queued on this peon can proceed mid-fight.
							if (!IsCrouching)
							{
								GrantClimbingClearance(false);
								if (_animationManager) 
								{
									_animationManager.PlayAnimation("hit");
								}
							}
							else
							{
								GrantClimbingClearance(true);
								if (_animationManager) _animationManager.PlayAnimation("crouch_hit");
							}
						
							// Opens the damage window and restarts the cooldown.
							// ResetCurrentAttackDelay may give the next swing a head start.
							_attackTrigger.Activate(_damageAmount, attackAnimStartDamageTime, attackAnimStopDamageTime);
							ResetCurrentAttackDelay();
						}
						else if (!IsCrouching)
						{
							GrantClimbingClearance(false);
							if (_animationManager) _animationManager.PlayAnimation("idle");
						}
						else
						{
							GrantClimbingClearance(true);
							if (_animationManager) _animationManager.PlayAnimation("crouch");
						}
					
						if (name == "PeonTest") Debug.Log (name + " wants to attack " + _meleeTarget.name + " and canattack is " + canAttack);
					}
				}
				else if (_myState == State.IDLE)
				{
					if (DEBUG) _model.renderer.material.color = new Color(.5f,.5f,.5f,0);
				
					// An idle peon crouches whenever something climbs it or it cannot move, and
					// only then grants clearance to its waiting climber.
					if (!_isCrouching)
					{
						GrantClimbingClearance(false);
						if (_animationManager) _animationManager.PlayAnimation("idle");
					}
					else
					{
						GrantClimbingClearance(true);
						if (_animationManager) _animationManager.PlayAnimation("crouch");
					}
				}
				else if (_myState == State.DAZED)
				{
					if (DEBUG) _model.renderer.material.color = new Color(1,0,1,0);
				}
				else
				{
					// States with no branch here, such as FALLING or STARTING_SCUTTLE, and actions
					// blocked by _canMove or the stun delay, do nothing this step.
					if (_currentStunDefendDelay < _stunDefendDelay && DEBUG) _model.renderer.material.color = new Color(0,1,1,0);
				}
			}
			
			// A peon that cannot move loses horizontal velocity even while falling.
			if (!_canMove)
			{
				if (DEBUG) _model.renderer.material.color = new Color(0,0,0,0);
			
				_mover.HaltHorizontalVelocity();
			}

			// Picks the director's left or right target by current facing in four cases. There is
			// no optimal goal; a PeonTargetPoint goal is within
			// _turnAroundFromTargetPointDistance; or the current or optimal goal is a player
			// farther than _stopAttackingPlayerDistance. The null test comes first, so later
			// operands never read a null _optimalGoal.
			if (_optimalGoal == null || (_optimalGoal.GetComponent<PeonTargetPoint>() && Mathf.Abs(_optimalGoal.transform.position.x - transform.position.x) < _turnAroundFromTargetPointDistance) || (_currentGoal != null && _currentGoal.GetComponent<PlayerMovement>() && Mathf.Abs(_currentGoal.transform.position.x - transform.position.x) > _stopAttackingPlayerDistance) || (_optimalGoal.GetComponent<PlayerMovement>() && Mathf.Abs(_optimalGoal.transform.position.x - transform.position.x) > _stopAttackingPlayerDistance))
			{
				if (_director)
				{
					if (MoveDirection == 1)
					{
						_optimalGoal = _director._rightTarget.gameObject;
					}
					else
					{
						_optimalGoal = _director._leftTarget.gameObject;
					}
				}
				_currentGoal = _optimalGoal;
			}
		}
		
		if (_currentGoal != _optimalGoal)
		{
			// A side goal such as a melee target is dropped once it shows up above or below the
			// peon, in slots 11, 0, 1, 5, 6 or 7.
			if (_currentGoal == _proximity[11] || _currentGoal == _proximity[0] || _currentGoal == _proximity[1] || _currentGoal == _proximity[5] || _currentGoal == _proximity[6] || _currentGoal == _proximity[7])
			{
				_currentGoal = _optimalGoal;
				_meleeTarget = null;
			}
		}
		
		if (_currentGoal)
		{
			// While the goal is within _stopAttackingPlayerDistance on x, the give-up timer keeps
			// restarting.
			if (Mathf.Abs(_currentGoal.transform.position.x - transform.position.x) < _stopAttackingPlayerDistance)
			{
				_currentGiveUpAttackingPlayerTime = _giveUpAttackingPlayerTime;
			}
		}
		if (_currentGoal == null)
		{
			_currentGoal = _optimalGoal;
		}
		
		// Invincibility frames last exactly as long as the peon is inside a spawner.
		if (InSpawner)
		{
			_animationManager.StartInvincibilityFrames();
		}
		else
		{
			_animationManager.StopInvincibilityFrames();
		}
	}
	
	/// <summary>
	/// Casts twelve short rays from inside _myTrigger's world bounds and stores the first object
	/// each one hits. A cleanup pass then filters and normalises the hits. The slots feed
	/// InterpretProximityData, DetermineState, PickMeleeTarget and the attack check.
	/// </summary>
	protected void CheckProximity()
	{
		for (int i=0; i < 12; i++)
		{
			_proximity[i] = null;
		}
		RaycastHit hitInfo;
		// Ray origins are inset 0.3 inside the bounds. Down rays start 0.3 above the bottom, up
		// rays 0.3 below the top, and side rays 0.3 in from the edge. With _proximityDistance at
		// 1, each ray reaches about 0.7 past the bounds.
		float proximityRaycastDistance = 0.3f;
		Vector3 rayPosition;
		Ray ray = new Ray();
		// Clears the bits for layers 2, 10, 13 and 31, so every other layer can be hit.
		int mask = ~((1<<2) | (1<<10) | (1<<13) | (1<<31));
		Vector3 position = _myTrigger.collider.bounds.center;
		
		rayPosition.x = _myTrigger.collider.bounds.min.x;
		rayPosition.y = _myTrigger.collider.bounds.min.y + proximityRaycastDistance;
		rayPosition.z = position.z;
		ray.origin = rayPosition;
		ray.direction = -transform.up;
		Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.blue);
		// The bottom rays at the edges have no length limit, so they can see a KillVolume far
		// below. They store a hit only within _proximityDistance. A KillVolume below the leading
		// edge while moving left asks the director for a new goal, which makes the peon turn back
		// at a drop.
		if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, mask))
		{
			if (hitInfo.distance <= _proximityDistance && !hitInfo.collider.gameObject.GetComponent<KillVolume>())
			{
				Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.red);
				_proximity[7] = hitInfo.collider.gameObject;
			}
			else if (MoveDirection == -1 && _myState == State.MOVING && hitInfo.collider.gameObject.GetComponent<KillVolume>())
			{
				Debug.DrawRay(ray.origin, ray.direction * hitInfo.distance, Color.black);
				_director.AssignNewGoal(this);
			}
		}
		// Slot 6 is limited to _proximityDistance and does not react to KillVolumes.
		rayPosition.x = position.x;
		rayPosition.y = _myTrigger.collider.bounds.min.y + proximityRaycastDistance;
		rayPosition.z = position.z;
		ray.origin = rayPosition;
		ray.direction = -transform.up;
		Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.blue);
		if (Physics.Raycast(ray, out hitInfo, _proximityDistance, mask))
		{
			Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.red);
			_proximity[6] = hitInfo.collider.gameObject;
		}
		rayPosition.x = _myTrigger.collider.bounds.max.x;
		rayPosition.y = _myTrigger.collider.bounds.min.y + proximityRaycastDistance;
		rayPosition.z = position.z;
		ray.origin = rayPosition;
		ray.direction = -transform.up;
		Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.blue);
		// Unlimited like the bottom-left ray, so a KillVolume far below turns the peon back
		// moving right too.
		if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, mask))
		{
			if (hitInfo.distance <= _proximityDistance && !hitInfo.collider.gameObject.GetComponent<KillVolume>())
			{
				Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.red);
				_proximity[5] = hitInfo.collider.gameObject;
			}
			else if (MoveDirection == 1 && _myState == State.MOVING && hitInfo.collider.gameObject.GetComponent<KillVolume>())
			{
				Debug.DrawRay(ray.origin, ray.direction * hitInfo.distance, Color.black);
				_director.AssignNewGoal(this);
			}
		}
		// Slots 11, 0 and 1 cast upward from the min-x corner, centre and max-x corner. They drive
		// squish detection and the dropping of goals overhead.
		rayPosition.x = _myTrigger.collider.bounds.min.x;
		rayPosition.y = _myTrigger.collider.bounds.max.y - proximityRaycastDistance;
		rayPosition.z = position.z;
		ray.origin = rayPosition;
		ray.direction = transform.up;
		Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.blue);
		if (Physics.Raycast(ray, out hitInfo, _proximityDistance, mask))
		{
			Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.red);
			_proximity[11] = hitInfo.collider.gameObject;
		}
		rayPosition.x = position.x;
		rayPosition.y = _myTrigger.collider.bounds.max.y - proximityRaycastDistance;
		rayPosition.z = position.z;
		ray.origin = rayPosition;
		ray.direction = transform.up;
		Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.blue);
		if (Physics.Raycast(ray, out hitInfo, _proximityDistance, mask))
		{
			Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.red);
			_proximity[0] = hitInfo.collider.gameObject;
		}
		rayPosition.x = _myTrigger.collider.bounds.max.x;
		rayPosition.y = _myTrigger.collider.bounds.max.y - proximityRaycastDistance;
		rayPosition.z = position.z;
		ray.origin = rayPosition;
		ray.direction = transform.up;
		Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.blue);
		if (Physics.Raycast(ray, out hitInfo, _proximityDistance, mask))
		{
			Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.red);
			_proximity[1] = hitInfo.collider.gameObject;
		}
		// Slots 2, 3 and 4 cast along transform.right from 0.3 inside the max-x edge, at top,
		// centre and bottom height.
		rayPosition.x = _myTrigger.collider.bounds.max.x - proximityRaycastDistance;
		rayPosition.y = _myTrigger.collider.bounds.max.y;
		rayPosition.z = position.z;
		ray.origin = rayPosition;
		ray.direction = transform.right;
		Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.blue);
		if (Physics.Raycast(ray, out hitInfo, _proximityDistance, mask))
		{
			Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.red);
			_proximity[2] = hitInfo.collider.gameObject;
		}
		rayPosition.x = _myTrigger.collider.bounds.max.x - proximityRaycastDistance;
		rayPosition.y = position.y;
		rayPosition.z = position.z;
		ray.origin = rayPosition;
		ray.direction = transform.right;
		Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.blue);
		if (Physics.Raycast(ray, out hitInfo, _proximityDistance, mask))
		{
			Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.red);
			_proximity[3] = hitInfo.collider.gameObject;
		}
		rayPosition.x = _myTrigger.collider.bounds.max.x - proximityRaycastDistance;
		rayPosition.y = _myTrigger.collider.bounds.min.y;
		rayPosition.z = position.z;
		ray.origin = rayPosition;
		ray.direction = transform.right;
		Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.blue);
		if (Physics.Raycast(ray, out hitInfo, _proximityDistance, mask))
		{
			Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.red);
			_proximity[4] = hitInfo.collider.gameObject;
		}
		// Slots 10, 9 and 8 mirror slots 2, 3 and 4 on the min-x side, along -transform.right.
		rayPosition.x = _myTrigger.collider.bounds.min.x + proximityRaycastDistance;
		rayPosition.y = _myTrigger.collider.bounds.max.y;
		rayPosition.z = position.z;
		ray.origin = rayPosition;
		ray.direction = -transform.right;
		Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.blue);
		if (Physics.Raycast(ray, out hitInfo, _proximityDistance, mask))
		{
			Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.red);
			_proximity[10] = hitInfo.collider.gameObject;
		}
		rayPosition.x = _myTrigger.collider.bounds.min.x + proximityRaycastDistance;
		rayPosition.y = position.y;
		rayPosition.z = position.z;
		ray.origin = rayPosition;
		ray.direction = -transform.right;
		Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.blue);
		if (Physics.Raycast(ray, out hitInfo, _proximityDistance, mask))
		{
			Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.red);
			_proximity[9] = hitInfo.collider.gameObject;
		}
		rayPosition.x = _myTrigger.collider.bounds.min.x + proximityRaycastDistance;
		rayPosition.y = _myTrigger.collider.bounds.min.y;
		rayPosition.z = _myTrigger.collider.bounds.center.z;
		ray.origin = rayPosition;
		ray.direction = -transform.right;
		Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.blue);
		if (Physics.Raycast(ray, out hitInfo, _proximityDistance, mask))
		{
			Debug.DrawRay(ray.origin, ray.direction * _proximityDistance, Color.red);
			_proximity[8] = hitInfo.collider.gameObject;
		}
		
		// to remove non-blocking volumes and invalid targets
		for (int i=0; i < 12; i++)
		{
			if (_proximity[i] == null)
			{
				continue;
			}
			// Only the first matching rule runs for each slot, so an object substituted through
			// AIGetParent is not tested against the rules after it.
			if (_proximity[i].gameObject.name == "DeathTrigger")
			{
				_proximity[i] = null;
			}
			else if (_proximity[i].gameObject.GetComponent<AIGetParent>() != null)
			{
				_proximity[i] = _proximity[i].gameObject.GetComponent<AIGetParent>()._parent;
			}
			else if (_proximity[i].gameObject.GetComponent<PlayerCarryTrigger>() != null)
			{
				_proximity[i]= null;
			}
			else if (_proximity[i].gameObject.GetComponent<PeonBarrier>() != null)
			{				
				_proximity[i]= null;
			}
			else if (_proximity[i].gameObject.GetComponent<BlockingVolume>() != null && !_proximity[i].gameObject.GetComponent<BlockingVolume>()._collideWithEnemies)
			{
				_proximity[i] = null;
			}
			else if (_proximity[i].GetComponent<HitPoints>() && _proximity[i].GetComponent<HitPoints>().GetHealth() <= 0) {
				_proximity[i] = null;
			}
			else if (_proximity[i].GetComponent<PeonTrigger>() == _myTrigger)
			{
				_proximity[i] = null;
			}
			else if (_proximity[i].transform.parent && _proximity[i].transform.parent.GetComponent<PlayerKillableControls>() && _proximity[i].transform.parent.GetComponent<PlayerKillableControls>().playerStatus == PlayerKillableControls.PlayerStatus.DEAD)
			{
				_proximity[i] = null;
			}
			else
			{
				// Any other peon's body is replaced by its trigger object, and this peon's own
				// body is removed. Climb, scuttle and squish checks compare slots against trigger
				// objects.
				Peon peon = _proximity[i].GetComponent<Peon>();			
				
				if (peon == this)
				{
					peon = null;
					_proximity[i] = null;
				}
				else if(peon != null)
				{
					_proximity[i] = peon._myTrigger.gameObject;
				}
			}
		}
	}
	
	/// <summary>
	/// Turns the fresh slots into flags and side effects. It decides whether the peon can fall or
	/// move and whether it crouches or keeps its climb target. It also decides whether to end a
	/// daze, bounce off a player, pass a one-way wall or ask for a new goal. Front slots depend on
	/// facing: 2, 3, 4 when moving right and 10, 9, 8 when moving left, in top, middle, bottom
	/// order.
	/// </summary>
	protected void InterpretProximityData()
	{
		// These are slighty different now that Peons can turn around
		int climbingPointToLookAt1;
		int climbingPointToLookAt2;
		int climbingPointToLookAt3;
		if (_moveDirection == 1)
		{
			climbingPointToLookAt1 = 2;
			climbingPointToLookAt2 = 3;
			climbingPointToLookAt3 = 4;
		}
		else
		{
			climbingPointToLookAt1 = 10;
			climbingPointToLookAt2 = 9;
			climbingPointToLookAt3 = 8;
		}
		
		// To find out if we can fall
		if (_proximity[5] != null && _proximity[5].GetComponent<PeonTrigger>() || (_proximity[6] != null && _proximity[6].GetComponent<PeonTrigger>() || (_proximity[7] != null && _proximity[7].GetComponent<PeonTrigger>() || _mover.isGrounded)))
		{
			_canFall = false;
		}
		else
		{
			_canFall = true;
		}
		
		// Any climbing state counts as supported and marks the peon as climbing this step.
		if (_myState == State.CLIMBING || _myState == State.STUCK_CLIMBING || _myState == State.CLIMBING_SCUTTLE || _myState == State.STARTING_SCUTTLE)
		{
			_isClimbing = true; // This bool is used to tell whether or not we were climbing at any point that frame
			_canFall = false;
		}
		else
		{
			_isClimbing = false;
		}
		
		// to find out if we're being squished
		if (_proximity[11] != null && _proximity[11].GetComponent<PeonTrigger>() && _proximity[0] != null && _proximity[0].GetComponent<PeonTrigger>()  ||	/* PeonTriggers above left and above */
			_proximity[1] != null && _proximity[1].GetComponent<PeonTrigger>() && _proximity[0] != null && _proximity[0].GetComponent<PeonTrigger>()  ||	/* PeonTriggers above right and above */
			_proximity[11] != null && _proximity[11].GetComponent<Peon>() && _proximity[11].GetComponent<Peon>()._myState  == State.MOVING            ||	/* Moving Peon above left */
			_proximity[0] != null && _proximity[0].GetComponent<Peon>() && _proximity[0].GetComponent<Peon>()._myState == State.MOVING               ||	/* Moving Peon above */
			_proximity[1] != null && _proximity[1].GetComponent<Peon>() && _proximity[1].GetComponent<Peon>()._myState == State.MOVING               ||	/* Moving Peon above right */
			_proximity[11] != null && _proximity[11].GetComponent<PeonTrigger>() && _proximity[11].GetComponent<PeonTrigger>()._parent.GetComponent<Peon>() && _proximity[11].GetComponent<PeonTrigger>()._parent.GetComponent<Peon>()._myState == State.MOVING  ||	/* Moving PeonTrigger above left */
			_proximity[0] != null && _proximity[0].GetComponent<PeonTrigger>() && _proximity[0].GetComponent<PeonTrigger>()._parent.GetComponent<Peon>() && _proximity[0].GetComponent<PeonTrigger>()._parent.GetComponent<Peon>()._myState == State.MOVING ||	/* Moving PeonTrigger above */
			_proximity[1] != null && _proximity[1].GetComponent<PeonTrigger>() && _proximity[1].GetComponent<PeonTrigger>()._parent.GetComponent<Peon>() && _proximity[1].GetComponent<PeonTrigger>()._parent.GetComponent<Peon>()._myState == State.MOVING)				/* Moving PeonTrigger above right */	
		{
			_canMove = false;
			if (_climbTarget)
			{
				_climbTarget.DoneClimbing(this);
				_climbTarget = null;
				_currentGoal = _optimalGoal;
			}
		}
		else
		{
			_canMove = true;
		}
		
		// Crouches when carrying climbers or squished. The IDLE and ATTACKING actions use this to
		// choose crouch animations and to grant clearance.
		if (_numThingsClimbingMe > 0 || !_canMove)
		{
			IsCrouching = true;
		}
		else
		{
			IsCrouching = false;
		}
		
		// Releases the target once the peon is neither climbing nor preparing and the target is in
		// no bottom slot, so it no longer stands on it. GetComponentInChildren also searches the
		// object itself, so this is normally the target trigger's own object.
		if (_climbTarget != null && !_isClimbing && _myState != State.PREPARING_TO_CLIMB && _proximity[5] != _climbTarget.GetComponentInChildren<PeonTrigger>().gameObject && _proximity[6] != _climbTarget.GetComponentInChildren<PeonTrigger>().gameObject && _proximity[7] != _climbTarget.GetComponentInChildren<PeonTrigger>().gameObject)
		{
			_climbTarget.DoneClimbing(this);
			_climbTarget = null;
			_currentGoal = _optimalGoal;
		}
		
		if (_myState == State.DAZED)
		{
			if (_currentDazeTimer >= _maxDazeTimer)
			{
				ExitDaze();
			}
		}
		
		// Every bottom slot is checked, but the leading edge wins the choice of bounce target:
		// slot 5 when facing right, slot 7 when facing left.
		if (_currentPlayerBounceDelay >= _playerBounceDelay)
		{
			if (_proximity[5] && _proximity[5].GetComponent<PlayerMovement>() || (_proximity[6] && _proximity[6].GetComponent<PlayerMovement>()) || _proximity[7] && _proximity[7].GetComponent<PlayerMovement>())
			{
				if (!_isClimbing)
				{
					_needToJump = true;
					if (MoveDirection == 1)
					{
						if (_proximity[5] && _proximity[5].GetComponent<PlayerMovement>()) _playerBounceTarget = _proximity[5].GetComponent<PlayerMovement>();
						else if (_proximity[6] && _proximity[6].GetComponent<PlayerMovement>()) _playerBounceTarget = _proximity[6].GetComponent<PlayerMovement>();
						else if (_proximity[7] && _proximity[7].GetComponent<PlayerMovement>()) _playerBounceTarget = _proximity[7].GetComponent<PlayerMovement>();
					}
					else
					{
						if (_proximity[7] && _proximity[7].GetComponent<PlayerMovement>()) _playerBounceTarget = _proximity[7].GetComponent<PlayerMovement>();
						else if (_proximity[6] && _proximity[6].GetComponent<PlayerMovement>()) _playerBounceTarget = _proximity[6].GetComponent<PlayerMovement>();
						else if (_proximity[5] && _proximity[5].GetComponent<PlayerMovement>()) _playerBounceTarget = _proximity[5].GetComponent<PlayerMovement>();
					}
				}
			}
		}
		
		// A one-way wall that lists this peon as passing is erased from the front slots. Movement
		// is allowed again, and the wall is cached so DetermineState skips the climb search until
		// the peon is through.
		if (_proximity[climbingPointToLookAt1] != null)
		{
			OneWayWall oneWayWall = _proximity[climbingPointToLookAt1].GetComponent<OneWayWall>();
			if(oneWayWall != null && oneWayWall._passingObjects.Contains(gameObject))
			{
				_proximity[climbingPointToLookAt1] = null;
				_canMove = true;
				_cachedWall = oneWayWall;
			}
		}
		
		if (_proximity[climbingPointToLookAt2] != null)
		{
			OneWayWall oneWayWall = _proximity[climbingPointToLookAt2].GetComponent<OneWayWall>();
			if(oneWayWall != null && oneWayWall._passingObjects.Contains(gameObject))
			{
				_proximity[climbingPointToLookAt2] = null;
				_canMove = true;
				_cachedWall = oneWayWall;
			}
		}
		
		if (_proximity[climbingPointToLookAt3] != null)
		{
			OneWayWall oneWayWall = _proximity[climbingPointToLookAt3].GetComponent<OneWayWall>();
			if(oneWayWall != null && oneWayWall._passingObjects.Contains(gameObject))
			{
				_proximity[climbingPointToLookAt3] = null;
				_canMove = true;
				_cachedWall = oneWayWall;
			}
		}
		
		// If ShouldTurn accepts any front slot, the director assigns a new goal.
		if (ShouldTurn(_proximity[climbingPointToLookAt1]) || ShouldTurn(_proximity[climbingPointToLookAt2]) || ShouldTurn(_proximity[climbingPointToLookAt3]))
		{
			_director.AssignNewGoal(this);
		}
	}
	
	/// <summary>
	/// Chooses the next state from the slots. The climbing family is resolved first and always
	/// returns. Otherwise it tries to start a climb, then looks for a melee target, and finally
	/// settles on MOVING or IDLE.
	/// </summary>
	protected virtual void DetermineState()
	{
		// The cached wall is forgotten once it no longer lists this peon as passing.
		if (_cachedWall && !_cachedWall._passingObjects.Contains(gameObject)) _cachedWall = null;
		
		// These are slighty different now that Peons can turn around
		int climbingPointToLookAt1;
		int climbingPointToLookAt2;
		int climbingPointToLookAt3;
		if (_moveDirection == 1)
		{
			climbingPointToLookAt1 = 2;
			climbingPointToLookAt2 = 3;
			climbingPointToLookAt3 = 4;
		}
		else
		{
			climbingPointToLookAt1 = 10;
			climbingPointToLookAt2 = 9;
			climbingPointToLookAt3 = 8;
		}
	
		if (_myState == State.CLIMBING || _myState == State.CLIMBING_SCUTTLE || _myState == State.STUCK_CLIMBING || _myState == State.PREPARING_TO_CLIMB || _myState == State.STARTING_SCUTTLE)
		{
			RaycastNextFrame();
			// Losing the climb target in any climbing state drops the peon to FALLING.
			if (_climbTarget == null)
			{
				_myState = State.FALLING;
				return;
			}
			if (_myState == State.PREPARING_TO_CLIMB)
			{
				// Moves into CLIMBING only after the climbed peon grants clearance and the start
				// animation is ready.
				if(_climbingClearance == true && _animationManager.IsReadyToStartClimb)
				{
					_myState = State.CLIMBING;

					foreach (Player p in Globals._players.Values)
					{
						// Restore collisions between this enemy and the player
						Physics.IgnoreCollision(p._gameObject.GetComponentInChildren<PlayerMovement>().collider, collider, false);
					}
					return;
				}
				else if (_proximity[climbingPointToLookAt1] && _proximity[climbingPointToLookAt1].GetComponent<PeonTrigger>() && _proximity[climbingPointToLookAt1].GetComponent<PeonTrigger>() != _climbTarget ||
					 (_proximity[climbingPointToLookAt2] && _proximity[climbingPointToLookAt2].GetComponent<PeonTrigger>() && _proximity[climbingPointToLookAt2].GetComponent<PeonTrigger>() != _climbTarget ||
					  (_proximity[climbingPointToLookAt3] && _proximity[climbingPointToLookAt3].GetComponent<PeonTrigger>() && _proximity[climbingPointToLookAt3].GetComponent<PeonTrigger>() != _climbTarget)))
				{
					// When a different trigger shows up ahead, the middle probe is preferred, then
					// the top, then the bottom; only a point with another peon's trigger is
					// climbed.
					if (_proximity[climbingPointToLookAt2] && _proximity[climbingPointToLookAt2].GetComponent<PeonTrigger>())
					{
						AttemptToClimb(_proximity[climbingPointToLookAt2].GetComponent<PeonTrigger>());
					}
					else if (_proximity[climbingPointToLookAt1] && _proximity[climbingPointToLookAt1].GetComponent<PeonTrigger>())
					{
						AttemptToClimb(_proximity[climbingPointToLookAt1].GetComponent<PeonTrigger>());
					}
					else if (_proximity[climbingPointToLookAt3] && _proximity[climbingPointToLookAt3].GetComponent<PeonTrigger>())
					{
						AttemptToClimb(_proximity[climbingPointToLookAt3].GetComponent<PeonTrigger>());
					}
					return;
				}
			}
			if (_myState == State.CLIMBING_SCUTTLE)
			{
				
				// Scuttling ends when the body spans two adjacent bottom slots on the target
				// trigger (5 and 6, or 6 and 7), or when anything is ahead. Slots hold trigger
				// objects for peons, so they compare directly with _climbTarget.gameObject.
				if ((_proximity[5] == _climbTarget.gameObject && _proximity[6] == _climbTarget.gameObject) || (_proximity[6] == _climbTarget.gameObject && _proximity[7] == _climbTarget.gameObject) || _proximity[climbingPointToLookAt1] || _proximity[climbingPointToLookAt2] || _proximity[climbingPointToLookAt3])
				{
					// Before scuttling, we need to make sure that we wait for any climbers to get off of us!
					if (!_waitingForAnimation)
					{
						_myState = State.MOVING;
						_currentGoal = _optimalGoal;
					}
					else
					{
						_myState = State.CLIMBING_SCUTTLE;
					}
				}
				else
				{
					_myState = State.CLIMBING_SCUTTLE;
				}
			}
			else if (_proximity[climbingPointToLookAt1] && _proximity[climbingPointToLookAt1].GetComponent<PeonTrigger>() == _climbTarget || (_proximity[climbingPointToLookAt2] && _proximity[climbingPointToLookAt2].GetComponent<PeonTrigger>() == _climbTarget || _proximity[climbingPointToLookAt3] && _proximity[climbingPointToLookAt3].GetComponent<PeonTrigger>() == _climbTarget))
			{
				_myState = State.CLIMBING;
			}
			else if (_proximity[climbingPointToLookAt1] && _proximity[climbingPointToLookAt1].GetComponent<PeonTrigger>() && _proximity[climbingPointToLookAt1].GetComponent<PeonTrigger>() != _climbTarget || (_proximity[climbingPointToLookAt2] && _proximity[climbingPointToLookAt2].GetComponent<PeonTrigger>() && _proximity[climbingPointToLookAt2].GetComponent<PeonTrigger>() != _climbTarget || _proximity[climbingPointToLookAt3] && _proximity[climbingPointToLookAt3].GetComponent<PeonTrigger>() && _proximity[climbingPointToLookAt3].GetComponent<PeonTrigger>() != _climbTarget))
			{
				// Only a point with another peon's trigger is climbed.
				if (_proximity[climbingPointToLookAt2] && _proximity[climbingPointToLookAt2].GetComponent<PeonTrigger>())
				{
					AttemptToClimb(_proximity[climbingPointToLookAt2].GetComponent<PeonTrigger>());
				}
				else if (_proximity[climbingPointToLookAt1] && _proximity[climbingPointToLookAt1].GetComponent<PeonTrigger>())
				{
					AttemptToClimb(_proximity[climbingPointToLookAt1].GetComponent<PeonTrigger>());
				}
				else if (_proximity[climbingPointToLookAt3] && _proximity[climbingPointToLookAt3].GetComponent<PeonTrigger>())
				{
					AttemptToClimb(_proximity[climbingPointToLookAt3].GetComponent<PeonTrigger>());
				}
			}
			else
			{
				// The peon has topped out when the top and middle front slots are empty and no
				// animation is pending.
				if (_proximity[climbingPointToLookAt1] == null && _proximity[climbingPointToLookAt2] == null && !_waitingForAnimation)
				{
					// The trigger sharing the body's x means the shift onto the target has not
					// happened yet. The trigger moves over the target's x, with z forced to 0, and
					// the peon waits in STARTING_SCUTTLE.
					if(_myTrigger.transform.position.x == transform.position.x)
					{
						_myTrigger.transform.position = new Vector3(_climbTarget.transform.position.x, _myTrigger.transform.position.y, 0.0f);
						_myState = State.STARTING_SCUTTLE;
					}
					else if (_myTrigger.SafeToTeleportInto)
					{
						Vector3 animationPosition = _animationManager.MyAnimation.transform.position;
						transform.position = _myTrigger.transform.position;
						_myTrigger.transform.localPosition = new Vector3();
						_animationManager.MyAnimation.transform.position = animationPosition;
						
						_myState = State.CLIMBING_SCUTTLE;
					}
					else
					{
						_myState = State.STUCK_CLIMBING;
					}
				}
				else if(_myState == State.STARTING_SCUTTLE)
				{
					// Waits in STARTING_SCUTTLE until the trigger's spot is free, then moves onto
					// the target's x at the trigger's height.
					if (_myTrigger.SafeToTeleportInto)
					{
						Vector3 animationPosition = _animationManager.MyAnimation.transform.position;
						transform.position = new Vector3(_climbTarget.transform.position.x, _myTrigger.transform.position.y, 0.0f);
						_myTrigger.transform.localPosition = new Vector3();
						_animationManager.MyAnimation.transform.position = animationPosition;
						
						_myState = State.CLIMBING_SCUTTLE;
					}
					else
					{
						_myState = State.STARTING_SCUTTLE;
					}
				}
				else
				{
					_myState = State.STUCK_CLIMBING;
				}
			}
			return;
		}
		
		GameObject newTarget = _optimalGoal;
		
		if (_numThingsClimbingMe == 0 && !_isClimbing && !InSpawner && !_cachedWall && !_dontMove)
		{
			// Later assignments win, so the top front slot beats the middle and the middle beats
			// the bottom. At least two front slots must hold triggers. Example: facing right with
			// triggers in slots 3 and 4, the peon climbs slot 3's trigger; a single hit in slot 4
			// starts nothing.
			int climbablePoints = 0;
			if (_proximity[climbingPointToLookAt3] != null && _proximity[climbingPointToLookAt3].GetComponent<PeonTrigger>() != null)
			{
				newTarget = _proximity[climbingPointToLookAt3].collider.gameObject;
				climbablePoints++;
			}
			if (_proximity[climbingPointToLookAt2] != null && _proximity[climbingPointToLookAt2].GetComponent<PeonTrigger>() != null)
			{
				newTarget = _proximity[climbingPointToLookAt2].collider.gameObject;
				climbablePoints++;
			}
			if (_proximity[climbingPointToLookAt1] != null && _proximity[climbingPointToLookAt1].GetComponent<PeonTrigger>() != null)
			{
				newTarget = _proximity[climbingPointToLookAt1].collider.gameObject;
				climbablePoints++;
			}
			if (climbablePoints >= 2)
			{
				AttemptToClimb(newTarget.GetComponent<PeonTrigger>());
				return;
			}
		}
		
		// Outside ATTACKING and STOMPING, the wind-up restarts, so each fight begins with a full
		// initial delay.
		if (_myState != State.ATTACKING && _myState != State.STOMPING)
		{
			_currentInitialAttackDelay = 0f;
		}
		
		PickMeleeTarget();
		if (_meleeTarget != null)
		{
			// A target found while unsupported only makes the peon idle. It never attacks while
			// falling.
			if (_canFall)
			{
				_myState = State.IDLE;
				Globals.StopSound(_audioSource);
			}
			else
			{
				_currentGoal = _meleeTarget;
				// If the target is below this peon, it needs to continue moving forward
				if (_meleeTarget == _proximity[6] || _meleeTarget == _proximity[7] || _meleeTarget == _proximity[5])
				{
					_myState = State.MOVING;
					_meleeTarget = null;
					_currentGoal = _optimalGoal;
				}
				else
				{
					_myState = State.ATTACKING;
				}
			}
		}
		else
		{
			_currentGoal = _optimalGoal;
			// The peon walks only with a clear front, no climbers and _dontMove off. Otherwise it
			// idles and its sound stops.
			if (_proximity[climbingPointToLookAt1] == null && _proximity[climbingPointToLookAt2] == null && _proximity[climbingPointToLookAt3] == null && _numThingsClimbingMe == 0 && !_dontMove)
			{
				_myState = State.MOVING;
			}
			else
			{
				_myState = State.IDLE;
				Globals.StopSound(_audioSource);
			}
		}
	}
	
	/// <summary>
	/// Tries to switch the climb target to p, and does nothing while an animation is pending. If
	/// p's BeingClimbed returns true, the old target is released and the state becomes
	/// PREPARING_TO_CLIMB from the ground or CLIMBING mid-climb. If it returns false, the old
	/// target is kept. With no old target, the peon halts, asks for a new goal and goes MOVING.
	/// </summary>
	protected void AttemptToClimb(PeonTrigger p)
	{
		PeonTrigger oldTarget = _climbTarget;
		if (!_waitingForAnimation)
		{

			_climbTarget = p;
			if (_climbTarget.BeingClimbed(GetComponent<Peon>()))
			{
				// Check to see if we were climbing something earlier, and tell it that we need to STOP climbing!
				if (oldTarget)
				{
					
					oldTarget.DoneClimbing(this);
					_currentGoal = _optimalGoal;
				}
				if (!_isClimbing)
				{
					_myState = State.PREPARING_TO_CLIMB;
				}
				else
				{
					_myState = State.CLIMBING;
				}
				_currentGoal = _climbTarget.gameObject;
			}
			else
			{
				if (oldTarget)
				{
					_climbTarget = oldTarget;
				}
				else
				{
					_climbTarget = null;
				}
				if (_climbTarget == null)
				{
					_mover.HaltVelocity();
					if (_director)
					{
						_director.AssignNewGoal(this);
					}
					_myState = State.MOVING;
				}
			}
		}
	}
	
	/// <summary>
	/// Searches three tiers in order: living players, then blocks carrying a turret, then non-floor
	/// blocks. Within a tier, the facing side is tried first in middle, bottom, top order, then the
	/// other side in the same order. Example: facing right with a block in 3 and a player in 9, the
	/// player wins. A changed target restarts the initial attack delay.
	/// </summary>
	public void PickMeleeTarget()
	{
		GameObject previousMeleeTarget = _meleeTarget;
		
		GameObject newTarget = null;
		
		if (_moveDirection == 1)
		{
			if (CanAttackPlayer(_proximity[3]))
			{
				newTarget = _proximity[3];
			}
			else if (CanAttackPlayer(_proximity[4]))
			{
				newTarget = _proximity[4];
			}
			else if (CanAttackPlayer(_proximity[2]))
			{
				newTarget = _proximity[2];
			}
			else if (CanAttackPlayer(_proximity[9]))
			{
				newTarget = _proximity[9];
			}
			else if (CanAttackPlayer(_proximity[8]))
			{
				newTarget = _proximity[8];
			}
			else if (CanAttackPlayer(_proximity[10]))
			{
				newTarget = _proximity[10];
			}
		}
		else if (_moveDirection == -1)
		{
			if (CanAttackPlayer(_proximity[9]))
			{
				newTarget = _proximity[9];
			}
			else if (CanAttackPlayer(_proximity[8]))
			{
				newTarget = _proximity[8];
			}
			else if (CanAttackPlayer(_proximity[10]))
			{
				newTarget = _proximity[10];
			}
			else if (CanAttackPlayer(_proximity[3]))
			{
				newTarget = _proximity[3];
			}
			else if (CanAttackPlayer(_proximity[4]))
			{
				newTarget = _proximity[4];
			}
			else if (CanAttackPlayer(_proximity[2]))
			{
				newTarget = _proximity[2];
			}
		}
		
		if (!newTarget)
		// try turrets
		{
			if (_moveDirection == 1)
			{
				if (CanAttackTurret(_proximity[3]))
				{
					newTarget = _proximity[3];
				}
				else if (CanAttackTurret(_proximity[4]))
				{
					newTarget = _proximity[4];
				}
				else if (CanAttackTurret(_proximity[2]))
				{
					newTarget = _proximity[2];
				}
				else if (CanAttackTurret(_proximity[9]))
				{
					newTarget = _proximity[9];
				}
				else if (CanAttackTurret(_proximity[8]))
				{
					newTarget = _proximity[8];
				}
				else if (CanAttackTurret(_proximity[10]))
				{
					newTarget = _proximity[10];
				}
			}
			else if (_moveDirection == -1)
			{
				if (CanAttackTurret(_proximity[9]))
				{
					newTarget = _proximity[9];
				}
				else if (CanAttackTurret(_proximity[8]))
				{
					newTarget = _proximity[8];
				}
				else if (CanAttackTurret(_proximity[10]))
				{
					newTarget = _proximity[10];
				}
				else if (CanAttackTurret(_proximity[3]))
				{
					newTarget = _proximity[3];
				}
				else if (CanAttackTurret(_proximity[4]))
				{
					newTarget = _proximity[4];
				}
				else if (CanAttackTurret(_proximity[2]))
				{
					newTarget = _proximity[2];
				}
			}
			
			
		}
		
		if (!newTarget)
		{
			if (_moveDirection == 1)
			{
				if (CanAttackBlock(_proximity[3]))
				{
					newTarget = _proximity[3];
				}
				else if (CanAttackBlock(_proximity[4]))
				{
					newTarget = _proximity[4];
				}
				else if (CanAttackBlock(_proximity[2]))
				{
					newTarget = _proximity[2];
				}
				else if (CanAttackBlock(_proximity[9]))
				{
					newTarget = _proximity[9];
				}
				else if (CanAttackBlock(_proximity[8]))
				{
					newTarget = _proximity[8];
				}
				else if (CanAttackBlock(_proximity[10]))
				{
					newTarget = _proximity[10];
				}
			}
			else if (_moveDirection == -1)
			{
				if (CanAttackBlock(_proximity[9]))
				{
					newTarget = _proximity[9];
				}
				else if (CanAttackBlock(_proximity[8]))
				{
					newTarget = _proximity[8];
				}
				else if (CanAttackBlock(_proximity[10]))
				{
					newTarget = _proximity[10];
				}
				else if (CanAttackBlock(_proximity[3]))
				{
					newTarget = _proximity[3];
				}
				else if (CanAttackBlock(_proximity[4]))
				{
					newTarget = _proximity[4];
				}
				else if (CanAttackBlock(_proximity[2]))
				{
					newTarget = _proximity[2];
				}
			}
			
			
		}
		if (previousMeleeTarget != newTarget)
		{
			_meleeTarget = newTarget;
			_currentInitialAttackDelay = 0;
		}
		else
		{
			_meleeTarget = newTarget;
		}
	}
	
	/// <summary>
	/// Player hits arrive as children of the object holding PlayerKillableControls. Only players
	/// not marked DEAD qualify.
	/// </summary>
	public bool CanAttackPlayer(GameObject obj)
	{
		if (obj && obj.transform.parent && obj.transform.parent.GetComponent<PlayerKillableControls>() && obj.transform.parent.GetComponent<PlayerKillableControls>().playerStatus != PlayerKillableControls.PlayerStatus.DEAD)
		{
			return true;
		}
		return false;
	}
	
	public bool CanAttackTurret(GameObject obj)
	{
		// Only a Block with a Turret somewhere in its children qualifies.
		if (obj && obj.GetComponent<Block>() && obj.GetComponentInChildren<Turret>())
		{
			return true;
		}
		return false;
	}
	
	public bool CanAttackBlock(GameObject obj)
	{
		// Turret blocks also pass this test, but the turret tier has already claimed them.
		if (obj && obj.GetComponent<Block>() && !obj.GetComponent<Block>().IsFloor)
		{
			return true;
		}
		return false;
	}
	
	private void OnCollisionEnter(Collision other)
	{
		Block block = other.gameObject.GetComponent<Block>();
		
		if ((block != null) && !block.IsFloor)
		{
			// The scaling factor is block speed over the threshold. With the default 3, a block at
			// 6 gives 2, which kills this peon, turns it into a block and kills the striking
			// block.
			float scalingFactor = block.rigidbody.velocity.magnitude / _blockKillVelocityThreshhold;
			
			if (scalingFactor >= 1)
			{
				CalculatePreDeathExperience(0);
				KillEnemyAndCreateBlock();
				block.GetComponent<BlockHitPoints>().Kill();
			}
			else
			{
				// Below the threshold, each side loses that fraction of its own full health,
				// truncated to an int. Example: speed 1 gives about 0.333, so 100 full health
				// costs 33. The block is then pushed away from the peon with _deflectionForce.
				int monsterDamage = (int)(_hitPoints.GetFullHealth()*scalingFactor);
				HitPoints blockHP = block.GetComponent<HitPoints>();
				int blockDamage = (int)(blockHP.GetFullHealth()*scalingFactor);
				
				_hitPoints.TakeDamage(monsterDamage);
				block.MonsterAttack(blockDamage);
				
				Vector3 direction = block.transform.position - transform.position;
				
				block.rigidbody.AddForce(direction.normalized*_deflectionForce);
			}
		}
	}
	
	public override void OnZeroHealth ()
	{	
		// Hitting zero health first dazes the peon. Only a second zero while DAZED kills it and
		// creates a block.
		if (_climbTarget)
		{
			_currentGoal = _optimalGoal;
		}
		
		if (_myState == State.DAZED)
		{
			KillEnemyAndCreateBlock();
		}
		else 
		{
			OnDaze(0);
		}
	}
	
	public override void OnDeath()
	{
		base.OnDeath();
		// Makes any peon on this one fall, then releases this peon's own climb target.
		_myTrigger.TellClimberToFall();
		if (_climbTarget)
		{
			_climbTarget.DoneClimbing(this);
		}
	}
	
	protected override void OnDaze(int extraXP)
	{
		base.OnDaze(extraXP);
		
		// A dazed peon may fall, restarts its daze timer and has its trigger snapped back to the
		// body. Only upgraded enemy grabs can hook it until ExitDaze resets this.
		_canFall = true;
		_currentDazeTimer = 0;
		_isDazed = true;
		_myState = State.DAZED;
		_waitingForAnimation = false;
		_myTrigger.transform.localPosition = new Vector3();
		GetComponent<Hookshotable>().myCanBeHitBy = Hookshotable.CanBeHitBy.UPGRADED_GRAB_ENEMIES;
		
		_animationManager.EnterDaze();
	}
	
	protected override void ExitDaze()
	{
		base.ExitDaze();		
		
		// Returns to IDLE and silences the peon. Hookshot access is reset to NO_HOOKSHOTS, undoing
		// OnDaze.
		_isDazed = false;
		_myState = State.IDLE;
		Globals.StopSound(_audioSource);
		_currentDazeTimer = _maxDazeTimer;
		GetComponent<Hookshotable>().myCanBeHitBy = Hookshotable.CanBeHitBy.NO_HOOKSHOTS;
		
		_animationManager.ExitDaze();
	}
	
	public override void UpdateDazedCount (int playerNumber)
	{
		base.UpdateDazedCount (playerNumber);

		// Adds one to the per-player count of dazed peons.
		Globals.IncrementStats(Stats.pgplayerpeonsdazed, 1, playerNumber);
	}
	
	public override void UpdateUnconsciousCount(int playerNumber)
	{
		base.UpdateUnconsciousCount(playerNumber);
		
		// Adds one to the per-player count of peons knocked out.
		Globals.IncrementStats(Stats.pgpeonskilled, 1, playerNumber);
	}

	private void UpdateTimers()
	{
		// Each timer grows by Time.deltaTime only while at or below its limit, so it stops one
		// step past the limit and stays ready until reset. Example: _attackDelay 1 with 0.02 s
		// steps stops near 1.02.
		if (_currentAttackDelay <= _attackDelay)
			_currentAttackDelay += Time.deltaTime;
		if (_currentInitialAttackDelay <= _maxInitialAttackDelay)
			_currentInitialAttackDelay += Time.deltaTime;
		if (_curMeleeInvincibility <= _maxMeleeInvincibility)
			_curMeleeInvincibility += Time.deltaTime;
		if (_currentDazeTimer <= _maxDazeTimer)
			_currentDazeTimer += Time.deltaTime;
		if (_currentStunDefendDelay <= _stunDefendDelay)
			_currentStunDefendDelay += Time.deltaTime;
		if (_currentPlayerBounceDelay <= _playerBounceDelay)
			_currentPlayerBounceDelay += Time.deltaTime;
		if (_currentGiveUpAttackingPlayerTime <= _giveUpAttackingPlayerTime)
			_currentGiveUpAttackingPlayerTime += Time.deltaTime;
	
		// A DAZED peon takes the else branch every step, requesting a scan each step.
		if (_myState != State.DAZED && _currentTimeSinceLastRaycast <= _maxTimeTilRaycast)
			_currentTimeSinceLastRaycast += Time.deltaTime;
		else
		{
			_currentTimeSinceLastRaycast = 0f;
			RaycastNextFrame();
		}
	}
	
	public override void TakeDamageFromPlayer (int damage, GameObject player, bool affectsIfDazed, bool attackPlayerBack, Turret turret)
	{
		base.TakeDamageFromPlayer (damage, player, affectsIfDazed, attackPlayerBack, turret);
		
		// When the hit invites retaliation, the attack cooldown restarts.
		if (attackPlayerBack && !_nextAttackIsQuickAttack)
		{
			ResetCurrentAttackDelay();
		}
		
		// A hit during any climb knocks the peon off. The trigger returns to the body, and the
		// state drops to IDLE.
		if (_isClimbing || _myState == State.PREPARING_TO_CLIMB || _myState == State.CLIMBING || _myState == State.CLIMBING_SCUTTLE || _myState == State.STUCK_CLIMBING)
		{
			_animationManager.GotHitWhileClimbing();
			_myTrigger.transform.localPosition = new Vector3();
			_isClimbing = false;
			_myState = State.IDLE;
			Globals.StopSound(_audioSource);
		}
		else
		{
			_animationManager.GetHit();
		}
	}
	
	public void StunDefend()
	{
		// Restarts the stun delay, pausing climbing, walking and attacking for _stunDefendDelay
		// seconds.
		_currentStunDefendDelay = 0;
	}

	protected void GrantClimbingClearance(bool value)
	{
		// Writes value into the queued climber's _climbingClearance. Granting also forgets the
		// climber, so clearance is given once per queue.
		if(_waitingForClimbingClearance)
		{
			_waitingForClimbingClearance._climbingClearance = value;
			if(value)
			{
				_waitingForClimbingClearance = null;
			}
		}
	}
	
	private void OnTriggerEnter(Collider other)
	{
	}

	public void ResetCurrentAttackDelay()
	{
		// Does nothing while a quick attack is pending. Otherwise it rolls for a quick attack,
		// then gives the cooldown a random head start. If that start exceeds _attackDelay or
		// leaves less than 0.65 s of wait, it is zeroed. Example: with _attackDelay 1, a head
		// start of 0.2 leaves 0.8 and is kept; 0.4 would leave 0.6, so the full 1 s is waited.
		if (!_nextAttackIsQuickAttack)
		{
			float randomNum = Random.Range(0f, 1f);
			if (randomNum <= _percentageChanceOfQuickAttack)
			{
				_nextAttackIsQuickAttack = true;
			}
			
			_currentAttackDelay = Random.Range(0f, _randomizedAttackDelay);
			if (_currentAttackDelay > _attackDelay || _attackDelay - _currentAttackDelay < .65f)
			{
				Debug.Log("Look at the randomized attack delay on the Peons, it's too high. Overwriting because the animation needs time to finish");
				_currentAttackDelay = 0f;
			}
		}
	}
}
