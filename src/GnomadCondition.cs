using UnityEngine;
using System.Collections.Generic;
// <summary>
// GnomadConditions are analogous to a condition in an if statement.
// They must all be true for the ConditionGroup (conditions combined with &&) to be true.
// Then those must all be true for the InitialConditions (conditions combined
// by ||) to be true.
// </summary>

[System.Serializable]
public class GnomadCondition
{
	public string _name = "";
	public TimelineScript.TriggerState _state;
	public TimelineScript.TriggerState _savedState;
	[SerializeField]
	private List<GnomadSubcondition> _subconditions;
	public bool _concurrentActivation;

	public GnomadCondition (string name)
	{
		_name = name;
	}

	#region GUI
	public List<GnomadSubcondition> Subconditions {
		get {
			// Lazily created because serialized data or the constructor can leave the list null.
			if (_subconditions == null) {
				_subconditions = new List<GnomadSubcondition> ();
			}
			return _subconditions;
		}
	}

	public string[] getSubconditionNames ()
	{
		string[] subconditionNames = new string[Subconditions.Count];
		for (int i = 0; i < Subconditions.Count; ++i) {
			subconditionNames [i] = Subconditions [i].getName ();

		}

		return subconditionNames;
	}

	public void addSubcondition ()
	{
		Subconditions.Add (new GnomadSubcondition ());
	}

	public void removeSubcondition (int index)
	{
		Subconditions.RemoveAt (index);

	}
	#endregion
	/// <summary>
	/// Returns true while this group is TRIGGERED; once triggered it stays so until reset, without
	/// re-evaluating subconditions.
	/// </summary>
	public bool triggerUpdateAndCheck (float deltaTime, TimelineScript timeline, GnomadEvent curEvent)
	{
		//if inactive, do nothing
		if (_state == TimelineScript.TriggerState.INACTIVE) {
			return false;
		}
		if (_state == TimelineScript.TriggerState.UNTRIGGERED) {
			bool allConditionsTrue = true;
			// Becomes true once any active subcondition exists; a group with none active never
			// triggers.
			bool anyActiveConditions = false;
			foreach (GnomadSubcondition subcon in Subconditions) {
				if (subcon.Type == GnomadSubcondition.SubconditionType.UNDEFINED) {
					continue;
				} else {
					//ON PURPOSE evaluate the subcondition first
					//since we need every subcondition to update
					allConditionsTrue = subcon.triggerUpdateAndCheck (deltaTime, timeline, curEvent)
					&& allConditionsTrue;
					// Marks that at least one subcondition took part in the check.
					anyActiveConditions = true;
				}
			}

			//if all were true, set this condition group, but NOT event, triggered.
			if (allConditionsTrue && anyActiveConditions) {
				_state = TimelineScript.TriggerState.TRIGGERED;
			} else if (_concurrentActivation) {
				//reset all of the subconditions so we can activate again
				foreach (GnomadSubcondition subcon in Subconditions) {
					// With concurrent activation, a failed check clears all subcondition progress,
					// so all must hold in the same update.
					subcon.reset ();
				}
			}
		}
		if (_state == TimelineScript.TriggerState.TRIGGERED) {
			return true;
		}
		return false;
	}

	//<summary>
	//similar to the GnomadEvent versions but just for this particular condition
	//</summary>
	public void reset ()
	{
		// Returns to UNTRIGGERED rather than INACTIVE, so the group is evaluated again.
		_state = TimelineScript.TriggerState.UNTRIGGERED;
		resetSubconditions ();
	}

	private void resetSubconditions ()
	{
		foreach (var con in Subconditions) {
			con.reset ();
		}
	}

	public void SaveState ()
	{
		// Saves subconditions too, so a restore returns the whole group to one moment.
		_savedState = _state;

		foreach (var subcon in Subconditions) {
			subcon.SaveState ();
		}
	}

	public void RestoreState ()
	{
		_state = _savedState;

		foreach (var subcon in Subconditions) {
			subcon.RestoreState ();
		}
	}
}
