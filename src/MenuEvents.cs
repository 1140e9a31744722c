/*
 * Each MenuEvent is a menu action tied to a MenuItemBase on the same object. Each frame, while
 * that item is active, Update tests the listed buttons and then the listed axes for the allowed
 * players: the dominant player, the player who paused, or any controller in
 * Menu._controllerNumbers. On the first hit it calls the item's Fire and then Run with that
 * player's number, then stops for the frame. The subclasses put the action itself in Run: opening
 * a menu, resetting players, quitting, registering or unregistering a player, messaging the Game
 * object, loading a level, or toggling a global.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class MenuEvent : MonoBehaviour
{
    public List<string> _activateButtons = null;
    public List<string> _activateAxes = null;

    /// <summary>
    /// This is looked up in Awake and used unchecked in Update, so every MenuEvent needs a
    /// MenuItemBase on its object.
    /// </summary>
    MenuItemBase _menuItem = null;

    /// <summary>
    /// playerNum -1 indicates no player is associated with the event.
    /// value should be ignored if -1 is passed for playerNum.
    /// </summary>
    public abstract void Run( int playerNum, float value );

    private void Awake()
    {
        _menuItem = GetComponent<MenuItemBase>();
    }

    protected void Update()
    {
        // Only execute MenuEvent for currently highlighted item.
        if ( _menuItem.IsActive() )
        {
            foreach ( string buttonName in _activateButtons )
            {
                // _dominantPlayerOnly is tested first, so it takes precedence if both flags are
                // set.
                if ( _menuItem._dominantPlayerOnly )
                {                    
                    if ( Input.GetButtonDown( "" + Globals._dominantPlayer + buttonName ) )
                    {
                        _menuItem.Fire( Globals._dominantPlayer );
                        Run( Globals._dominantPlayer, 0.0f );
                        return;
                    }
                }
                else if ( _menuItem._pausePlayerOnly )
                {
                    // The pausing player can now control the menu.
                    if ( Input.GetButtonDown( "" + Globals._pausedPlayerNumber + buttonName ) )
                    {
                        _menuItem.Fire( Globals._pausedPlayerNumber );
                        Run( Globals._pausedPlayerNumber, 0.0f );
                        return;
                    }
                }
                else
                {
                    // Controllers are tried in list order, so when two press at once, the one
                    // earlier in Menu._controllerNumbers fires.
                    foreach ( int playerNum in Menu._controllerNumbers )
                    if ( Input.GetButtonDown( "" + playerNum + buttonName ) )
                    {
                        _menuItem.Fire( playerNum );
                        Run( playerNum, 0.0f );
                        return;
                    }
                }
            }
            
            foreach ( string axisName in _activateAxes )
            {
                // Dominant player only.
                if ( _menuItem._dominantPlayerOnly )
                {
                    float val = Input.GetAxis( "" + Globals._dominantPlayer + axisName ); 
                    // For the dominant or pausing player, an axis counts only beyond the stick
                    // deadzone.
                    if ( Mathf.Abs( val ) > PlayerControls._leftStickDownDeadzone )
                    {
                        _menuItem.Fire( Globals._dominantPlayer );
                        Run( Globals._dominantPlayer, val);
                        return;
                    }
                }
                else if ( _menuItem._pausePlayerOnly )
                {
                    // The pausing player can now control the menu.
                    float val = Input.GetAxis( "" + Globals._pausedPlayerNumber + axisName );
                    if ( Mathf.Abs( val ) > PlayerControls._leftStickDownDeadzone )
                    {
                        _menuItem.Fire( Globals._pausedPlayerNumber );
                        Run( Globals._pausedPlayerNumber, val);
                        return;
                    }
                }
                // Anyone can activate.
                else
                {
                    foreach ( int playerNum in Menu._controllerNumbers )
                    {
                        float val = Input.GetAxis( "" + playerNum + axisName ); 
                        // For other players there is no deadzone; any nonzero value fires, and its
                        // signed value is passed to Run.
                        if ( val != 0.0f )
                        {
                            _menuItem.Fire( playerNum );
                            Run( playerNum, val );
                            return;
                        }
                    }
                }
            }          
        }
    }
}
/// <summary>
/// Instantiates the game object into the scene.
/// </summary>
public class NewMenuEvent : MenuEvent
{
    public GameObject _nextMenu = null;
    
    public override void Run( int playerNum, float value )
    {
        Globals._currentMenu = (GameObject)Instantiate( _nextMenu );
    }
}

/// <summary>
/// Resets the players, makes the pressing player dominant and opens the next menu.
/// </summary>
public class PressStartEvent : NewMenuEvent
{
    public override void Run( int playerNum, float value )
    {
        // This clears all players and colours before the presser becomes dominant. Unlike
        // NewMenuEvent, it does not store the new menu in Globals._currentMenu.
        Globals._players.Clear();
        Globals.ResetColors();
        Globals.SetDominantPlayer( playerNum );
        Instantiate( _nextMenu );
    }
}

/// <summary>
/// Cleans up level and closes the game
/// </summary>
public class QuitEvent : MenuEvent
{
    public override void Run( int playerNum, float value )
    {
        Globals.Shutdown();
    }
}

/// <summary>
/// Registers whichever controller triggered the event.
/// </summary>
public class RegisterPlayerEvent : MenuEvent
{
    public override void Run( int playerNumber, float value )
    {
        Globals.RegisterPlayer( playerNumber );
    }
}

public class SendMessageEvent : MenuEvent
{
    /// <summary>
    /// Names the method that SendMessage invokes on the scene object called Game, with the player
    /// number as its argument.
    /// </summary>
    public string _message;

    /// <summary>
    /// Send a message to the game object when this menu item's button is pressed.
    /// </summary>    
    public override void Run( int playerNum, float value )
    {
        GameObject game = GameObject.Find( "Game" );
        game.SendMessage( _message, playerNum );
    }
}

/// <summary>
/// Starts the game matches
/// </summary>
public class StartGameEvent : MenuEvent
{
    public int _tutorialLevel = 1;
    public int _level = 2;
    public float _fadeLength = 1.0f;

    public override void Run( int playerNum, float value )
    {
        // The tutorial level loads if any registered player's profile has not played it; with no
        // players registered, _level loads.
        bool needsTutorial = false;
        foreach ( Player player in Globals._players.Values )
        {
            if ( !player._profile._playedTutorial.GetValueBool() )
            {
                needsTutorial = true;
                break;
            }
        }

        if ( needsTutorial )
        {
            Globals.LoadLevel( _tutorialLevel, _fadeLength );
        }
        else
        {
            Debug.Log( "loading level " + _level );
            Globals.LoadLevel( _level, _fadeLength );
        }
    }
}

public class ToggleEvent : MenuEvent
{
    public string _globalToLink;
    
    public override void Run( int playerNum, float value )
    {
        // _globalToLink is the key of the Globals._namedVariables entry whose Toggle is called.
        Globals._namedVariables[_globalToLink].Toggle();
    }
}

public class UnregisterPlayerEvent : MenuEvent
{
    public override void Run( int playerNumber, float value )
    {
        // A request from the dominant player is ignored, so that player always stays registered.
        if ( playerNumber != Globals._dominantPlayer )
        {
            Globals.UnregisterPlayer( playerNumber );
        }
    }
}
