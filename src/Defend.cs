/*
 * Adds block start and stop animations on top of the base press and release handling. Release also
 * stops the additive walk animation.
 */
using UnityEngine;

public class Defend : PersistentAbility
{
    // Use this for initialization
    void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void ButtonPressed()
    {

        _animations.PlayAnimation(PlayerAnimations._startBlockAnimationName);
        base.ButtonPressed();
    }

    public override void ButtonReleased()
    {

        _animations.PlayAnimation(PlayerAnimations._stopBlockAnimationName);
        _animations.StopAnimation(PlayerAnimations._additiveWalkAnimationName);
        base.ButtonReleased();
    }
}
