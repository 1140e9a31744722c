/*
 * Runs a designer-built list of timed events. Each Update advances every event through
 * triggerUpdateAndCheck, and when an event fires, triggerAction carries out every action flag set
 * on it. Custom script actions are started once and then ticked in FixedUpdate until they report
 * completion. A missing reference is reported with Debug.LogError and the event is set INACTIVE.
 * Messages go into the in-memory EventLog. Reset, save and restore are passed on to each event.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TimelineScript : MonoBehaviour 
{
	public enum TriggerState
	{
		UNTRIGGERED,
		WILL_TRIGGER,
		TRIGGERED,
		WAITING,
		WAITING_REPEAT,
		INACTIVE
	}
	
	/// <summary>
	/// Serialized so the list can be edited in the inspector. The Events getter creates an empty
	/// list when it is null.
	/// </summary>
	[SerializeField]
	private List<GnomadEvent> _events;
	
	[SerializeField]
	private List<CustomEventScript> _activeCustomScripts;
	
	
	/// <summary>
	/// Not serialized. The list is created on first use with a starting capacity of 50, which does
	/// not limit its length.
	/// </summary>
	private List<string> _eventLog;
	private Game __game;
	private TooltipDisplay __tooltips;
	private AIDirector __aiDirector;
	
	
	/** Accessors **/
	
	public List<GnomadEvent> Events
	{
		get
		{
			if(_events == null)
				_events = new List<GnomadEvent>();
			return _events;
		}
	}
	
	public List<CustomEventScript> ActiveCustomScripts
	{
		get
		{
			if(_activeCustomScripts == null)
				_activeCustomScripts = new List<CustomEventScript>();
			return _activeCustomScripts;
		}
	}
	
	public List<string> EventLog
	{
		get
		{
			if(_eventLog == null)
				_eventLog = new List<string>(50);
			return _eventLog;
		}
	}
	
	/// <summary>
	/// Unity's == null is also true for a destroyed Game, so the scene search runs again in that
	/// case.
	/// </summary>
	public Game _game
	{
        get
        {
            if(__game == null)
                __game = FindObjectOfType(typeof(Game)) as Game;
            return __game;
        }
    }

    /// <summary>
    /// Fetched through Globals._game instead of the cached game, the first time tooltips are
    /// needed.
    /// </summary>
    public TooltipDisplay _tooltips
    {
        get
        {
            if (__tooltips == null)
                __tooltips = Globals._game.GetTooltips();
            return __tooltips;
        }
    }
	
	public AIDirector _aiDirector
	{
        get
        {
            if(__aiDirector == null)
                __aiDirector = FindObjectOfType(typeof(AIDirector)) as AIDirector;
            return __aiDirector;
        }
    }
	
	
	/** Initialization **/
	
	void Start () 
	{
		// The global game is preferred and the scene search is the fallback. The Director read
		// next comes from whichever game was found.
		__game = Globals._game;
		if(__game == null)
			__game = FindObjectOfType(typeof(Game)) as Game;
		
		__aiDirector = __game.Director;
		if(__aiDirector == null)
			__aiDirector = FindObjectOfType(typeof(AIDirector)) as AIDirector;
		
		// Replaces any serialized list, so the only scripts ticked are those that events start in
		// this session.
		_activeCustomScripts = new List<CustomEventScript>();
		
		// Every event is reset before the first Update advances it.
		ResetAllEvents();
	}
	
	
	/** Updating Functions **/
	
	void Update () 
	{
		// Don't update timeline if the game is paused
		if(Globals._isGamePaused)
			return;
		
		// Events are checked in list order, and several can fire in the same frame, each running
		// its actions at once. Unlike FixedUpdate, this loop keeps running after game over, and
		// only pause stops it.
		foreach(GnomadEvent e in Events)
		{
			// DeltaTime accumulates over FixedUpdate cycles,
			// but only changes once per Update cycle
			bool eventTriggered = e.triggerUpdateAndCheck(Time.deltaTime, this);
			
			if(eventTriggered)
			{
				triggerAction(e);
			}
		}
	}
	
	void FixedUpdate()
	{
		if(Globals._isGamePaused || _game.IsGameOver())
			return;
		
		// An index loop is used because completed scripts are removed during the walk. After
		// RemoveAt, i stays the same, so the script that shifts into slot i is not skipped. A
		// script that has updates disabled but is not complete stays in the list without being
		// ticked.
		int i = 0;
		while (i < ActiveCustomScripts.Count)
		{
			CustomEventScript sc = ActiveCustomScripts[i];
			
			if (sc.ScriptUpdatesEnabled)
				sc.ScriptUpdate(this);
			else if (sc.ScriptIsComplete)
			{
				ActiveCustomScripts.RemoveAt(i);
				continue;
			}
			i++;
		}
	}

	public string[] getEventNames()
	{
		string[] e = new string[Events.Count];
		// The names come out in the same order as Events, so index i here matches removeEvent(i).
		for (int i = 0; i < Events.Count; i++)
			e[i] = Events[i]._name;
		return e;
	}
	
	public void addEvent()
	{
		// The default name uses the current count: with three events the new one is named
		// "Event3".
		Events.Add(new GnomadEvent("Event" + Events.Count));
	}
	
	public void removeEvent(int index)
	{
		// Throws ArgumentOutOfRangeException when the index is outside the list.
		Events.RemoveAt(index);	
	}
	
    /// <summary>
    /// Each flag is checked on its own, so one event can run several actions in this fixed order.
    /// An earlier action that sets the event INACTIVE does not stop the later ones in this call.
    /// </summary>
    public void triggerAction(GnomadEvent e) 
	{
		if(!e._disableLoggingThisEvent)
			debugLog("Event [" + e._name + "] has triggered");
		
		if(e._isWaveEvent)
		{
			waveEventAction(e);
		}
		
		if(e._isCheckpointEvent)
		{
			checkpointEventAction(e);
		}
		
		if(e._isPhaseEvent)
		{
			phaseEventAction(e);	
		}
		
		if(e._isTooltipEvent)
		{
			tooltipEventAction(e);	
		}
		
		if(e._isDoorCloseEvent)
		{
			doorCloseEventAction(e);
		}
		
		if(e._isDoorOpenEvent)
		{
			doorOpenEventAction(e);
		}
		
		if(e._isCustomScriptEvent)
		{
			customScriptEventAction(e);	
		}
			
		if(e._isDestroyObjectEvent)
		{
			DestroyObjectEventAction(e);
		}
	}
	
	/// <summary>
	/// The first pass starts a new wave on every spawner before anything spawns, and a missing
	/// spawner aborts the whole action. In the second pass, a missing prefab stops at that wave,
	/// after the earlier waves have already spawned.
	/// </summary>
	private void waveEventAction(GnomadEvent e) 
	{
		foreach(EnemyWave w in e._waveList)
		{
			if(w._enemySpawner == null)
			{
				LogErrorAndDeactivate("No enemy spawner defined for wave event " + e._name, e);
				e._state = TriggerState.INACTIVE;
				return;
			}
			
			w._enemySpawner.BeginNewWave(e);
			
		}
		
		foreach(EnemyWave w in e._waveList)
		{
			if(w._enemyPrefab == null)
			{
				LogErrorAndDeactivate("No enemy prefab defined for wave event " + e._name, e);
				return;
			}

			/** Check party state to make sure we spawn the proper number of robots **/
			int numActivePlayers = 0;
			// Counts players who are neither dead nor finished, then picks which SpawnCounts entry
			// to use. For example, three players with two dead gives one active player, raised to
			// two, so SpawnCounts[1] is used. With everyone dead or finished the count becomes
			// one.
			int numTotalPlayers = 0;
			foreach(KeyValuePair<int, Player>kvp in Globals._players)
			{
				numTotalPlayers++;
				Player p = kvp.Value;
				if(!p._gameInfo._isDead && !p._gameInfo._hasWon)
				{
					numActivePlayers++;
				}
			}
			
			if(numActivePlayers == 0)
			{
				numActivePlayers = 1;
			}
			else if(numActivePlayers == 1 && numTotalPlayers > 1)
			{
				numActivePlayers = 2;
			}
			
			// SpawnCounts needs at least as many entries as the largest possible active count.
			int spawnCount = w.SpawnCounts[numActivePlayers - 1];

			
			
			// With a leveled list, each spawn picks its prefab separately from the average party
			// level and is sent to the spawner one at a time. A null pick skips that spawn, so
			// fewer enemies than spawnCount can appear.
			EnemyLeveledList leveledList = w._enemyPrefab.GetComponent<EnemyLeveledList>();
			if(leveledList)
			{
				// An inactive spawner only produces a warning, and spawning still goes ahead.
				if (!w._enemySpawner._isActive)
					debugLog("WARNING! Trying to spawn from a deactivated spawner " + w._enemySpawner.name);
				else if(!e._disableLoggingThisEvent)
					debugLog("Spawning " + spawnCount + " from leveled list " + w._enemyPrefab.name + "!");
				int partyLevel = Globals.GetAveragePartyLevel();
				
				for(int i = 0; i < spawnCount; i++)
				{
					GameObject toSpawn = leveledList.getPrefabToInstantiate(partyLevel);
					if(toSpawn == null)
					{
						debugLog("Skipping a spawn, check the percentages in the leveled list " + w._enemyPrefab.name);
						continue;
					}
                  
					w._enemySpawner.SpawnInstructions(toSpawn, 1, e);
				}
			}
			else
			{
				if(!e._disableLoggingThisEvent)
					debugLog("Spawning " + spawnCount + " " + w._enemyPrefab.name + "!");
				// A plain prefab is handed over with the whole count in a single call.
				w._enemySpawner.SpawnInstructions(w._enemyPrefab, spawnCount, e);
			}
		}
	}
	
	private void checkpointEventAction(GnomadEvent e)
	{
		// With auto-increment, checkpoint 2 becomes 3. Otherwise the event's fixed number is set,
		// which can move the checkpoint backward.
		if(e._autoIncrementCheckpoint)
		{
			_game._currentCheckpointNumber++;
		}
		else
		{
			_game._currentCheckpointNumber = e._checkpointNumber;	
		}
			
		if(!e._disableLoggingThisEvent)
			debugLog("Current checkpoint: " + _game._currentCheckpointNumber);	
	}
	
	private void phaseEventAction(GnomadEvent e)
	{
		// Works the same way as the checkpoint: add one, or set the event's fixed phase number.
		if(e._autoIncrementPhase)
		{
			_game._currentPhaseNumber++;	
		}
		else
		{
			_game._currentPhaseNumber = e._phaseNumber;	
		}
		
		if(!e._disableLoggingThisEvent)
			debugLog("Current phase: " + _game._currentPhaseNumber);
	}
	
	private void tooltipEventAction(GnomadEvent e)
	{
		_tooltips.DisplayFromEvent(e._tooltipText, e._tooltipPausesGame, e._buttonPrefab, true);
		
		if(!e._disableLoggingThisEvent)
			debugLog("Displaying tooltip: " + e._tooltipText);
	}
	
	private void doorCloseEventAction(GnomadEvent e)
	{
		if(e._doorToClose == null)
		{
			LogErrorAndDeactivate("No door to close defined for event " + e._name, e);
			return;
		}
		e._doorToClose.closeDoor();
		
		if(!e._disableLoggingThisEvent)
			debugLog("Closing door: " + e._doorToClose.name);
	}
	
	private void doorOpenEventAction(GnomadEvent e)
	{
		if(e._doorToOpen == null)
		{
			LogErrorAndDeactivate("No door to open defined for event " + e._name, e);
			return;
		}
		e._doorToOpen.openDoor();
		
		if(!e._disableLoggingThisEvent)
			debugLog("Opening door: " + e._doorToOpen.name);
	}
	
	private void customScriptEventAction(GnomadEvent e)
	{
		if(e._customScript == null)
		{
			LogErrorAndDeactivate("No custom script prefab defined for custom script event " + e._name, e);
			return;
		}
		
		// The component is read from the referenced object as it is, and no instance is created
		// here. Triggering the event again adds the same component to the list a second time.
		CustomEventScript script = e._customScript.GetComponent<CustomEventScript>();
		if(script == null)
		{
			LogErrorAndDeactivate("No custom script attached to prefab for custom script event " + e._name, e);
			return;
		}
		
		script.Initialize(this);
		ActiveCustomScripts.Add(script);
	}
	
	private void DestroyObjectEventAction(GnomadEvent e)
	{
		if(e._objectToDestroy == null)
		{
			LogErrorAndDeactivate("No object defined for event " + e._name, e);
			return;
		}
		
		// Unity's Destroy takes effect at the end of the frame, so the object's position and name
		// can still be read below.
		Destroy(e._objectToDestroy);
		
		if(e._destructionParticleEffectPrefab)
		{
			if(!e._disableLoggingThisEvent)
				debugLog("Creating particle effect: " + e._destructionParticleEffectPrefab.name);
			
			Globals.CreateEffect(e._destructionParticleEffectPrefab, e._objectToDestroy.transform.position);
		}
		
		if(!e._disableLoggingThisEvent)
			debugLog("Destroying object: " + e._objectToDestroy.name);
	}
	
	/// <summary>
	/// Only appends to EventLog. Nothing here prints to the console or trims the list.
	/// </summary>
	public void debugLog(string message)
	{
		EventLog.Add(message);
	}
	
	public void ResetAllEvents()
	{
		foreach(GnomadEvent e in Events)
		{
			e.reset();	
		}
	}
	
	/// <summary>
	/// Each event saves its own state, in list order. RestoreState below walks the same list.
	/// </summary>
	public void SaveState()
	{
		foreach(GnomadEvent e in Events)
		{
			e.SaveState();	
		}
	}
	
	public void RestoreState()
	{
		foreach(GnomadEvent e in Events)
		{
			e.RestoreState();	
		}
	}

    /// <summary>
    /// Marks the event INACTIVE. The calling action returns right after, but the remaining actions
    /// in the same triggerAction call still run.
    /// </summary>
    private void LogErrorAndDeactivate(string message, GnomadEvent e)
    {
        Debug.LogError(message);
        e._state = TriggerState.INACTIVE;
    }
}
