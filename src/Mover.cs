/*
 * Moves a player's rigidbody on each physics step: walking, floor and wall jumps, climbing block
 * faces, teetering at ledges, and gravity with a cap on falling speed. Other components set state
 * through Input, StartJumping, Boost, Dive and the float-attack methods. FixedUpdate then reads
 * that state together with the floor, wall, climb and teeter sensors and turns it into forces.
 * Private properties choose each speed, force and gravity multiplier based on whether the player
 * is airborne, wall jumping, hopping from a teeter or carrying an object. FixedUpdate relies on
 * the components that Start fetches.
 */
using UnityEngine;

public class Mover : MonoBehaviour {
	//Extra away force applied when bouncing off enemies
	public float _bounceOffEnemyAwayForce = 0;
	public bool _debugVerbose = false;
	public Transform _cogBone;
	
	public WallSensor _wallSensor;
	public WallSensor _climbSensor;
	public TeeterSensor _teeterSensor;
	public FloorSensor _floorSensor;
	
	private PlayerMovement _playerMovement;
	private PlayerCarryManager _playerCarryManager;
	private PlayerControls _playerControls;
	private PlayerAnimations _animations;
	private Bow _bow;
	
	private Vector3 _lastPosition;
	private bool _jumpNextUpdate = false;
	private bool _isDiving = false;
	
	private float _boostXVelocity = 0; // if the player has been boosted, his velocity is this
	
	private bool _jumpFloating = false;
	private bool _wasAirborne = false;
	private GameObject _climbingObject = null;
	
	private bool _jumpingOffEnemy = false;
	private bool _isHoppingFromTeeter = false;
	private bool _isInKillVolume = false;
	
	/// <summary>
	/// Write-only. While it is true, FixedUpdate returns at once and leaves the position alone.
	/// </summary>
	public bool IsInKillVolume {
		set { _isInKillVolume = value; }
	}
	
	public float _floorVelocity = 20;
	public float _floorForce = 30;
	
	public float _climbUpwardVelocity = 6;
	public float _climbUpwardForce = 50;
	public float _climbDownwardVelocity = 6;
	public float _climbDownwardForce = 50;
	public float _startClimbAngle = 15;
	public float _maxSpeedClimbAngle = 75;
	public float _dropOffClimbAngle = 105;
	public float _climbDetatchDelay = 0.25f;
	public float _climbOverEdgeHeight = 0.75f;
	public float _climbHorizontalDistance = 1.7f;
	
	public float _floorJumpUpForce = 120;
	public float _floorJumpAwayForce = 50;
	public float _floorJumpGravity = 7;
	
	public float _floorJumpFloatTime = 0.2f;
	public float _floorJumpFloatGravityMultiplier = 0.5f;
	public float _floorJumpAirborneVelocityMultiplier = 1;
	public float _floorJumpAirborneAccelerationMultiplier = 0.5f;
	public float _verticalTerminalFallingVelocity = 100;
	public float _verticalTerminalFallingVelocityDecayRatio = 0.2f;
	
	public float _wallJumpUpForce = 120;
	public float _wallJumpGravityMultiplier = 1;
	public float _wallJumpAwayForce = 50;
	public float _wallJumpAirborneVelocityMultiplier = 1;
	public float _wallJumppAirborneAccelerationMultiplier = 1;
	
	public float _encumberedVelocityMultiplier = 0.75f;
	public float _encumberedForceMultiplier = 1;
    public float _encumberedClimbUpwardVelocityMultiplier = 1;
    public float _encumberedClimbUpwardForceMultiplier = 1;
    public float _encumberedClimbDownwardVelocityMultiplier = 1;
    public float _encumberedClimbDownwardForceMultiplier = 1;
	public float _encumberedFloorJumpUpForce = 120;
	public float _encumberedFloorJumpAwayForce = 50;
	public float _encumberedFloorJumpFloatGravityMultiplier = 1;
    public float _encumberedFloorJumpGravityMultiplier = 1;
	public float _encumberedFloorJumpAirborneVelocityMultiplier = 1;
	public float _encumberedFloorJumpAirborneAccelerationMultiplier = 1;
	public float _encumberedWallJumpUpForce = 1;
	public float _encumberedWallJumpGravityMultiplier = 1;
	public float _encumberedWallJumpAwayForce = 1;
	public float _encumberedWallJumpAirborneVelocityMultiplier = 1;
	public float _encumberedWallJumpAirborneAccelerationMultiplier = 1;
	
	public float _inAirAttackFloatGravityMultiplier = 0.5f;
	public float _inAirAttackMaxHoldFloatTime = 1;
	public float _inAirAttackPostSwingFloatTime = 0.5f;
	
	public float _poundAttackDiveForce = 100;
	
	//Teetering
	public float _teeterDuration = 0.2f; 	// Time spent teetering
	public float _teeterCooldown = 0.3f; 	// How long to wait before the player can teeter again 
	
	//Jumping
    public float _bounceOffEnemyUpForce = 80;
	public float _hopFromTeeterUpForce = 50;
    public float _hopFromTeeterAwayForce = 10;
	public float _hopInAirVelocityMultiplier = 0.5f;
	public float _hopInAirForceMultiplier = 1;
	
	//Jump state
	private Vector3 _desiredMovementDirection = Vector3.zero;
	/// <summary>
	/// Cleared on landing. Input only overwrites it with a nonzero value or while grounded.
	/// </summary>
	private Vector3 _lastNonzeroDesiredMovementDirection = Vector3.zero;	//Used to remembers the player's desired direction during ascent to the apex of their jump
	private bool _lastJumpWasFloorJump = true;
	private bool _isAirborne = true;
	/// <summary>
	/// float.MinValue makes the time-since-jump huge, so IsJumpFloating stays false until a jump
	/// happens.
	/// </summary>
	private float _lastJumpTime = float.MinValue;
	/// <summary>
	/// An end time of float.MinValue is read by IsAttackSlowfalling as the attack still being held.
	/// </summary>
	private float _lastFloatAttackStartTime = float.MinValue;
	private float _lastFloatAttackEndTime = float.MinValue;
	private float _lastPostAttackFloatActivationTime = float.MinValue;
	/// <summary>
	/// A boost is active only while Time.fixedTime is below this; float.MinValue means no boost.
	/// </summary>
	private float _stopBoostTime = float.MinValue;
	/// <summary>
	/// float.MaxValue means the climb-detach timer is not armed.
	/// </summary>
	private float _timeToPullOff = float.MaxValue;
	
	//Climbing state
	private float _climbCooldown = 0.5f;
	/// <summary>
	/// The climb sensor is ignored until fixedTime passes this. Clearing IsClimbing sets it to now
	/// plus _climbCooldown.
	/// </summary>
	private float _timeAllowedToClimb = float.MinValue;
	private float _pullUpOffsetFromBlockX = -0.2f;
	private float _pullUpOffsetFromBlockY = 1f;
	
	//Teetering state
	private Period _teeteringPeriod = Period.InactivePeriod;
	private Period _teeteringDisallowedPeriod = Period.InactivePeriod;
    private float _lastTeeterHopTime = float.MinValue;
	/// <summary>
	/// How long the teeter-hop flag survives while still grounded, since the hop's jump only fires
	/// on a later step.
	/// </summary>
	private float _maxTimeBetweenTeeterHopAndAirborn = 0.1f;
	
	/// <summary>
	/// Distance from the wall's nearest point at which a player who overlaps it is placed back.
	/// </summary>
	private float _wallCollideResolutionDistance = 0.75f;
	void Start() {
		_wallSensor.DetectWalls = true;
		
		_playerMovement = GetComponent<PlayerMovement>();
		_playerControls = transform.parent.GetComponent<PlayerControls>();
        _playerCarryManager = GetComponent<PlayerCarryManager>();
		_animations = GetComponent<PlayerAnimations>();
		_bow = GetComponent<Bow>();
		
		Block.FloorBlocksIgnore(collider);
		_lastPosition = gameObject.transform.position;
		
	}
	
	/// <summary>
	/// Drops any pending jump and the current input and empties the wall sensor. It leaves the
	/// airborne direction cache untouched.
	/// </summary>
	public void Reset() {
		_jumpNextUpdate = false;
		_desiredMovementDirection = Vector3.zero;
		_wallSensor.CleanOutCollisions();
	}
	
	/// <summary>
	/// Tints the last child renderer whose object is named "Renderer".
	/// </summary>
	void DebugColor(Color color){
		Renderer rendererFound = null;
		foreach(Renderer renderer in gameObject.GetComponentsInChildren<Renderer>()){
			if(renderer.gameObject.name == "Renderer"){
				rendererFound = renderer;
			}
		}
		rendererFound.material.color = color;
	}
	
	/// <summary>
	/// Draws the teetering period in green and the teeter cooldown in red above the player.
	/// </summary>
	void Update() {
		GnomeUtil.DrawDebugSlider(transform.position + Vector3.up, _teeteringPeriod, Globals.sGreen);
		GnomeUtil.DrawDebugSlider(transform.position + Vector3.up * 0.5f, _teeteringDisallowedPeriod, Globals.sRed);
    }
	
	/// <summary>
	/// Order matters: early exits, period updates, grounded detection, climb acquisition, the
	/// pending jump, then either horizontal movement with gravity or climbing. It ends with the
	/// landing animation, the bow freeze and the distance stat.
	/// </summary>
	void FixedUpdate() {
        
		
		if(_isInKillVolume) { return; }			// Avoid overwriting the player's position if they are being transfered from kill volume to kill volume
		if(rigidbody.isKinematic) { return; }	// Do not apply movement to a kinematic rigid body
		
		// While pulling up, the body is held still with no gravity.
		if(_animations.IsPullingUp) {
			rigidbody.velocity = Vector3.zero;
			return;
		}
		
		
		// Players who are not alive lose horizontal motion but keep falling.
		if(_playerControls.playerStatus != PlayerKillableControls.PlayerStatus.ALIVE) {
			rigidbody.velocity = new Vector3( 0, rigidbody.velocity.y, 0 );
			ApplyGravity();
			return;
		}
		
		_teeteringPeriod.Update();
		_teeteringDisallowedPeriod.Update();
		
		bool justJumped = false;
		GameObject groundedObject = _floorSensor.NearestCollidingObject;
				
		bool wasAirborne = _isAirborne;
		_isAirborne = groundedObject == null;
		// On landing, the cached air direction is wiped so it can't steer the next jump.
		if(wasAirborne && !_isAirborne) {
			ClearJumpDirectionCache();
		}
		
		// A dive lasts only until the player is grounded.
		_isDiving = _isDiving && IsAirborne;
		
		//Climbing object maintenance - clean out when the player is pulling up, or can't climb yet, and try to aqcuire if it is missing
		_climbingObject = !_animations.IsPullingUp && Time.fixedTime > _timeAllowedToClimb ? _climbSensor.NearestCollidingObject : null;
		// The climb target is kept only while airborne or while there is horizontal input.
		_climbingObject = _isAirborne || _desiredMovementDirection.x != 0 ? _climbingObject : null;	// You can't climb a wall while facing it, or in the case of a pound attack, above a wall.
		
		// The hop flag stays set while airborne, or for up to 0.1 s after the hop while the player
		// is still on the ground.
		_isHoppingFromTeeter = _isHoppingFromTeeter && (_isAirborne || Time.fixedTime - _lastTeeterHopTime < _maxTimeBetweenTeeterHopAndAirborn);
		
		if(_jumpNextUpdate) {
			// A wall jump takes priority over a floor jump. IsClimbing is cleared last, because
			// clearing drops the climbing object, and the direction, the wall jump's forces and
			// Jumped all read it.
			if(IsClimbing && IsAirborne) { //wall jump - preempt normal jumping to wall jump if we are climbing
				// +1 when the wall is to the right, so the player turns to face away from it.
				float xdirection = ClimbingDirection.x;
				_playerMovement.SetFacing( -xdirection );
                rigidbody.velocity = Vector3.zero;	// zero velocity before wall jump, like with floor jumps
                // Setting Input also stores the away direction in the airborne cache, so air
                // steering keeps heading away from the wall.
                Input = xdirection < 0 ? Vector3.right : Vector3.left;
                // The forces still read IsClimbing as true and so use the wall-jump values.
                // Example: wall on the right, xdirection 1 gives up minus right, a jump up and to
                // the left.
                rigidbody.AddForce( JumpUpForce - xdirection * JumpAwayForce );
				// Skips this step's horizontal force so the jump impulse isn't corrected away.
				justJumped = true;
                SendMessageUpwards("IncrementPlayerStat", Stats.pgwalljumps);
				Jumped();
				IsClimbing = false;
			} else if(!IsAirborne && _floorSensor.JumpOff(groundedObject) && _floorSensor.IsFloorJump(groundedObject)) {	// floor jump	
			
				// Negate player's existing velocity
				rigidbody.velocity = Vector3.zero;
                // The away push follows the raw input: input x of -1 jumps left, and 0 jumps
                // straight up.
                rigidbody.AddForce( JumpUpForce + _desiredMovementDirection.x * JumpAwayForce );
				
				// If neither branch fires, _jumpNextUpdate stays set and the jump is retried next
				// step until StopJumping or a jump clears it.
				Jumped();
			}
		}
		
		if(!IsClimbing) { // Normal horizontal movement
			
			if(!justJumped && !_playerCarryManager.isCarryingAndColliding()) {
				float targetXVelocity = 0;
			
				GameObject obstacle = _wallSensor.NearestCollidingObject;
				// Ordinary movement runs with no obstacle, or while moving away from it.
				if(obstacle == null || Vector3.Dot(obstacle.transform.position - transform.position, new Vector3(DesiredMovementDirection.x, 0, 0)) < 0) {
					if(IsAirborne) {
						targetXVelocity = OrdinaryMovement();
					} else {
						_teeterSensor.Draw();
						
						// Teetering starts when the teeter sensor reports no ground and there is
						// horizontal input.
						if(!_teeterSensor.IsGrounded && DesiredMovementDirection.x != 0) {
							TryStartTeetering();
						} else {
							StopTeetering(false);
						}
						
						// A teetering player is frozen, along with any non-kinematic body under
						// them.
						if(IsTeetering) {
							rigidbody.velocity = Vector3.zero;
							
							Rigidbody groundedRigidbody = groundedObject.GetComponent<Rigidbody>();
							if(groundedRigidbody != null && !groundedRigidbody.isKinematic) {
								groundedObject.rigidbody.velocity = Vector3.zero;
							}
							
						} else {
							targetXVelocity = OrdinaryMovement();
						}
					}
				} else if(!BoxedIn) {
					// Pushing into an obstacle drives the player away at full speed. Example:
					// obstacle at x=5, player at x=3, sign(-2) gives -HorizontalSpeed.
					targetXVelocity = HorizontalSpeed * Mathf.Sign(transform.position.x - obstacle.transform.position.x);
					
					if(Wall.IsWall(obstacle)) {
						Vector3 nearestWallPoint = Gnomath.NearestPointOnOOBB(obstacle.transform, transform.position);
						Vector3 disp = transform.position - nearestWallPoint;
						// A negative dot means the wall's nearest point lies ahead along the
						// facing direction. The player is then moved to 0.75 on their own side of
						// it, with z forced to 0.
						if(Vector3.Dot (disp, FacingDirection) < 0) {
							transform.position = new Vector3(nearestWallPoint.x + Mathf.Sign(disp.x) * _wallCollideResolutionDistance, transform.position.y, 0);
						}
					}
				}
				
				float targetXChange = targetXVelocity - rigidbody.velocity.x;
				// A proportional pull toward the target velocity. Example: target 20, current 5,
				// dt 0.02, force 30 gives 15 × 0.02 × 30 = 9.
				rigidbody.AddForce( new Vector3(targetXChange * Time.fixedDeltaTime * HorizontalForce, 0, 0));
			} else if(_playerCarryManager.isCarryingAndColliding()) { // Carrying horizontal movement
				
				float targetXVelocity = OrdinaryMovement();
				float targetXChange = targetXVelocity - rigidbody.velocity.x;
				
				// The change is clamped so the player never pushes further into the side they are
				// blocked on.
				if(_playerCarryManager.isCollidingOnLeft()) {
        			targetXChange = Mathf.Max(targetXChange, 0);
        		} else if(_playerCarryManager.isCollidingOnRight()) {
        			targetXChange = Mathf.Min(targetXChange, 0);
        		}
				
				rigidbody.AddForce( new Vector3(targetXChange * Time.fixedDeltaTime * HorizontalForce, 0, 0));
				
			}
			
			// Gravity is applied only outside the climbing branch.
			ApplyGravity();
		} else {
			
			// While climbing, horizontal velocity is zeroed every step and no gravity is added.
			rigidbody.velocity = new Vector3( 0, rigidbody.velocity.y, 0);
			
			//Climbing
			float climbingAngle = Vector3.Angle(_desiredMovementDirection, ClimbingDirection);
			
			if(climbingAngle < _dropOffClimbAngle && ClimbingDirection.x * FacingDirection.x >= 0) { // Set the climb-off-edge counter and aloow for an early (pre-timer-expire) exit of the climb state in the case of a nice jump
				_timeToPullOff = float.MaxValue;
				
				// Example: wall on the right with input (0,-1) gives 90° and no upward y, so the
				// player climbs down. With no input the magnitude is 0, so the target speed is 0.
				bool climbingUp = climbingAngle < _startClimbAngle || _desiredMovementDirection.y > 0;
				float targetYVelocity = _desiredMovementDirection.magnitude * ( climbingUp ? ClimbUpwardVelocity : -ClimbDownwardVelocity );
				// Something overhead blocks upward climbing.
				if(_playerCarryManager.IsCollidingOnTop()) {
					targetYVelocity = Mathf.Min( targetYVelocity, 0 );
				}
				
				if(_climbingObject != null) {
					
					Block climbingBlock = _climbingObject.GetComponent<Block>();
					if(IsClimbing) {
						// Pull up only when climbing up a top block whose y is less than
						// _climbOverEdgeHeight above the player.
						if(climbingUp && climbingBlock != null && climbingBlock.IsTopBlock && climbingBlock.transform.position.y - transform.position.y < _climbOverEdgeHeight) {
							_animations.PlayPullUpAnimation(climbingBlock.transform.position + new Vector3(_animations.GetFacingDirection() * _pullUpOffsetFromBlockX, _pullUpOffsetFromBlockY, 0));
							// Clearing IsClimbing here also starts the climb cooldown.
							IsClimbing = false;
						}
					}
				} else {
					transform.position = new Vector3(_climbingObject.transform.position.x + ClimbingDirection.x * -_climbHorizontalDistance, transform.position.y, 0);
				}
				
				// The same proportional control as horizontal movement, applied vertically with
				// the climb force.
				float targetYChange = targetYVelocity - rigidbody.velocity.y;
				rigidbody.AddForce( new Vector3(0, targetYChange * Time.fixedDeltaTime * ( climbingUp ? ClimbUpwardForce : ClimbDownwardForce), 0));
			} else {
				// The timer is armed once. Example: pushing away for more than 0.25 s detaches the
				// player.
				if(_timeToPullOff == float.MaxValue) {
					_timeToPullOff = Time.fixedTime + _climbDetatchDelay;
				}
				
				// Standing on a floor-jump surface also detaches at once.
				if(Time.fixedTime > _timeToPullOff || groundedObject != null && _floorSensor.IsFloorJump(groundedObject)) { // if enough time has expired or we jump, then detatch from climb
					IsClimbing = false;
				}
			}
			
		}
		
		// _wasAirborne holds the previous step's state. Jumped may already have set _isAirborne
		// this step, in which case no landing is played.
		if(!IsAirborne && _wasAirborne) {
			_animations.PlayLandingAnimation();
		}
		
		_wasAirborne = IsAirborne;

		// Overwrites the velocity set earlier in this step while the bow charges.
		if(_bow.IsCharging){
			rigidbody.velocity = Vector3.zero;
		}

		// Only horizontal travel counts toward the distance stat, in absolute units.
		float deltaX = Mathf.Abs (_lastPosition.x - gameObject.transform.position.x);
		Globals.IncrementStats(Stats.pgdistance, deltaX, _playerControls._playerNumber);
		_lastPosition = gameObject.transform.position;
		
	}
	
	void ApplyGravity() {
		rigidbody.AddForce( Vector3.down * Gravity);
		
		// clamp y velocity when slowing down
		float yvelocity;
		yvelocity = rigidbody.velocity.y; 
		if(IsAirborne && !_isDiving && yvelocity <= 0) {
			// Example: y=-150 gives max(-150, min(-100, -120)) = -120, so speeds past terminal
			// shrink 20% per step toward -100. y=-50 stays -50. Dives skip this.
			rigidbody.velocity = new Vector3(rigidbody.velocity.x, Mathf.Max(yvelocity, Mathf.Min(-_verticalTerminalFallingVelocity, yvelocity * (1 - _verticalTerminalFallingVelocityDecayRatio))), 0);
			if(_playerControls.playerStatus == PlayerKillableControls.PlayerStatus.ALIVE) {
				_animations.PlayFallingAnimation();
			}
		}
	}
	
	float OrdinaryMovement() { // Returns the player's own movement speed, used for calculating their acceleration due to moving
		// While a boost is active, the boost velocity replaces the input-based speed.
		return _stopBoostTime <= Time.fixedTime ? DesiredMovementDirection.x * HorizontalSpeed : _boostXVelocity;
	}
	
	/// <summary>
	/// Jump bookkeeping. It reads IsClimbing to tell a floor jump from a wall jump, cancels any
	/// boost, and stops teetering with a cooldown.
	/// </summary>
	void Jumped() {
		_jumpNextUpdate = false;
		_lastJumpTime = Time.fixedTime;
		_lastJumpWasFloorJump = !IsClimbing;
		_stopBoostTime = float.MinValue;
		
		_floorSensor.Jumped();
		
		_jumpingOffEnemy = false;
		
		_isAirborne = true;
		
		StopTeetering(true);
	}
	
	/// <summary>
	/// Climbing requires a Block whose face on the player's side is climbable. Example: a player
	/// left of the block needs IsLeftSurface. The setter resets the detach timer; false also drops
	/// the object and starts the cooldown.
	/// </summary>
	public bool IsClimbing {
		get {
			Block climbingBlock = _climbingObject == null ? null : _climbingObject.GetComponent<Block>();
			return climbingBlock != null && (transform.position.x < climbingBlock.transform.position.x ? climbingBlock.IsLeftSurface : climbingBlock.IsRightSurface) && !_animations.IsPullingUp;
        }
		set {
			_timeToPullOff = float.MaxValue;
			_climbingObject = !value ? null : _climbingObject;
			_timeAllowedToClimb = !value ? Time.fixedTime + _climbCooldown : _timeAllowedToClimb;
		}
	}
	
	public bool IsGrounded {
		get { return _floorSensor.IsGrounded; }
	}
	
	public Vector3 Input {
		set {
			// Zero input while airborne keeps the cached direction; on the ground even zero is
			// stored.
			_lastNonzeroDesiredMovementDirection = value != Vector3.zero || !IsAirborne ? value : _lastNonzeroDesiredMovementDirection;
			_desiredMovementDirection = value;
			
		}
	}
	
	/// <summary>
	/// Clears input but not the airborne cache, so a jump in progress keeps drifting.
	/// </summary>
	public void Stop() {
		_desiredMovementDirection = Vector3.zero;
	}
	
	void OnTriggerEnter( Collider other ) {
		if(_playerControls != null) {
			_playerControls.OnHitTrigger( other );	// because it's easier than sending a message upwards
		}
	}
	
	void OnTriggerExit( Collider other ) {
		if(_playerControls != null) {
			_playerControls.OnHitTriggerEnd( other );
		}
	}
	
	/// <summary>
	/// Only queues the jump; FixedUpdate performs it. The flags choose the hop or enemy-bounce
	/// forces.
	/// </summary>
	public void StartJumping(bool bouncedOffEnemy, bool hoppedFromTeeter) {
		_jumpNextUpdate = true;
		_jumpFloating = true;
		_jumpingOffEnemy = bouncedOffEnemy;
		_isHoppingFromTeeter = hoppedFromTeeter;
	}
	
	/// <summary>
	/// Also ends jump floating, since IsJumpFloating needs _jumpFloating.
	/// </summary>
	public void StopJumping() {
		_jumpNextUpdate = false;
		_jumpFloating = false;
	}
	
	public bool IsAttackSlowfalling {
		// Example: start 10.0, end and activation 10.3. At 10.6, 0.3 < 0.5 and 0.6 < 1, so true.
		// At 11.0 the one-second hold limit fails.
		get { return (_lastFloatAttackEndTime == float.MinValue || Time.fixedTime - _lastFloatAttackEndTime < _inAirAttackPostSwingFloatTime && _lastFloatAttackStartTime <= _lastPostAttackFloatActivationTime && _lastPostAttackFloatActivationTime <= Time.fixedTime) && Time.fixedTime - _lastFloatAttackStartTime < _inAirAttackMaxHoldFloatTime; }
	}
	public void StartFloatAttack() {
		_lastFloatAttackStartTime = Time.fixedTime;
		// Resets the end time so the attack counts as still held.
		_lastFloatAttackEndTime = float.MinValue;
	}
	public void ActivatePostAttackFloat() {
		_lastPostAttackFloatActivationTime = Time.fixedTime;
	}
	public void StopFloatAttack(bool applyPostAttackFloat) {
		_lastFloatAttackEndTime = Time.fixedTime;
		if(applyPostAttackFloat) {
			ActivatePostAttackFloat();
		}
	}
	
	/// <summary>
	/// Diving also turns off the falling-speed clamp until landing.
	/// </summary>
	public void Dive() {
		_isDiving = true;
		if(!rigidbody.isKinematic) {	// Only apply force if the rigidbody is not kinematic.
			rigidbody.AddForce( _poundAttackDiveForce * Vector3.down );
		}
	}
	
	public Vector3 FacingDirection {
		get { return _playerMovement.IsFacingLeft ? Vector3.left : Vector3.right; }
	}
	
	public void BoostIfMoving(float boostXVelocity, float boostDuration) {
		if(_desiredMovementDirection.x != 0) {
			Boost(boostXVelocity, boostDuration);
		}
	}
	
	/// <summary>
	/// The boost direction comes from facing, not from input.
	/// </summary>
	public void Boost( float boostXVelocity, float boostDuration ) {		// Set the player's horizontal velocity for a duration
		_boostXVelocity = FacingDirection.x * boostXVelocity;
		_stopBoostTime = Time.fixedTime + boostDuration;
	}
	
	public void StopBoost() {
		_stopBoostTime = float.MinValue;
	}
	
	public bool IsAirborne { 
		get { return _isAirborne; }
	}
	public bool IsJumpFloating {
		// True for 0.2 s after a floor jump while jump is still held.
		get { return IsAirborne && !IsWallJumping && _jumpFloating && Time.fixedTime - _lastJumpTime < _floorJumpFloatTime; }
	}
	public bool IsWallJumping {
		get { return IsAirborne && !_lastJumpWasFloorJump; }
	}
	
	Vector3 DesiredMovementDirection { // translates desired movement into a direction
		// When airborne with no input, the player keeps moving the last way they pushed.
		get { return IsAirborne && _desiredMovementDirection == Vector3.zero ? _lastNonzeroDesiredMovementDirection : _desiredMovementDirection; }
	}
	
	void ClearJumpDirectionCache() {
		_lastNonzeroDesiredMovementDirection = Vector3.zero;
	}
	
	float HorizontalSpeed {
		// Precedence: teeter hop, then carrying, then airborne, then wall jump. Example: grounded
		// gives 20; grounded while carrying gives 20 × 0.75 = 15.
		get { return _floorVelocity * (_isHoppingFromTeeter ? _hopInAirVelocityMultiplier : (IsEncumbered ? (!IsAirborne ? _encumberedVelocityMultiplier : (!IsWallJumping ? _encumberedFloorJumpAirborneVelocityMultiplier : _encumberedWallJumpAirborneVelocityMultiplier)) : (!IsAirborne ? 1 : (!IsWallJumping ? _floorJumpAirborneVelocityMultiplier : _wallJumpAirborneVelocityMultiplier)))); }
	}
	
	float HorizontalForce {
		get { return _floorForce * (_isHoppingFromTeeter ? _hopInAirForceMultiplier : (IsEncumbered ? (!IsAirborne ? _encumberedForceMultiplier : (!IsWallJumping ? _encumberedFloorJumpAirborneAccelerationMultiplier : _encumberedWallJumpAirborneAccelerationMultiplier)) : (!IsAirborne ? 1 : (!IsWallJumping ? _floorJumpAirborneAccelerationMultiplier : _wallJumppAirborneAccelerationMultiplier)))); }
	}
	
	float ClimbUpwardVelocity {
		get {  return _climbUpwardVelocity * (!IsEncumbered ? 1 : _encumberedClimbUpwardVelocityMultiplier); }
	}
	
	float ClimbDownwardVelocity {
		get { return _climbDownwardVelocity * (!IsEncumbered ? 1 : _encumberedClimbDownwardVelocityMultiplier); }
	}
	
	float ClimbUpwardForce {
		get {  return _climbUpwardForce * (!IsEncumbered ? 1 : _encumberedClimbUpwardForceMultiplier); }
	}
	
	float ClimbDownwardForce {
		get { return _climbDownwardForce * (!IsEncumbered ? 1 : _encumberedClimbDownwardForceMultiplier); }
	}
	
	float Gravity {
		// Attack slowfall wins when falling. Otherwise carrying, wall jump and jump float choose
		// the multiplier. Example: a floor-jump float gives 7 × 0.5 = 3.5.
		get { return _floorJumpGravity * (IsAttackSlowfalling && CanSlowfall ? _inAirAttackFloatGravityMultiplier : (IsEncumbered ? (!IsWallJumping ? (!IsJumpFloating ? _encumberedFloorJumpGravityMultiplier : _encumberedFloorJumpFloatGravityMultiplier) : _encumberedWallJumpGravityMultiplier) : (!IsWallJumping ? (!IsJumpFloating ? 1 : _floorJumpFloatGravityMultiplier) : _wallJumpGravityMultiplier))); }
	}
	
	Vector3 JumpUpForce {
		// Precedence: teeter hop, then enemy bounce, then carrying and climbing select among the
		// floor and wall values.
		get { return Vector3.up * (_isHoppingFromTeeter ? _hopFromTeeterUpForce : (_jumpingOffEnemy ? _bounceOffEnemyUpForce : (!IsEncumbered ? (!IsClimbing ? _floorJumpUpForce : _wallJumpUpForce) : (!IsClimbing ? _encumberedFloorJumpUpForce : _encumberedWallJumpUpForce)))); }
	}
	
	Vector3 JumpAwayForce {
		// Only a magnitude along +x; callers set the sign by multiplying with a direction.
		get { return Vector3.right * (_isHoppingFromTeeter ? _hopFromTeeterAwayForce : (_jumpingOffEnemy ? _bounceOffEnemyAwayForce : (!IsEncumbered ? (!IsClimbing ? _floorJumpAwayForce : _wallJumpAwayForce) : (!IsClimbing ? _encumberedFloorJumpAwayForce : _encumberedWallJumpAwayForce)))); }
	}
	
	bool IsEncumbered {
        get { return _playerCarryManager.isCarryingObject(); }
	}
	
	Vector3 ClimbingDirection {
		// Vector3.zero when nothing is being climbed.
		get { return _climbingObject != null ? (_climbingObject.transform.position.x > transform.position.x ? Vector3.right : Vector3.left) : Vector3.zero; }
	}
	public PlayerControls PlayerControls {
		get { return _playerControls; }
	}
	
	public bool CanStartTeetering {
		get { return !IsAirborne && !IsTeetering && !_teeteringDisallowedPeriod.IsActive; }
	}
	
	public bool IsTeetering {
		get { return _teeteringPeriod.IsActive; }
	}
	
	/// <summary>
	/// Starts a fixed teeter period and nudges the player 0.1 toward their facing. It queues the
	/// cooldown period and TeeterHop to follow when the period completes.
	/// </summary>
	void TryStartTeetering() {
		if(CanStartTeetering) {
			
			_animations.BlendAnimation(PlayerAnimations._teeterAnimationName, 1, 0.1f);
			
			_teeteringPeriod = Period.FixedTimePeriod(_teeterDuration);
			transform.position += FacingDirection * 0.1f;
			_teeteringPeriod.QueuePeriodOnComplete(_teeteringDisallowedPeriod, _teeterCooldown);
			_teeteringPeriod.QueueCallbackOnComplete(TeeterHop);
		}
	}
	
	void TeeterHop() {
		StartJumping(false, true);
		// Opens the window that keeps the hop flag alive before leaving the ground.
		_lastTeeterHopTime = Time.fixedTime;
	}
	
	/// <summary>
	/// The blend-out plays only if teetering was active. Jumped passes true to start the cooldown.
	/// </summary>
	void StopTeetering(bool invokeCooldown) {
		if(_teeteringPeriod.IsActive) {
			_animations.BlendAnimation(PlayerAnimations._teeterAnimationName, 0, 0.2f);
		}
		_teeteringPeriod.Expire();
		
		if(invokeCooldown) {
			_teeteringDisallowedPeriod = Period.FixedTimePeriod(_teeterCooldown);
		}
	}
	
	public bool CanSlowfall {
		get { return IsAirborne && rigidbody.velocity.y < 0; }
	}
	
	public bool BoxedIn {
		get {
			Ray leftRay = new Ray(transform.position + Vector3.up, Vector3.left);
			Ray rightRay = new Ray(transform.position + Vector3.up, Vector3.right);
			
			RaycastHit rightLocation, leftLocation;
			
			// Casts one unit left and right from one unit above the position. The player is boxed
			// in only when both rays hit blocks that aren't being carried.
			return Physics.Raycast (leftRay, out leftLocation, leftRay.direction.magnitude, Block.LayerMask) && !leftLocation.collider.GetComponent<Block>().IsBeingCarried && Physics.Raycast (rightRay, out rightLocation, rightRay.direction.magnitude, Block.LayerMask) && !rightLocation.collider.GetComponent<Block>().IsBeingCarried;
		}
	}
	
}
