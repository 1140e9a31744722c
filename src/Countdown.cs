/*
 * Drives a heads-up final countdown. Start spawns three text objects from one prefab (heading,
 * timer and status) and an empty slot array the size of the player indicator list. Until
 * StartFinalCountdown stores a nonzero start time, Update shows the current phase's objective and
 * manages that objective's background. Once the countdown runs, Update shows the remaining time,
 * replaces the objective with an escaped-gnome list, and spawns one indicator copy for each
 * winning player. When time runs out or all remaining players are dead, it sends "Win" upwards if
 * anyone escaped; otherwise it zeroes the start time and may ask for game over.
 */
using UnityEngine;
using System.Collections.Generic;

public class Countdown : MonoBehaviour
{
    public float		_countdownLengthInSeconds = 60;
    public GameObject	_textPrefab;
    public float[]		_PlayerXPBonusPercentages = { 0.0f, 0.1f, 0.2f, 0.3f };
    public List<GameObject>	_playerIndicators;
    /// <summary>
    /// Parallel to _playerIndicators: slot i holds the spawned copy for player i+1 and stays null
    /// until then, so each player gets at most one indicator.
    /// </summary>
    private GameObject[] _indicatorsSpawned;

    public GameObject _timerBackgroundPrefab;
    public GameObject _objectivesBackgroundPrefab;
	
    private GameObject	_text;
    private GameObject	_timer;
    private GameObject	_status;
    private GameObject	_timerBackground;
    private GameObject	_objectiveBackground;

    /// <summary>
    /// Zero means no countdown is running; Update and HasStarted both read it that way.
    /// </summary>
    private float		_countdownStartTime;
	
    void Start()
    {
        // Positions are viewport coordinates from 0 to 1. The heading sits just above the timer,
        // and the right-anchored status line sits near the right edge.
        _text   = Instantiate( _textPrefab, new Vector3( 0.45f, 0.955f, 0 ), Quaternion.identity ) as GameObject;
        _text.guiText.text = "";
        _text.guiText.anchor = TextAnchor.MiddleCenter;
		
        _timer  = Instantiate( _textPrefab, new Vector3( 0.45f, 0.905f, 0 ), Quaternion.identity ) as GameObject;
        _timer.guiText.text = "";
        _timer.guiText.anchor = TextAnchor.MiddleCenter;
		
        _status = Instantiate( _textPrefab, new Vector3( 0.93f, 0.89f, 0 ), Quaternion.identity ) as GameObject;
        _status.guiText.text = "";
        _status.guiText.anchor = TextAnchor.MiddleRight;

        // One slot for each entry in _playerIndicators, all null, so Update knows that no
        // indicator has been spawned yet.
        _indicatorsSpawned = new GameObject[_playerIndicators.Count];
        for (int i = 0; i < _playerIndicators.Count; i++)
        {
            _indicatorsSpawned[i] = null;
        }
    }
	
    void Update()
    {
        // While running, the remaining time is start + length − now. For example, a countdown
        // started at 100 s with a 60 s length gives 100 − (130 − 60) = 30 s at 130 s.
        if( _countdownStartTime > 0 )
        {
            //remaining time calc
            float timeRemaining = _countdownStartTime - ( Time.time - _countdownLengthInSeconds );

            _text.guiText.text = "Time to escape";
            _timer.guiText.text = Gnomath.FormatTime( timeRemaining );

            // StartFinalCountdown creates the timer background inactive, and it is shown here on
            // the first running frame.
            if( _timerBackground )
            { _timerBackground.active = true; }

            // After the first escape, the status line lists escapees instead of the objective, so
            // the objective background is destroyed.
            if( Globals._game.Escapees > 0 )
            {
                _status.guiText.text = "Gnomes escaped: ";
                if( _objectiveBackground )
                {
                    Destroy( _objectiveBackground );
                }

                for(int i = 0; i < _playerIndicators.Count; i++)
                {
                    // Globals._players is keyed from 1 while indicator slots start at 0.
                    // TryGetValue leaves player null if that number is not registered.
                    int playerNumber = i + 1;
                    Player player;
                    Globals._players.TryGetValue(playerNumber, out player);

                    // Spawns only into an empty slot, and only for a registered player marked as
                    // having won.
                    if( _indicatorsSpawned[i] == null && player != null && player._gameInfo._hasWon)
                    {
                        if(_playerIndicators[i])
                        {
                            // The template's name and portrait are set before Instantiate so the
                            // copy carries them. Parenting the copy under this object keeps it
                            // with the countdown.
                            _playerIndicators[i].guiText.text = Globals._players[playerNumber]._name;
                            _playerIndicators[i].guiTexture.texture = Globals._players[playerNumber]._texture._portraitTexture;
                         
                            _indicatorsSpawned[i] = Instantiate( _playerIndicators[i] ) as GameObject;
                            _indicatorsSpawned[i].transform.parent = transform;
                        }
                        else
                        {
                            Debug.LogError("Tried to spawn indicator for player number " + (i) + ", but no indicator existed");
                        }
                    }
                }
            }

            // Ends either on timeout or when no living players remain, whichever comes first.
            if( timeRemaining <= 0 || PlayerProfile.RemainingPlayersAreDead() )
            {
                if( Globals._game.Escapees > 0 )
                {
                    // Returning skips the rest of this frame's work once the win has been
                    // signalled.
                    SendMessageUpwards("Win");
                    return;
                }
                else
                {
                    // When the last player died, Game.KillPlayer has already started game over.
                    if( !PlayerProfile.RemainingPlayersAreDead() )
                    { SendMessageUpwards( "TriggerGameOver" ); }
                    // Zeroing the start time sends the next Update into the objective branch.
                    _countdownStartTime = 0;
                    _text.guiText.text = _timer.guiText.text = "";
                    return;
                }
            }
        }
        else
        {
            // Before the countdown, the status shows the current phase's objective. A non-empty
            // objective creates its background once if a prefab is set; an empty one destroys it.
            string status = Globals._game._phases[ Globals._game._currentPhaseNumber ]._objective;
            _status.guiText.text = status;
			
            if( status != "" )
            {
                if( !_objectiveBackground && _objectivesBackgroundPrefab )
                { _objectiveBackground = Instantiate( _objectivesBackgroundPrefab ) as GameObject; }
            }
            else if( _objectiveBackground )
            { Destroy( _objectiveBackground ); }
        }
    }


    //This is the countdown by itself
    public void StartFinalCountdown()
    {
        // The background is spawned hidden, and Update activates it once the countdown is running.
        if( _timerBackgroundPrefab )
        {
            _timerBackground = Instantiate( _timerBackgroundPrefab ) as GameObject;
            _timerBackground.active = false;
        }

        // after this is triggered, the update runs the countdown
        // for the countdown length
        _countdownStartTime = Time.time;
    }

    public void StopFinalCountdown()
    {
        _countdownStartTime = 0;
        _text.guiText.text = "";
        _timer.guiText.text = "";

        // Indicators, the timer background and the status text are cleared only when someone
        // escaped and more than one player is registered.
        if( Globals._game.Escapees > 0 && Globals._players.Count > 1 )
        {
            for( int i = 0; i < _playerIndicators.Count; i++ )
            {
                if( _indicatorsSpawned[i] )
                { Destroy( _indicatorsSpawned[i] ); }
            }

            if( _timerBackground )
            { Destroy( _timerBackground ); }

            _status.guiText.text = "";
        }

        // Disabling the component stops Update, so nothing is redrawn after the stop.
        enabled = false;
    }
	
    public bool HasStarted()
    {
        return ( _countdownStartTime != 0 );
    }
}
