/*
 * Sets BarrierRock.ClampsEnemies to false once on initialization, then immediately reports itself
 * complete with updates disabled.
 */
using UnityEngine;
public class DisableBarrierRockEnemyClamping : CustomEventScript
{
    public override void Initialize(TimelineScript timeline)
    {
        BarrierRock.ClampsEnemies = false;
        _scriptUpdatesEnabled = false;
        _scriptComplete = true;
    }

    public override void ScriptUpdate(TimelineScript timeline)
    {

    }
}
