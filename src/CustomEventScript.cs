using UnityEngine;
// <summary>
// Subclasses must implement the abstract methods.
// In this case they're more like "virtual monobehaviour"
// </summary>
[System.Serializable]
public abstract class CustomEventScript : MonoBehaviour
{
		/// <summary>
		/// Serialized so the per-update flag can be set in the inspector.
		/// </summary>
		[SerializeField]
		protected bool _scriptUpdatesEnabled=true;
		//used by timeline script, set to true if you are totally done
		protected bool _scriptComplete = false;

		/// <summary>
		/// Read by the timeline to decide whether to keep calling ScriptUpdate.
		/// </summary>
		public bool ScriptUpdatesEnabled {
				get { return _scriptUpdatesEnabled;}
		}
		/// <summary>
		/// Read by GnomadEvent to set its script-complete flag.
		/// </summary>
		public bool ScriptIsComplete {
				get{ return _scriptComplete;}
		}
		public abstract void Initialize (TimelineScript timeline);

		public abstract void ScriptUpdate (TimelineScript timeline);
}
