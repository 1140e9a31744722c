using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
// <summary>
// Gnomad events are what actually hold the ultimate state of a game.
// They have conditions that must be fulfilled to trigger their actions.
// They can also be part of a wave, or have a tooltip.
// </summary>
public class GnomadEvent
{
	public string _name = "";
	public TimelineScript.TriggerState _state;
	public TimelineScript.TriggerState _savedState;
	//should not be called only after all NON TRIGGERED OR INACTIVE event objects have appeared.
	//waves are usually the culprit
	public bool _isComplete = false;
	//separate out when we have a wave, 
	//since waves might finish before we have to deal with their
	//dialogue or whatever is set off with the complete flag
	public bool _isWaveComplete = false;
	//same concept as _isWaveComplete, when events are part 
	//of a custom script (eg wood collection trigger)
	public bool _isScriptComplete = false;

	[SerializeField]
	private List<GnomadCondition> _initialConditions;
	//float, will delay action being triggered, once we've gotten triggers.
	public float _delayUntilTriggerAction = 0.0f;
	//float, time we will wait between repeated checks.
	//zero means check every frame, greater than zero means not
	//every frame, limiting how expensive it is.
	//negative or zero values have no effect
	//will also be delayed that amount
	//by _delayUntilTriggerAction
	public float _delayUntilRepeatRecheck = 0.0f;
	public float _currentDelayLeft = 0.0f;
	//bool
	public bool _isRepeatable = false;
	//integer, 1 long, 0 means no repeats,
	//-1 means repeat infinitely. positive n means 
	//repeat up to exactly n times.
	public int _repeatCount = 0;
	[SerializeField]
	private List<GnomadCondition> _repeatConditions;

	//If it is a wave..
	public bool _isWaveEvent = false;
	public List<EnemyWave> _waveList = new List<EnemyWave> (1);

	//If it is a checkpoint..
	public bool _isCheckpointEvent = false;
	//bool
	public bool _autoIncrementCheckpoint;

	//integer
	public int _checkpointNumber;

	public bool _isPhaseEvent = false;
	public bool _autoIncrementPhase;
	public int _phaseNumber;

	public bool _isTooltipEvent = false;
	public GameObject _buttonPrefab;
	//string, the description of the highlighted item, or item to be highlighted
	public string _tooltipText = "";
	//bool
	public bool _tooltipPausesGame = false;

	public bool _isDoorCloseEvent = false;
	public Door _doorToClose;

	public bool _isDoorOpenEvent = false;
	public Door _doorToOpen;

	public bool _isDestroyObjectEvent = false;
	public GameObject _objectToDestroy;
	public GameObject _destructionParticleEffectPrefab;

	public bool _isCustomScriptEvent = false;
	public GameObject _customScript;

	public bool _disableLoggingThisEvent = false;

	public GnomadEvent (string name)
	{
		_name = name;
	}

	#region GUI
	public List<GnomadCondition> InitialConditions {
		get {
			if (_initialConditions == null) {
				_initialConditions = new List<GnomadCondition> ();
			}
			return _initialConditions;
		}
	}

	public List<GnomadCondition> RepeatConditions {
		get {
			if (_repeatConditions == null) {
				_repeatConditions = new List<GnomadCondition> ();
			}
			return _repeatConditions;
		}
	}

	public string[] getInitialConditionNames ()
	{
		string[] conditionNames = new string[InitialConditions.Count];
		for (int i = 0; i < InitialConditions.Count; ++i) {
			conditionNames [i] = InitialConditions [i]._name;
		}
		return conditionNames;
	}

	public void addInitialCondition ()
	{
		InitialConditions.Add (new GnomadCondition ("InitialCondition" + InitialConditions.Count));
	}

	public void removeInitialCondition (int index)
	{
		InitialConditions.RemoveAt (index);

	}

	public string[] getRepeatConditionNames ()
	{
		string[] conditionNames = new string[RepeatConditions.Count];
		for (int i = 0; i < RepeatConditions.Count; ++i) {
			conditionNames [i] = RepeatConditions [i]._name;
		}

		return conditionNames;
	}

	public void addRepeatCondition ()
	{
		RepeatConditions.Add (new GnomadCondition ("RepeatCondition" + RepeatConditions.Count));
	}

	public void removeRepeatCondition (int index)
	{
		RepeatConditions.RemoveAt (index);

	}
	#endregion
	/// <summary>
	/// Returns true only on the update the event's actions should fire; INACTIVE events instead
	/// track wave and script completion.
	/// </summary>
	public bool triggerUpdateAndCheck (float deltaTime, TimelineScript timeline)
	{
		//if inactive, do nothing
		if (_state == TimelineScript.TriggerState.INACTIVE) {

			if (!_isComplete) {
				if (_isWaveEvent) {
					bool allSpawnsDead = true;
					// An empty wave list never counts as dead, so such a wave event never
					// completes here.
					if (_waveList.Count == 0) {
						allSpawnsDead = false;
					}
					foreach (var enemyWave in _waveList) {
						// Every spawner is still queried even after one reports alive.
						allSpawnsDead = allSpawnsDead && enemyWave._enemySpawner.isSpawnDeadForEvent (this);
					}
					_isWaveComplete = allSpawnsDead;
				}

				if (_isCustomScriptEvent) {
					_isScriptComplete = _customScript.GetComponent<CustomEventScript> ().ScriptIsComplete;
				}

				// Both flags were set when the event went INACTIVE, so a non-wave, non-script
				// event is complete at once.
				_isComplete = _isWaveComplete && _isScriptComplete;
				if (_isComplete) {
					timeline.debugLog (_name + " is complete.");
				}
			}
			return false;
		}
		if (_state == TimelineScript.TriggerState.UNTRIGGERED) {
			bool oneFulfilled = false;
			foreach (GnomadCondition con in InitialConditions) {
				// Every group is updated before the OR, so none skips its per-update counting.
				oneFulfilled = con.triggerUpdateAndCheck (deltaTime, timeline, this) || oneFulfilled;

			}
			//start counting down the delay timer, but don't actually do anything.
			if (oneFulfilled) {
				// Any non-zero delay waits, including a negative one, which then fires on the next
				// update.
				if (_delayUntilTriggerAction != 0.0f) {
					_state = TimelineScript.TriggerState.WAITING;
					_currentDelayLeft = _delayUntilTriggerAction;
				} else {
					_state = TimelineScript.TriggerState.TRIGGERED;
				}
			}
		} else if (_state == TimelineScript.TriggerState.WAITING) {
			// With delay 2.0 and 0.5 per update, the event fires on the fourth update of waiting.
			_currentDelayLeft -= deltaTime;

			if (_currentDelayLeft <= 0.0f) {
				// Falls through so the event fires in this same update.
				_state = TimelineScript.TriggerState.TRIGGERED;
			} else {
				//this is called waiting for a reason, do nothing else while waiting
				return false;
			}
		} else if (_state == TimelineScript.TriggerState.WAITING_REPEAT) {
			_currentDelayLeft -= deltaTime;

			if (_currentDelayLeft <= 0.0f) {
				// After the recheck delay, repeat conditions are tested in this same update.
				_state = TimelineScript.TriggerState.WILL_TRIGGER;
			} else {
				//this is called waiting for a reason, do nothing else while waiting
				return false;
			}
		}
		//check repeat conditions
		//if this line is not short-circuited
		//first, true condition (or no conditions)
		//second, true condition (again)
		//third, choose actions and activate them THIS UPDATE
		if (_state == TimelineScript.TriggerState.WILL_TRIGGER) {
			bool oneFulfilled = false;
			// An empty repeat list never fulfils, so the event then stays in WILL_TRIGGER.
			foreach (GnomadCondition con in RepeatConditions) {
				oneFulfilled = con.triggerUpdateAndCheck (deltaTime, timeline, this) || oneFulfilled;
			}
			//also apply the delay timer, again, but don't actually do anything.

			if (oneFulfilled) {
				if (_delayUntilTriggerAction != 0.0f) {
					_state = TimelineScript.TriggerState.WAITING;
					_currentDelayLeft = _delayUntilTriggerAction;
				} else {
					_state = TimelineScript.TriggerState.TRIGGERED;
				}
			}
		}
		//some triggers are permanent, others are repeaters
		if (_state == TimelineScript.TriggerState.TRIGGERED) {
			// _repeatCount is not consulted here; a repeatable event keeps cycling.
			if (_isRepeatable) {
				_state = TimelineScript.TriggerState.WAITING_REPEAT;
				// A zero recheck delay lets the repeat conditions be tested on the next update.
				_currentDelayLeft = _delayUntilRepeatRecheck;
				// Repeat groups are cleared so each repeat must be earned again.
				resetRepeatConditions ();
			} else {
				//this event is now done, mark it as inactive.
				_state = TimelineScript.TriggerState.INACTIVE;

				//mark waves as complete if this is a non-repeatable wave
				//trigger
				_isWaveComplete = !_isWaveEvent;
				// Wave and script events stay incomplete until the INACTIVE branch sees their
				// spawns dead or script done.
				_isScriptComplete = !_isCustomScriptEvent;
				_isComplete = _isWaveComplete && _isScriptComplete;
			}
			return true;
		}

		return false;
	}

	//<summary>
	//used to reset this event AND all sub-conditions so it can run again.
	//</summary>
	public void reset ()
	{
		_state = TimelineScript.TriggerState.UNTRIGGERED;

		resetInitialConditions ();
		// Repeat groups are only reset for repeatable events; they are otherwise unused.
		if (_isRepeatable) {
			resetRepeatConditions ();
		}
		// Wave and script flags are left as they are; the INACTIVE branch recomputes them.
		_isComplete = false;
	}

	public void resetInitialConditions ()
	{
		foreach (var con in InitialConditions) {
			con.reset ();
		}
	}

	public void resetRepeatConditions ()
	{
		foreach (var con in RepeatConditions) {
			con.reset ();
		}
	}

	/// <summary>
	/// Saves the state to savedstate.
	/// </summary>
	public void SaveState ()
	{
		// Event and every condition group are saved together so a restore is consistent.
		_savedState = _state;

		foreach (var con in InitialConditions) {
			con.SaveState ();
		}

		foreach (var con in RepeatConditions) {
			con.SaveState ();
		}
	}

	/// <summary>
	/// Restores the state from savedState.
	/// </summary>
	public void RestoreState ()
	{
		_state = _savedState;

		//slightly potentially erroneous. may restart all wait/delay times instead of
		//picking up under wait times
		//do not restart wait times for waiting for events, or checkpoints are dumb
		//restart for waiting for repeats, that is what is dumb.
		if (_state == TimelineScript.TriggerState.WAITING) {
			// Waiting timers restart in full rather than resuming their remaining time.
			_currentDelayLeft = _delayUntilTriggerAction;
		} else if (_state == TimelineScript.TriggerState.WAITING_REPEAT) {
			_currentDelayLeft = _delayUntilRepeatRecheck;
		}
		foreach (var con in InitialConditions) {
			con.RestoreState ();
		}

		foreach (var con in RepeatConditions) {
			con.RestoreState ();
		}
	}
}

[System.Serializable]
public class EnemyWave
{
	//should not be null unless error in designer
	//mostly unused, to keep track of how many enemies the user has asked for
	public GameObject _enemyPrefab;
	//should not be null unless error in designer
	public EnemySpawner _enemySpawner;

	public int _1PlayerEnemyCount = 1;
	public int _2PlayerEnemyCount = 1;
	public int _3PlayerEnemyCount = 1;
	public int _4PlayerEnemyCount = 1;

	public int[] SpawnCounts {
		get {
			// A fresh array each call, indexed by player count minus one.
			return new int[]{_1PlayerEnemyCount, _2PlayerEnemyCount, _3PlayerEnemyCount, _4PlayerEnemyCount};
		}
	}
}
