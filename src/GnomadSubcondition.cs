/*
 * Holds one condition of a timeline event and runs it as a small state machine. The Type setter
 * picks a matching data type, which decides which of the serialized fields matter and clears
 * fields left over from the previous type. Each call to triggerUpdateAndCheck dispatches on the
 * type to a check while the condition is UNTRIGGERED. A passing check draws a random delay and
 * moves to WILL_TRIGGER; later calls count that delay down to TRIGGERED, at which point the method
 * returns true. A broken setup logs an error and parks the condition in INACTIVE. SaveState and
 * RestoreState snapshot only the state.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GnomadSubcondition
{
	/// <summary>
	/// Each value selects one check in triggerUpdate and, through the Type setter, one
	/// SubconditionDataType.
	/// </summary>
	public enum SubconditionType
	{
		UNDEFINED,
		GAME_STARTED,
		CURRENT_CHECKPOINT,
		TRIGGER_ENTERED,
		TOWER_HEIGHT,
		ENEMIES_KILLED,
		ENEMIES_ALIVE,
		ENEMIES_ONSCREEN,
		PREV_WAVE_PERCENT_ALIVE,
		OBJECT_HEALTH_PERCENT,
		EVENT_COMPLETE,
		CUSTOM_SCRIPT_COMPLETE,
		CURRENT_PHASE,
		BLOCKS_IN_TRIGGER
	};
	
	/// <summary>
	/// GAME_OBJECT reads _triggerObject and INTEGER_COMPARISON the _equalityType/_integerValue
	/// pair. PREVIOUS_ENEMY_WAVE reads _spawner plus that pair, OBJECT_INTEGER_COMPARISON reads
	/// _triggerObject plus that pair, and EVENT_COMPLETE reads _eventToCheckIndex.
	/// </summary>
	public enum SubconditionDataType
	{
		NONE,
		INTEGER_COMPARISON,
		GAME_OBJECT,
		PREVIOUS_ENEMY_WAVE,
		OBJECT_INTEGER_COMPARISON,
		EVENT_COMPLETE
	};
	
	/// <summary>
	/// Applied with the measured value on the left, so GREATER_THAN with _integerValue 5 passes
	/// once the measured value reaches 6.
	/// </summary>
	public enum EqualityType
	{
		GREATER_THAN,
		GREATER_THAN_OR_EQUAL_TO,
		EQUAL_TO,
		LESS_THAN_OR_EQUAL_TO,
		LESS_THAN
	};
	
	/// <summary>
	/// Read only by TRIGGER_ENTERED; each value maps to one query on PlayerCheckTriggerVolume.
	/// </summary>
	public enum TriggerVolumeCheckType
	{
		ANY_PLAYER_IS_INSIDE,
		ALL_PLAYERS_ARE_INSIDE,
		ALL_PLAYERS_HAVE_BEEN_INSIDE
	};
	
	// Serialized because of the odd inspector setup so that changing the type can immediately update the data type appropriately
	[SerializeField] private SubconditionType _type;
	[SerializeField] private SubconditionDataType _dataType;
	/// <summary>
	/// Threshold on the right side of every comparison in intValueCheck.
	/// </summary>
	public int _integerValue;
	/// <summary>
	/// Holds the last value measured by a check; every measuring check overwrites it before
	/// comparing.
	/// </summary>
	public int _comparisonInt;
	public EqualityType _equalityType = EqualityType.EQUAL_TO;
	public EnemySpawner _spawner;
	public GameObject _triggerObject;
	/// <summary>
	/// -1 means no event is chosen; getName and eventCompleteCheck both treat it as undefined.
	/// </summary>
	public int _eventToCheckIndex = -1;
	public TriggerVolumeCheckType _triggerVolumeCheckType;
	/// <summary>
	/// Bounds in seconds for the random delay between the check passing and TRIGGERED. A positive
	/// _maxWait also keeps a fresh countdown from being decremented in the call that started it.
	/// </summary>
	public float _minWait;
	public float _maxWait;
	public float _timeUntilTrigger;
	/// <summary>
	/// _state drives triggerUpdateAndCheck; _savedState is the snapshot SaveState takes and
	/// RestoreState puts back.
	/// </summary>
	public TimelineScript.TriggerState _state;
	public TimelineScript.TriggerState _savedState;
	private GnomadEvent _curEvent;	// Only for printing out error messages
	
	public GnomadSubcondition()
	{

	}
	
	public SubconditionType Type
	{
		get
		{
			return _type;
		}
		
		// Setting the type also sets the data type, e.g. OBJECT_HEALTH_PERCENT gives
		// OBJECT_INTEGER_COMPARISON. GAME_STARTED has no case of its own and falls to the default,
		// getting NONE like UNDEFINED.
		set
		{
			_type = value;
			switch (value)
			{
				case SubconditionType.TRIGGER_ENTERED:
				case SubconditionType.TOWER_HEIGHT:
				case SubconditionType.CUSTOM_SCRIPT_COMPLETE:
					DataType = SubconditionDataType.GAME_OBJECT;
					break;
				case SubconditionType.CURRENT_CHECKPOINT:
				case SubconditionType.ENEMIES_KILLED:
				case SubconditionType.ENEMIES_ALIVE:
				case SubconditionType.ENEMIES_ONSCREEN:
				case SubconditionType.CURRENT_PHASE:
					DataType = SubconditionDataType.INTEGER_COMPARISON;
					break;
				case SubconditionType.PREV_WAVE_PERCENT_ALIVE:
					DataType = SubconditionDataType.PREVIOUS_ENEMY_WAVE;
					break;
				case SubconditionType.OBJECT_HEALTH_PERCENT:
				case SubconditionType.BLOCKS_IN_TRIGGER:
					DataType = SubconditionDataType.OBJECT_INTEGER_COMPARISON;
					break;
				case SubconditionType.EVENT_COMPLETE:
					DataType = SubconditionDataType.EVENT_COMPLETE;
					break;
				case SubconditionType.UNDEFINED:
				default:
					DataType = SubconditionDataType.NONE;
					break;
			}
		}
	}
	
	public SubconditionDataType DataType
	{
		get
		{
			return _dataType;
		}
		
		// Acts only on an actual change and clears the field the old data type used, so no stale
		// reference carries over. Leaving GAME_OBJECT, PREVIOUS_ENEMY_WAVE or
		// OBJECT_INTEGER_COMPARISON nulls _triggerObject; leaving EVENT_COMPLETE resets the index
		// to -1. Switching TOWER_HEIGHT to TRIGGER_ENTERED keeps the object, since both map to
		// GAME_OBJECT.
		private set
		{
			if (_dataType != value)
			{
				if (_dataType == SubconditionDataType.GAME_OBJECT || _dataType == SubconditionDataType.PREVIOUS_ENEMY_WAVE || _dataType == SubconditionDataType.OBJECT_INTEGER_COMPARISON)
				{
					_triggerObject = null;
				}
				else if (_dataType == SubconditionDataType.EVENT_COMPLETE)
				{
					_eventToCheckIndex = -1;
				}
				_dataType = value;
			}
		}
	}
	
	/// <summary>
	/// Builds a label from the type name plus its relevant data, e.g. "Enemies alive &gt;= 3", or
	/// "Trigger entered [undefined]" with no object. Object-comparison types show the object but
	/// not their threshold.
	/// </summary>
	public string getName()
	{
		string result = formatEnumName(_type);
		switch (_dataType)
		{
			case SubconditionDataType.GAME_OBJECT:
			case SubconditionDataType.OBJECT_INTEGER_COMPARISON:
				if (_triggerObject != null)
				{
					result += " [" + _triggerObject.name + "]";
				}
				else
				{
					result += " [undefined]";
				}
				break;
			case SubconditionDataType.INTEGER_COMPARISON:
			case SubconditionDataType.PREVIOUS_ENEMY_WAVE:
				result += " " + formatEqualityName(_equalityType) + " " + _integerValue;
				break;
			case SubconditionDataType.EVENT_COMPLETE:
				if (_eventToCheckIndex != -1)
				{
					result += " [index " + _eventToCheckIndex + "]";
				}
				else
				{
					result += " [undefined]";
				}
				break;
			case SubconditionDataType.NONE:
			default:
				break;
		}
		return result;
	}
	
	private string formatEnumName(SubconditionType enumName)
	{
		string name = System.Enum.GetName(typeof(SubconditionType), enumName);
		// Keeps the first letter upper-case and lowercases the rest with spaces, so
		// PREV_WAVE_PERCENT_ALIVE becomes "Prev wave percent alive".
		name = name[0] + name.Substring(1).ToLowerInvariant().Replace('_', ' ');
		return name;
	}
	
	private string formatEqualityName(EqualityType equalityType)
	{
		switch (equalityType)
		{
			case EqualityType.GREATER_THAN:
				return ">";
			case EqualityType.GREATER_THAN_OR_EQUAL_TO:
				return ">=";
			case EqualityType.EQUAL_TO:
				return "==";
			case EqualityType.LESS_THAN_OR_EQUAL_TO:
				return "<=";
			case EqualityType.LESS_THAN:
				return "<";
			default:
				return "?";
		}
	}
	
	/// <summary>
	/// Called repeatedly by the timeline and returns true only once TRIGGERED. INACTIVE stays false
	/// until reset(). curEvent is stored first so that errors raised by the checks can name the
	/// event.
	/// </summary>
	public bool triggerUpdateAndCheck(float deltaTime, TimelineScript timeline, GnomadEvent curEvent)
	{
		_curEvent = curEvent;
		
		if (_state == TimelineScript.TriggerState.INACTIVE)
		{
			return false;
		}
		
		if (_state == TimelineScript.TriggerState.UNTRIGGERED)
		{
			triggerUpdate(timeline);
			// With _maxWait at 0 or below, execution falls through, so a countdown started just
			// now is decremented by the same deltaTime and can reach TRIGGERED in this call.
			if (_maxWait > 0.0f)
			{
				return false;
			}
		}
		
		// Once WILL_TRIGGER, the check is no longer re-run, so the countdown continues even if the
		// condition stops holding.
		if (_state == TimelineScript.TriggerState.WILL_TRIGGER)
		{
			updateCountdown(deltaTime);
		}
		
		if (_state == TimelineScript.TriggerState.TRIGGERED)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Every check either calls startCountdown, sets INACTIVE on a setup error, or leaves the state
	/// UNTRIGGERED so it is retried on the next call.
	/// </summary>
	private void triggerUpdate(TimelineScript timeline)
	{
		switch (_type)
		{
			case SubconditionType.GAME_STARTED:
				gameStartCheck(timeline);
				break;
			case SubconditionType.TRIGGER_ENTERED:
				triggerVolumeCheck();
				break;
			case SubconditionType.CURRENT_CHECKPOINT:
				checkpointCheck(timeline);
				break;
			case SubconditionType.TOWER_HEIGHT:
				towerHeightCheck();
				break;
			case SubconditionType.ENEMIES_KILLED:
				enemiesKilledCheck();
				break;
			case SubconditionType.ENEMIES_ALIVE:
				enemiesAliveCheck(timeline);
				break;
			case SubconditionType.ENEMIES_ONSCREEN:
				enemiesOnscreenCheck(timeline);
				break;
			case SubconditionType.PREV_WAVE_PERCENT_ALIVE:
				previousWavePercentAliveCheck();
				break;
			case SubconditionType.OBJECT_HEALTH_PERCENT:
				objectHealthPercentCheck();
				break;
			case SubconditionType.EVENT_COMPLETE:
				eventCompleteCheck(timeline);
				break;
			case SubconditionType.CUSTOM_SCRIPT_COMPLETE:
				customScriptCompleteCheck(timeline);
				break;
			case SubconditionType.CURRENT_PHASE:
				phaseCheck(timeline);
				break;
			case SubconditionType.BLOCKS_IN_TRIGGER:
				blocksInTriggerCheck();
				break;
			default:
				LogErrorAndDeactivate("Unimplemented subcondition!");
				break;
		}
	}
	
	private void gameStartCheck(TimelineScript timeline)
	{
		// Passes as soon as the game reports it is a level; no comparison is involved.
		if (timeline._game._isLevel)
		{
			startCountdown();
		}
	}
	
	private void checkpointCheck(TimelineScript timeline)
	{
		_comparisonInt = timeline._game._currentCheckpointNumber;
		
		if (intValueCheck(_comparisonInt))
		{
			startCountdown();
		}
	}
	
	private void phaseCheck(TimelineScript timeline)
	{
		_comparisonInt = timeline._game._currentPhaseNumber;
		
		if (intValueCheck(_comparisonInt))
		{
			startCountdown();
		}
	}
	
	private void triggerVolumeCheck()
	{
		if (_triggerObject == null)
		{
			LogErrorAndDeactivate("No object defined for a trigger volume subcondition");
			return;
		}
		
		PlayerCheckTriggerVolume volume = _triggerObject.GetComponent<PlayerCheckTriggerVolume>();
		if (volume == null)
		{
			LogErrorAndDeactivate("Object " + _triggerObject.name + " is not a trigger volume for a trigger volume subcondition");
			return;
		}
		
		bool result = false;
		switch (_triggerVolumeCheckType)
		{
			case TriggerVolumeCheckType.ANY_PLAYER_IS_INSIDE:
				result = volume.IsAnyPlayerInVolume();
				break;
			case TriggerVolumeCheckType.ALL_PLAYERS_ARE_INSIDE:
				result = volume.AreAllPlayersInVolume();
				break;
			case TriggerVolumeCheckType.ALL_PLAYERS_HAVE_BEEN_INSIDE:
				result = volume.HaveAllPlayersEnteredVolume();
				break;
		}
		
		if (result)
		{
			startCountdown();
		}
	}
	
	private void towerHeightCheck()
	{
		if (_triggerObject == null)
		{
			LogErrorAndDeactivate("No trigger volume defined for a tower height subcondition");
			return;
		}
		
		TriggerVolumeBlock volume = _triggerObject.GetComponent<TriggerVolumeBlock>();
		if (volume == null)
		{
			LogErrorAndDeactivate("Object is not a trigger volume for a tower height subcondition");
			return;
		}
		
		if (volume.TriggerIsActivated)
		{
			startCountdown();
		}
	}
	
	private void enemiesKilledCheck()
	{
		// Team stats are recalculated before the read; the value comes from whichever player
		// enumerates first and stays 0 when there are no players.
		Globals.CalculateTeamStats();
		_comparisonInt = 0;
		foreach (KeyValuePair<int, Player> entry in Globals._players)
		{
			_comparisonInt = (int) (entry.Value._profile.GetStat(Stats.teamenemieskilled));
			break;
		}
		
		if (intValueCheck(_comparisonInt))
		{
			startCountdown();
		}
	}
	
	private void enemiesAliveCheck(TimelineScript timeline)
	{
		_comparisonInt = timeline._aiDirector._enemies.Count;

		if (intValueCheck(_comparisonInt))
		{
			startCountdown();
		}
	}
	
	private void enemiesOnscreenCheck(TimelineScript timeline)
	{
		_comparisonInt = 0;
		foreach (Enemy e in timeline._aiDirector._enemies)
		{
			// isVisible is Unity's renderer flag, true while any camera renders it; only the first
			// MeshRenderer found in each enemy's hierarchy is tested.
			if (e.GetComponentInChildren<MeshRenderer>().isVisible)
			{
				_comparisonInt++;
			}
		}
		
		if (intValueCheck(_comparisonInt))
		{
			startCountdown();
		}
	}
	
	private void previousWavePercentAliveCheck()
	{
		if (_spawner == null)
		{
			LogErrorAndDeactivate("No spawner defined for a previous wave % alive subcondition");
			return;
		}
		
		// Remaining versus spawned in the current wave, as a rounded percent from Gnomath, then
		// compared like any other integer.
		_comparisonInt = Gnomath.GetRoundedPercent(_spawner.CurrentWaveRemainingCount, _spawner._enemiesSpawnedThisWave);
		
		if (intValueCheck(_comparisonInt))
		{
			startCountdown();
		}
	}
	
	private void objectHealthPercentCheck()
	{
		// A null reference, which Unity also reports for a destroyed object, is measured as 0
		// percent rather than raising an error, so a "<= 0" condition passes.
		if (_triggerObject == null)
		{
			_comparisonInt = 0;
		}
		else
		{
			HitPoints hitPoints = _triggerObject.GetComponent<HitPoints>();
			if (hitPoints == null)
			{
				LogErrorAndDeactivate("Trigger object does not have hitPoints in an object health check subcondition");
				return;
			}
			_comparisonInt = Gnomath.GetRoundedPercent(hitPoints.GetHealth(), hitPoints.GetFullHealth());
		}
		
		if (intValueCheck(_comparisonInt))
		{
			startCountdown();
		}
	}
	
	private void eventCompleteCheck(TimelineScript timeline)
	{
		// Indexes past the end of timeline.Events are treated the same as the unset marker -1.
		if (_eventToCheckIndex == -1 || _eventToCheckIndex >= timeline.Events.Count)
		{
			LogErrorAndDeactivate("No event defined for an event complete subcondition");
		}
		else
		{
			if (timeline.Events[_eventToCheckIndex]._isComplete)
			{
				startCountdown();
			}
		}
	}
	
	private void customScriptCompleteCheck(TimelineScript timeline)
	{
		if (_triggerObject == null)
		{
			LogErrorAndDeactivate("No object defined for a custom script check subcondition");
			return;
		}
		
		CustomEventScript customScript = _triggerObject.GetComponent<CustomEventScript>();
		if (customScript == null)
		{
			LogErrorAndDeactivate("No custom script attached to object for a custom script check subcondition");
			return;
		}
		
		if (customScript.ScriptIsComplete)
		{
			startCountdown();
		}
	}
	
	private void blocksInTriggerCheck()
	{
		if (_triggerObject == null)
		{
			LogErrorAndDeactivate("No object defined for a blocks in trigger subcondition");
			return;
		}
		
		TriggerVolumeBlock volume = _triggerObject.GetComponent<TriggerVolumeBlock>();
		if (volume == null)
		{
			LogErrorAndDeactivate("Trigger object is not a TriggerVolumeBlock in an object health check subcondition");
			return;
		}
		_comparisonInt = volume.NumBlocksInTrigger;
		
		if (intValueCheck(_comparisonInt))
		{
			startCountdown();
		}
	}
	
	/// <summary>
	/// Falls through to false for any equality value not listed. For example, LESS_THAN with
	/// _integerValue 2 passes for a measured 0 or 1.
	/// </summary>
	private bool intValueCheck(int valueToCheck)
	{
		switch (_equalityType)
		{
			case EqualityType.GREATER_THAN:
				return (valueToCheck > _integerValue);
			case EqualityType.GREATER_THAN_OR_EQUAL_TO:
				return (valueToCheck >= _integerValue);
			case EqualityType.EQUAL_TO:
				return (valueToCheck == _integerValue);
			case EqualityType.LESS_THAN_OR_EQUAL_TO:
				return (valueToCheck <= _integerValue);
			case EqualityType.LESS_THAN:
				return (valueToCheck < _integerValue);
		}
		
		return false;
	}
	
	/// <summary>
	/// The delay is drawn between _minWait and _maxWait.
	/// </summary>
	private void startCountdown()
	{
		_state = TimelineScript.TriggerState.WILL_TRIGGER;
		_timeUntilTrigger = UnityEngine.Random.Range(_minWait, _maxWait + float.Epsilon);
	}
	
	/// <summary>
	/// Ignores calls outside WILL_TRIGGER. Reaching or passing zero triggers, e.g. 0.3 left minus a
	/// deltaTime of 0.5 gives TRIGGERED.
	/// </summary>
	private void updateCountdown(float deltaTime)
	{
		if (_state != TimelineScript.TriggerState.WILL_TRIGGER)
		{
			return;
		}
		
		_timeUntilTrigger -= deltaTime;
		if (_timeUntilTrigger <= 0.0f)
		{
			_state = TimelineScript.TriggerState.TRIGGERED;
		}
	}
	
	// Prepare reactivation of subcondition at beginning of next cycle
	public void reset()
	{
		_state = TimelineScript.TriggerState.UNTRIGGERED;
	}
	
	/// <summary>
	/// Only the state is saved; the remaining countdown is not.
	/// </summary>
	public void SaveState()
	{
		_savedState = _state;
	}
	
	public void RestoreState()
	{
		_state = _savedState;
		// A countdown in progress restarts at _minWait rather than resuming its remaining time,
		// because _timeUntilTrigger is not part of the snapshot.
		if (_state == TimelineScript.TriggerState.WILL_TRIGGER)
		{
			_timeUntilTrigger = _minWait;
		}
	}
	
	/// <summary>
	/// Needs _curEvent, which is set at the start of triggerUpdateAndCheck. INACTIVE then holds
	/// until reset(), which sets UNTRIGGERED, so an unfixed error is logged again on the next
	/// cycle.
	/// </summary>
	private void LogErrorAndDeactivate(string message)
	{
		Debug.LogError(message + " in event " + _curEvent._name);
		_state = TimelineScript.TriggerState.INACTIVE;
	}
}
