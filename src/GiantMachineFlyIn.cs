/*
 * Starts the machine's entry animation and its rocket particle emission when the timeline
 * initializes it. Its own Update, not ScriptUpdate, then polls until the animation no longer
 * reports entering, and at that point it stops the rockets and marks itself complete.
 */
using UnityEngine;

public class GiantMachineFlyIn : CustomEventScript
{
    public GameObject _machine;
    GoblinWalkerAnimations _walkerAnims;
    bool _startedEntering;
    public MachineRocketSmoke[] _manualRockets;

    public override void Initialize(TimelineScript timeline)
    {
        _walkerAnims = _machine.GetComponent<GoblinWalkerAnimations>();
        _walkerAnims.Enter();
        _startedEntering = true;

        if (_manualRockets != null)
        {
            foreach (var node in _manualRockets)
            {
                node.GetComponent<ParticleEmitter>().emit = true;
            }
        }

        Globals.PlaySound(GnomadSound.W_LAND, Globals.GetMenuAudioSource(), false);
    }

    public override void ScriptUpdate(TimelineScript timeline)
    {
    }

    void Update()
    {
        // _startedEntering keeps Update from touching _walkerAnims before Initialize has fetched
        // it.
        if (_startedEntering && !_walkerAnims.IsEntering)
        {
            _scriptUpdatesEnabled = false;
            _scriptComplete = true;

            if (_manualRockets != null)
            {
                foreach (var node in _manualRockets)
                {
                    node.GetComponent<ParticleEmitter>().emit = false;
                }
            }
        }
    }
}
