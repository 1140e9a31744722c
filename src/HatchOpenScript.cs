/*
 * Opens the hatch through the GoblinWalkerAnimations on this same object and starts the rays
 * fade-in, finishing in one initialization with updates disabled.
 */
using UnityEngine;
public class HatchOpenScript : CustomEventScript
{
    public FadeMaterial _raysOfGodFadeMaterial;

    public override void Initialize(TimelineScript timeline)
    {
        GoblinWalkerAnimations walker = GetComponent<GoblinWalkerAnimations>();
        walker.OpenHatch();
        _scriptUpdatesEnabled = false;
        _scriptComplete = true;
        _raysOfGodFadeMaterial.StartFadeIn();
    }

    public override void ScriptUpdate(TimelineScript timeline)
    {

    }
}
