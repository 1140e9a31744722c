using UnityEngine;
using System.Collections.Generic;  // use List<>

/// <summary>
/// Walks between destinations and opens one dialogue per stop; _dialogueList and _destinationList
/// are paired by index.
/// </summary>
public class NPC : PlayerAnimations{

	
	public List<NPCDialogue> _dialogueList;
	public List<Transform> _destinationList;
	public GameObject _worldTextPrefab;
	GameObject _triggerButton;

	public float _speed = 5.0f;

	float _worldSpaceHeight;
	int _currentDialogueIndex;
	bool _traveling;
	float _currentXDestination;

	void Start () {

		// Indexes are shared, so a shorter destination list would throw in Activate.
		if( _dialogueList.Count != _destinationList.Count ){
			Debug.LogError( "Dialogue list and Destination list must be the same size" );
		}

		base.Start();

		animation.Play( _veryIdleAnimationName );


		if( _worldTextPrefab ){
			// create the button prompt that will appear over the npc, an empty unmaterialized gameObejct
			_triggerButton = (GameObject)Instantiate(Resources.Load("Popups/YButton"));
			// if it has a parent, it will be destroyed
			_triggerButton.transform.parent = this.transform;
			// Height above the NPC's feet where the prompt and help text float.
			_worldSpaceHeight = 3.8f;

			// Replaces the prefab reference with its instance; the field now doubles as the "world
			// text in use" flag.
			_worldTextPrefab = (GameObject)Instantiate(_worldTextPrefab);
			_worldTextPrefab.transform.parent = this.transform;
			_worldTextPrefab.guiText.text = "For help, press" ;
		}


	}
	
	void Update () {

		// go to the next destination ( not dialogue )
		if (_traveling){
			if (!Globals._isGamePaused){
				PlayAnimation(_walkAnimationName);

				// determine where to go along x
				if (_currentXDestination < gameObject.transform.position.x){
					// migrate to the left
					gameObject.transform.position += Vector3.left * _speed * Time.deltaTime;

					// if passed the current position, turn the idle animation on
					Vector3 current = gameObject.transform.position;
					// Overshoot ends the walk; the position is not snapped back to the
					// destination.
					if ( current.x < _currentXDestination) {
						PlayAnimation(_veryIdleAnimationName);
						// The next dialogue is unlocked only on arrival, so stops without a walk
						// never advance the index.
						_currentDialogueIndex++;
						_traveling = false;
					}
				}else{
					gameObject.transform.position += Vector3.right * _speed * Time.deltaTime;

					// if passed the current position, turn the idle animation on
					if ( gameObject.transform.position.x > _currentXDestination) {
						PlayAnimation(_veryIdleAnimationName);
						_currentDialogueIndex++;
						_traveling = false;
					}
				}
			}

		}
		// if the game is over, destroy the NPC.
		if( Globals._game && Globals._game.IsGameOver() )
		{
			Object.Destroy( gameObject );
			return;
		}
		// follow the location of the npc, only when using world text
		if( _worldTextPrefab)
		{
			// Only valid when _triggerButton was created, which happens exactly when
			// _worldTextPrefab was set in Start.
			_triggerButton.GetComponent<ButtonImage>().RemoveOffset();
			_triggerButton.transform.position = DynamicText.GetScreenCoordinates(this.transform.position + _worldSpaceHeight*Vector3.up);
			_worldTextPrefab.transform.position = DynamicText.GetScreenCoordinates(this.transform.position + _worldSpaceHeight*Vector3.up) + 0.06f*(Vector2.up);
		}

	}

	/// <summary>
	/// Precondition: _currentDialogueIndex is below both list counts; nothing here checks it.
	/// </summary>
	public void Activate(){
		Instantiate(_dialogueList[_currentDialogueIndex]);

		// do desination calculations, if we have one
		if (_destinationList[_currentDialogueIndex]){
			_currentXDestination = _destinationList[_currentDialogueIndex].position.x;
			_traveling = true;
		}else{
			_currentXDestination = gameObject.transform.position.x;
		}

	}

	void OnTriggerEnter(Collider other){
		PlayerHitPoints php = GetComponent<PlayerHitPoints>();
		// NPCs without hit points always talk; ones with them talk only while alive.
		if( (php == null) || ( php && !php.IsDead() )){
			if((_currentDialogueIndex < _dialogueList.Count) && !Globals._isGamePaused && !_traveling && 
				_dialogueList[_currentDialogueIndex]._triggeredByPlayers && other.GetComponent<PlayerCarryManager>() &&
				_dialogueList.Count > _currentDialogueIndex){
				
				// hook up the dialog box as the active NPC
				PlayerControls controls = other.transform.parent.GetComponent<PlayerControls>();
				// Assumes the player's collider has a parent carrying PlayerControls.
				controls.SetActiveNPC(this);
			}
		}
	}

	void OnTriggerExit(Collider other){
		// null check fix
		if( other.transform.parent )
		{
			// fix for NRE on Level with all peapods
			PlayerControls controls = other.transform.parent.GetComponent<PlayerControls>();
			if( controls )
			{
				controls.SetActiveNPC( null );
			}
		}

	}

	public void TakeDamage( int amount ){
		GetComponent<PlayerHitPoints>().TakeDamage( amount );
	}

	// called when the player run's out of hit points
	void OnZeroHealth()
	{
		// we can't disable the rigidbodies, because it causes huge performance drops on level reload
		GetComponentInChildren<BoxCollider>().isTrigger = true;
	}

	// called when the player is revived
	void Revived()
	{
		PlayAnimation( _veryIdleAnimationName );
	}

}
