using System;
using System.Collections.Generic;
using UnityEngine;

public class Game:MonoBehaviour{
	//Public variables
	public int _winLevel = 2;
	private int _numPlayersToSpawnIfUndefined = 2;
	public Vector2 _rightArrowLocation;
	
	public Vector2 _leftArrowLocation;
	
	public Texture2D _rightArrowTexture;
	
	public Texture2D _leftArrowTexture;
	
	public Menu _postGameMenu;
	
	public GameObject _pauseMenu;
	
	public bool _isTutorial;
	
	public int _levelXP;
	
	public bool _arrowsEnabled = true;
	
	public bool _isLevel = true;
	
	public float _moveMargin = 0.05f;
	
	public float _cameraMarginInWorldspace = 0.15f;
	
	public float _cameraYMarginInWorldSpace = 0.15f;
	
	public float _maxCameraZ = -12.0f;
	
	public float _minCameraZ = -30.0f;
	
	public float _zoomResponseSpeed = 1.0f;
	
	public int _dampFactor = 6;
	
	public float _maxCameraYSpeed = 10.0f;
	
	public List<Checkpoint> _checkpoints;	//List of checkpoints. Intermittant listing of Checkpoints will cause an error
	
	public List<Phase> _phases;	//List of phases. Intermittant listing of phases will cause an error
	
	public List<HitPoints> _destructibleObjects;
	
	public List<Catwalk> _catwalks;
	
	internal Vector3 GetLeftEdge(){
		// In MoveCamera, _leftEdge comes from the ray through screen pixel (0,0).
		return _leftEdge;
	}
	
	internal Vector3 GetRightEdge(){
		return _rightEdge;
	}
	
	//Private variables
	private bool _showPostscreen = true;
	private TimelineScript __timeline;	//The timeline script for controlling Timeline and Event objects
	private AIDirector _director;	//Handle to the AI Director for level control of enemies, used primarily to determine end of level
	private GameObject _rightArrow;	//Dynamic GUIText object for displaying how many units exist off-screen to the right
	private GameObject _leftArrow;	//Dynamic GUIText object for displaying how many units exist off-screen to the left
	private GUIText _rightArrowText;
	private GUIText _leftArrowText;
	private Countdown _countdown;	//Handle to its own GUIText object to display the countdown to the player
	private TooltipDisplay _tooltips;
	private bool _gameOver;
	
	private Vector3 _leftEdge;
	
	private Vector3 _rightEdge;
	
	private bool _wantsToUnpause;
	
	private bool _isGameEnding;		
	
	private float _gameStartTime;		//Marks the start of the game level. Used for stat tracking
	
	private int _escapees;		//number of human escapees
	
	int __currentCheckpointNumber = 0;	//The number corresponding to the current checkpoint. Used for restarting levels
	
	int __currentPhaseNumber = 0;		//The number of the current phase. Used to destroy the previous phase
	
	public bool _hookshotLocked = false;
	
	public bool _dynamiteLocked = false;
	
	private CameraFlyThrough _tutorialFlyThrough;
	
	public NPCDialogue _activeDialogue;
	
	public T CreateFlyingText<T>(string type, Vector3 spawnLocation, List<GameObject> targets, string value, int playerNumber) where T : FlyingText{
		GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Popups/" + type));
		go.transform.position = DynamicText.GetScreenCoordinates( spawnLocation);
		T flyText = go.GetComponent<T>();
		flyText.SetTargets(targets);
		flyText.SetValue (value,playerNumber);
		flyText.SetColor(Globals.sBlue);
		return flyText;
	}
	
	/**
	 * Returns the current timeline. If there is no timeline object, this function
	 * causes problems. 
	 **/
	public TimelineScript _timeline{
		get{
			if(__timeline == null){
				__timeline = (TimelineScript)FindObjectOfType(typeof(TimelineScript));
			}
		
			return __timeline;
		}
	}
	
	public AIDirector Director {
		get {
			return _director;
		}
	}
	
	public bool IsGameEnding {
		get {
			return _isGameEnding;
		}		
	}
	
	public int Escapees {
		get {
			return _escapees;
		}
	}
	
	//Getter for whether the game is over
	public bool IsGameOver(){
		return _gameOver;
	}

	/**
	 * Setter and Getter of the current checkpoint number. The setter is intended to be used
	 * for loading the next checkpoint. It deactivates the previous checkpoint, swaps the
	 * checkpoint number, then activates the new checkpoint.
	 **/
	public int _currentCheckpointNumber {
		get {
			return __currentCheckpointNumber;
		}
		set {
			// Out-of-range current numbers are only logged, so the new value is still stored and
			// SwitchCheckpoint still runs.
			if(__currentCheckpointNumber < _checkpoints.Count){
				_checkpoints[__currentCheckpointNumber].Deactivate();
			}
			else{
				Debug.LogError("Checkpoint deactivation error: " + __currentCheckpointNumber +" is not defined in the Checkpoint list.");
			}
			// Never moves backwards: Max keeps the larger of the current and requested number, so
			// setting a lower value re-activates the current checkpoint instead of an earlier one.
			__currentCheckpointNumber = Mathf.Max(_currentCheckpointNumber, value);
			
			SwitchCheckpoint();
		}
	}
	
	/**
	 * Sets and gets the current phase number. Sets the camera max distance to the max defined in the phase. 
	 **/
	public int _currentPhaseNumber {
		get {
			return __currentPhaseNumber;
		}
		set {
			if(__currentPhaseNumber < _phases.Count){
				_phases[__currentPhaseNumber].Deactivate();
			}
			else{
				Debug.LogError("Phase deactivation error: " + __currentPhaseNumber +" is not defined in the Phase list.");
			}
			// Unlike the checkpoint setter, any value is accepted here, including -1 from a failed
			// IndexOf; SwitchPhase then logs an error for numbers at or past the count.
			__currentPhaseNumber = value;
			
			SwitchPhase();
		}
	}
		
	/**
	 * Sets up the relevant objects the Game class uses to manage the level.
	 **/
	void Awake(){
		_director = (AIDirector)FindObjectOfType(typeof(AIDirector));
		_countdown = GetComponent<Countdown>();
		_tooltips = GetComponent<TooltipDisplay>();
		Globals._game = this;
		_catwalks = new List<Catwalk>();
	}
	
	public CameraFlyThrough GetTutorialFlythrough(){
		if(_tutorialFlyThrough == null){
			GameObject go = (GameObject)Instantiate(Resources.Load("Tutorials/FlythroughTutorials"));
			_tutorialFlyThrough = go.GetComponent<CameraFlyThrough>();
		}
	
		return _tutorialFlyThrough;
	}
	
	public TooltipDisplay GetTooltips(){
		return _tooltips;
	}
	
	public float GetGameStartTime(){
		return _gameStartTime;
	}
	
	public int GetEscapees(){
		return _escapees;
	}
	
	private void SetupUIArrows() {
		_rightArrow = ButtonImage.PrepGUIImage ("RightArrow", _rightArrowTexture, new Vector2(), 1.0f);
		_leftArrow = ButtonImage.PrepGUIImage ("LeftArrow", _leftArrowTexture, new Vector2(), 1.0f);
	 
		_rightArrowText = _rightArrow.AddComponent("GUIText") as GUIText;
		_rightArrowText.font = Resources.Load("Fonts/MOOLBOR") as Font;
		_leftArrowText = _leftArrow.AddComponent("GUIText") as GUIText;
		_leftArrowText.font = Resources.Load ("Fonts/MOOLBOR") as Font;
		_rightArrowText.text = "";
		_leftArrowText.text = "";
	 
		_rightArrow.transform.position = _rightArrowLocation;
		_leftArrow.transform.position = _leftArrowLocation;
	 
		_rightArrow.active = false;
		_leftArrow.active = false;
	}

	void Start() {
		Globals.Startup();

		if (_isLevel) {
			SetupUIArrows();

			//If the player is strapped in, nothing need be done. If not, add a player based on the passed parameters.
			if (Globals._players.Count == 0) {
				// Player numbers start at 1, matching WinPlayer(1) and the keys used in
				// Globals._players.
				for (int i = 1; i <= _numPlayersToSpawnIfUndefined; i++) {
					Globals.RegisterPlayer(i);
				}
			}
			foreach (Player player in Globals._players.Values) {
				player._gameInfo = new Player.PerGamePlayerInfo();
				player._gameInfo._isDead = false;
				player._gameInfo._hasWon = false;
			}
			Globals.ResetPerGameStats();
		}

		//Record the start of the game for stats purposes
		_gameStartTime = Time.time;

		//Set checkpoint and phase numbers to 0. They should be when a level is loaded anyway, but that's not always the case
		__currentCheckpointNumber = 0;
		__currentPhaseNumber = 0;

		//if there's a timeline, clean it and reset it
		if (_timeline != null) {
			_timeline.ResetAllEvents();
		}

		//Set the first checkpoint active
		SwitchCheckpoint();

		//Following the checkpoint, set the phase
		SwitchPhase();
	}
	
	/**
	 * Changes the checkpoint if a checkpoint exists and there is a previous checkpoint. 
	 * Deactivates the first checkpoint upon level start.
	 **/
	private void SwitchCheckpoint(){		
		if(_checkpoints.Count > 0 && _currentCheckpointNumber < _checkpoints.Count){
			//Clean previously spawned stuff	
			if(_checkpoints[_currentCheckpointNumber] != null){
				_checkpoints[_currentCheckpointNumber].Activate();
				
				foreach(Player player in Globals._players.Values){
					// Dead players' objects are destroyed when a checkpoint activates, so they are
					// not carried into the new section.
					if(player._gameInfo._isDead){
						player._gameObject.GetComponentInChildren<PlayerHitPoints>().DestroyReviveIcon();
						DestroyObject(player._gameObject);
					}
				}

				//Save'n reset our universal timeline
				if(_timeline){
					_timeline.SaveState();
				}
				// Load's new level
				_currentPhaseNumber = _phases.IndexOf(_checkpoints[_currentCheckpointNumber]._phaseToLoad);
				SwitchPhase();
			}
			else{
				Debug.LogError("Could not find current checkpoint. Number = " + _currentCheckpointNumber);
			}
		}
		else if(_isLevel){
			Debug.LogError("Checkpoint activation error: " + _currentCheckpointNumber +" is not defined in the Checkpoint list.");
		}
	}
	
	/**
	 * Duplicate of the SwitchCheckpoint method, but for phases (i.e. prefabs in Holder). This method loads 
	 * the new phase, sets it active, then sets the max distance on the camera for use during level
	 * interpolation. 
	 **/
	private void SwitchPhase(){
		if(_phases.Count > 0 && _currentPhaseNumber >= 0 && _currentPhaseNumber < _phases.Count){
			Phase phase = _phases[_currentPhaseNumber];
			if(phase != null){
				phase.Activate();
				_maxCameraZ = phase._maxCameraZoom;
			}
			else{
				Debug.LogError("Could not find current phase. Number = " + _currentPhaseNumber);
			}
		}
		else if(_isLevel){
			Debug.LogError("Phase activation error: " + _currentPhaseNumber +" is not defined in the Phase list.");
		}
	}
	
	/**
	 * Conceptually backwards. Gives the height held in phase, but gets it from the game. Updated when the
	 * phase changes.
	 **/
	public float GetFloorHeight(){
		// Throws if the current phase number is outside the phase list, for example -1 after a
		// failed IndexOf.
		return _phases[_currentPhaseNumber]._floorHeight;
	}
	
	/**
	 * Destroys everything in the pressing area, calls the destroy methods on all enemies and effects and set the arrows
	 * to off and blank. 
	 **/
	private void ClearLevel(){
		Block.DestroyAll(true,false);
		Globals.DestroyAllHumans(true);
		Globals.DestroyAllEffects();
		_director.DestroyAllEnemies();
		_leftArrow.active = false;
		_rightArrow.active = false;
		
		foreach ( EnemySpawner spawner in _director._enemySpawners ){
			spawner.ClearSpawner();
		}
	}
	
	//Method to reset the current checkpoint. Displays the game over text, clears the level,
	//restores the timeline and respawns the players at the checkpoint.
	public void LoadCurrentCheckpoint(){
		// Most of this is to spawn and set text
		_tooltips.DisplayFromEvent("Game Over", true, null, true);
		ClearLevel();
		// Set before RestoreState so the checkpoint's phase is active again when the timeline is
		// rolled back.
		_currentPhaseNumber = _phases.IndexOf(_checkpoints[_currentCheckpointNumber]._phaseToLoad);
		_timeline.RestoreState();
		
		//Brings back the dead players
		foreach(Player player in Globals._players.Values) {			
			player._gameInfo._isDead = false;
			player._gameInfo._hasWon = false;
		}
		
		//Spawn players that are still alive
		foreach ( GameObject spawner in _checkpoints[_currentCheckpointNumber]._playerSpawners ) {
			if ( spawner ) {
				spawner.GetComponent<PlayerSpawner>().Reset();
			}
		}
	}
	
	private void MoveCamera(float rightExtreme, float leftExtreme, float topExtreme) {
		Camera camera = Camera.main;
		
		Ray leftRay = camera.ScreenPointToRay(new Vector3(0,0,0));
		Ray rightRay = camera.ScreenPointToRay(new Vector3(camera.GetScreenWidth(),camera.GetScreenHeight(),0));	
	 
		// Intersects each ray with the z = 0 plane: origin - dir * (origin.z / dir.z). For
		// example, origin z = -20 and dir z = 0.5 move 40 units along the ray. The ray at (0,0)
		// gives the bottom-left corner, and the ray at the full screen size gives the top-right
		// corner.
		_leftEdge = leftRay.origin-leftRay.direction*leftRay.origin.z/leftRay.direction.z;
		_rightEdge = rightRay.origin-rightRay.direction*rightRay.origin.z/rightRay.direction.z;
		
		// A positive value means the rightmost player is within the margin of the visible edge, or
		// past it, and the camera must pan or zoom out by that much. A negative value means there
		// is slack on that side.
		float rightDeltaX = rightExtreme - (_rightEdge.x-_cameraMarginInWorldspace);
		float leftDeltaX = _leftEdge.x+_cameraMarginInWorldspace-leftExtreme;
		float newX = 0.0f;		//Where X will be
		
		
		// When both sides have slack, x stays put. Otherwise the camera pans toward the side that
		// overflows more.
		if(leftDeltaX < 0 && rightDeltaX < 0 ) {
			newX= camera.transform.position.x;
		} else if(rightDeltaX > leftDeltaX) {
			newX = camera.transform.position.x + rightDeltaX;
		} else {
			newX = camera.transform.position.x - leftDeltaX;
		}
		
		float wantedDeltaZoom = 0.0f;
		// If either side overflows, the zoom follows the larger overflow. If neither does, the
		// zoom follows the smaller slack, which is negative, so the camera zooms in.
		if(rightDeltaX > 0 || leftDeltaX > 0 ) {
			wantedDeltaZoom = Mathf.Max(rightDeltaX, leftDeltaX);
		} else {
			wantedDeltaZoom = Mathf.Min(rightDeltaX, leftDeltaX);
		}
		
		float wantedDeltaYZoom = topExtreme - (_rightEdge.y-_cameraYMarginInWorldSpace);
		
		// Z grows more negative to zoom out. With speed 1, 100 * deltaTime of 0.02 and an overflow
		// of 0.5, the camera moves back 1 unit per call. The result is clamped to [_minCameraZ,
		// _maxCameraZ].
		float newZoom = camera.transform.position.z - _zoomResponseSpeed*100*Time.deltaTime* Mathf.Max (wantedDeltaZoom, wantedDeltaYZoom);
		newZoom= Mathf.Min(Mathf.Max (newZoom, _minCameraZ), _maxCameraZ);
		float height = _maxCameraZ-newZoom;
		// Raises the camera by tan(FOV/2) times its distance behind _maxCameraZ, so the floor
		// framing holds as it zooms out. With a 60° FOV and a height of 10, that is about 5.77
		// units.
		float increaseY = Mathf.Tan(Mathf.Deg2Rad* (camera.fieldOfView*0.5f)) *height;
		
		Vector3 wantedPosition = new Vector3(newX, 
		_phases[_currentPhaseNumber]._cameraY+increaseY,
		newZoom);
		
		
		Vector3 inverseDeltaPosition = wantedPosition- camera.transform.position;
		Vector3 dampedMovement = Vector3.zero;

		// When zooming out, the camera snaps to the target at once. Otherwise it moves
		// 1/_dampFactor of the way there; with 6, that is one sixth of the gap per call.
		// _dampFactor must be non-zero.
		if (inverseDeltaPosition.z < 0.0f) {
			dampedMovement = wantedPosition;
		} else {
			dampedMovement = (1.0f/_dampFactor)*(wantedPosition + (_dampFactor-1)*camera.transform.position);
		}
		
		// Clamp the camera's vertical displacement to a maximum speed
		camera.transform.position = new Vector3(
			dampedMovement.x, 
			camera.transform.position.y + Mathf.Clamp (dampedMovement.y - camera.transform.position.y, -_maxCameraYSpeed * Time.deltaTime, _maxCameraYSpeed * Time.deltaTime),
			dampedMovement.z);
	}
	
	void AdjustCameraZoom(){
		if(Globals._isGamePaused){
			return;
		}

		// Only living players whose object and Mover exist count, so the camera ignores dead
		// players. If there are none, the camera doesn't move.
		List<Vector3> actualGracePoints = new List<Vector3>();
		
		foreach (Player player in Globals._players.Values) {
			if(player._gameObject != null && !player._gameInfo._isDead) {
				Mover mover = player._mover;
				if(mover){
					actualGracePoints.Add (mover._cogBone.position);
				}
			}
		}
		
		if(actualGracePoints.Count > 0){
			
			//Setup right and left extremes to extremes of the first vector3 in grace points
			
			float rightExtreme;
		 
			float leftExtreme = rightExtreme = actualGracePoints[0].x;
		
			float topExtreme = actualGracePoints[0].y;
			foreach ( Vector3 gracePoint in actualGracePoints) {
				// Find the extremes based on their x value
				float xPosition = gracePoint.x;
				float yPosition = gracePoint.y;
				// The else-if is fine here because both extremes start at the first point, so one
				// x can't be both a new max and a new min.
				if (xPosition > rightExtreme) {
					rightExtreme = xPosition;
				} else if (xPosition < leftExtreme) {
					leftExtreme = xPosition;
				}                
				if (yPosition > topExtreme) {
					topExtreme = yPosition;
				} 
			}
			actualGracePoints.Clear();
		
			// Called twice per step, so the damping and the zoom step are applied twice each
			// FixedUpdate, using edges recomputed from the first move.
			MoveCamera(rightExtreme, leftExtreme, topExtreme);
			MoveCamera(rightExtreme, leftExtreme, topExtreme);
		}
	}
	
	// Key-down is a per-frame input, so the debug keys are read once a frame.
	public void Update(){
		//DEBUG
		HandleDebugInput();
	}
	
	/**
	 * A method that adjusts various in-game objects and checks for defeat/level complete.
	 **/
	public void FixedUpdate(){
		// Do we need to tweak the values on these arrows?
		if(_director){
			int numRight = 0;
			int numLeft = 0;
			
			
			for(int i = 0;i < _director._enemies.Count;i++){
				if(_director._enemies[i] != null){
					// The screen x is normalized by pixel width: values above 1 are past the right
					// edge, and values below 0 are past the left edge.
					float xLocationOnScreen = Camera.main.WorldToScreenPoint( _director._enemies[i].transform.position).x / Camera.main.pixelWidth;
					if(xLocationOnScreen > 1){
						numRight++;
					}
					if(xLocationOnScreen < 0){
						numLeft++;
					}
				}
			}
			
			
			// Setting active false also hides the count text. The text is only rewritten while the
			// arrow is visible.
			_rightArrow.active = numRight > 0 && _arrowsEnabled;
			_leftArrow.active = numLeft > 0 && _arrowsEnabled;
				
			if(_rightArrow.active){
				_rightArrowText.text = numRight + "";
			}
			if(_leftArrow.active){
				_leftArrowText.text = numLeft + "";
			}
		}
		if (_isLevel) {
			AdjustCameraZoom();
		}
	}
	
	public void SetWantToUnpause(bool unpauseState) {
		_wantsToUnpause = unpauseState;
	}
	
	public bool DoesWantToUnpause() {
		return _wantsToUnpause;
	}
	
	/**
	 * Frame-based check for pause. I hate on it.
	 **/
	public void LateUpdate() {
		// Unpausing is delayed to LateUpdate, so input that closed the menu this frame is not also
		// read as gameplay.
		if(_wantsToUnpause) {
			Globals._isGamePaused = false;
			_wantsToUnpause = false;
		}
	}

	/**
	 * Method to kill a player. If everyone is dead, it plays fade out, which triggers the
	 * game over screen.
	 **/
	public void KillPlayer(int playerNum) {
		Globals._players[playerNum]._gameInfo._isDead = true;
		
		bool anyoneAlive = false;
		foreach(Player player in Globals._players.Values) {
			// The checkpoint reload fades in only when every player is dead.
			anyoneAlive |= !player._gameInfo._isDead;
		}
		
		if(!anyoneAlive) {
			GameObject fade = new GameObject("Fade");
			Fade fadeScript = fade.AddComponent<Fade>();
			fadeScript.DoFade(1.0f, new Fade.FUNC( LoadCurrentCheckpoint));
		}
	}
	
	/**
	 * Brings a player back to life on the next checkpoint.
	 **/
	public void RevivePlayer(int playerNum) {
		Globals._players[playerNum]._gameInfo._isDead = false;
	}

	//Main method to win a player. Increments the level complete player count. If that is equal
	//to the number of players, the game is won and a win is triggered!
	public void WinPlayer(int playerNum) {
		Globals._players[playerNum]._gameInfo._hasWon = true;
		
		GameObject.Destroy(Globals._players[playerNum]._gameObject);
		
		if( !_countdown.HasStarted()){
			_countdown.StartFinalCountdown();
		}
	 
		int numHaveWon = 0;
		// Escapees are only counted when there is more than one player, so a solo win leaves
		// _escapees at 0 and gives no escapee bonus.
		if(Globals._players.Count > 1){
			foreach(Player player in Globals._players.Values) {
				if(player._gameInfo._hasWon) {
					numHaveWon += 1;
				}
			}
		}
		
		_escapees = numHaveWon;
		bool everybodyWasAwesome = true;
		
		foreach(Player player in Globals._players.Values) {
			// Win fires only once every registered player has won. Otherwise the fireworks mark
			// the individual exit.
			everybodyWasAwesome &= player._gameInfo._hasWon;
		}
		
		if(everybodyWasAwesome){
			Win();
		}
		else{
			GetCameraFireworks().LaunchForDuration(.5f, true);
		}
	}
	
	private FireworksLauncher GetCameraFireworks(){
		FireworksLauncher fireworks = Camera.main.GetComponentInChildren<FireworksLauncher>();
		if(!fireworks){
			GameObject go = Instantiate(Resources.Load("Effects/Fireworks/FireworksLauncher")) as GameObject;
			go.transform.position = Camera.main.transform.position + Vector3.down * 5  + Vector3.forward * 20;
			go.transform.parent = Camera.main.transform;
			fireworks = go.GetComponent<FireworksLauncher>();
		}
		return fireworks;
	}
	
	public void StartFinalCountdown(float countdownLength) {
		_countdown._countdownLengthInSeconds = countdownLength;
		_countdown.StartFinalCountdown();
	}
	
	/**
	 * Trigger Game over. Not sure what to do with this anymore.
	 **/
	public void TriggerGameOver() {
		GameObject fade = new GameObject("Fade");
		Fade fadeScript = fade.AddComponent<Fade>();
		fadeScript.DoFade(1.0f, new Fade.FUNC( LoadCurrentCheckpoint));
	}

	/**
	 * The method called when the game has been won. Stops all timers and destroys
	 * the current timeline. Sets the win level to the level loaded in the script.
	 * Deletes remaining blocks and walls. Turns off the Director, and loads the score
	 * sceen.
	 **/
	public void Win(){
		// The guard keeps a repeated Win from giving XP or ending the game twice; _gameOver is set
		// even when the body is skipped.
		if(!_gameOver){
			if(_isTutorial){
				foreach(Player player in Globals._players.Values){
					player._profile._playedTutorial.SetValueBool(true);
				}
			}
			ExperienceText.DestroyAllExperienceText();

			if(_levelXP > 0){
				foreach(int playerNumber in Globals._players.Keys) {
					Globals.IncrementStats(Stats.pgexpearned, _levelXP, playerNumber);
				}
			}

			EndGame(true);
			if(!_showPostscreen){
				Globals.LoadLevel(_winLevel, 0.5f);
			}
			else{
				Camera.main.GetComponent<GlowEffect>().enabled = false;
			}
		}
		_gameOver = true;
	}
	
	public void InstantiatePostgameMenu(){
		Instantiate(_postGameMenu);
	}
	
	//Main end of game method. Destroys the director, the timeline, and remaining game objects. It's easily enough triggered and should
	//be highly flexible.
	public void EndGame(bool shouldDisplayPostGameScreen){
		_isGameEnding = true;
		
		// Deactivate the last checkpoint ( i.e. clean it )
		if(_checkpoints.Count > 0 && _currentCheckpointNumber < _checkpoints.Count){
			_checkpoints[_currentCheckpointNumber].Deactivate();
		}
		
		//Destroy the timeline and stop the timer
		if(_timeline){
			Destroy(_timeline);
		}
		_countdown.StopFinalCountdown();
		
		//Assign end-of-game bonuses to the profiles of each player
		AssignEndgameExperienceBonus();
		
		//Clean up remnants of level
		Globals.DestroyAllHumans(true);
		Wall.DestroyAll();
		Block.DestroyAll(true,true);
		if(_director){
			_director.Shutdown();
			_director.gameObject.active = false;
		}

		//Calculate per-game stats and log profile data
		Globals.CalculatePerGameStats();
		
		Globals.DumpAllProfiles();
		
		if(_showPostscreen){
			if(shouldDisplayPostGameScreen){
				//Tell the user the game ended.
				float fadeTime = 2.0f;
				GameObject fade = new GameObject("Fade");
				Fade fadeScript = fade.AddComponent<Fade>();
				fadeScript.DoFade(fadeTime, new Fade.FUNC( InstantiatePostgameMenu));
				
				GetCameraFireworks().LaunchForDuration(fadeTime*.7f, true);
			}
		}
	}
	
	private void AssignEndgameExperienceBonus(){
		//Checks how many escapees there were and assigns a bonus based on the escapees
		//Multipliers are specified in countdown
		if(_escapees > 0){
			// Indexed by escapees minus one, so the bonus list needs at least as many entries as
			// there can be escapees. The bonus is a fraction of the XP earned this game, rounded
			// down.
			float escapeeBonus = _countdown._PlayerXPBonusPercentages[_escapees-1];
			foreach(Player player in Globals._players.Values){
				player._profile.IncStat(Stats.pgexpearned, (int)(player._profile.GetStat(Stats.pgexpearned) * escapeeBonus));	
			}
		}
	}
	
	public GameObject GetWinTrigger(){
		return _phases[__currentPhaseNumber]._winTrigger;
	}
	
	
	public bool GetPlayerAliveState(int playerNum) {
		return !Globals._players[playerNum]._gameInfo._isDead;
	}
	
	/**
	 * Launches the pause menu.
	 **/
	public void LaunchPauseMenu(int playerNum) {
		DestroyPauseMenu();
		Globals._currentMenu = (GameObject)GameObject.Instantiate(_pauseMenu);
		
		//Will recalculate stats in preparation for the pause menu's dbg bar being displayed to the player.
		Globals.CalculateTeamStats();
	}
	
	/**
	 * Destroys the pause menu. Clens up unclosed file access and deletes the pause
	 * menu's entire gameobject. Should reset the _currentMenu variable when destroyed,
	 * but that results in a fatal error.
	 **/
	public void DestroyPauseMenu() {
		if(Globals._currentMenu){
			Globals._currentMenu.GetComponent<Menu>().Cleanup();
			GameObject.Destroy(Globals._currentMenu);
		}
		else{
			Debug.Log("no menu to destroy!");
		}
	}
	
	public void ResumeGame() {
		DestroyPauseMenu();
		Globals.TogglePaused(Globals._pausedPlayerNumber, true);
	}
	
	/**
	 * Just to give the button a function to call. Ends the game without showing the postgame
	 * screen, then lets the user out of the pause menu, then loads the shell.
	 **/
	public void ReturnToShell() {
		Debug.Log("return to shell called!");
		EndGame(false);
		ResumeGame();
		Globals.LoadLevel(0, 0.5f);
	}
	
	/**
	 * Checks the distance of a mover and throws it back.
	 **/
	public static void ClampMover(Mover mover) {
		Game game = Globals._game;
		// Movers are only pushed back while the camera is at or beyond its farthest zoom. Before
		// that, MoveCamera zooms out to keep them in view instead.
		if (Camera.main.transform.position.z > game._minCameraZ) {
			return;
		}
		Vector3 pos = Camera.main.WorldToScreenPoint (mover.transform.position);
		float pctOfWidth = (pos.x / Camera.main.pixelWidth);
		// Holds the mover within _moveMargin of each screen edge. With 0.05, its x stays between
		// 5% and 95% of the width, and its horizontal velocity is zeroed when clamped.
		if ( pctOfWidth > ( 1 - game._moveMargin)) {
			pctOfWidth = 1 - game._moveMargin;
			mover.rigidbody.velocity = new Vector3(0,mover.rigidbody.velocity.y, mover.rigidbody.velocity.z);
		} else if ( pctOfWidth < game._moveMargin) {
			pctOfWidth = game._moveMargin;
			mover.rigidbody.velocity = new Vector3(0,mover.rigidbody.velocity.y, mover.rigidbody.velocity.z);
		}
		// Setting pos.x back and un-projecting keeps pos.z, the screen depth, so the new world x
		// lies on the mover's own depth plane.
		pos.x = pctOfWidth * Camera.main.pixelWidth;
		float newX = Camera.main.ScreenToWorldPoint(pos).x;
		mover.transform.position = new Vector3(newX,mover.transform.position.y,mover.transform.position.z);
	}
	
	/**
	 * Temporary solution to hide boss character leg. Polish week code I think.
	 **/
	public void HideGoblinWalkerFrontLeg() {
		GoblinWalkerAnimations walker = (GoblinWalkerAnimations)FindObjectOfType(typeof(GoblinWalkerAnimations));
		if(walker) {
			walker.HideFrontLeg();
		}
	}
	
	/**
	 * Just a collection of debug methods.
	 **/
	public void HandleDebugInput() {
		if(Input.GetButtonDown("1Back") || Input.GetButtonDown("2Back") || Input.GetButtonDown("3Back") || Input.GetButtonDown("4Back")) {
			Debug.Break();
		}
		
		if(Input.GetKeyDown(KeyCode.LeftBracket)) {
			Globals._game._currentCheckpointNumber = Globals._game._currentCheckpointNumber+1;
		}	
		
		if(Input.GetKeyDown(KeyCode.RightBracket)) {
			Globals._game._currentPhaseNumber = Globals._game._currentPhaseNumber+1;
		}
		
		if(Input.GetKeyDown(KeyCode.P)) {
			if(Globals._isGamePaused){
				Globals.ForceUnpause();
			}
			Globals._game.Win();
		}
		
		if(Input.GetKeyDown(KeyCode.O)) {
			if(Globals._isGamePaused){
				Globals.ForceUnpause();
			}
			Globals._game.WinPlayer(1);
		}
		
		// These keys are checked inside the per-player loop, so one press acts once per registered
		// player.
		foreach(KeyValuePair<int, Player> kvp in Globals._players) {

			Player player = kvp.Value;
			
			if(Input.GetKeyDown(KeyCode.I)) {
				player._gameObject.GetComponent<PlayerHitPoints>().DEBUG_INVINCIBILITY = !player._gameObject.GetComponent<PlayerHitPoints>().DEBUG_INVINCIBILITY;
			}
			
			if(Input.GetKeyDown(KeyCode.Space)) {
				player._profile.DebugUpgradeFully();
			}
			
			if(Input.GetKeyDown(KeyCode.L)) {
				player._profile.DebugLevelUp();	
			}
			
			if(Input.GetKeyDown(KeyCode.Q)) {
				player._profile.BuyRank("meleeRank", "meleeMeter");
			}
			
			if(Input.GetKeyDown(KeyCode.A)) {
				player._profile.BuyRank("rangedRank", "rangedMeter");
			}
			
			if(Input.GetKeyDown(KeyCode.Z)) {
				player._profile.BuyRank("buildRank", "buildMeter");
			}
		}
	}
	
	public void SwitchColor(int playernum){
		Globals.SwitchColor(playernum);
		Globals._players[playernum]._controls._skinnedMeshRenderer.material.SetTexture("_MainTex", Globals._players[playernum]._texture._modelTexture);
	}
}
