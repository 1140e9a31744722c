using UnityEngine;

public class PauseMenu : SelectableMenu
{
	private int _pausePlayer;
	
	void Start( )
	{
		base.Start( );
		// A pause menu has no back target, so the back button does nothing here.
		_backMenu = null;
		_pausePlayer = Globals._pausedPlayerNumber;
		
		// Manually create a black fading background.
		GameObject fadeObj = new GameObject( "Fade" );
		fadeObj.AddComponent<GUITexture>( );
		
		// A 1x1 half-transparent black pixel stretched over the screen dims the game. Apply must
		// run before the texture is used.
		Texture2D fadeTex = new Texture2D( 1, 1 );
		fadeTex.SetPixel( 0, 0, new Color( 0, 0, 0, 0.5f ) );
		// A depth of 1000 puts the overlay relative to the menu items; it is parented so it is
		// destroyed with the menu.
		fadeObj.transform.position = new Vector3( 0.5f, 0.5f, 1000f );
		fadeObj.transform.parent = this.transform;
		fadeTex.Apply( );
		fadeObj.guiTexture.texture = fadeTex;
	}
	
	/// <summary>
	/// Same as the base version, but it reads only the player saved at Start, and not the dominant
	/// player.
	/// </summary>
	override protected void MainUpdate( ) 
	{ 
		// Grab inputs and change menu index stuff.
		float inputY = Input.GetAxis( "" + _pausePlayer + "LStickY" );
		if ( Mathf.Abs( inputY ) < PlayerControls._leftStickDownDeadzone )
			inputY = -Input.GetAxis( "" + _pausePlayer + "DpadY" );
		
		if ( Time.realtimeSinceStartup > _maxInputDelayTime + _curInputDelayTime )
		{
			// All input is too low to reset the cd, so bail.
			if ( Mathf.Abs( inputY ) < PlayerControls._leftStickDownDeadzone )
			{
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
}
