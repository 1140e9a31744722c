using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One row of the level-up screen, tying a profile rank variable to a list of meter ticks.
/// </summary>
public class HorizontalList : MonoBehaviour
{
    /// <summary>
    /// This is the list to show in the LevelUpMenu.
    /// </summary>
    public string _definitions;

    /// <summary>
    /// The rank of each profile's list.
    /// </summary>
    public string _rank;

    public int _rulerWidth = 500;

    /// <summary>
    /// Textures for modifying the ruler.
    /// </summary>
    public Texture2D _selected = null;
    public Texture2D _deselected = null;

    /// <summary>
    /// A handle to the player for whom we are displaying the lists.
    /// </summary>
    int _currentPlayer = 0;

    public void SetCurrentPlayer( int player )
    {
        LevelUpIcons icons = GetComponent<LevelUpIcons>();
        // Overlays are cleared first because Obtain and Lock skip any index that already holds
        // one.
        icons.ClearOverlays();
        _currentPlayer = player;

        int rank = Globals._players[_currentPlayer]._profile._namedVariables[_rank].GetValueInt();
	    // With rank 2 and five icons, icons 0 and 1 get checks, 2 stays open, and 3 and 4 get
	    // locks.
	    for ( int i = 0; i < rank; i++ )
	    {
		    icons.Obtain( i );
	    }
        icons.Unlock( rank); //highest rank already unlocked, but unlock anyway in case there is room for improvement
        for ( int i = rank + 1; i < icons._textures.Count; i++ )
	    {
		    icons.Lock( i );
	    }
    }

    public void LockRemainingItems()
    {
        LevelUpIcons icons = GetComponent<LevelUpIcons>();
        int rank = Globals._players[_currentPlayer]._profile._namedVariables[_rank].GetValueInt();
        // Starts at rank, so once no points remain the next buyable icon is locked as well.
        for ( int i = rank; i < icons._textures.Count; i++ )
        {
            icons.Lock( i );
        }
    }

    void Awake()
    {
    }

    /// <summary>
    /// Buy a rank in this list for the player using points.
    /// Pass back the name of the ability to use.
    /// </summary>
    public string BuyRank()
    {
        PlayerProfile profile = Globals._players[_currentPlayer]._profile;
        int rank = profile._namedVariables[_rank].GetValueInt();
        IEnumerable<MeterTick> ticks = Globals._namedVariables[ _definitions ].GetValueMeterTickList();

        int numTicks = ticks.Count();
        // A rank equal to the tick count means the row is maxed out.
        if ( rank >= numTicks )
        {
            Globals.PlaySound( GnomadSound.M_DENIED, Globals.GetMenuAudioSource(), false );
            // "0" is the refusal value the caller tests for.
            return "0";
        }

        if ( profile._unusedSkillPoints.GetValueInt() > 0 )
        {
            string ability = profile.BuyRank( _rank, _definitions );

            // One point per rank, taken after the profile records the purchase.
            profile._unusedSkillPoints.IncValueInt( -1 );

            Globals.PlaySound( GnomadSound.M_SUCCESS, Globals.GetMenuAudioSource(), false );
            return ability;
        }

        Globals.PlaySound( GnomadSound.M_DENIED, Globals.GetMenuAudioSource(), false );
        return "0";
    }

    public bool CanBuyRank( int rank )
    {
        PlayerProfile profile = Globals._players[_currentPlayer]._profile;
        int playerRank = profile._namedVariables[_rank].GetValueInt();
        // Only the icon right after the owned ranks is buyable; with rank 2 that is position 3 of
        // the 1-indexed cursor.
        if ( rank == playerRank+1 )
        {
            return true;
        }
        return false;
    }
}
