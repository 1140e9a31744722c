using UnityEngine;

/// <summary>
/// Per-player driver sitting on the shared kill/revive base: turns one controller's axes and
/// buttons into movement, attacks, bow, hookshot, carrying, NPC talk and reviving, and logs stats
/// under _playerNumber.
/// </summary>
public class PlayerControls : PlayerKillableControls {
		
	/// <summary>
	/// Indexes Globals._players and prefixes every input axis name, so it must be set before Start
	/// runs; changing it later leaves the cached axis names and the hookshot and carry manager on
	/// the old number.
	/// </summary>
	public int _playerNumber;
	
	//Controller names
	private string _jumpName;
	private string _horizontalName;
	private string _verticalName;
	private string _aimHorizName;
	private string _aimHorizNameRaw;
	private string _aimVertNameRaw;
	private string _specialAttackName;
	private string _attackName;
	private string _contextSensitiveName;
	private string _startButtonName;
	
	//Components
	private PlayerAttack _playerAttack;
	private Bow _bow;
	private Hookshot _hookshot;
	private PlayerMovement _movement;
	private SpecialAttack _specialAttack;
	private Defend _defend;
	private PlayerName _name = null;
	private PlayerCarryManager _playerCarryManager;
	private Game _game;
	public SkinnedMeshRenderer _skinnedMeshRenderer;
	private	ActionManager _actionManager;
	
	//Variables for triggers
	private bool _leftTriggerPressed = false;
	private bool _rightTriggerPressed = false;
	private float _timeHoldingRightStick;
	private bool _rightAnalogStickMoved = false;
	private bool _rightStickAlreadyUsed = false;
	private bool _leftStickHeldDown = false;
	
	//Viariables for deadzone - separate for jump/movement
	public float _horizontalMovementDeadzone = 0.19f;
	public float _verticalMovementDeadzone = 0.19f;
	
	public static float _leftStickDownDeadzone = 0.5f;
	public static float _leftStickHorizDeadzone = 0.3f;

	//Hackish way to get back an f if the webplayer is in focus & fullscreen... for now
	private float _idleTime;
	
	//For reviving!!!!1!
	private GameObject _reviveTarget = null;
	
	//Used to limit movement when npc is talking
	private NPC _activeNPC = null;
	
	//Something like this for having the player halt when they get hit by killVolume
	private KillVolume _hitKillVolume;
	
	public PlayerAttack PlayerAttack{
		get { return _playerAttack; }
	}
	
	public Bow PlayerBow{
		get { return _bow; }
	}
	public Hookshot PlayerHookshot{
		get { return _hookshot; }
	}
	public PlayerMovement Movement{
		get { return _movement;}
	}
	public PlayerCarryManager CarryManager{
		get { return _playerCarryManager; }
	}
	public SpecialAttack SpecialAttack{
		get { return _specialAttack; }
	}
	public Defend Defend {
		get { return _defend; }
	}

	public GameObject ReviveTarget {
		get {return _reviveTarget;}	
	}
	
	public void SetActiveNPC(NPC npc) {
		_activeNPC = npc;
	}
	
	public void SetPlayerNumber(int value) {
		_playerNumber = value;
	}
	
	public int GetPlayerNumber() {
		return _playerNumber;
	}
	
	public int GetHitPoints() {
		return _hitPoints.GetHealth();
	}
	
	public Vector3 GetPosition() {
		return _movement.transform.position;
	}
	
	// Use this for initialization
	void Start () {
		// Runs first so _mover, _hitPoints and _audioSource exist before the component lookups
		// below read from _mover.
		base.Start();

		_movement = _mover.GetComponent<PlayerMovement>();
		_playerAttack = _mover.GetComponent<PlayerAttack>();
		_specialAttack = _mover.GetComponent<SpecialAttack>();
		_playerCarryManager = _mover.GetComponent<PlayerCarryManager>();
		_name = _mover.GetComponent<PlayerName>();
		_bow = _mover.GetComponent<Bow>();
		_hookshot = _mover.GetComponent<Hookshot>();
		// Pushed to child components here, once; a later SetPlayerNumber call does not reach them.
		_hookshot.SetPlayerNumber(_playerNumber);
		_playerCarryManager.SetPlayerNumber(_playerNumber);
		_defend = _mover.GetComponent<Defend>();
		_skinnedMeshRenderer.material.SetTexture("_MainTex", Globals._players[_playerNumber]._texture._modelTexture);
		_actionManager = GetComponent<ActionManager>();
		
		if(_actionManager == null)
			Debug.LogError("Error! The Player has no actionManager");
		
		_game = Globals._game;
		
		// Axis names are the player number plus a suffix, e.g. player 2 jumps on "2A" and steers
		// with "2LStickX"; each needs a matching entry in Unity's input settings or GetAxis
		// throws.
		_jumpName = _playerNumber + "A";
		_horizontalName = _playerNumber + "LStickX";
		_verticalName = _playerNumber + "LStickY";
		
		// NOW SEPARATED into two different joysticks!!!!!!!!!!!!!!!!!!!
		_aimHorizName = _playerNumber + "RStickX";
		
		// Unfortunately Unity will smooth the hell out of everything,
		// so get the raw values because we only want 100 or -100 Xs!
		_aimHorizNameRaw = _playerNumber + "RStickXRaw"; 
		_aimVertNameRaw = _playerNumber + "RStickYRaw"; 
		_attackName = _playerNumber + "X";
		_contextSensitiveName = _playerNumber + "B";
		_specialAttackName = _playerNumber +"Y";
		_startButtonName = _playerNumber + "Start";

	}
	
	protected void Update(){
		// The base step may flip REVIVING back to ALIVE, so the status checks below see this
		// frame's result.
		base.Update();
		
		if(Globals._players[_playerNumber]._gameInfo._isDead == false)
		{
			Globals.IncrementStats(Stats.timeplayed, Time.deltaTime, _playerNumber);
		}
		
		// The revive trigger goes inactive once its owner has finished reviving, so this counts
		// one revive for the helper and clears the target.
		if(_reviveTarget && !_reviveTarget.gameObject.active) {
			_reviveTarget = null;
			Globals.SetStats(Stats.timenearrevive, 0, _playerNumber);
			IncrementPlayerStat(Stats.pgrevives); //Revive!!!!
		}
		
		// While paused or pulling up, a living player drops all held input (attack, bow charge)
		// and skips the rest, including the pause button; a dead player falls through.
		if(Globals._isGamePaused || _animations.IsPullingUp) {
			if(Globals._players[_playerNumber]._gameInfo._isDead == false) {
				_mover.Reset();
				_playerAttack.AttackReleased();
				_animations.PlayIdleAnimation();
				if(_bow.IsCharging == true) {
					_bow.ButtonReleased();
				}
				return;
			}
		}
		
		if(Input.GetButtonDown(_startButtonName)) {
			if(Globals._isGamePaused == false)
				_game.LaunchPauseMenu(_playerNumber);
			// Toggles every press, so Start both opens and closes pause; the menu is launched only
			// on the press that pauses.
			Globals.TogglePaused(_playerNumber, true);
		}
		
		//I believe this is to ensure we only take input if we're alive
		if(_playerStatus == PlayerStatus.ALIVE){
			//-1 to 1
			float horizMovement = Input.GetAxis(_horizontalName);
			float verMovement = Input.GetAxis(_verticalName);
			float horizAngle = Input.GetAxis(_aimHorizName);
			float horizAngleRaw = Input.GetAxis(_aimHorizNameRaw);
			float vertAngleRaw = Input.GetAxis(_aimVertNameRaw);
			
			if(Input.GetButtonDown(_jumpName)) {
				_idleTime = 0;
				if(_actionManager.canMove(this)) {
					Globals.PlaySound(GnomadSound.PL_JUMP, _audioSource, false);
					_movement.Jump();
					IncrementPlayerStat(Stats.pgjumps);
				}
			}
			else if(Input.GetButtonUp(_jumpName)) {
				_movement.JumpReleased();
			}
			
			//Only change the way we're looking if the move stick is farther
			//in a direction than the aim stick is.
			if(Mathf.Abs(horizMovement) > _leftStickHorizDeadzone && horizAngle == 0) {
				_idleTime = 0;
				if(_actionManager.canMove(this)) {
					_movement.SetFacing( ApplyDeadzone(horizMovement, _horizontalMovementDeadzone) );
				}
			}
			//Because of window focus issues on the webplayer, _aimHorizName doesn't work reliably on the webplayer
			else if(horizAngle != 0) {
				_idleTime = 0;
				if(_actionManager.canMove(this)) {
					_movement.SetFacing( ApplyDeadzone(horizAngle, _horizontalMovementDeadzone));
				}
			}
			
			// Stick Y is negated because positive axis values point down here; the same sign shows
			// in the catwalk check, where verMovement above 0.5 means pushing down.
			Vector3 moveDirection = new Vector3(ApplyDeadzone(horizMovement, _horizontalMovementDeadzone),
			                                    ApplyDeadzone(-verMovement, _verticalMovementDeadzone), 0.0f);
			if(_actionManager.canMove(this)) {
				_movement.Move(moveDirection);
			}
			else {
				_movement.Move(Vector3.zero);
			}
			
			//Display the name if we are standing still for an extended period of time
			if(moveDirection == Vector3.zero) {
				//We actually define it in the Inspector, so this null check is redundant. Oh well.
				if(_name != null) {
					//Set the idleTime if we are staying still
					if(_idleTime == 0) {
						// Time.time doubles as the "not yet idle" sentinel value 0, so idle
						// tracking starts on the second still frame at the earliest.
						_idleTime = Time.time;
					}
					else if(Time.time - _idleTime > _name._displayTime * .5f) {
						_name.Display();
					}
				}
				_movement.MoveReleased();
			}
			else {
				_idleTime = 0;
			}
						
			if(_bow.ButtonHasBeenPressed() && _bow.IsCharged()) {
				//KLUDGE because of window focus issues on the webplayer, _aimHorizName doesn't work reliably on the webplayer
				if((Mathf.Abs(horizMovement) > _leftStickHorizDeadzone || Mathf.Abs(verMovement) > _leftStickHorizDeadzone)) {
					_idleTime = 0;
					_bow.SetAngleToVector(new Vector2(horizMovement, verMovement));
				}
			}
			if(Input.GetButtonDown(_attackName)) {
				_idleTime = 0;
				// Attack while carrying drops the object instead of attacking; the false argument
				// selects the drop rather than the throw used by the B button.
				if(_playerCarryManager.isCarryingObject()){
					_playerCarryManager.ReleaseObject(false);
				}
				else if(_actionManager.canAttack(this)) {
					_playerAttack.AttackPressed();
				}
			}
			else if(Input.GetButtonUp(_attackName) && _playerAttack.AttackHasBeenPressed()) {
				_playerAttack.AttackReleased();
			}
			
			if(Input.GetButtonDown(_specialAttackName)) {
				// A nearby NPC takes the special-attack button, so no special attack fires during
				// a conversation.
				if(_activeNPC) {
					_activeNPC.Activate(); //NPC Conversations override this
				}
				else {
					_idleTime = 0;
					_specialAttack.Attack();
				}
			}

			if(verMovement > _leftStickDownDeadzone && _actionManager.canMove(this)) {
				// Edge-triggered: dropping through a catwalk happens once per push, not every
				// frame the stick stays down.
				if(!_leftStickHeldDown) {
					Catwalk catwalk = _movement.IsOnACatwalk();
					if(catwalk != null && catwalk._lockPlayerGoingDown == false) {
						catwalk.passObject(GetComponentInChildren<Collider>().gameObject);
						// The small downward nudge starts the drop-through after the catwalk lets
						// this collider pass.
						transform.Translate(Vector3.down*.01f);
					}
				}
				_leftStickHeldDown = true;
			}
			else {
				_leftStickHeldDown = false;
			}
			
			//Releasing		
			if(Input.GetButtonDown(_contextSensitiveName)){
				_idleTime = 0;
				if(_playerCarryManager.isCarryingObject()){
					_playerCarryManager.ReleaseObject(true);
				}
				else if(_reviveTarget != null && !_bow.ButtonHasBeenPressed()) {
						//I've checked multiple times -- Pointless to check if there's an instance before doing this since
						//the object currently goes back to the deactivate state after being the revive object
						_reviveTarget.SendMessageUpwards("Revive");
				}
				else if(_actionManager.canUseBow(this)) {
					if(_reviveTarget == null) {
						if(!Globals._game._dynamiteLocked) {
							_bow.ButtonPressed();
							stopMove();
						}
					}
				}

			}
			// Releasing B cancels an unfinished revive and fires a charged bow; a finished revive
			// has already made the target inactive.
			if(Input.GetButtonUp(_contextSensitiveName)){
				if(_reviveTarget != null) {
					_reviveTarget.SendMessageUpwards("InterruptReviving");
				}

				if(_bow.ButtonHasBeenPressed()) {
					_bow.ButtonReleased();
				}	
			}
		
			// Compares squared raw magnitude with Globals._actionZone, so that value is a squared
			// radius, avoiding a square root.
			if(horizAngleRaw*horizAngleRaw + vertAngleRaw*vertAngleRaw > Globals._actionZone) {
				_idleTime = 0;
				if(_timeHoldingRightStick == 0) {
					_timeHoldingRightStick = Time.time;
				}
				else if(Time.time - _timeHoldingRightStick > 0.5f) {
					Globals.IncrementStats(Stats.hookaimtime, Time.deltaTime, _playerNumber);
				}
				// While carrying, one push of the right stick throws once: sideways drops, up
				// throws, down does nothing, and _rightStickAlreadyUsed blocks repeats until the
				// stick returns.
				if(_playerCarryManager.isCarryingObject() && !_rightStickAlreadyUsed) {
					if(Mathf.Abs(horizAngleRaw) > Mathf.Abs(vertAngleRaw)){
						_playerCarryManager.ReleaseObject(false);
					}
					else if(vertAngleRaw > 0) {
						_playerCarryManager.ReleaseObject(true);
					}
					_rightStickAlreadyUsed = true;
				}
				else if(_actionManager.canUseHookshot(this) && !_rightStickAlreadyUsed){
					_hookshot.AimHookshot(new Vector2(horizAngleRaw, vertAngleRaw));
					
					//This should be some logic that keeps the scale setting from hookAim from being refreshed
					//eveyr FixedUpdate
					if(!_rightAnalogStickMoved) {
						_rightAnalogStickMoved = true;
					}
				}
			}
			//Release condition
			else{
				_timeHoldingRightStick = 0f;
				if(_rightAnalogStickMoved == true && !_rightStickAlreadyUsed && _actionManager.canUseHookshot(this)){
					//declare what direction you want here.
					_hookshot.HookshotPressed();
					IncrementPlayerStat(Stats.pghookshots);
				}
				_rightStickAlreadyUsed = false;
				_rightAnalogStickMoved = false;
			}
		}
		else if (_playerStatus == PlayerStatus.DEAD) {
			// Dead players are forced to let go of movement, attack and any held bow or hookshot
			// so nothing stays active through revival.
			stopMove();
			_playerAttack.AttackReleased();
			if(_rightTriggerPressed == true){
				_bow.ButtonReleased();
				_rightTriggerPressed = false;
			}
			if(_leftTriggerPressed == true){
				_hookshot.HookshotReleased();
				_leftTriggerPressed = false;
			}
		}
	}
	
	/// <summary>
	/// Keeps the full value once outside the deadzone instead of rescaling, e.g. 0.2 with deadzone
	/// 0.19 stays 0.2 and 0.15 becomes 0.
	/// </summary>
	private float ApplyDeadzone(float value, float deadzone) {
		return (System.Math.Abs(value) > deadzone) ? value : 0.0f;
	}
	
	private	void stopMove(){		
		_movement.StopMovement();
	}
		
	/// <summary>
	/// Reached by message from PlayerHitPoints; replaces the base version and also tells the game
	/// and stats about the death.
	/// </summary>
	private void OnZeroHealth() {
		_playerCarryManager.ReleaseObject(false);
		_bow.OnZeroHealth();
		_animations.PlayDeathAnimation();
			
		_playerStatus = PlayerStatus.DEAD;
		_game.KillPlayer(_playerNumber);
		IncrementPlayerStat(Stats.pgdeaths); //Kill er with the motorcycl3
		Globals.PlaySound(GnomadSound.PL_DIE, _audioSource, false);
		// Turns on the death trigger that teammates revive through.
		RigorMortis();
	}
	
	//We are in this other function mainly because we need to use FixedUpdate for
	//the revive, but once we are done we can use this to compare it to other things
	private void KillVolumeLogic(Collider other) {
		KillVolume killVolume = other.gameObject.GetComponent<KillVolume>();

		// Kills unless the volume only teleports; either way the player is moved to a random point
		// within plus or minus _deathRegion on each axis around _deathLocation.
		if(killVolume != null && killVolume._shouldAffectPlayers) {
			if(killVolume._teleportsPlayersRatherThanKills == false) {
				_hitPoints.Kill();
			}
			Vector3 deathRegion = killVolume._deathRegion;
			Transform playerLoc = _movement.gameObject.transform;
			Vector3 deathLocation = killVolume._deathLocation;
			Vector3 randomOffset = new Vector3(Random.Range(-deathRegion.x, deathRegion.x),
			                               Random.Range(-deathRegion.y, deathRegion.y),
			                               Random.Range(-deathRegion.z, deathRegion.z));
			playerLoc.position = deathLocation + randomOffset;
			
			//Make the player stop moving in any direction
			_mover.IsInKillVolume = true;
			_hitKillVolume = killVolume;
		}
	}
	
	public void OnHitTrigger(Collider other) {
		
		base.OnHitTrigger(other);
		if(_playerStatus != PlayerStatus.DEAD) {
			KillVolumeLogic(other);
			
			if(_game && _game.GetWinTrigger() && other.gameObject == _game.GetWinTrigger() ) {
				_game.WinPlayer(_playerNumber);
			}
			else if(other.gameObject.name == "DeathTrigger") {
				// A DeathTrigger sits one or two levels below its player root; the grandparent is
				// used when it exists.
				Transform colliderParent = other.transform.parent.parent;
				if(colliderParent == null) {
					colliderParent = other.transform.parent;
				}
				PlayerControls p = colliderParent.gameObject.GetComponentInChildren<PlayerControls>();
				// Players ignore their own death trigger.
				if(p && GetPlayerNumber() == p.GetPlayerNumber()) {
					return;
				}
				if(_reviveTarget == null) {
					if(colliderParent.GetComponent<PlayerHitPoints>().IsRevivable()) {
						// Stores the play time at which the player came near a revive, reset to 0
						// when leaving or finishing.
						Globals.SetStats(Stats.timenearrevive, Globals.GetStats(Stats.timeplayed, _playerNumber), _playerNumber);
						_reviveTarget = other.gameObject;
					}
				}
			}
		}
	}
	
	public void OnHitTriggerEnd(Collider other) {
		if(other.gameObject.name == "DeathTrigger" && _reviveTarget == other.gameObject) {
			Globals.SetStats(Stats.timenearrevive, 0, _playerNumber);
			_reviveTarget = null;
		}
		KillVolume killVolume = other.gameObject.GetComponent<KillVolume>();
		if(killVolume == _hitKillVolume) {
			_mover.IsInKillVolume = false;		
		}
	}
	
	public override void Revived() {
		IncrementPlayerStat(Stats.pgtimesrevived); //Bounce back from the brink of death... don't know what that means...
		
		//Moved from GameInfo
		_hookshot.disableHookshot();
		_game.RevivePlayer(_playerNumber);
	}
	
	public void IncrementPlayerStat(Stats stat) {
		Globals.IncrementStats(stat, 1, _playerNumber);
	}
	
	public override bool MonsterAttack(int damage, Vector3 attackerLocation, Enemy attacker) {
		Defend defend = GetComponent<Defend>();
		if(defend && defend.ButtonHasBeenPressed()) {
			// A block works only while defending and facing the attacker: facing left blocks
			// attackers on the left. A block deals no damage and returns false.
			if((attackerLocation.x < transform.position.x) == _movement.IsFacingLeft) {
				SendMessageUpwards("IncrementPlayerStat", Stats.pgdefends); //I suppose that could be neat...
				_hitPoints.InterruptRegeneration(_hitPoints.DefendInterruptTime);
				if(attacker && attacker.GetComponent<Peon>()) {
					attacker.GetComponent<Peon>().StunDefend();
				}
				return false;
			}
		}
				
		_mover.SendMessage("HasBeenAttacked"); //Can't really get away from the poor guy can you now?
		_hitPoints.TakeDamage(damage);
		SendMessageUpwards("IncrementPlayerStat", Stats.pgenemyhits); //YEAH!!!
		SendMessageUpwards("IncrementPlayerStat", Stats.pgenemymeleehits); //YEAH!!!
		// True means this hit brought health to zero or below.
		if(_hitPoints.GetHealth() <= 0) {
			return true;
		}
		return false;
	}
}
