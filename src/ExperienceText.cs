/*
 * A flying "+N XP" label that credits its experience when it is destroyed. SetValue parses the
 * amount, remembers the player and registers the object in a static list. DestroyFlyingText adds
 * the XP to that player's stats, recomputes team stats and checks for a level-up.
 * DestroyAllExperienceText destroys every live label at once, so amounts still in flight get
 * credited.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExperienceText : FlyingText
{
    private int _playerNumber = 0;
    private int _xpBonus = 0;

    //Manage a list of the active experience text, so that we don't lose any points
    //when the player completes a level
    private static List<GameObject> _activeExperienceText = new List<GameObject>();

    public override void SetValue( string value, int playerNumber )
    {
        base.SetValue(value, playerNumber);
        // The value must be integer text or int.Parse throws. For example, "25" is displayed as
        // "+25 XP" and credits 25.
        _xpBonus = int.Parse( value );
        guiText.text = "+" + guiText.text + " XP";
        _playerNumber = playerNumber;

        _activeExperienceText.Add( gameObject );
    }

    public static void DestroyAllExperienceText()
    {
        // Iterates backwards because each DestroyFlyingText removes its own entry from the list.
        for( int i = _activeExperienceText.Count-1; i >= 0; i-- )
        {
            if( _activeExperienceText[i] )
            { _activeExperienceText[i].GetComponent<ExperienceText>().DestroyFlyingText(); }
        }
    }

    protected override void DestroyFlyingText()
    {
        // A player no longer in Globals._players gets no XP, but the label is still removed and
        // destroyed.
        if( Globals._players.ContainsKey( _playerNumber ) )
        {
            Globals.IncrementStats(Stats.pgexpearned,  _xpBonus, _playerNumber);
            Globals.CalculateTeamStats();
            
            Globals._players[_playerNumber]._profile.CheckLevel();
        }
        
        _activeExperienceText.Remove( gameObject );
        
        base.DestroyFlyingText();
    }
}
