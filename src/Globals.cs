/*
 * Holds the game's shared static state and the operations on it: the registry of players keyed by
 * player number, the pool of free player colours and textures, a set of named settings that are
 * copied to and from the dominant player's profile, the list of spawned effects, and the pause
 * flag. Startup must run before any player is registered, because RegisterPlayer takes each new
 * player's colour from the pool that Startup fills. Per-game statistics flow from the "pg" stats
 * into lifetime totals and shared team totals through CalculatePerGameStats and
 * CalculateTeamStats. The audio controller created in Startup is the target of every PlaySound and
 * StopSound call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
public class Globals
{
	public static Color sRed = Color.red;
	public static Color sGreen = Color.green;
	public static Color sBlue = Color.blue;
	public static Color sYellow = Color.yellow;

	#region hacky hard-coded stuff isn't it
	/// <summary>
	/// Shared settings table keyed by name. SetDominantPlayer loads its values from the dominant
	/// player's profile, and Shutdown writes them back, in both cases only for keys present in both
	/// tables.
	/// </summary>
	public static Dictionary< string, NamedVariable > _namedVariables = new Dictionary<string, NamedVariable>(); 
	/// <summary>
	/// Each setting below receives its key, the shared table, and its default value; the float
	/// settings also receive what appear to be a lower and an upper bound. These are static
	/// initializers, so they run, and the Resources.Load calls with them, when the class is first
	/// touched.
	/// </summary>
	static NamedVariableSfxVolume _sfxVolume = new NamedVariableSfxVolume( "sfxVolume", _namedVariables, 0.5f, 0.0f, 1.0f ); 
	static NamedVariableFloat _musicVolume = new NamedVariableFloat( "musicVolume", _namedVariables, 0.5f, 0.0f, 1.0f ); 
	static NamedVariableBool _rumbleEnabled = new NamedVariableBool( "rumbleEnabled", _namedVariables, true ); 
	static NamedVariableGameObject _AButton = new NamedVariableGameObject( "A", _namedVariables, (GameObject)Resources.Load( "Popups/AButton" ) ); 
	static NamedVariableGameObject _BButton = new NamedVariableGameObject( "B", _namedVariables, (GameObject)Resources.Load( "Popups/BButton" ) ); 
	static NamedVariableGameObject _XButton = new NamedVariableGameObject( "X", _namedVariables, (GameObject)Resources.Load( "Popups/XButton" ) ); 
	static NamedVariableGameObject _YButton = new NamedVariableGameObject( "Y", _namedVariables, (GameObject)Resources.Load( "Popups/YButton" ) ); 
	static NamedVariableGameObject _LSButton = new NamedVariableGameObject( "LS", _namedVariables, (GameObject)Resources.Load( "Popups/LSButton" ) ); 
	static NamedVariableGameObject _RSButton = new NamedVariableGameObject( "RS", _namedVariables, (GameObject)Resources.Load( "Popups/RSButton" ) ); 
	static NamedVariableGameObject _RTButton = new NamedVariableGameObject( "RT", _namedVariables, (GameObject)Resources.Load( "Popups/RTButton" ) ); 
	static NamedVariableGameObject _LTButton = new NamedVariableGameObject( "LT", _namedVariables, (GameObject)Resources.Load( "Popups/LTButton" ) ); 
	static NamedVariableGameObject _RBButton = new NamedVariableGameObject( "RB", _namedVariables, (GameObject)Resources.Load( "Popups/RBButton" ) ); 
	static NamedVariableGameObject _LBButton = new NamedVariableGameObject( "LB", _namedVariables, (GameObject)Resources.Load( "Popups/LBButton" ) );

	/// <summary>
	/// Texture and portrait assets, loaded when the class is first touched. Startup pairs them by
	/// colour into PlayerTexture entries for the assignment pool.
	/// </summary>
	private static Texture _redPlayerTexture = (Texture)Resources.Load("PlayerTextures/minerdiffusealphared");
	private static Texture _greenPlayerTexture = (Texture)Resources.Load("PlayerTextures/minerdiffusealphagreen");
	private static Texture _bluePlayerTexture = (Texture)Resources.Load("PlayerTextures/minerdiffusealphablue");
	private static Texture _yellowPlayerTexture = (Texture)Resources.Load("PlayerTextures/minerdiffusealphayellow");
	private static Texture _brownPlayerTexture = (Texture)Resources.Load("PlayerTextures/minerdiffusealphabrown");
	private static Texture _purplePlayerTexture = (Texture)Resources.Load("PlayerTextures/minerdiffusealphapurple");
	private static Texture _whitePlayerTexture = (Texture)Resources.Load("PlayerTextures/minerdiffusealphawhite");
	private static Texture _blackPlayerTexture = (Texture)Resources.Load("PlayerTextures/minerdiffusealphablack");

	private static Texture _redPlayerPortrait = (Texture)Resources.Load("PlayerTextures/redportrait");
	private static Texture _greenPlayerPortrait = (Texture)Resources.Load("PlayerTextures/greenportrait");
	private static Texture _bluePlayerPortrait = (Texture)Resources.Load("PlayerTextures/blueportrait");
	private static Texture _yellowPlayerPortrait = (Texture)Resources.Load("PlayerTextures/yellowportrait");
	private static Texture _brownPlayerPortrait = (Texture)Resources.Load("PlayerTextures/brownportrait");
	private static Texture _purplePlayerPortrait = (Texture)Resources.Load("PlayerTextures/purpleportrait");
	private static Texture _whitePlayerPortrait = (Texture)Resources.Load("PlayerTextures/whiteportrait");
	private static Texture _blackPlayerPortrait = (Texture)Resources.Load("PlayerTextures/blackportrait");
	#endregion
	
	/// <summary>
	/// Player number whose profile holds the named settings. Shutdown only syncs them when this is
	/// 1 or more, and that player must then be registered.
	/// </summary>
	public static int _dominantPlayer = 1; 
	public static int _maxPlayers = 4; 

	public static float _deadZone = 0.1f; 
	public static float _actionZone = 0.9f; 

	/// <summary>
	/// Every registered player, keyed by player number. Almost every method here iterates or
	/// indexes this table.
	/// </summary>
	public static Dictionary<int, Player> _players = new Dictionary<int, Player>();
	
	public static bool _isGamePaused = false; 
	/// <summary>
	/// Player who opened the pause. TogglePaused only lets that player close it, and the field is
	/// reset to 0 when the pause ends.
	/// </summary>
	public static int _pausedPlayerNumber = 0; 
	/// <summary>
	/// Makes Startup run only once, so the colour pool is not filled twice.
	/// </summary>
	private static bool _hasStarted = false;
	public static GameObject _currentMenu = null;
	
	public static string _gamedataPath = Application.dataPath + "//Gamedata//";
	
	public static Game _game = null; 
	static AudioSource _menuAudioSource = null;
	
	/// <summary>
	/// Free colours and textures, kept aligned index by index. Every method that changes them adds
	/// or removes from both lists together, so entry 0 of each always forms a matching pair for
	/// AssignColor.
	/// </summary>
	private static List<Color> _playerColors = new List<Color>();
	private static List<PlayerTexture> _playerTextures = new List<PlayerTexture>();
	
	/// <summary>
	/// Colours and textures currently held by players. ResetColors moves them back to the free
	/// lists.
	/// </summary>
	private static List<Color> _usedColors = new List<Color>();
	private static List<PlayerTexture> _usedTextures = new List<PlayerTexture>();
	
	private static AudioController _audioController = null;
	
	/// <summary>
	/// Effects spawned through CreateEffect. AddEffect removes destroyed entries from the list, and
	/// DestroyAllEffects destroys what remains.
	/// </summary>
	public static List<GameObject> _activeEffects = new List<GameObject>();

	/// <summary>
	/// Makes every player's mover collider ignore every other player's. Each pair is visited twice,
	/// once as (i, j) and once as (j, i), and the mover0 != mover1 test skips a player paired with
	/// itself.
	/// </summary>
	public static void IgnorePlayersInternalCollisions() 
	{ 
		foreach( int i in _players.Keys ) 
		{ 
			foreach( int j in _players.Keys ) 
			{ 
				if( _players[ i ]._gameObject != null && _players[ j ]._gameObject != null ) 
				{ 
					Mover mover0 = _players[ i ]._mover; 
					Mover mover1 = _players[ j ]._mover; 
					if( mover0 && mover1 && mover0 != mover1 ) 
					{ 
						Physics.IgnoreCollision( mover0.collider, mover1.collider ); 
					} 
				} 
			} 
		} 
	} 

	/// <summary>
	/// Hands the level change to a new "Fade" object's LevelLoadFade component, which loads the
	/// level given by index after a fade of the given length.
	/// </summary>
	public static void LoadLevel( int level, float fadeLength ) 
	{ 
		GameObject newObject = new GameObject( "Fade" ); 
		LevelLoadFade newFade = newObject.AddComponent< LevelLoadFade >(); 
		newFade.DoFade( level, fadeLength, false ); 
	} 	
	
	/// <summary>
	/// Stops collider c from hitting any active player, both the player's body collider and its
	/// carry-trigger collider. Each such player's mover must have a PlayerCarryManager, because its
	/// result is used without a check.
	/// </summary>
	public static void IgnoreCollisionsWithPlayers( Collider c )
	{ 
		foreach( Player p in _players.Values ) 
		{ 
			GameObject g = p._gameObject; 
			if( g ) 
			{ 
				Mover m = p._mover; 
				if( m && g.active ) 
				{ 
					PlayerCarryTrigger pt = m.GetComponent< PlayerCarryManager >()._playerCarryTrigger; 
					Physics.IgnoreCollision( c, m.collider ); 
					Physics.IgnoreCollision( c, pt.collider ); 
				} 
			} 
		} 	
	} 
	
	/// <summary>
	/// Registering a player number a second time does nothing, so callers such as SetDominantPlayer
	/// can call this freely. A new player takes the front colour/texture pair from the pool, then
	/// loads the profile saved as "player&lt;n&gt;.xml", the same name DumpAllProfiles writes.
	/// </summary>
	public static void RegisterPlayer( int playerNumber ) 
	{ 
		if( !_players.ContainsKey( playerNumber ) ) 
		{ 
			_players.Add( playerNumber, new Player( "Player " + playerNumber ) ); 
			
			AssignColor( playerNumber ); 
			
			_players[ playerNumber ]._profile = new PlayerProfile( playerNumber ); 
			_players[ playerNumber ]._profile.Load( "player" + playerNumber + ".xml" ); 			
		}
	} 

	/// <summary>
	/// The player must be registered, or the indexer throws. The player's colour and texture go
	/// back to the end of the free lists together, which keeps the two lists aligned.
	/// </summary>
	public static void UnregisterPlayer( int playerNumber ) 
	{ 
		Color playerColor = _players[ playerNumber ]._color; 
		PlayerTexture playerTexture = _players[ playerNumber ]._texture; 
		
		_usedColors.Remove( playerColor ); 
		_playerColors.Add( playerColor ); 
		
		_usedTextures.Remove( playerTexture ); 
		_playerTextures.Add( playerTexture );
		
		_players.Remove( playerNumber ); 
	}	
	
	/// <summary>
	/// Returns the integer mean of (current level minus unused skill points) over players who are
	/// neither dead nor winners. For example, levels 5 and 8 with 1 and 0 unused points give (4 +
	/// 8) / 2 = 6. If no player counts, it returns 0 rather than dividing by zero.
	/// </summary>
	public static int GetAveragePartyLevel() 
	{ 
		int average = 0; 
		int numAccountedFor = 0; 
		
		foreach( KeyValuePair< int, Player > pair in _players ) 
		{ 
			Player player = pair.Value; 
			if( player != null && !player._gameInfo._isDead && !player._gameInfo._hasWon ) 
			{ 
				average += player._profile.CurrentLevel; 
				average -= player._profile._unusedSkillPoints.GetValueInt(); 
				numAccountedFor++; 
			} 
		} 

		if( numAccountedFor > 0 ) 
		{ 
			return average / numAccountedFor; 
		}
		
		return 0; 
	} 
	
	/// <summary>
	/// Fills the free pool with seven colours and seven matching texture pairs in the same order,
	/// so index k of both lists describe one look. It then loads stat, tooltip and progression
	/// definitions and creates the persistent audio controller that PlaySound and StopSound use.
	/// </summary>
	public static void Startup() 
	{ 
		if( _hasStarted ) 
		{ 
			return; 
		} 
		
		_hasStarted = true; 
		
		// All pool colours have alpha 0.
		_playerColors.Add( new Color( 1.0f, 0.0f, 0.0f, 0.0f ) ); 
		_playerColors.Add( new Color( 0.0f, 1.0f, 0.0f, 0.0f ) ); 
		_playerColors.Add( new Color( 0.0f, 0.0f, 1.0f, 0.0f ) ); 
		_playerColors.Add( new Color( 0.7f, 0.7f, 0.0f, 0.0f ) ); 
		_playerColors.Add( new Color( 0.6f, 0.2f, 0.0f, 0.0f ) ); 
		_playerColors.Add( new Color( 0.7f, 0.0f, 0.7f, 0.0f ) ); 
		_playerColors.Add( new Color( 0.7f, 0.7f, 0.7f, 0.0f ) ); 
		
		_playerTextures.Add( new PlayerTexture( _redPlayerTexture, _redPlayerPortrait ) ); 
		_playerTextures.Add( new PlayerTexture( _greenPlayerTexture, _greenPlayerPortrait ) ); 
		_playerTextures.Add( new PlayerTexture( _bluePlayerTexture, _bluePlayerPortrait ) ); 
		_playerTextures.Add( new PlayerTexture( _yellowPlayerTexture, _yellowPlayerPortrait ) ); 
		_playerTextures.Add( new PlayerTexture( _brownPlayerTexture, _brownPlayerPortrait ) ); 
		_playerTextures.Add( new PlayerTexture( _purplePlayerTexture, _purplePlayerPortrait ) ); 
		_playerTextures.Add( new PlayerTexture( _whitePlayerTexture, _whitePlayerPortrait ) ); 
		
		PlayerProfile.LoadStatDefinitions( "statdefinitions" ); 
		TooltipManager.LoadTooltipDefinitions( "tooltipdefinitions" ); 
		
		PlayerProfile.LoadCharacterProgressionInfo( "progression" ); 
		
		// DontDestroyOnLoad keeps the audio controller alive across LoadLevel calls.
		GameObject audioController = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( "Audio" ) );
		UnityEngine.Object.DontDestroyOnLoad( audioController ); 
		_audioController = audioController.GetComponent< AudioController >(); 
	} 
	
	/// <summary>
	/// Logs the end time and saves every profile. It then copies the current named settings into
	/// the dominant player's profile, for keys that profile already has, and quits the application.
	/// </summary>
	public static void Shutdown() 
	{ 
		Debug.Log( "Game ended at " + Time.time ); 
		DumpAllProfiles(); 
		
		if( _dominantPlayer >= 1 ) 
		{ 
			foreach( string key in _namedVariables.Keys ) 
			{ 
				if( _players[ _dominantPlayer ]._profile._namedVariables.ContainsKey( key ) ) 
				{ 
					_players[ _dominantPlayer ]._profile._namedVariables[ key ] = _namedVariables[ key ]; 
				} 
			} 
		} 
		
		Application.Quit(); 
	} 
	
	/// <summary>
	/// Writes each registered player's profile to "player&lt;n&gt;.xml", the file RegisterPlayer
	/// loads from.
	/// </summary>
	public static void DumpAllProfiles()
	{ 
		foreach( int key in _players.Keys ) 
		{ 
			_players[ key ]._profile.Dump( "player" + key + ".xml" ); 
		} 
	} 
	/// <summary>
	/// For every player with a live game object, clears dynamite from the bow, drops any carried
	/// object, and removes the revive icon before the object can be destroyed. A player is marked
	/// dead only if a PlayerHitPoints component is found. Destroying the object is optional, so the
	/// same cleanup can run without removing the players.
	/// </summary>
	public static void DestroyAllHumans( bool shouldDestroyGameObject ) 
	{ 
		foreach( Player player in _players.Values ) 
		{ 
			if( player._gameObject ) 
			{ 
				Mover mover = player._mover; 
				// destroying game objects mid game is always a weird thing to do 
				Bow humanBow = mover.GetComponent< Bow >(); 
				if( humanBow ) 
				{ 
					humanBow.ClearDynamite(); 
				} 
				PlayerCarryManager humanCarryManager = mover.GetComponent< PlayerCarryManager >(); 
				if( humanCarryManager ) 
				{ 
					humanCarryManager.ReleaseObjectImmediately(); 
				} 
				PlayerHitPoints humanHitPoints = player._gameObject.GetComponent< PlayerHitPoints >(); 
				if( humanHitPoints ) 
				{ 
					humanHitPoints.DestroyReviveIcon(); 
					player._gameInfo._isDead = true; 
				} 
				if( shouldDestroyGameObject ) 
				{ 
					GameObject.DestroyObject( player._gameObject ); 
				} 
			} 
		} 
	} 
	
	public static void SetAllStats( Stats index, float value )
	{ 
		foreach( Player p in _players.Values ) 
		{ 
			p._profile.SetStat( index, value ); 
		} 
	} 
		
	/// <summary>
	/// Reads each player's current value and stores it plus value. IncrementStats does the same for
	/// one player through IncStat.
	/// </summary>
	public static void IncrementAllStats( Stats index, float value ) 
	{ 
		foreach( Player p in _players.Values ) 
		{ 
			p._profile.SetStat( index, value + p._profile.GetStat( index ) ); 
		} 
	} 
		
	/// <summary>
	/// Does nothing for an unregistered player number.
	/// </summary>
	public static void SetStats( Stats index, float value, int playerNum )
	{ 
		if( _players.ContainsKey( playerNum ) ) 
		{ 
			_players[ playerNum ]._profile.SetStat( index, value );
		} 
	} 
	
	public static void IncrementStats( Stats index, float value, int playerNum ) 
	{ 
		Player player = null; 
		
		if( _players.TryGetValue( playerNum, out player ) )
		{ 
			player._profile.IncStat( index, value );
		} 
	} 	
	
	/// <summary>
	/// Returns 0 for an unregistered player number, so stat sums over missing players add nothing.
	/// </summary>
	public static float GetStats( Stats index, int playerNum )
	{ 
		Player player = null; 
		
		if( _players.TryGetValue( playerNum, out player ) )
		{ 
			return player._profile.GetStat( index ); 
		} 
		else 
		{
			return 0.0f; 
		}
	} 
	
	/// <summary>
	/// Finds the largest value of a stat among players, skipping any player whose game object
	/// exists and who is marked dead. With timeBased set, a zero stat is also skipped, and the
	/// result becomes the winner's timeplayed minus that stat. For example, a stat of 120 with 300
	/// seconds played returns 180. If no player qualifies, the result stays 0, and the subtraction
	/// is skipped so resultPlayer is never read while null.
	/// </summary>
	public static float GetMaxStat( Stats index, bool timeBased ) 
	{ 
		float result = 0.0f; 
		Player resultPlayer = null; 
		
		foreach( Player p in _players.Values ) 
		{ 
			if( p._gameObject && p._gameInfo._isDead ) 
			{ 
				continue; 
			} 
			float stat = p._profile.GetStat( index ); 
			if( timeBased && stat == 0 ) 
			{ 
				continue; 
			} 
			if( stat > result ) 
			{ 
				// Reads the stat again, which gives the same value as stat above.
				result = p._profile.GetStat( index ); 
				resultPlayer = p; 
			} 
		} 
		
		if( timeBased && result != 0.0f ) 
		{ 
			result = resultPlayer._profile.GetStat( Stats.timeplayed ) - result; 
		} 
		
		return result; 
	} 
	
	/// <summary>
	/// Sets to zero, for every player, each stat whose definition is displayed Postgame,
	/// PostgameTeam or Never. The stat definitions must already be loaded by Startup.
	/// </summary>
	public static void ResetPerGameStats() 
	{ 
		for( int i = 0; i < PlayerProfile._statDefinitions.Count; ++i ) 
		{ 
			if( PlayerProfile._statDefinitions[ i ]._displayCondition.GetValueStatDisplayCondition() == StatDisplayCondition.Postgame
					|| PlayerProfile._statDefinitions[ i ]._displayCondition.GetValueStatDisplayCondition() == StatDisplayCondition.PostgameTeam
					|| PlayerProfile._statDefinitions[ i ]._displayCondition.GetValueStatDisplayCondition() == StatDisplayCondition.Never ) 
			{ 
				foreach( Player p in _players.Values ) 
				{ 
					p._profile.SetStat( ( Stats )PlayerProfile._statDefinitions[ i ]._statID.GetValueInt(), 0.0f ); 
				} 
			} 
		} 
	} 
	
	/// <summary>
	/// Sets every team stat to zero before CalculateTeamStats sums into them. Without this, each
	/// call would add on top of the previous totals.
	/// </summary>
	private static void ResetTeamStats() 
	{ 
		SetAllStats( Stats.teamdistance, 0.0f ); 
		SetAllStats( Stats.teamjumps, 0.0f ); 
		SetAllStats( Stats.teamqmelees, 0.0f ); 
		SetAllStats( Stats.teamprojectiles, 0.0f ); 
		SetAllStats( Stats.teamqmeleehitprct, 0.0f ); 
		SetAllStats( Stats.teamprojectilehitprct, 0.0f ); 
		SetAllStats( Stats.teamdamagerecieved, 0.0f ); 
		SetAllStats( Stats.teamdamagedealt, 0.0f ); 
		SetAllStats( Stats.teamdeaths, 0.0f ); 
		SetAllStats( Stats.teamtimesrevived, 0.0f ); 
		SetAllStats( Stats.teamplayerenemiesdazed, 0.0f ); 
		SetAllStats( Stats.teamplayerpeonsdazed, 0.0f ); 
		SetAllStats( Stats.teamstickypeonsdazed, 0.0f ); 
		SetAllStats( Stats.teamturretemysdazed, 0.0f ); 
		SetAllStats( Stats.teamflyemysdazed, 0.0f ); 
		SetAllStats( Stats.teamtowerenemiesdazed, 0.0f ); 
		SetAllStats( Stats.teamenemieskilled, 0.0f ); 
		SetAllStats( Stats.teampeonskilled, 0.0f ); 
		SetAllStats( Stats.teamstickypeonskilled, 0.0f ); 
		SetAllStats( Stats.teamturretemyskilled, 0.0f ); 
		SetAllStats( Stats.teamflyemyskilled, 0.0f ); 
		SetAllStats( Stats.teamtankskilled, 0.0f ); 
		SetAllStats( Stats.teamexpearned, 0.0f ); 
	} 
	
	/// <summary>
	/// Adds each player's per-game value to every player's team stat. All players therefore end up
	/// with the same team totals; for example, distances of 100 and 50 give every player a
	/// teamdistance of 150.
	/// </summary>
	public static void CalculateTeamStats() 
	{ 
		ResetTeamStats(); 
		
		foreach( int playerNumber in _players.Keys ) 
		{ 
			IncrementAllStats( Stats.teamdistance, GetStats( Stats.pgdistance, playerNumber ) );
			IncrementAllStats( Stats.teamjumps, GetStats( Stats.pgjumps, playerNumber ) );
			IncrementAllStats( Stats.teamqmelees, GetStats( Stats.pgqmelees, playerNumber ) );
			IncrementAllStats( Stats.teamprojectiles, GetStats( Stats.pgprojectiles, playerNumber ) );
			// The two hit-percentage team stats first collect raw hit counts here. The loop below
			// turns those counts into ratios.
			IncrementAllStats( Stats.teamqmeleehitprct, GetStats( Stats.pgqmeleehit, playerNumber ) ); 
			IncrementAllStats( Stats.teamprojectilehitprct, GetStats( Stats.pgprojectilehit, playerNumber ) ); 
			IncrementAllStats( Stats.teamdamagerecieved, GetStats( Stats.pgdamagerecieved, playerNumber ) ); 
			IncrementAllStats( Stats.teamdamagedealt, GetStats( Stats.pgdamagedealt, playerNumber ) );  
			IncrementAllStats( Stats.teamdeaths, GetStats( Stats.pgdeaths, playerNumber ) ); 
			IncrementAllStats( Stats.teamtimesrevived, GetStats( Stats.pgtimesrevived, playerNumber ) ); 
			IncrementAllStats( Stats.teamplayerenemiesdazed, GetStats( Stats.pgplayerenemiesdazed, playerNumber ) ); 
			IncrementAllStats( Stats.teamplayerpeonsdazed, GetStats( Stats.pgplayerpeonsdazed, playerNumber ) ); 
			IncrementAllStats( Stats.teamstickypeonsdazed, GetStats( Stats.pgstickypeonsdazed, playerNumber ) ); 
			IncrementAllStats( Stats.teamturretemysdazed, GetStats( Stats.pgturretemysdazed, playerNumber ) ); 
			IncrementAllStats( Stats.teamflyemysdazed, GetStats( Stats.pgflyemysdazed, playerNumber ) ); 
			IncrementAllStats( Stats.teamtowerenemiesdazed, GetStats( Stats.pgtowerenemiesdazed, playerNumber ) ); 
			IncrementAllStats( Stats.teamenemieskilled, GetStats( Stats.pgenemieskilled, playerNumber ) ); 
			IncrementAllStats( Stats.teampeonskilled, GetStats( Stats.pgpeonskilled, playerNumber ) ); 
			IncrementAllStats( Stats.teamstickypeonskilled, GetStats( Stats.pgstickypeonskilled, playerNumber ) ); 
			IncrementAllStats( Stats.teamturretemyskilled, GetStats( Stats.pgturretemyskilled, playerNumber ) ); 
			IncrementAllStats( Stats.teamflyemyskilled, GetStats( Stats.pgflyemyskilled, playerNumber ) ); 
			IncrementAllStats( Stats.teamtankskilled, GetStats( Stats.pgtankskilled, playerNumber ) ); 
			IncrementAllStats( Stats.teamexpearned, GetStats( Stats.pgexpearned, playerNumber ) ); 
		} 
		
		// Team totals are the same for every player, so the first player's counts are enough. The
		// break ends the loop after that single pass, and the hit ratio is written to all players.
		foreach( int playerNumber in _players.Keys ) 
		{ 
			SetAllStats( Stats.teamqmeleehitprct, Gnomath.SafeDivide( GetStats( Stats.teamqmeleehitprct, playerNumber ), GetStats( Stats.teamqmelees, playerNumber ) ) ); 
			SetAllStats( Stats.teamprojectilehitprct, Gnomath.SafeDivide( GetStats( Stats.teamprojectilehitprct, playerNumber ), GetStats( Stats.teamprojectiles, playerNumber ) ) ); 
			break; 
		}
		
		// Team time played is the time since the game started. It is set only while a game exists.
		if( _game ) 
		{ 
			 SetAllStats( Stats.teamtimeplayed, Time.time - _game.GetGameStartTime() );
		} 
	}	
	
	/// <summary>
	/// Adds each player's per-game stats into their lifetime totals, so calling this twice for one
	/// game counts that game twice. It then recomputes every hit ratio, lifetime and per-game, from
	/// the updated counts, and finally rebuilds the team stats.
	/// </summary>
	public static void CalculatePerGameStats() 
	{ 
		foreach( int playerNumber in _players.Keys ) 
		{ 
			IncrementStats( Stats.distance, GetStats( Stats.pgdistance, playerNumber ), playerNumber ); 
			IncrementStats( Stats.jumps, GetStats( Stats.pgjumps, playerNumber ), playerNumber ); 
			IncrementStats( Stats.hookshots, GetStats( Stats.pghookshots, playerNumber ), playerNumber ); 
			IncrementStats( Stats.blocksshot, GetStats( Stats.pgblocksshot, playerNumber ), playerNumber ); 
			IncrementStats( Stats.playersshot, GetStats( Stats.pgplayersshot, playerNumber ), playerNumber ); 
			IncrementStats( Stats.enemiesshot, GetStats( Stats.pgenemiesshot, playerNumber ), playerNumber ); 
			IncrementStats( Stats.qmelees, GetStats( Stats.pgqmelees, playerNumber ), playerNumber ); 
			IncrementStats( Stats.qmeleehit, GetStats( Stats.pgqmeleehit, playerNumber ), playerNumber ); 
			IncrementStats( Stats.qmeleeia, GetStats( Stats.pgqmeleeia, playerNumber ), playerNumber ); 
			IncrementStats( Stats.cmelees, GetStats( Stats.pgcmelees, playerNumber ), playerNumber ); 
			IncrementStats( Stats.cmeleeemyhit, GetStats( Stats.pgcmeleeemyhit, playerNumber ), playerNumber ); 
			IncrementStats( Stats.cmeleeblokhit, GetStats( Stats.pgcmeleeblokhit, playerNumber ), playerNumber ); 
			IncrementStats( Stats.smelees, GetStats( Stats.pgsmelees, playerNumber ), playerNumber ); 
			IncrementStats( Stats.smeleeemyhit, GetStats( Stats.pgsmeleeemyhit, playerNumber ), playerNumber ); 
			IncrementStats( Stats.projectiles, GetStats( Stats.pgprojectiles, playerNumber ), playerNumber ); 
			IncrementStats( Stats.projectileia, GetStats( Stats.pgprojectileia, playerNumber ), playerNumber ); 
			IncrementStats( Stats.projectilearc, GetStats( Stats.pgprojectilearc, playerNumber ), playerNumber ); 
			IncrementStats( Stats.projectilehit, GetStats( Stats.pgprojectilehit, playerNumber ), playerNumber ); 
			IncrementStats( Stats.blocksdrop, GetStats( Stats.pgblocksdrop, playerNumber ), playerNumber ); 
			IncrementStats( Stats.blocksdroponedge, GetStats( Stats.pgblocksdroponedge, playerNumber ), playerNumber ); 
			IncrementStats( Stats.blocksdropbelowplyr, GetStats( Stats.pgblocksdropbelowplyr, playerNumber ), playerNumber ); 
			IncrementStats( Stats.specials, GetStats( Stats.pgspecials, playerNumber ), playerNumber ); 
			IncrementStats( Stats.defends, GetStats( Stats.pgdefends, playerNumber ), playerNumber ); 
			IncrementStats( Stats.screenshots, GetStats( Stats.pgscreenshots, playerNumber ), playerNumber ); 
			IncrementStats( Stats.enemyhits, GetStats( Stats.pgenemyhits, playerNumber ), playerNumber ); 
			IncrementStats( Stats.tallesttowerheight, GetStats( Stats.pgtallesttowerheight, playerNumber ), playerNumber ); 
			IncrementStats( Stats.mostallblocksintwr, GetStats( Stats.pgmostallblocksintwr, playerNumber ), playerNumber ); 
			IncrementStats( Stats.mostnormalbloksintwr, GetStats( Stats.pgmostnormalbloksintwr, playerNumber ), playerNumber ); 
			IncrementStats( Stats.moststickybloksintwr, GetStats( Stats.pgmoststickybloksintwr, playerNumber ), playerNumber ); 
			IncrementStats( Stats.mostturretbloksintwr, GetStats( Stats.pgmostturretbloksintwr, playerNumber ), playerNumber ); 
			IncrementStats( Stats.mostgeneratorbloksintwr, GetStats( Stats.pgmostgeneratorbloksintwr, playerNumber ), playerNumber ); 
			IncrementStats( Stats.mostbuffedturetbloksintwr, GetStats( Stats.pgmostbuffedturetbloksintwr, playerNumber ), playerNumber ); 
			IncrementStats( Stats.deaths, GetStats( Stats.pgdeaths, playerNumber ), playerNumber ); 
			IncrementStats( Stats.timesrevived, GetStats( Stats.pgtimesrevived, playerNumber ), playerNumber ); 
			IncrementStats( Stats.revives, GetStats( Stats.pgrevives, playerNumber ), playerNumber ); 
			IncrementStats( Stats.playerenemiesdazed, GetStats( Stats.pgplayerenemiesdazed, playerNumber ), playerNumber ); 
			IncrementStats( Stats.enemieskilled, GetStats( Stats.pgenemieskilled, playerNumber ), playerNumber ); 
			IncrementStats( Stats.peonskilled, GetStats( Stats.pgpeonskilled, playerNumber ), playerNumber ); 
			IncrementStats( Stats.stickypeonskilled, GetStats( Stats.pgstickypeonskilled, playerNumber ), playerNumber ); 
			IncrementStats( Stats.turretemyskilled, GetStats( Stats.pgturretemyskilled, playerNumber ), playerNumber ); 
			IncrementStats( Stats.flyemyskilled, GetStats( Stats.pgflyemyskilled, playerNumber ), playerNumber ); 
			IncrementStats( Stats.tankskilled, GetStats( Stats.pgtankskilled, playerNumber ), playerNumber ); 
			IncrementStats( Stats.walljumps, GetStats( Stats.pgwalljumps, playerNumber ), playerNumber ); 
			IncrementStats( Stats.towerenemiesdazed, GetStats( Stats.pgtowerenemiesdazed, playerNumber ), playerNumber ); 
			// Lifetime experience accumulates from the per-game experience stat, under the name
			// totalexp.
			IncrementStats( Stats.totalexp, GetStats( Stats.pgexpearned, playerNumber ), playerNumber ); 
		} 
		
		foreach( int playerNumber in _players.Keys ) 
		{ 
			// Each ratio divides successes by attempts, using the same player's counts. For
			// example, 3 projectile hits from 12 projectiles gives 0.25.
			SetStats( Stats.projectilehitprct, Gnomath.SafeDivide( GetStats( Stats.projectilehit, playerNumber ), GetStats( Stats.projectiles, playerNumber ) ), playerNumber );
			SetStats( Stats.pgprojectilehitprct, Gnomath.SafeDivide( GetStats( Stats.pgprojectilehit, playerNumber ), GetStats( Stats.pgprojectiles, playerNumber ) ), playerNumber );
			SetStats( Stats.projectileiaprct, Gnomath.SafeDivide( GetStats( Stats.projectileia, playerNumber ), GetStats( Stats.projectiles, playerNumber ) ), playerNumber );
			SetStats( Stats.pgprojectileiaprct, Gnomath.SafeDivide( GetStats( Stats.pgprojectileia, playerNumber ), GetStats( Stats.pgprojectiles, playerNumber ) ), playerNumber );
			SetStats( Stats.projectilearcprct, Gnomath.SafeDivide( GetStats( Stats.projectilearc, playerNumber ), GetStats( Stats.projectiles, playerNumber ) ), playerNumber );
			SetStats( Stats.pgprojectilearcprct, Gnomath.SafeDivide( GetStats( Stats.pgprojectilearc, playerNumber ), GetStats( Stats.pgprojectiles, playerNumber ) ), playerNumber );
		
			// The shot percentages divide by hookshots, not projectiles.
			SetStats( Stats.pgblocksshotpercentage, Gnomath.SafeDivide( GetStats( Stats.pgblocksshot, playerNumber ), GetStats( Stats.pghookshots, playerNumber ) ), playerNumber );
			SetStats( Stats.blocksshotpercentage, Gnomath.SafeDivide( GetStats( Stats.blocksshot, playerNumber ), GetStats( Stats.hookshots, playerNumber ) ), playerNumber );
			SetStats( Stats.pgplayersshotpercentage, Gnomath.SafeDivide( GetStats( Stats.pgplayersshot, playerNumber ), GetStats( Stats.pghookshots, playerNumber ) ), playerNumber );
			SetStats( Stats.playersshotpercentage, Gnomath.SafeDivide( GetStats( Stats.playersshot, playerNumber ), GetStats( Stats.hookshots, playerNumber ) ), playerNumber );
			SetStats( Stats.pgenemiesshotpercentage, Gnomath.SafeDivide( GetStats( Stats.pgenemiesshot, playerNumber ), GetStats( Stats.pghookshots, playerNumber ) ), playerNumber );
			SetStats( Stats.enemiesshotpercentage, Gnomath.SafeDivide( GetStats( Stats.enemiesshot, playerNumber ), GetStats( Stats.hookshots, playerNumber ) ), playerNumber );
		
			SetStats( Stats.qmeleehitprct, Gnomath.SafeDivide( GetStats( Stats.qmeleehit, playerNumber ), GetStats( Stats.qmelees, playerNumber ) ), playerNumber );
			SetStats( Stats.pgqmeleehitprct, Gnomath.SafeDivide( GetStats( Stats.pgqmeleehit, playerNumber ), GetStats( Stats.pgqmelees, playerNumber ) ), playerNumber );
			SetStats( Stats.qmeleeiaprct, Gnomath.SafeDivide( GetStats( Stats.qmeleeia, playerNumber ), GetStats( Stats.qmelees, playerNumber ) ), playerNumber );
			SetStats( Stats.pgqmeleeiaprct, Gnomath.SafeDivide( GetStats( Stats.pgqmeleeia, playerNumber ), GetStats( Stats.pgqmelees, playerNumber ) ), playerNumber );
		
			SetStats( Stats.cmeleeemyhitprct, Gnomath.SafeDivide( GetStats( Stats.cmeleeemyhit, playerNumber ), GetStats( Stats.cmelees, playerNumber ) ), playerNumber );
			SetStats( Stats.pgcmeleeemyhitprct, Gnomath.SafeDivide( GetStats( Stats.pgcmeleeemyhit, playerNumber ), GetStats( Stats.pgcmelees, playerNumber ) ), playerNumber );
			SetStats( Stats.cmeleeblokhitprct, Gnomath.SafeDivide( GetStats( Stats.cmeleeblokhit, playerNumber ), GetStats( Stats.cmelees, playerNumber ) ), playerNumber );
			SetStats( Stats.pgcmeleeblokhitprct, Gnomath.SafeDivide( GetStats( Stats.pgcmeleeblokhit, playerNumber ), GetStats( Stats.pgcmelees, playerNumber ) ), playerNumber );
		
			SetStats( Stats.smeleeemyhitprct, Gnomath.SafeDivide( GetStats( Stats.smeleeemyhit, playerNumber ), GetStats( Stats.smelees, playerNumber ) ), playerNumber );
			SetStats( Stats.pgsmeleeemyhitprct, Gnomath.SafeDivide( GetStats( Stats.pgsmeleeemyhit, playerNumber ), GetStats( Stats.pgsmelees, playerNumber ) ), playerNumber );
		
			SetStats( Stats.projectilehitprct, Gnomath.SafeDivide( GetStats( Stats.projectilehit, playerNumber ), GetStats( Stats.projectiles, playerNumber ) ), playerNumber );
			SetStats( Stats.pgprojectilehitprct, Gnomath.SafeDivide( GetStats( Stats.pgprojectilehit, playerNumber ), GetStats( Stats.pgprojectiles, playerNumber ) ), playerNumber ); 
		} 
		
		CalculateTeamStats(); 
	} 
	
	/// <summary>
	/// Registers the player if needed and makes them dominant. It then loads the shared named
	/// settings from that player's profile, for keys the shared table already has. Shutdown copies
	/// them back in the opposite direction.
	/// </summary>
	public static void SetDominantPlayer( int playerNumber ) 
	{ 
		RegisterPlayer( playerNumber ); 
		_dominantPlayer = playerNumber; 
		
		foreach( string key in _players[ _dominantPlayer ]._profile._namedVariables.Keys ) 
		{ 
			if( _namedVariables.ContainsKey( key ) ) 
			{ 
				_namedVariables[ key ] = _players[ _dominantPlayer ]._profile._namedVariables[ key ]; 
			} 
		} 
	} 
	
	/// <summary>
	/// Toggles the pause for the player who pressed. A press opens the pause when none is active,
	/// or when the game has a pending unpause request, which that press cancels. Otherwise, only
	/// the player who paused can close it. Presses from other players are ignored while paused.
	/// </summary>
	public static void TogglePaused( int playerNumber, bool shouldFreezeTimescale ) 
	{ 
		if( !_isGamePaused || ( _game && _game.DoesWantToUnpause() ) ) 
		{ 
			_isGamePaused = true; 
			_pausedPlayerNumber = playerNumber; 
			
			// When time is not frozen, each living player is put into the idle animation instead.
			// That player must have a game object with a PlayerControls component.
			if( shouldFreezeTimescale ) 
			{ 
				Time.timeScale = 0.0f; 
			} 
			else 
			{ 
				foreach( Player p in _players.Values ) 
				{ 
					if( p._mover != null && p._gameObject.GetComponent<PlayerControls>().playerStatus != PlayerKillableControls.PlayerStatus.DEAD )
					{ 
						p._mover.GetComponent< PlayerAnimations >().PlayAnimation( PlayerAnimations._idleAnimationName ); 
					} 
				} 
			} 
			if( _game ) 
			{ 
				_game.GetTooltips().HideAllTooltips(); 
				// Clears any pending unpause request and refreshes team stats so the pause screen
				// shows current totals.
				_game.SetWantToUnpause( false ); 
			} 
			CalculateTeamStats(); 
		} 	
		else if( _pausedPlayerNumber == playerNumber ) 
		{ 
			// With a game running, unpausing is only requested, and _isGamePaused stays true until
			// the game acts on the request. Without a game, the flag is cleared at once. Time
			// scale is restored in both cases.
			if( _game ) 
			{ 
				_game.SetWantToUnpause( true ); 
			} 
			else 
			{ 
				_isGamePaused = false; 
			} 
			_pausedPlayerNumber = 0; 
			Time.timeScale = 1.0f; 
		} 
	} 
	
	/// <summary>
	/// Marks tooltip index as seen in every registered profile.
	/// </summary>
	public static void SeeTooltip( int index ) 
	{ 
		foreach( Player p in _players.Values ) 
		{ 
			p._profile.SeeTooltip( index ); 
		} 
	} 	
	
	/// <summary>
	/// Returns true only if every player has seen the tooltip. With no players registered, it
	/// returns true.
	/// </summary>
	public static bool AllSeenTooltip( int index ) 
	{ 
		bool result = true; 
		
		foreach( Player p in _players.Values ) 
		{ 
			result = result && p._profile.HasSeenTooltip( index ); 
		} 
		
		return result; 
	} 
	
    /// <summary>
    /// The first burn adds a FireDamage component and records the attacker and turret. Later burns
    /// on the same target only refresh its duration, so the original attacker and turret stay
    /// recorded.
    /// </summary>
    internal static void BurnEnemy(GameObject target, GameObject attacker, Turret turret)
    {
        FireDamage fire = target.GetComponent<FireDamage>();
        if (fire == null)
        {
            fire = target.AddComponent<FireDamage>();
            fire.SetPlayer(attacker, turret);
        }
        else
        {
            fire.RefreshDuration();
        }
    }	
		
	/// <summary>
	/// Moves the front colour and texture of the free pool to the player and to the used lists. The
	/// pool must not be empty, so Startup must have run and at most seven players can hold colours
	/// at once.
	/// </summary>
	public static void AssignColor( int playernum )
	{ 
		_players[ playernum ]._color = _playerColors[ 0 ]; 
		_players[ playernum ]._texture = _playerTextures[ 0 ]; 

		_usedColors.Add( _playerColors[ 0 ] ); 
		_usedTextures.Add( _playerTextures[ 0 ] ); 
		
		_playerColors.RemoveAt( 0 ); 
		_playerTextures.RemoveAt( 0 );
	} 
	
	/// <summary>
	/// Returns the player's current pair to the end of the free lists, then takes the new front
	/// pair, which cycles through the pool. For example, a player holding red with green first in
	/// the pool gets green, and red waits at the back. If the pool was empty, the player gets their
	/// own colour back.
	/// </summary>
	public static void SwitchColor( int playernum) 
	{
		_playerColors.Add( _players[ playernum ]._color ); 
		_usedColors.Remove( _players[ playernum ]._color ); 
		_playerTextures.Add( _players[ playernum ]._texture ); 
		_usedTextures.Remove( _players[ playernum ]._texture );
		
		AssignColor( playernum ); 
	}
	
	/// <summary>
	/// Appends every used colour and texture back to the free lists in the order they were used,
	/// then empties the used lists. Players keep the colour values already stored on them.
	/// </summary>
	public static void ResetColors() 
	{ 
		foreach( Color color in _usedColors ) 
		{ 
			_playerColors.Add( color ); 
		} 
		
		foreach( PlayerTexture texture in _usedTextures ) 
		{ 
			_playerTextures.Add( texture ); 
		} 
		
		_usedColors.Clear(); 
		_usedTextures.Clear(); 
	} 
	
	/// <summary>
	/// Removes destroyed effects before adding the new one, so the list does not grow without
	/// limit. Unity's == null is true for destroyed objects. Iterating backwards keeps each
	/// RemoveAt from shifting entries not yet checked.
	/// </summary>
	static void AddEffect( GameObject newEffect )
	{
		for( int i = _activeEffects.Count - 1; i >= 0; --i ) 
		{ 
			if( _activeEffects[ i ] == null ) 
			{ 
				_activeEffects.RemoveAt( i ); 
			} 
		} 
		_activeEffects.Add( newEffect ); 
	} 
	
	/// <summary>
	/// Destroys every tracked effect. Entries that are already destroyed are passed to Destroy as
	/// well.
	/// </summary>
	public static void DestroyAllEffects() 
	{ 
		for( int i = _activeEffects.Count - 1; i >= 0; --i ) 
		{ 
			GameObject.Destroy( _activeEffects[ i ] ); 
		} 
		_activeEffects.Clear(); 
	} 
	
	/// <summary>
	/// Spawns the effect with no rotation.
	/// </summary>
	public static GameObject CreateEffect( GameObject newEffectPrefab, Vector3 position ) 
	{ 
		return CreateEffect( newEffectPrefab, position, Quaternion.identity); 
	} 
	
	/// <summary>
	/// Every effect created here is tracked, so DestroyAllEffects can remove it.
	/// </summary>
	public static GameObject CreateEffect( GameObject newEffectPrefab, Vector3 position, Quaternion orientation ) 
	{ 
		GameObject newEffect = (GameObject)GameObject.Instantiate( newEffectPrefab, position, orientation ); 
		AddEffect( newEffect ); 

		return newEffect; 
	}
	
	/// <summary>
	/// Ends the pause regardless of which player opened it, following the same request-or-clear
	/// rule as TogglePaused's unpause branch.
	/// </summary>
	internal static void ForceUnpause() 
	{ 
		if( _game ) 
		{ 
			_game.SetWantToUnpause( true ); 
		} 
		else 
		{ 
			_isGamePaused = false; 
		} 
		
		_pausedPlayerNumber = 0; 
		Time.timeScale = 1.0f; 
	}
	
	public static AudioController GetAudioController() 
	{ 
		return _audioController; 
	} 
	
	/// <summary>
	/// Startup must have run, because this calls the audio controller it created without a check.
	/// </summary>
	public static void PlaySound( GnomadSound sound, AudioSource source, bool shouldLoop )
	{ 
		_audioController.PlaySound( sound, source, shouldLoop ); 
	} 
	
	public static void StopSound( AudioSource source )
	{ 
		_audioController.StopSound( source ); 
	} 
	
	/// <summary>
	/// Caches the first AudioSource under the main camera, falling back to the camera's parent.
	/// Unity treats a destroyed source as false, so after a scene change the cached value fails the
	/// check and the lookup runs again.
	/// </summary>
	public static AudioSource GetMenuAudioSource() 
	{ 
		if( !_menuAudioSource ) 
		{ 
			_menuAudioSource = Camera.main.GetComponentInChildren< AudioSource >(); 
			if( !_menuAudioSource ) 
			{ 
				_menuAudioSource = Camera.main.transform.parent.GetComponentInChildren< AudioSource >(); 
			}
		} 
		
		// If neither place has a source, this logs an error, triggers a debugger break, and
		// returns null.
		if( !_menuAudioSource ) 
		{ 
			Debug.LogError( "No menu audio source!" ); 
			Debug.DebugBreak(); 
		}
		
		return _menuAudioSource; 
	}
}
