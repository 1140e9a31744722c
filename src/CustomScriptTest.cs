//class used for testing custom script compilation. please leave in
//paired with custom script test terrain object so we always know whether
//custom scripts are working
using UnityEngine;
public class CustomScriptTest : CustomEventScript
{
    private int _previousCheckpoint;

    public override void Initialize(TimelineScript timeline)
    {
        timeline.debugLog("Initializing custom script!");
        // Records the starting checkpoint so the first update does not report a change.
        _previousCheckpoint = timeline._game._currentCheckpointNumber;
    }

    public override void ScriptUpdate(TimelineScript timeline)
    {
        int currentCheck = timeline._game._currentCheckpointNumber;
        // Only logs on a change, then remembers the new value so each change is logged once.
        if (currentCheck != _previousCheckpoint)
        {
            timeline.debugLog("Custom script detected a checkpoint change!");
            timeline.debugLog("The new checkpoint is: " + currentCheck);
            _previousCheckpoint = currentCheck;
        }
    }
}
