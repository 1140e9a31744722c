/*
 * Drives a menu through INTRO, IDLE and OUTRO, timing every phase with Time.realtimeSinceStartup
 * so Time.timeScale does not slow it. Subclasses supply the per-phase behaviour and item movement
 * through the virtual hooks. The base builds the background, throttles up/down input in MainUpdate
 * and, when _backMenu is set, handles the back button. The state leaves INTRO only when an
 * override changes _menuState.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
	public enum MenuState
	{
		INTRO,
		IDLE,
		OUTRO,
	}

	public float _introTime = 1.0f;
	public float _outroTime = 1.0f;
	public float _maxInputDelayTime = 0.5f; // How long should it max wait between movements? (Used to prevent the menu from jumping around to quickly)
	public float _padding = 0.1f;
	public float _startX, _startY;
	
	public GUITexture _backgroundPrefab;
	public Rect _offset;
	
	protected MenuState _menuState;
	protected float _eventTime;
	
	public static int[] _controllerNumbers = new int[]{1, 2, 3, 4};
	protected int _selectionIndex;
	/// <summary>
	/// Time of the last accepted move. MainUpdate accepts the next move once the clock passes this
	/// value plus _maxInputDelayTime; with a 0.5 s delay, a move at 10 s blocks input until 10.5 s.
	/// </summary>
	protected float _curInputDelayTime;
	
	// Menu to go back to when the circle button is hit.
	public GameObject _backMenu;

	protected void Start ()
	{
		_menuState = MenuState.INTRO;
		_curInputDelayTime = _maxInputDelayTime;
		
		// Instantiate the background.
		_backgroundPrefab = (GUITexture)Instantiate( _backgroundPrefab );
		Rect offset = new Rect( );
		offset.x = _offset.x;
		offset.y = _offset.y;
		offset.width = _offset.width;
		// Keeps the texture's aspect ratio: a 1024 x 512 texture with width 800 gets height 400.
		offset.height = _offset.width * _backgroundPrefab.texture.height / _backgroundPrefab.texture.width;
		_backgroundPrefab.pixelInset = offset;
		// Zero x and y scale lets pixelInset alone set the GUITexture's on-screen size.
		Vector3 scale = new Vector3(0, 0, 1);
		_backgroundPrefab.transform.localScale = scale;
		
		Vector3 pos = new Vector3( );
		pos.x = 0.0f;
		pos.y = 0.0f;
		pos.z = _backgroundPrefab.transform.position.z;
		_backgroundPrefab.transform.position = pos;
		
		_eventTime = Time.realtimeSinceStartup;
	}
	
	public void TriggerOutro( )
	{
		_menuState = MenuState.OUTRO;
		_eventTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// These are separate ifs, not else-ifs, so when one hook changes the phase, the next phase's
	/// hook runs in the same frame.
	/// </summary>
	private void Update( )
	{
		if ( _menuState == MenuState.INTRO )
			IntroUpdate( );
		if ( _menuState == MenuState.IDLE )
		{
			MainUpdate( );
			
			if ( _backMenu )
			{
				int playerNum = Globals._dominantPlayer;
				if ( Globals._isGamePaused )
					playerNum = Globals._pausedPlayerNumber;
				
				// Button names are the player number followed by B, such as 2B; during a level
				// every player's back button counts.
				bool isPlayerBack = Input.GetButton( playerNum + "B" );
				
				if ( Globals._game._isLevel )
				{
					foreach ( int num in Globals._players.Keys )
					{
						isPlayerBack = isPlayerBack || Input.GetButton( num + "B" );
					}
				}
				
				if ( isPlayerBack )
				{
					TriggerOutro( );
					// The new menu is stored globally and this one moves to OUTRO, so the back
					// button is not read again here.
					Globals._currentMenu = (GameObject)Instantiate( _backMenu );
					PlayBackSound( );
				}
			}
		}
		if ( _menuState == MenuState.OUTRO )
			OutroUpdate( );
	}
	
	protected virtual void MoveDown( )
	{ }
	
	protected virtual void MoveUp( )
	{ }
	
	public virtual void Cleanup( )
	{ }
	
	protected virtual void PositionItems( float startX, float startY )
	{ }
	
	protected virtual void IntroUpdate( )
	{ }
	
	protected virtual void MainUpdate( ) 
	{ 
		// Grab inputs and change menu index stuff.
		float inputY = Input.GetAxis( "" + Globals._dominantPlayer + "LStickY" );
		// Below the stick deadzone, the negated d-pad axis is used instead.
		if ( Mathf.Abs( inputY ) < PlayerControls._leftStickDownDeadzone )
			inputY = -Input.GetAxis( "" + Globals._dominantPlayer + "DpadY" );
		if ( Globals._isGamePaused && Globals._players.ContainsKey( Globals._pausedPlayerNumber ) )
		{
			inputY = Input.GetAxis( "" + Globals._pausedPlayerNumber + "LStickY" );
			if ( Mathf.Abs( inputY ) < PlayerControls._leftStickDownDeadzone )
				inputY = -Input.GetAxis( "" + Globals._pausedPlayerNumber + "DpadY" );
		}
		
		if ( Time.realtimeSinceStartup > _maxInputDelayTime + _curInputDelayTime )
		{
			// All input is too low to reset the cd, so bail.
			if ( Mathf.Abs( inputY ) < PlayerControls._leftStickDownDeadzone )
			{
				// Releasing the stick puts the threshold at zero, so the next press moves at once
				// instead of waiting out the delay.
				_curInputDelayTime = -_maxInputDelayTime;
				return;
			}
			
			if ( inputY < -PlayerControls._leftStickDownDeadzone )
			{
				// Move down the list.
				MoveDown( );
				_curInputDelayTime = Time.realtimeSinceStartup;
			}
			else if ( inputY > PlayerControls._leftStickDownDeadzone )
			{
				// Move up the list.
				MoveUp( );
				_curInputDelayTime = Time.realtimeSinceStartup;
			}
			
			PositionItems( _startX, _startY ); // Keep the positioning up to date.
		}
	}
	
	protected virtual void OutroUpdate( )
	{ }
	
	// Play the movement sound.
	public void PlayMoveSound( )
	{
		Globals.PlaySound( GnomadSound.M_NAVIGATION, Globals.GetMenuAudioSource( ), false );
	}
	
	// Play the selection sound.
	public void PlaySelectionSound( )
	{
		Globals.PlaySound( GnomadSound.M_SELECTION, Globals.GetMenuAudioSource( ), false );
	}
	
	// Play the going back sound.
	public void PlayBackSound( )
	{
		Globals.PlaySound( GnomadSound.M_BACK, Globals.GetMenuAudioSource( ), false );
	}
}
