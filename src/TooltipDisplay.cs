/*
 * Checks every tooltip definition each frame and shows at most one tooltip at a time. For each ID
 * it picks a threshold from the definition's display status, marks players whose skip stat is high
 * enough as having seen it, and displays it once GetMaxStat of its show stat reaches the
 * threshold, except after game over. Each display advances the stored status from Undisplayed to
 * Once to Twice. A Twice display pauses the game, records the tooltip as seen and stops checking
 * that ID. The current tooltip fades on real time and is hidden after _displayTime, toggling the
 * pause if the game is paused.
 */
using UnityEngine;
using System.Collections.Generic;

public class TooltipDisplay : MonoBehaviour 
{
    public GameObject		_textPrefab = null;
    public GameObject		_pauseTextPrefab = null;
    public Vector2			_screenPosition;
    public Vector2			_pausePosition;
    public float			_fadeTime;
    public float			_displayTime = 3;

    private GameObject		_currentTooltip = null;
    private GameObject		_tooltipIcon = null;
    private float			_eventTime = 0;

    /// <summary>
    /// Holds the IDs still being watched. An ID is dropped once everyone has seen it, its threshold
    /// is zero, or it has been shown at Twice.
    /// </summary>
    private List<int>			_tooltipsToCheck = new List<int>();
	
    private void Start()
    {
        foreach(int id in TooltipManager._definitions.Keys)
        {
            _tooltipsToCheck.Add(id);
        }
    }

    private void Update()
    {
        for( int i=0; i < _tooltipsToCheck.Count; i++ )
        {
            int tooltipToCheck = _tooltipsToCheck[ i ];

            int thresholdValue = 0;
            TooltipStatus status = TooltipManager._definitions[ tooltipToCheck ]._displayStatus;
            // The threshold follows the status. Undisplayed uses _initialValue. If that is zero,
            // or the status is already Once, _repeatValue is used and the stored status becomes
            // Once. If the value is still zero, or the status was Twice, _pauseValue is used and
            // the stored status becomes Twice. For example, initial 0, repeat 5 and pause 10 give
            // a threshold of 5 at Once, then 10 at Twice.
            if( status == TooltipStatus.Undisplayed && thresholdValue == 0 )
            {
                thresholdValue = TooltipManager._definitions[ tooltipToCheck ]._initialValue;
            }

            if( status == TooltipStatus.Once || ( ( status == TooltipStatus.Undisplayed ) && thresholdValue == 0 ) )
            {
                thresholdValue = TooltipManager._definitions[ tooltipToCheck ]._repeatValue;

                TooltipDefinition def = TooltipManager._definitions[ tooltipToCheck ];
                def._displayStatus = TooltipStatus.Once;
                // TooltipDefinition is a struct, so the changed copy must be written back into the
                // dictionary for the status change to persist.
                TooltipManager._definitions[ tooltipToCheck ] = def;
            }

            if( thresholdValue == 0 )
            {
                thresholdValue = TooltipManager._definitions[ tooltipToCheck ]._pauseValue;

                TooltipDefinition def = TooltipManager._definitions[ tooltipToCheck ];
                def._displayStatus = TooltipStatus.Twice;
                TooltipManager._definitions[ tooltipToCheck ] = def;
            }

            //Skip stuff
            int skipVal = TooltipManager._definitions[ tooltipToCheck ]._skipValue;
            Stats skipStat = TooltipManager._definitions[ tooltipToCheck ]._skipStat;
            Stats showStat   = TooltipManager._definitions[ tooltipToCheck ]._showStat;

            if( Globals.AllSeenTooltip( tooltipToCheck ) ) // Everyone has witnessed this thing, so lets just cut it off.
            {
                _tooltipsToCheck.Remove( tooltipToCheck );
            }
            else if( thresholdValue == 0.0f ) // If we have a zero number, just remove it immediately.
            {
                // A zero threshold here means the chain above ended on a zero _pauseValue.
                _tooltipsToCheck.Remove( tooltipToCheck );
            }
            else // Otherwise, we need to do some evaluation.
            {
                foreach( int player in Globals._players.Keys )
                {
                    // Each player whose skip stat has reached _skipValue gets this tooltip marked
                    // as seen in their profile, and AllSeenTooltip can then drop it on a later
                    // frame.
                    if( Globals.GetStats(skipStat, player) >= skipVal )
                    { Globals._players[player]._profile.SeeTooltip( tooltipToCheck ); }
                }
 
                if( Globals.GetMaxStat( showStat, TooltipManager._definitions[tooltipToCheck]._isTimeBased ) >= thresholdValue && !Globals._game.IsGameOver() ) // Evaluate
                {
                    // Display refuses while another tooltip is up or the game is paused, so the ID
                    // stays in the list and is retried next frame.
                    if( DisplayFromIndex( tooltipToCheck, TooltipManager._definitions[ tooltipToCheck ]._displayStatus ) )
                    {
                        if( TooltipManager._definitions[ tooltipToCheck ]._displayStatus == TooltipStatus.Twice )
                            _tooltipsToCheck.Remove( tooltipToCheck );
                        else
                            TooltipManager._definitions[ tooltipToCheck ] = new TooltipDefinition( TooltipManager._definitions[ tooltipToCheck ] );
                    }
                }
            }
        }
		
        // A zero _eventTime means nothing is showing. After _displayTime the tooltip is removed,
        // and if the game is paused, as a Twice display leaves it, the pause is toggled.
        if( _eventTime > 0 && Time.realtimeSinceStartup > _eventTime + _displayTime ) //destroy
        {
            if( Globals._isGamePaused )
            { Globals.TogglePaused(-1, true ); }
			
            HideAllTooltips();
        }
        else if( _eventTime > 0 ) //do fading
        {
            if( Time.realtimeSinceStartup < _eventTime+_fadeTime ) //fade in
            {
                // With _fadeTime 0.5, alpha is 0.5 at 0.25 s after display, and the icon follows
                // the same alpha.
                float alpha = ( Time.realtimeSinceStartup - _eventTime ) / _fadeTime;
                _currentTooltip.guiText.material.color = new Color( _currentTooltip.guiText.material.color.r,
                                                                    _currentTooltip.guiText.material.color.g,
                                                                    _currentTooltip.guiText.material.color.b, alpha );
                if( _tooltipIcon != null )
                {
                    _tooltipIcon.guiTexture.color = new Color( _tooltipIcon.guiTexture.color.r,
                                                               _tooltipIcon.guiTexture.color.g,
                                                               _tooltipIcon.guiTexture.color.b, alpha );
                }
            }
            else if( Time.realtimeSinceStartup > _eventTime+_displayTime-_fadeTime ) //fade out
            {
                // Alpha reaches 0 at the end of _displayTime, and the destroy branch takes over on
                // the next frame.
                float alpha = ( _eventTime+_displayTime - Time.realtimeSinceStartup ) / _fadeTime;
                _currentTooltip.guiText.material.color = new Color( _currentTooltip.guiText.material.color.r,
                                                                    _currentTooltip.guiText.material.color.g,
                                                                    _currentTooltip.guiText.material.color.b, alpha );
                if( _tooltipIcon != null )
                {
                    _tooltipIcon.guiTexture.color = new Color( _tooltipIcon.guiTexture.color.r,
                                                               _tooltipIcon.guiTexture.color.g,
                                                               _tooltipIcon.guiTexture.color.b, alpha );
                }
            }
        }
    }
	
    private bool Display( string text, GameObject buttonPrefab, TooltipStatus status, bool shouldDisplayImmediately )
    {
        // Refuses while a tooltip is showing or the game is paused, unless the call is forced or
        // the game is over.
        if( _currentTooltip != null || Globals._isGamePaused )
        {
            if( !Globals._game.IsGameOver() && !shouldDisplayImmediately )
            {
                return false;
            }
        }

        // A tooltip still showing, let through by force or after game over, is taken down first.
        if( shouldDisplayImmediately || _currentTooltip != null )
        {
            HideAllTooltips();
        }

        // A Twice status means a pausing tooltip that uses the pause prefab and position. Every
        // other status uses the normal prefab and position.
        if( status == TooltipStatus.Twice )
        {
            // An already paused game stays paused; toggling would unpause it.
            if( !Globals._isGamePaused || Globals._game.DoesWantToUnpause() )
            { Globals.TogglePaused(-1, true ); }

            _currentTooltip = Instantiate( _pauseTextPrefab ) as GameObject;
            _currentTooltip.transform.position = new Vector3( _pausePosition.x, _pausePosition.y, 100000 );
        }
        else
        {
            _currentTooltip = Instantiate( _textPrefab ) as GameObject;
            _currentTooltip.transform.position = new Vector3( _screenPosition.x, _screenPosition.y, 0.9f );
        }

        _currentTooltip.guiText.text = text;

        if( buttonPrefab != null )
        {
            _tooltipIcon = Instantiate( buttonPrefab ) as GameObject;

            // The icon's starting offset is half the text's screen width for centred text, or the
            // full width otherwise, with −20 vertically. It is then placed at the tooltip's
            // position.
            Rect rect = _currentTooltip.guiText.GetScreenRect();

            if( _currentTooltip.guiText.anchor == TextAnchor.MiddleCenter )
            {
                _tooltipIcon.GetComponent<ButtonImage>().SetStartingPos( new Vector2( rect.width*0.5f, -20.0f ) );
            }
            else
            {
                _tooltipIcon.GetComponent<ButtonImage>().SetStartingPos( new Vector2( rect.width, -20.0f ) );
            }
			
            _tooltipIcon.transform.position = _currentTooltip.transform.position;
        }

        // Starting the clock drives the fades and the timed removal in Update.
        _eventTime = Time.realtimeSinceStartup;

        return true;
    }

    private bool DisplayFromIndex( int index, TooltipStatus status )
    {
        if( Display( TooltipManager._definitions[index]._tooltipText, TooltipManager._definitions[index]._buttonPrefab, status, false ) )
        {
            if( status == TooltipStatus.Twice ) // If we've shown it twice, record it in the playerprofile
            {
                Globals.SeeTooltip( index );
            }

            return true;
        }

        return false;
    }

    public bool DisplayFromEvent( string text, bool shouldPause, GameObject buttonPrefab, bool shouldDisplayImmediately )
    {
        // shouldPause selects Twice, the pausing display, or Undisplayed, the plain one. Event
        // tooltips never touch the definitions dictionary.
        return Display( text, buttonPrefab, shouldPause ? TooltipStatus.Twice : TooltipStatus.Undisplayed, shouldDisplayImmediately );
    }
	
    public void HideAllTooltips()
    {
        if( _currentTooltip )
        {
            Destroy( _currentTooltip );
        }

        if( _tooltipIcon )
        {
            Destroy( _tooltipIcon );
        }
		
        // Clearing the fields and _eventTime stops Update's fading and timed hide until the next
        // Display.
        _currentTooltip = null;
        _tooltipIcon = null;
        _eventTime = 0;
    }
}
