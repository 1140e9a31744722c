/*
 * Starts the machine walking, hides its gear objects and removes the front grass. On each timeline
 * update it stops the machine once the game reaches phase 2 or the leg trigger reports hitting the
 * big tower. Stopping shows the gears again and marks the script complete, so the timeline no
 * longer updates it.
 */
using UnityEngine;

public class GiantMachineWalking : CustomEventScript
{
    public GameObject _machine;
    public GameObject _grassManager;

    GiantMachineLegTrigger _giantMachineLeg;

    GameObject _leftGear, _rightGear;

    public override void Initialize(TimelineScript timeline)
    {
        _giantMachineLeg = _machine.GetComponentInChildren<GiantMachineLegTrigger>();

        GoblinWalkerAnimations animation = _machine.GetComponent<GoblinWalkerAnimations>();
        animation.StartWalking();

        _leftGear = animation._gearLeftObject;
        _rightGear = animation._gearRightObject;

        // Gears are toggled only when both exist, so a machine missing either one leaves both as
        // they were.
        if (_leftGear && _rightGear)
        {
            _leftGear.active = false;
            _rightGear.active = false;
        }

        if (_grassManager)
        {
            _grassManager.GetComponent<GrassManager>().KillSuperFrontGrass();
        }
    }

    public override void ScriptUpdate(TimelineScript timeline)
    {

        if (Globals._game._currentPhaseNumber == 2)
        {
            stopWalking();
        }

        if (_giantMachineLeg.HasHitBigTower)
        {
            Debug.Log("WALKING STOPPED OH MAN");
            stopWalking();
        }
    }

    private void stopWalking()
    {
        GoblinWalkerAnimations animation = _machine.GetComponent<GoblinWalkerAnimations>();
        animation.StopWalking();

        if (_leftGear && _rightGear)
        {
            _leftGear.active = true;
            _rightGear.active = true;
        }

        _scriptUpdatesEnabled = false;
        _scriptComplete = true;
    }
}
