/*
 * Starts this object's MachineHeart dropping and begins the game's final countdown with
 * _escapeTimerLength (60 by default), completing within a single initialization.
 */
using UnityEngine;
public class HeartDroppingScript : CustomEventScript
{
    MachineHeart _heart;
    public float _escapeTimerLength = 60.0f;

    public override void Initialize(TimelineScript timeline)
    {
        _heart = GetComponent<MachineHeart>();
        _heart.startDropping();
        Globals._game.StartFinalCountdown(_escapeTimerLength);
        _scriptUpdatesEnabled = false;
        _scriptComplete = true;
    }

    public override void ScriptUpdate(TimelineScript timeline)
    {

    }
}
