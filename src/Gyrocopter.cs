/*
 * Flies an enemy gyrocopter back and forth between the director's left and right targets, holding
 * a height set through YAirspace and dropping timed volleys of shots on the nearest player.
 * FixedUpdate ticks the timers, reads the two GyrocopterSensor triggers and picks one manoeuvre:
 * reverse at a bound, bank out along z when something is ahead, or bank back when the z sensor is
 * clear. It then turns and translates the copter. State tracks the manoeuvre, and ZState tracks
 * the bank cycle LEVEL, TO_OUT, OUT, TO_LEVEL, which Turn advances one step per completed turn and
 * CheckZ ends by turning straight again. Zero health dazes the copter and lets hookshots hit it;
 * zero health while dazed kills it.
 */
using UnityEngine;

public class Gyrocopter : Enemy
{
	public enum State
	{
		IDLE,
		MOVING,
		TURNING,
		REVERSING,
		DAZED
	}
	
	public enum ZState
	{
		LEVEL,
		OUT,
		TO_OUT,
		TO_LEVEL
	}
	
	public float ySpeed = 0.5f;
	public float _turnSpeed = 0.5f;
	public float _rotationSpeed = 1f;
	/// <summary>
	/// World z at which CheckZ ends an outward bank. It is negative because a banked yaw moves the
	/// copter toward negative z.
	/// </summary>
	private float _bankDistance = -3f;
	
	//bombing run
	public float _attackDelay = 2f;
	public int _damage = 10;
	public int _numShotsInBombingRun = 5;
	public float _timeBetweenBombingRunShots = 0.2f;
	public float _attackClearance = 0.1f;
	public float _attackDistance = 10f;
	public GameObject _shotType;
	
	//positioning
	protected bool _needToBank = false;
	protected bool _canUnbank = false;
	protected bool _shouldAttack = false;
	protected bool _shouldMove = false;
	
	protected float _idealAngle = 0f;
	protected float _currentAngle = 0f;
	
	/// <summary>
	/// Counts up toward _attackDelay; until it gets there, FixedUpdate does not call AttemptAttack.
	/// </summary>
	private float _currentAttackDelay = 0f;
	protected int _numShotsInThisBombingRun = 0;
	protected float _currentTimeBetweenBombingRunShots = 0;
	
	protected bool _isAttacking = false;
	
	protected Vector3 _modelPosition = Vector3.zero;
	
	/// <summary>
	/// Target height. FixedUpdate moves toward it at ySpeed every tick, dazed or not.
	/// </summary>
	protected float _yAirspace = 0;
	protected float _yAirspaceClearance = 0;
	
	//bounds
	private float _boundsHitDistance = 2f;

	public bool DEBUG = false;

	public State _myState;
	public ZState _myZState;
	
	protected bool _isTurning = false;
	
	public GyrocopterSensor _forwardTrigger;
	public GyrocopterSensor _zTrigger;
	
	/// <summary>
	/// Local z of the z sensor as placed when facing right; FixedUpdate mirrors it when facing
	/// left.
	/// </summary>
	private float _zTriggerStartZCoord;
	private bool _boundsHit = false;

    public float YAirspace
    {
        get { return _yAirspace; }
        set { _yAirspace = value; }
    }

	private Animation _animation;

	private void Start()
	{
		//ignore collisions with all players
		foreach(Player player in Globals._players.Values) {
			if(player != null) {
				Mover mover = player._mover;
				if(mover != null) {
					Physics.IgnoreCollision(collider, mover.collider);
				}
			}
		}
		base.Start();
		_myState = State.MOVING;
		_myZState = ZState.LEVEL;
		_shouldMove = false;
		
		
		this._animation = this.GetComponentInChildren<Animation>();
		
		// Starts facing away from the nearer target. For example, 2 units from left and 30 from
		// right gives direction 1 and yaw 0.
		if(Mathf.Abs(_director._leftTarget.transform.position.x - transform.position.x) <
		   Mathf.Abs(_director._rightTarget.transform.position.x - transform.position.x)) {
			this._moveDirection = 1;
			transform.rotation = Quaternion.Euler(new Vector3(0,0,0));
		}
		else
		{
			this._moveDirection = -1;
			transform.rotation = Quaternion.Euler(new Vector3(0,180,0));
		}
		
		_zTriggerStartZCoord = _zTrigger.transform.localPosition.z;
		
		//positioning
		transform.Translate(0, 0, -1 * transform.position.z);
		// The spawn height is the lane until YAirspace is assigned another.
		_yAirspace = transform.position.y;
	}
	
	protected override void Awake ()
	{
		base.Awake ();
	}
	
	protected override void FixedUpdate ()
	{
		// Returning before base.FixedUpdate freezes the base class's update too while paused.
		if(Globals._isGamePaused) {
			return;
		}
		base.FixedUpdate ();
		
		UpdateTimers();
		if(_myState != State.DAZED) {

			CheckSensors();

			CheckZ();
			if(_currentAttackDelay >= _attackDelay) {
				AttemptAttack();
			}
			ExecuteBombingRun();

			// Only one manoeuvre is chosen per tick, in this priority order, and bounds are
			// ignored while already reversing.
			if((_boundsHit || _forwardTrigger._boundsHit) && _myState != State.REVERSING) {
				if(_moveDirection == 1) {
					_idealAngle = 180;
				}
				else
				{
					_idealAngle = 0;
				}
				_moveDirection *= -1;
				_myState = State.REVERSING;
			}
			else if(_needToBank && (_myZState == ZState.LEVEL || _myZState == ZState.TO_LEVEL)) {
				if(_moveDirection == 1) {
					// A yaw of 45 (135 when facing left) turns local right toward negative z, so
					// Move carries the copter outward.
					_idealAngle = 45;
				}
				else
				{
					_idealAngle = 180 - 45;
				}
				// Banking from TO_LEVEL restarts the cycle at LEVEL, and Turn moves it on to
				// TO_OUT in this same tick.
				_myZState = ZState.LEVEL;
				_myState = State.TURNING;
			}
			else if(_canUnbank && _myZState == ZState.OUT) {
				// A yaw of -45 (-135 when facing left) turns local right toward positive z,
				// bringing the copter back toward the z = 0 plane.
				if(_moveDirection == 1) {
					_idealAngle = -45;
				}
				else
				{
					_idealAngle = -180 + 45;
				}
				_myState = State.TURNING;
			}
			

			
			//if moving
			if(_myState == State.MOVING) {
				// _velocity points along local right and Move translates in local space, so the
				// current yaw decides the world direction.
				_velocity = _speed * Vector3.right;
				Move();
			}
			
			if(_myState == State.TURNING) {
				_velocity = _turnSpeed * Vector3.right;
				Turn();
				Move();
			}
			
			if(_myState == State.REVERSING) {
				_velocity = _turnSpeed * Vector3.right;
				Turn();
				Move();
			}
			
			if(_moveDirection == 1) {
				// A 180-degree yaw flips local z, so the offset is negated when facing left to
				// keep the sensor on the same world-z side.
				_zTrigger.transform.localPosition = new Vector3( _zTrigger.transform.localPosition.x, _zTrigger.transform.localPosition.y, _zTriggerStartZCoord);
			}
			else
			{
				_zTrigger.transform.localPosition =
					new Vector3( _zTrigger.transform.localPosition.x, _zTrigger.transform.localPosition.y, -1*_zTriggerStartZCoord);
			}
			
			if(_myZState == ZState.LEVEL) {
				// While level, any z drift is removed.
				transform.position = new Vector3(transform.position.x, transform.position.y, 0);
			}
		}
		//DAZED!!
		else {
			if(DEBUG) {
				_model.renderer.material.color = Color.magenta;
			}
			//daze flythrough
			if(!PlayerProfile.HaveAllDoneAction("dazedGyrocopter")) {
				
				// The tutorial is shown until every profile has done the dazedGyrocopter action.
				CameraFlyThrough tutorialFlythrough = Globals._game.GetTutorialFlythrough();
				if(tutorialFlythrough) {
					tutorialFlythrough.ClearWaypoints();
					tutorialFlythrough.AddWaypoint(this.gameObject, 3f, "Dazed Gyrocopter", "Hookshot it to get a repair block");
					tutorialFlythrough.StartFlythrough();
				}
				
				PlayerProfile.DoAction("dazedGyrocopter");
			}
		}
		//if above or below yairspace, go to yairspace
		if(transform.position.y > _yAirspace) {
			float yPositionVariation = ySpeed * Time.deltaTime;
			// Snaps to the target when within one step, so the height never overshoots. For
			// example, ySpeed 0.5 with a 0.02 s step moves 0.01 per tick.
			if(Mathf.Abs(transform.position.y - _yAirspace) < yPositionVariation) {
				transform.position = new Vector3(transform.position.x, _yAirspace, transform.position.z);
			}
			else
			{
				transform.Translate(0, -yPositionVariation, 0);
			}
		}
		else if(transform.position.y < _yAirspace) {
			float yPositionVariation = ySpeed * Time.deltaTime;
			if(Mathf.Abs(transform.position.y - _yAirspace) < yPositionVariation) {
				transform.position = new Vector3(transform.position.x, _yAirspace, transform.position.z);
			}
			else
			{
				transform.Translate(0, yPositionVariation, 0);
			}
			
		}
		
	}
	
	private void Turn()
	{
		// The angle is set outright, so the completion branch below always runs in the same call.
		_currentAngle = _idealAngle;
		transform.rotation = Quaternion.Euler(new Vector3(0, _currentAngle, 0));
		if(_currentAngle == _idealAngle) {
			// A finished TURNING returns to MOVING and then falls into the z chain, advancing the
			// bank cycle one step. A finished reversal clears _boundsHit and leaves ZState
			// unchanged.
			if(_myState == State.TURNING) {
				_myState = State.MOVING;
			}
			if(_myState == State.REVERSING) {
				_boundsHit = false;
				_myState = State.MOVING;
			}
			else if(_myZState == ZState.LEVEL) {
				_myZState = ZState.TO_OUT;
			}
			else if(_myZState == ZState.TO_OUT) {
				_myZState = ZState.OUT;
			}
			else if(_myZState == ZState.OUT) {
				_myZState = ZState.TO_LEVEL;
			}
			else if(_myZState == ZState.TO_LEVEL) {
				_myZState = ZState.LEVEL;
			}
		}
	}
	
	private void Move()
	{
		transform.Translate(_velocity * Time.deltaTime);
	}
	
	private void AttemptAttack()
	{
		PlayerMovement closestPlayer = null;
		foreach (Player currPlayer in Globals._players.Values)
    	{
			// Players without a game object are skipped, and the first valid player becomes the
			// initial closest.
			if(!currPlayer._gameObject) {
				continue;
			}
			if(closestPlayer == null) {
				closestPlayer = currPlayer._mover.GetComponent<PlayerMovement>();
				continue;
			}
			if(currPlayer._gameObject) {
				PlayerMovement currPlayerMovement = currPlayer._mover.GetComponent<PlayerMovement>();
				
				if(currPlayerMovement && Vector3.Distance(transform.position, closestPlayer.transform.position) > Vector3.Distance(transform.position, currPlayerMovement.transform.position)) {
					closestPlayer = currPlayerMovement;
				}
			}
		}
		
		if(closestPlayer) {
			// Rough fall time from the copter's height, t = sqrt(|y / g|); for example, y 20 with
			// gravity -9.81 gives about 1.43 s.
			float estimatedTimeToFlameOut = Mathf.Sqrt(Mathf.Abs(transform.position.y / Physics.gravity.y));
			Vector3 playerEstimatedPosition = transform.position;
			// Shifts the player's x back by the copter's travel over that time, and only this x
			// gap is compared against _attackClearance.
			playerEstimatedPosition.x = closestPlayer.transform.position.x - (_velocity.x * _moveDirection * estimatedTimeToFlameOut);
			if(Mathf.Abs(playerEstimatedPosition.x - transform.position.x) <= _attackClearance) {
				_isAttacking = true;
			}
		}
	}
	
	public void ExecuteBombingRun()
	{
		// Fires one shot each time the inter-shot timer fills, until the run's shot count is
		// reached.
		if(_isAttacking &&
		   _currentTimeBetweenBombingRunShots >= _timeBetweenBombingRunShots &&
		   _numShotsInThisBombingRun < _numShotsInBombingRun) {
			// mouth_open clamps on its last frame, so the mouth stays open until mouth_close plays
			// at the end of the run.
			if(!_animation.IsPlaying("mouth_open")) {
				_animation.Play("mouth_open");
			}
			
			GameObject go = (GameObject)Instantiate(_shotType, transform.position, transform.rotation);
			Projectile currProj = go.GetComponent<Projectile>();
			if(currProj) {
				currProj.SetFiredByEnemy(true);
				// Shots take the copter's forward speed and facing.
				currProj.SetSpeed(_velocity.x);
				currProj.SetDirection(new Vector3(MoveDirection, 0, 0));
                currProj._damage = _damage;
			}
			else
			{
				Debug.LogError("_shotType in Gyrocopter " + name + " at " + transform.position + " is not a projectile and it should be.");
			}
			_numShotsInThisBombingRun++;
			_currentTimeBetweenBombingRunShots = 0f;
		}
		else if(_isAttacking && _numShotsInThisBombingRun >= _numShotsInBombingRun) {
			// Setting the inter-shot timer to full lets the next run fire its first shot at once,
			// while the attack delay restarts from zero.
			_isAttacking = false;
			_numShotsInThisBombingRun = 0;
			_currentTimeBetweenBombingRunShots = _timeBetweenBombingRunShots;
			_currentAttackDelay = 0f;
			_animation.Play("mouth_close");
		}
	}
	
	private void CheckSensors()
	{
		// Something ahead calls for a bank, and a clear z sensor means the way back toward z = 0
		// is free.
		if(_forwardTrigger.IsColliding) {
			_needToBank = true;
		}
		else {
			_needToBank = false;
			
		}
		if(_zTrigger.IsColliding) {
			_canUnbank = false;
		}
		else {
			
			_canUnbank = true;
			
		}
		
		// Only the target in the direction of travel counts, within _boundsHitDistance on x.
		if(MoveDirection == -1) {
			if(Mathf.Abs(_director._leftTarget.transform.position.x - transform.position.x) < _boundsHitDistance) {
				_boundsHit = true;
				return;
			}
		}
		
		if(MoveDirection == 1) {
			if(Mathf.Abs(_director._rightTarget.transform.position.x - transform.position.x) < _boundsHitDistance) {
				_boundsHit = true;
				return;
			}
		}
		
		_boundsHit = false;
	}
	
	private void CheckZ()
	{
		// Ends an outward bank once z reaches _bankDistance; the TURNING state makes Turn advance
		// TO_OUT to OUT.
		if(_myZState == ZState.TO_OUT) {
			if(transform.position.z <= _bankDistance) {
				if(_moveDirection == 1) {
					_idealAngle = 0;
				}
				else
				{
					_idealAngle = 180;
				}
				_myState = State.TURNING;
				_model.transform.localPosition = Vector3.zero;
			}
		}
		if(_myZState ==  ZState.TO_LEVEL) {
			// Ends the return once z is back at 0 or beyond; Turn then advances TO_LEVEL to LEVEL.
			if(transform.position.z >= 0) {
				if(_moveDirection == 1) {
					_idealAngle = 0;
				}
				else
				{
					_idealAngle = 180;
				}
				_myState = State.TURNING;
				_model.transform.localPosition = Vector3.zero;
				
			}
		}
	}

	public override void UpdateDazedCount(int playerNumber) {
		base.UpdateDazedCount(playerNumber);
		Globals.IncrementStats(Stats.pgflyemysdazed, 1, playerNumber);
	}

    public override void UpdateUnconsciousCount(int playerNumber)
    {
		base.UpdateUnconsciousCount(playerNumber);
		Globals.IncrementStats(Stats.pgflyemyskilled, 1, playerNumber);
	}

	protected void UpdateTimers()
	{
		// Each timer stops just past its limit instead of growing without bound.
		if(_currentAttackDelay <= _attackDelay) {
			_currentAttackDelay += Time.deltaTime;
		}
		// The daze timer runs only after OnDaze sets it to zero; ExitDaze sets it back to its
		// maximum, which stops it again.
		if(_currentDazeTimer < _maxDazeTimer) {
			_currentDazeTimer += Time.deltaTime;
			if(_currentDazeTimer >= _maxDazeTimer) {
				ExitDaze();
			}
		}
		if(_currentTimeBetweenBombingRunShots <= _timeBetweenBombingRunShots) {
			_currentTimeBetweenBombingRunShots += Time.deltaTime;
		}
	}
	
	private void OnZeroHealth()
	{
		// The first zero health dazes the copter; zero health while dazed kills it and leaves a
		// block.
		if(_myState == State.DAZED) {
			KillEnemyAndCreateBlock();
		}
		else {
			OnDaze(0);
		}
	}
	
	public override void TakeDamageFromPlayer (int damage, GameObject player, bool affectsIfDazed, bool attackPlayerBack, Turret turret)
	{
		base.TakeDamageFromPlayer (damage, player, affectsIfDazed, attackPlayerBack, turret);
		
		// The hit reaction is skipped while the stun clip is playing.
		if(!_animation.IsPlaying("stun")) {
			_animation.PlayQueued("get_hit", QueueMode.PlayNow);
		}
	}
	
	public override void OnDeath()
	{
		base.OnDeath();
		Destroy(this.gameObject);
	}
	
	protected override void OnDaze(int extraXP) {
		base.OnDaze(extraXP);
		_isDazed = true;
		_currentDazeTimer = 0f;
		_myState = State.DAZED;
		//can be hookshot
		GetComponent<Hookshotable>().myCanBeHitBy = Hookshotable.CanBeHitBy.ALL_HOOKSHOTS;
		
		_animation.Stop("idle");
		_animation.Play("idle_additive");
		_animation.Play("stun");
		
	}
	
	
	protected override void ExitDaze()
	{
		base.ExitDaze();
		_isDazed = false;
		
		// Comes back with a quarter of full health, truncated; for example, 45 full health gives
		// 11.
		_hitPoints.SetHealth((int)(_hitPoints.GetFullHealth() * 0.25f));
		
		
		_myState = State.MOVING;
		_currentDazeTimer = _maxDazeTimer;
		//can NEVER be hit by hookshot if not dazed
		GetComponent<Hookshotable>().myCanBeHitBy = Hookshotable.CanBeHitBy.NO_HOOKSHOTS;
		if(_model && DEBUG) {
			_model.renderer.material.color = Color.gray;
		}
		
		_animation.Stop("stun");
		_animation.Stop("idle_additive");
		_animation.Play("idle");
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.GetComponent<EnemySpawner>()) {
			_boundsHit = true;
		}
	}

	public override Vector3 GetVelocity ()
	{
		return _velocity * _moveDirection;
	}
}
