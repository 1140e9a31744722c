/*
 * Lists player stats as pairs of GUIText objects, a name and a value per line, instead of
 * selectable items. Start still runs SelectableMenu's setup, but the first IntroUpdate builds the
 * stat lines, places them and goes straight to IDLE with no slide. Up and down then scroll a
 * window over the lines by changing _selectionIndex, and OUTRO destroys the text along with the
 * menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatsMenu : SelectableMenu
{
	private const float _statZPos = 40033f;
	
	public GUIText _textPrefab;
	public float _valueOffsetX = 0.5f;
	public float _endY = 0.1f;
	public bool _postGame;
	
	public Vector2 _instructionsLocation;
	public Vector2 _buttonLocation;
	
	private List<GameObject> _statNames = new List<GameObject>( );
	private List<GameObject> _statValues = new List<GameObject>( );
	
	private void Start( )
	{
		base.Start( );
	}
	
	// Adds the name/value combo to their respective lists.
	private void CreateLine( string name, string value )
	{
		GameObject temp = new GameObject( "StatName" );
		temp.layer = 30;
		GUIText tempGUIText = temp.AddComponent<GUIText>( );
		tempGUIText.font = _textPrefab.font;
		tempGUIText.material = _textPrefab.material;
		tempGUIText.material.color = Color.black;
		tempGUIText.text = name;
		_statNames.Add( temp );
		
		temp = new GameObject( "StatValue" );
		tempGUIText = temp.AddComponent<GUIText>( );
		tempGUIText.font = _textPrefab.font;
		tempGUIText.material = _textPrefab.material;
		tempGUIText.material.color = Color.black;
		tempGUIText.text = value;
		// Both objects get their final place later, in PositionItems.
		temp.transform.position = new Vector3( 0, 0, _statZPos );
		_statValues.Add( temp );
	}
	
	// Creates a stat line from a player.
	private void CreateStatLine( StatDefinition statDef, PlayerProfile pp, string prefix )
	{
		string statAmount = "";
		// Int truncates. Percentage multiplies by 100 and truncates, so 0.756 reads 75%. Bool
		// reads True only when the stat is exactly 1, Time goes through Gnomath.FormatTime, and
		// any other type prints the raw float.
		if ( statDef._displayType.GetValueStatDisplayType( ) == StatDisplayType.Int )
		{
			int amount = (int) pp.GetStat( (Stats) statDef._statID.GetValueInt( ) );
			statAmount = "" + amount;
		}
		else if ( statDef._displayType.GetValueStatDisplayType( ) == StatDisplayType.Percentage )
		{
			statAmount = "" + (int) ( pp.GetStat( (Stats) statDef._statID.GetValueInt( ) ) * 100 ) + "%";
		}
		else if ( statDef._displayType.GetValueStatDisplayType( ) == StatDisplayType.Bool )
		{
			statAmount = "" + ( pp.GetStat( (Stats) statDef._statID.GetValueInt( ) ) == 1 );
		}
		else if ( statDef._displayType.GetValueStatDisplayType( ) == StatDisplayType.Time )
		{
			float time = pp.GetStat( (Stats) statDef._statID.GetValueInt( ) );
			statAmount = Gnomath.FormatTime( time );
		}
		else
		{
			statAmount = "" + pp.GetStat( (Stats) statDef._statID.GetValueInt( ) );
		}
		CreateLine( prefix + statDef._displayName.GetValueString( ), statAmount );
	}
	
	private void CreateItems( )
	{
		if ( _postGame )
		{
			// Escape lines appear only with more than one player and at least one escapee.
			if ( Globals._players.Count > 1 )
			{
				Game game = Globals._game;
				int escaped = game.GetEscapees( );
				if ( escaped > 0 )
				{
					Countdown countdown = game.gameObject.GetComponent<Countdown>( );
					CreateLine( "Gnomes Escaped", game.GetEscapees( ).ToString( ) );
					// The bonus table is indexed from zero, so one escapee reads entry 0; a bonus
					// of 0.25 shows as x1.25.
					CreateLine( "Escaping Experience Bonus", "x" + ( 1.0f + countdown._PlayerXPBonusPercentages[game.GetEscapees() - 1] ) );
				}
			}
			
			foreach ( StatDefinition statDef in PlayerProfile._statDefinitions )
			{
				if ( statDef._displayCondition.GetValueStatDisplayCondition( ) == StatDisplayCondition.PostgameTeam )
				{
					// Team stats use only the first profile the dictionary yields, and the line is
					// added once.
					foreach ( Player p in Globals._players.Values )
					{
						CreateStatLine( statDef, p._profile, "" );
						break; // We only want the first player.
					}
				}
				if ( statDef._displayCondition.GetValueStatDisplayCondition( ) == StatDisplayCondition.Always ||
					 ( statDef._displayCondition.GetValueStatDisplayCondition( ) == StatDisplayCondition.Postgame && Globals._players.Count > 1 ) )
				{
					foreach ( int num in Globals._players.Keys )
					{
						// With several players, each line is prefixed by a tab and the player
						// number, such as Player 2.
						if ( Globals._players.Count > 1 )
							CreateStatLine( statDef, Globals._players[num]._profile, "\tPlayer " + num + " " );
						else
							CreateStatLine( statDef, Globals._players[num]._profile, "" );
					}
				}
			}
		}
		else
		{
			// Outside the post-game screen only the dominant player's profile is shown, and that
			// player must be in Globals._players.
			PlayerProfile profile = Globals._players[Globals._dominantPlayer]._profile;
			foreach ( StatDefinition statDef in PlayerProfile._statDefinitions )
			{
				if ( statDef._displayCondition.GetValueStatDisplayCondition( ) == StatDisplayCondition.Always ||
					 statDef._displayCondition.GetValueStatDisplayCondition( ) == StatDisplayCondition.StatsScreen )
					CreateStatLine( statDef, profile, "" );
			}
		}
	}
	
	// Readjusts the positioning of the text.
	protected override void PositionItems( float startX, float startY )
	{
		// Shifts the list up one padding step per scroll: with _startY 0.8, _padding 0.1 and index
		// 2, the first line sits at 1.0 and the third at 0.8.
		float xPos = startX, yPos = startY + _selectionIndex * _padding;
		
		// Position the items.
		for ( int i = 0; i < _statNames.Count; i++ )
		{
			// Lines outside the window are hidden. Both bounds carry +0.01, so with _endY 0.1 a
			// line at 0.1 is hidden but one at 0.2 shows.
			if ( yPos > _startY + 0.01f || yPos < _endY + 0.01f )
			{
				_statNames[i].active = false;
				_statValues[i].active = false;
			}
			else
			{
				_statNames[i].active = true;
				_statValues[i].active = true;
				_statNames[i].transform.position = new Vector3( xPos, yPos, _statZPos );
				_statValues[i].transform.position = new Vector3( xPos + _valueOffsetX, yPos, _statZPos );
			}
			
			yPos -= _padding;
		}
	}
	
	// Initializes the menu.
	private void Init( )
	{
		CreateItems( );
		PositionItems( _startX, _startY );
	}
	
	override protected void IntroUpdate( )
	{
		// Init runs from here rather than from Start, and the state switches to IDLE at once, so
		// the lines are built a single time.
		Init( );
		_backgroundPrefab.gameObject.active = true;
		_menuState = MenuState.IDLE;
	}
	
	override protected void OutroUpdate( )
	{
		base.OutroUpdate( );
		
		Cleanup( );
	}
	
	override protected void MoveDown( )
	{
		// Scrolling back stops at the first line.
		if ( _selectionIndex > 0 )
		{
			_selectionIndex--;
		}
		
		_curInputDelayTime = 0;
	}
	
	override protected void MoveUp( )
	{
		// Caps scrolling so the last line stays in view: with _startY 1.0, _endY 0.5 and _padding
		// 0.25, two lines fit, so ten lines allow an index of at most 8.
		int numOnScreen = Mathf.CeilToInt( ( _startY - _endY ) / _padding ); // How many fit on the screen.
		if ( _selectionIndex < _statNames.Count - numOnScreen )
		{
			_selectionIndex++;
		}
		
		_curInputDelayTime = 0;
	}
	
	public override void Cleanup( )
	{
		for ( int i = 0; i < _statNames.Count; i++ )
		{
			Destroy( _statNames[i].gameObject );
			Destroy( _statValues[i].gameObject );
		}
		for ( int key = 0; key < _menuItems.Count; key++ )
		{
			_menuItems[key].Cleanup( );
			Destroy( _menuItems[key].gameObject );
		}
		for ( int key = 0; key < _hiddenItems.Count; key++ )
		{
			_hiddenItems[key].Cleanup( );
			Destroy( _hiddenItems[key].gameObject );
		}
		
		_statNames.Clear( );
		_statValues.Clear( );
		Destroy( gameObject );
		Destroy( _backgroundPrefab.gameObject );
	}
}
