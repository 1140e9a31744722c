/*
 * Sets up a character's legacy Animation clips and then picks, cross-fades, stops and times them
 * in response to calls from other components. Start gives each clip a layer, wrap mode and speed,
 * and must run before any other method, because it also fetches the Animation component and the
 * sibling Defend, PlayerCarryManager and Mover components the play methods read. Walk, run, idle
 * and climb calls choose a clip from whether the defend button is held, whether an object is
 * carried and whether the Mover is climbing. PlayTurnAnimation only sets facing, and FixedUpdate
 * then rotates the transform until the turn completes. PlayPullUpAnimation starts a timed pull-up;
 * Update ends it after the clip's scaled length and moves the transform, and the next FixedUpdate
 * clears IsPullingUp.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerAnimations : MonoBehaviour
{
    /// <summary>
    /// True from the call to PlayPullUpAnimation until the FixedUpdate that follows the Update in
    /// which the pull-up finished, so for one more fixed step after the character has been moved to
    /// the final position.
    /// </summary>
    public bool IsPullingUp
    {
        get { return _isPullingUp; }
    }

    /// <summary>
    /// The settled states match the yaw FixedUpdate drives toward: IS_RIGHT at 90 degrees and
    /// IS_LEFT at 270. The two turning states exist only while FixedUpdate is stepping between
    /// them.
    /// </summary>
    public enum FacingStatus
    {
        IS_RIGHT = 0,
        IS_LEFT = 1,
        TURNING_RIGHT = 2,
        TURNING_LEFT = 3
    }

    private Defend _defend;
    private PlayerCarryManager _playerCarry;
    private Mover _mover;

    /// <summary>
    /// Starts as IS_RIGHT, value 0, unless set otherwise on the component, and is changed by
    /// PlayTurnAnimation and FixedUpdate.
    /// </summary>
    public FacingStatus facing;
    private bool _isPullingUp;
    /// <summary>
    /// Seconds since the pull-up began, added to in Update and compared against the two times
    /// below, which Start sets to clip length divided by the pull-up speed modifier and which stay
    /// 0 if a clip is missing, so that pull-up ends on its first Update.
    /// </summary>
    private float _timeSincePullUp;
    private float _noCarryPullUpTime;
    private float _carryPullUpTime;
    /// <summary>
    /// Set by Update when the pull-up completes and read by FixedUpdate, which clears both it and
    /// _isPullingUp on its next step.
    /// </summary>
    private bool _stopPullUpNextUpdate;
    private Vector3 _pullUpFinalPos;

    //Animation Components
    private Animation _animationComponent;
    /// <summary>
    /// Degrees of yaw added or removed per FixedUpdate while turning; at 15 a full 180-degree turn
    /// from 90 to 270 takes 12 fixed steps.
    /// </summary>
    public float _turnSpeed = 15.0f;

    /// <summary>
    /// Start multiplies a clip's existing speed by its modifier, so a clip at speed 1 with a
    /// modifier of 1.5 plays at 1.5; both run clips share this one modifier, while the two pull-up
    /// modifiers replace the speed outright.
    /// </summary>
    public float _runAnimationSpeedModifier = 1.5f;
    public float _enterClimbAnimationSpeedModifier = 1.0f;
    public float _climbAnimationSpeedModifier = 1.0f;
    public float _climbCarryAnimationSpeedModifier = 1.0f;
    public float _climbIdleAnimationSpeedModifier = 1.0f;
    public float _climbIdleCarryAnimationSpeedModifier = 1.0f;

    public float _pullUpNoCarryAnimationSpeedModifier = 1.0f;
    public float _pullUpCarryAnimationSpeedModifier = 1.0f;
    public float _onEdgeAnimationSpeedModifier = 1.0f;
    public float _walkAnimationSpeedModifier = 1.5f;
    public float _jumpAnimationSpeedModifier = 2.0f;
    public float _turnAnimationSpeedModifier = 2.0f;
    public float _getHitAnimationSpeedModifier = 1.0f;
    public float _dieAnimationSpeedModifier = 1.0f;
    public float _pickUpAnimationSpeedModifier = 1.0f;
    public float _dropFrontAnimationSpeedModifier = 1.0f;
    public float _dropBelowAnimationSpeedModifier = 1.0f;
    public float _startBlockAnimationSpeedModifier = 0.5f;
    public float _stopBlockAnimationSpeedModifier = 0.5f;
    public float _meleeChargeUpIntroAnimationSpeedModifier = 0.5f;
    public float _meleeChargeUpBridgeAnimationSpeedModifier = 1.0f;
    public float _meleeChargeUpLoopAnimationSpeedModifier = 1.0f;
    public float _meleeChargeSwingAnimationSpeedModifier = 1.0f;
    public float _specialAttackAnimationSpeedModifier = 1.0f;
    public float _groundPoundStartAnimationSpeedModifier = 1.0f;
    public float _groundPoundEndAnimationSpeedModifier = 1.0f;
    public float _melee1AttackAnimationSpeedModifier = 1.0f;
    public float _melee2AttackAnimationSpeedModifier = 1.0f;
    public float _bowChargeAnimationSpeedModifier = 1.0f;
    public float _bowReleaseAnimationSpeedModifier = 1.0f;
    public float _hookshotFireAnimationSpeedModifier = 1.0f;
    public float _additiveWalkAnimationSpeedModifier = 1.0f;
    public float _carryWalkAnimationSpeedModifier = 1.0f;
    public float _fullChargeSwingAnimationSpeedModifier = 1.0f;
    public float _veryIdleAnimationSpeedModifier = 1.0f;
    public float _teeterAnimationSpeedModifier = 2.0f;

    /// <summary>
    /// Static, so every instance shares these clip names and a change to one affects all;
    /// _teeterAnimationName and _onEdgeAnimationName name the same clip, so the setup Start does
    /// for teeter applies to on-edge too.
    /// </summary>
    public static string _idleAnimationName = "idle";
    public static string _carryIdleAnimationName = "idle-carry";
    public static string _runAnimationName = "chillrun";
    public static string _run2AnimationName = "beastrun";
    public static string _enterClimbAnimationName = "enter-climb";
    public static string _climbAnimationName = "climb-nocarry";
    public static string _climbCarryAnimationName = "climb-carry";
    public static string _climbIdleAnimationName = "climb-idle-nocarry";
    public static string _climbIdleCarryAnimationName = "climb-idle-carry";
    public static string _pullUpNoCarryAnimationName = "pull-up-nocarry";
    public static string _pullUpCarryAnimationName = "pull-up-carry";
    public static string _onEdgeAnimationName = "on-edge";
    public static string _walkAnimationName = "walk";
    public static string _jumpAnimationName = "jump-up";
    public static string _jumpFallAnimationName = "falling";
    public static string _jumpLandAnimationName = "falling-land";
    public static string _turnAnimationName = "turn";
    public static string _getHitAnimationName = "get-hit";
    public static string _dieAnimationName = "die";
    public static string _pickUpAnimationName = "pick-up";
    public static string _dropFrontAnimationName = "drop-front";
    public static string _dropBelowAnimationName = "drop-below";
    public static string _startBlockAnimationName = "block-up";
    public static string _stopBlockAnimationName = "block-down";
    public static string _meleeChargeUpIntroAnimationName = "swing-windup";
    public static string _meleeChargeUpBridgeAnimationName = "charge-windup-norepeat";
    public static string _meleeChargeUpLoopAnimationName = "charge-windup-repeat";
    public static string _meleeChargeSwingAnimationName = "charge-swing";
    public static string _specialAttackAnimationName = "specialattack";
    public static string _groundPoundStartAnimationName = "ground-pound-start";
    public static string _groundPoundEndAnimationName = "ground-pound-end";
    public static string _melee1AttackAnimationName = "attack4-swing";
    public static string _melee2AttackAnimationName = "attack5-swing";
    public static string _bowChargeAnimationName = "attack2-windup";
    public static string _bowReleaseAnimationName = "throw-dynamite";
    public static string _hookshotFireAnimationName = "hookshot-0";
    public static string _additiveWalkAnimationName = "additiveWalk";
    public static string _carryWalkAnimationName = "carry-walk";
    public static string _fullChargeSwingAnimationName = "full-charge-swing";
    public static string _veryIdleAnimationName = "very-idle";
    public static string _teeterAnimationName = "on-edge";

    /// <summary>
    /// Maps an aim angle in degrees, a multiple of 30 covering 270 to 330 and 0 to 90, to the
    /// hookshot clip for that angle; PlayHookshotAnimation rounds to these keys.
    /// </summary>
    public Dictionary<int, string> hookshotValues = new Dictionary<int, string>(7);

    // Use this for initialization
    protected void Start()
    {
        // Dictionary.Add throws on a duplicate key, so these entries can only be added once per
        // instance.
        hookshotValues.Add(0, "hookshot-0");
        hookshotValues.Add(30, "hookshot-30");
        hookshotValues.Add(60, "hookshot-60");
        hookshotValues.Add(90, "hookshot-90");
        hookshotValues.Add(330, "hookshot-330");
        hookshotValues.Add(300, "hookshot-300");
        hookshotValues.Add(270, "hookshot-270");

        // Any of these can be null if the component is absent; only PlayIdleAnimation checks
        // _defend and _mover, and the other methods read them directly.
        _defend = GetComponent<Defend>();
        _playerCarry = GetComponent<PlayerCarryManager>();
        _mover = GetComponent<Mover>();

        // The component is stopped and given Loop as its default wrap mode, so any clip not given
        // its own wrap mode below repeats.
        _animationComponent = animation;
        _animationComponent.Stop();
        _animationComponent.wrapMode = WrapMode.Loop;

        // Layers used here: 0 for idle, walk, run and climb, 1 for jumps, drops and teeter, 2 for
        // attacks, blocking, getting hit and hookshot aims, 4 for pull-up and 5 for additive walk
        // and turn; in the legacy system higher layers take weight first.
        int jumpingLayer = 1;
        AnimationState jumpAnimationUp = _animationComponent[_jumpAnimationName];
        // The indexer returns null for an unknown clip name and the state converts to false, so
        // guarded blocks skip missing clips; the unguarded blocks below throw
        // NullReferenceException if their clip is absent.
        if (jumpAnimationUp)
        {
            jumpAnimationUp.layer = jumpingLayer;
            jumpAnimationUp.speed *= _jumpAnimationSpeedModifier;
            // ClampForever holds the last frame until the clip is stopped or replaced, rather than
            // ending or looping.
            jumpAnimationUp.wrapMode = WrapMode.ClampForever;
        }

        AnimationState jumpAnimationMid = _animationComponent[_jumpFallAnimationName];
        if (jumpAnimationMid)
        {
            jumpAnimationMid.layer = jumpingLayer;
            jumpAnimationMid.wrapMode = WrapMode.Loop;
        }

        AnimationState jumpAnimationDown = _animationComponent[_jumpLandAnimationName];
        if (jumpAnimationDown)
        {
            jumpAnimationDown.layer = jumpingLayer;
            jumpAnimationDown.wrapMode = WrapMode.Default;
        }

        AnimationState dropBelow = _animationComponent[_dropBelowAnimationName];
        if (dropBelow)
        {
            dropBelow.layer = jumpingLayer;
            dropBelow.wrapMode = WrapMode.Default;
        }

        AnimationState dropFront = _animationComponent[_dropFrontAnimationName];
        if (dropFront)
        {
            dropFront.layer = jumpingLayer;
            dropFront.wrapMode = WrapMode.Default;
        }

        AnimationState climbAnimationCarry = _animationComponent[_climbCarryAnimationName];
        if (climbAnimationCarry)
        {
            climbAnimationCarry.wrapMode = WrapMode.Loop;
        }

        AnimationState climbAnimation = _animationComponent[_climbAnimationName];
        if (climbAnimation)
        {
            climbAnimation.wrapMode = WrapMode.Loop;
        }

        AnimationState climbAnimationIdleCarry = _animationComponent[_climbIdleCarryAnimationName];
        if (climbAnimationIdleCarry)
        {
            climbAnimationIdleCarry.wrapMode = WrapMode.Loop;
        }

        AnimationState climbAnimationIdle = _animationComponent[_climbIdleAnimationName];
        if (climbAnimationIdle)
        {
            climbAnimationIdle.wrapMode = WrapMode.Loop;
        }

        AnimationState enterClimbAnimation = _animationComponent[_enterClimbAnimationName];
        if (enterClimbAnimation)
        {
            enterClimbAnimation.wrapMode = WrapMode.Default;
        }

        AnimationState dieAnimation = _animationComponent[_dieAnimationName];
        if (dieAnimation)
        {
            dieAnimation.wrapMode = WrapMode.ClampForever;
        }

        AnimationState runAnimation = _animationComponent[_runAnimationName];
        // Both run clips loop and share one speed modifier, so whichever PlayRunAnimation picks
        // plays at the same rate.
        runAnimation.speed *= _runAnimationSpeedModifier;
        runAnimation.wrapMode = WrapMode.Loop;

        AnimationState run2Animation = _animationComponent[_run2AnimationName];
        run2Animation.speed *= _runAnimationSpeedModifier;
        run2Animation.wrapMode = WrapMode.Loop;

        AnimationState walkAnimation = _animationComponent[_walkAnimationName];
        if (walkAnimation)
        {
            walkAnimation.speed *= _walkAnimationSpeedModifier;
            walkAnimation.wrapMode = WrapMode.Loop;
        }

        AnimationState walkCarryAnimation = _animationComponent[_carryWalkAnimationName];
        if (walkCarryAnimation)
        {
            walkCarryAnimation.speed *= _carryWalkAnimationSpeedModifier;
            walkCarryAnimation.wrapMode = WrapMode.Loop;
        }

        // Same clip as the on-edge name, placed on the jumping layer.
        AnimationState teeterAnimation = _animationComponent[_teeterAnimationName];
        if (teeterAnimation)
        {
            teeterAnimation.layer = jumpingLayer;
            teeterAnimation.wrapMode = WrapMode.Default;
            teeterAnimation.speed *= _teeterAnimationSpeedModifier;
        }

        // Combat clips share layer 2, so a CrossFade with StopSameLayer on one of them stops any
        // other combat clip still playing.
        int meleeWeaponLayer = 2;
        AnimationState groundPoundStartAnimation = _animationComponent[_groundPoundStartAnimationName];
        if (groundPoundStartAnimation)
        {
            groundPoundStartAnimation.layer = meleeWeaponLayer;
            groundPoundStartAnimation.speed *= _groundPoundStartAnimationSpeedModifier;
            groundPoundStartAnimation.wrapMode = WrapMode.ClampForever;
        }

        AnimationState groundPoundEndAnimation = _animationComponent[_groundPoundEndAnimationName];
        if (groundPoundEndAnimation)
        {
            groundPoundEndAnimation.layer = meleeWeaponLayer;
            groundPoundEndAnimation.speed *= _groundPoundEndAnimationSpeedModifier;
            groundPoundEndAnimation.wrapMode = WrapMode.Default;
        }

        AnimationState specialAttackAnimation = _animationComponent[_specialAttackAnimationName];
        if (specialAttackAnimation)
        {
            specialAttackAnimation.layer = meleeWeaponLayer;
            specialAttackAnimation.speed *= _specialAttackAnimationSpeedModifier;
            specialAttackAnimation.wrapMode = WrapMode.Default;
        }

        AnimationState meleeChargeUpIntroAnimation = _animationComponent[_meleeChargeUpIntroAnimationName];
        if (meleeChargeUpIntroAnimation)
        {
            meleeChargeUpIntroAnimation.layer = meleeWeaponLayer;
            meleeChargeUpIntroAnimation.speed *= _meleeChargeUpIntroAnimationSpeedModifier;
            meleeChargeUpIntroAnimation.wrapMode = WrapMode.ClampForever;
        }

        AnimationState getHitAnimation = _animationComponent[_getHitAnimationName];
        getHitAnimation.layer = meleeWeaponLayer;
        getHitAnimation.speed *= _getHitAnimationSpeedModifier;
        getHitAnimation.wrapMode = WrapMode.Default;

        AnimationState meleeChargeUpBridgeAnimation = _animationComponent[_meleeChargeUpBridgeAnimationName];
        meleeChargeUpBridgeAnimation.layer = meleeWeaponLayer;
        meleeChargeUpBridgeAnimation.speed *= _meleeChargeUpBridgeAnimationSpeedModifier;
        meleeChargeUpBridgeAnimation.wrapMode = WrapMode.Default;

        AnimationState meleeChargeUpLoopAnimation = _animationComponent[_meleeChargeUpLoopAnimationName];
        meleeChargeUpLoopAnimation.layer = meleeWeaponLayer;
        meleeChargeUpLoopAnimation.speed *= _meleeChargeUpLoopAnimationSpeedModifier;
        meleeChargeUpLoopAnimation.wrapMode = WrapMode.Loop;

        AnimationState meleeChargeSwingAnimation = _animationComponent[_meleeChargeSwingAnimationName];
        meleeChargeSwingAnimation.layer = meleeWeaponLayer;
        meleeChargeSwingAnimation.speed *= _meleeChargeSwingAnimationSpeedModifier;
        meleeChargeSwingAnimation.wrapMode = WrapMode.Default;

        AnimationState melee1AttackAnimation = _animationComponent[_melee1AttackAnimationName];
        melee1AttackAnimation.layer = meleeWeaponLayer;
        melee1AttackAnimation.speed *= _melee1AttackAnimationSpeedModifier;
        melee1AttackAnimation.wrapMode = WrapMode.Default;

        AnimationState melee2AttackAnimation = _animationComponent[_melee2AttackAnimationName];
        melee2AttackAnimation.layer = meleeWeaponLayer;
        melee2AttackAnimation.speed *= _melee2AttackAnimationSpeedModifier;
        melee2AttackAnimation.wrapMode = WrapMode.Default;

        AnimationState bowChargeAnimation = _animationComponent[_bowChargeAnimationName];
        bowChargeAnimation.layer = meleeWeaponLayer;
        bowChargeAnimation.speed *= _bowChargeAnimationSpeedModifier;
        bowChargeAnimation.wrapMode = WrapMode.ClampForever;

        AnimationState bowReleaseAnimation = _animationComponent[_bowReleaseAnimationName];
        bowReleaseAnimation.layer = meleeWeaponLayer;
        bowReleaseAnimation.speed *= _bowReleaseAnimationSpeedModifier;
        bowReleaseAnimation.wrapMode = WrapMode.Default;

        // Each aim pose clamps on its last frame and stays held until ReleaseHookshotAnimation
        // fades its weight to 0.
        foreach (KeyValuePair<int, string> entry in hookshotValues)
        {
            AnimationState hookshotAnimation = _animationComponent[entry.Value];
            if (hookshotAnimation)
            {
                hookshotAnimation.layer = meleeWeaponLayer;
                hookshotAnimation.wrapMode = WrapMode.ClampForever;
            }
        }

        // The fire clip is the straight-ahead aim pose, so it holds its last frame as they do.
        AnimationState hookshotFireAnimation = _animationComponent[_hookshotFireAnimationName];
        // The fire name and the table's entry for 0 refer to the same state, so this block repeats
        // the loop's layer and wrap mode and adds only the speed modifier.
        if (hookshotFireAnimation)
        {
            hookshotFireAnimation.layer = meleeWeaponLayer;
            hookshotFireAnimation.speed *= _hookshotFireAnimationSpeedModifier;
            hookshotFireAnimation.wrapMode = WrapMode.ClampForever;
        }

        AnimationState startBlockAnimation = _animationComponent[_startBlockAnimationName];
        startBlockAnimation.layer = meleeWeaponLayer;
        startBlockAnimation.speed *= _startBlockAnimationSpeedModifier;
        startBlockAnimation.wrapMode = WrapMode.ClampForever;

        AnimationState stopBlockAnimation = _animationComponent[_stopBlockAnimationName];
        stopBlockAnimation.layer = meleeWeaponLayer;
        stopBlockAnimation.speed *= _stopBlockAnimationSpeedModifier;
        stopBlockAnimation.wrapMode = WrapMode.Default;

        AnimationState fullChargeSwingAnimation = _animationComponent[_fullChargeSwingAnimationName];
        fullChargeSwingAnimation.layer = meleeWeaponLayer;
        fullChargeSwingAnimation.speed *= _fullChargeSwingAnimationSpeedModifier;
        fullChargeSwingAnimation.wrapMode = WrapMode.Default;

        // Pull-up clips sit on layer 4, above walking, jumping and combat.
        int pullUpLayer = 4;
        AnimationState pullUpCarryAnimation = _animationComponent[_pullUpCarryAnimationName];
        if (pullUpCarryAnimation)
        {
            pullUpCarryAnimation.layer = pullUpLayer;
            pullUpCarryAnimation.wrapMode = WrapMode.ClampForever;
            // The finish time is the clip's playback length at this speed: a 2-second clip with
            // modifier 0.5 plays at half speed and takes 4 seconds. A modifier of 0 gives an
            // infinite time, so the pull-up never finishes in Update.
            _carryPullUpTime = pullUpCarryAnimation.length / _pullUpCarryAnimationSpeedModifier;
            // Assigned rather than multiplied so the speed matches the divisor used for the time
            // just above.
            pullUpCarryAnimation.speed = _pullUpCarryAnimationSpeedModifier;
        }
        
        AnimationState pullUpNoCarryAnimation = _animationComponent[_pullUpNoCarryAnimationName];
        if (pullUpNoCarryAnimation)
        {
            pullUpNoCarryAnimation.layer = pullUpLayer;
            pullUpNoCarryAnimation.wrapMode = WrapMode.ClampForever;
            _noCarryPullUpTime = pullUpNoCarryAnimation.length / _pullUpNoCarryAnimationSpeedModifier;
            pullUpNoCarryAnimation.speed = _pullUpNoCarryAnimationSpeedModifier;
        }

        // Additive blending adds this clip's motion on top of whatever the lower layers are
        // playing instead of replacing it.
        int additiveWalkLayer = 5;
        AnimationState additiveWalkAnimation = _animationComponent[_additiveWalkAnimationName];
        additiveWalkAnimation.layer = additiveWalkLayer;
        additiveWalkAnimation.speed *= _additiveWalkAnimationSpeedModifier;
        additiveWalkAnimation.blendMode = AnimationBlendMode.Additive;
        additiveWalkAnimation.wrapMode = WrapMode.Loop;

        AnimationState turnAnimation = _animationComponent[_turnAnimationName];
        turnAnimation.layer = additiveWalkLayer;
        turnAnimation.speed *= _turnAnimationSpeedModifier;
        turnAnimation.wrapMode = WrapMode.Default;

        //Fix for root animation not correct
        Vector3 oldPos = transform.position;
        transform.position = Vector3.zero;
        _animationComponent.transform.position = oldPos;

        // Stopping again before PlayIdleAnimation means Start ends with only an idle clip fading
        // in, and only when a Mover is present.
        _animationComponent.Stop();
        PlayIdleAnimation();
			
	}

    /// <summary>
    /// Does nothing if the clip is missing or already playing, so it can be called every frame
    /// without restarting the fade; StopSameLayer stops only clips on the target clip's layer.
    /// </summary>
    public void CrossFadeAnimation(string animationName, float crossfadeTime)
    {
        if (_animationComponent[animationName])
        {
            if (!_animationComponent.IsPlaying(animationName))
            {
                _animationComponent.CrossFade(animationName, crossfadeTime, PlayMode.StopSameLayer);
            }
        }
    }

    /// <summary>
    /// Setting normalizedTime to a random value from 0 to 1 before the fade starts the loop partway
    /// through, and only when the clip is not already playing.
    /// </summary>
    public void CrossFadeAnimationAtRandomStart(string animationName, float crossfadeTime)
    {
        if (_animationComponent[animationName])
        {
            if (!_animationComponent.IsPlaying(animationName))
            {
                _animationComponent[animationName].normalizedTime = Random.value;
                _animationComponent.CrossFade(animationName, crossfadeTime, PlayMode.StopSameLayer);
            }
        }
    }

    /// <summary>
    /// A fixed 0.1-second cross-fade through CrossFadeAnimation, with the same skip rules.
    /// </summary>
    public void PlayAnimation(string animationName)
    {
        CrossFadeAnimation(animationName, 0.100f);
    }

    /// <summary>
    /// Switches with no fade, skipping missing or already playing clips and stopping others on the
    /// same layer.
    /// </summary>
    public void PlayAnimationInstantly(string animationName)
    {
        if (_animationComponent[animationName])
        {
            if (!_animationComponent.IsPlaying(animationName))
            {
                _animationComponent.Play(animationName, PlayMode.StopSameLayer);
            }
        }
    }

    /// <summary>
    /// Unlike the play methods there is no existence check; with Unity's default queue mode the
    /// clip starts after the other clips finish.
    /// </summary>
    public void QueueAnimation(string animationName)
    {
        _animationComponent.PlayQueued(animationName);
    }

    public bool IsAnimationPlaying(string animationName)
    {
        return _animationComponent.IsPlaying(animationName);
    }

    /// <summary>
    /// Moves only this clip's weight toward targetWeight over fadeLength seconds, leaving other
    /// clips playing.
    /// </summary>
    public void BlendAnimation(string animationName, float targetWeight, float fadeLength)
    {
        _animationComponent.Blend(animationName, targetWeight, fadeLength);
    }

    /// <summary>
    /// Stops only a playing clip, so a missing or idle name is ignored.
    /// </summary>
    public void StopAnimation(string animationName)
    {
        if (_animationComponent.IsPlaying(animationName))
        {
            _animationComponent.Stop(animationName);
        }
    }

    public void StopAllAnimations()
    {
        _animationComponent.Stop();
    }

    public float GetLength(string animationName)
    {
        if (_animationComponent[animationName])
        {
            return _animationComponent[animationName].length;
        }

        // -1 marks a missing clip, since no real clip length is negative.
        return -1.0f;
    }

    /// <summary>
    /// Priority: defend held plays the additive walk, otherwise carrying plays the carry walk,
    /// otherwise the plain walk, all with a 0.2-second fade.
    /// </summary>
    public void PlayWalkAnimation()
    {
        if (_defend.ButtonHasBeenPressed())
        {
            CrossFadeAnimation(_additiveWalkAnimationName, 0.2f);
        }
        else if (_playerCarry.isCarryingObject())
        {
            CrossFadeAnimation(_carryWalkAnimationName, 0.2f);
        }
        else
        {
            CrossFadeAnimation(_walkAnimationName, 0.2f);
        }
    }

    /// <summary>
    /// Same priority as PlayWalkAnimation; the random choice of run clip only happens when neither
    /// run clip is playing, so a run keeps its clip until it is stopped.
    /// </summary>
    public void PlayRunAnimation()
    {
        if (_defend.ButtonHasBeenPressed())
        {
            CrossFadeAnimation(_additiveWalkAnimationName, 0.2f);
        }
        else if (_playerCarry.isCarryingObject())
        {
            CrossFadeAnimation(_carryWalkAnimationName, 0.2f);
        }
        else if (!_animationComponent.IsPlaying(_runAnimationName) && !_animationComponent.IsPlaying(_run2AnimationName))
        {
            // Random.Range with integer bounds excludes the upper bound, so this is 0 or 1 with
            // equal odds.
            if (Random.Range(0, 2) == 0)
            {
                _animationComponent.Stop(_run2AnimationName);
                CrossFadeAnimation(_runAnimationName, 0.2f);
            }
            else
            {
                _animationComponent.Stop(_runAnimationName);
                CrossFadeAnimation(_run2AnimationName, 0.2f);
            }
        }
    }

    /// <summary>
    /// Unlike the other play methods it checks _defend and _mover for null, and it plays nothing
    /// when there is no Mover; _playerCarry is still read without a check.
    /// </summary>
    public void PlayIdleAnimation()
    {
        // The additive walk is layered on top, so it is stopped here or it would keep adding
        // walking motion to the idle.
        if (_defend && _defend.ButtonHasBeenPressed())
        {
            StopAnimation(_additiveWalkAnimationName);
        }

        // Climbing is checked before carrying, so a climbing character gets a climb idle with or
        // without a carried object; every idle loop starts at a random point.
        if (_mover)
        {
            if (_mover.IsClimbing)
            {
                StopNonClimbingAnimations();

                if (_playerCarry.isCarryingObject())
                {
                    CrossFadeAnimationAtRandomStart(_climbIdleCarryAnimationName, 0.2f);
                    
                }
                else
                {
                    CrossFadeAnimationAtRandomStart(_climbIdleAnimationName, 0.2f);
                    
                }
            }
            else if (_playerCarry.isCarryingObject())
            {
                CrossFadeAnimationAtRandomStart(_carryIdleAnimationName, 0.2f);
            }
            else
            {
                CrossFadeAnimationAtRandomStart(_idleAnimationName, 0.2f);
            }
        }
    }

    /// <summary>
    /// Skipped while the landing clip plays, so a fall call does not cut a landing short.
    /// </summary>
    public void PlayFallingAnimation()
    {
        if (!_animationComponent.IsPlaying(_jumpLandAnimationName))
        {
            CrossFadeAnimation(_jumpFallAnimationName, 0.2f);
        }
    }

    public void PlayLandingAnimation()
    {
        CrossFadeAnimation(_jumpLandAnimationName, 0.100f);
    }

    /// <summary>
    /// Folds the angle onto the table's keys: between 0 and -90 it gains 360, and at or beyond 90
    /// or -90 it is mirrored as 180 minus the angle; -40 becomes 320 and rounds to 330, 120 becomes
    /// 60, -120 becomes 300.
    /// </summary>
    public void PlayHookshotAnimation(float degrees)
    {
        if (degrees < 0 && degrees > -90)
        {
            degrees += 360;
        }
        else if (degrees <= -90 || degrees >= 90)
        {
            // Every input from -180 to 180 ends up at a key; outside that range, 200 mirrors to
            // -20 and rounds to -30, which has no entry, so the indexer throws
            // KeyNotFoundException.
            degrees = 180 - degrees;
        }

        // Rounds to the nearest multiple of 30, and the modulo turns 360 into 0: -10 becomes 350,
        // 350 / 30 rounds to 12, 360 % 360 is 0.
        int key = (30 * Mathf.RoundToInt(degrees / 30)) % 360;
        // Blending to full weight over 0.05 seconds leaves any previous aim clip playing alongside
        // it until ReleaseHookshotAnimation fades them.
        BlendAnimation(hookshotValues[key], 1.0f, 0.05f);
    }

    /// <summary>
    /// Everything is stopped first so no other layer overrides the death clip, which then clamps on
    /// its last frame.
    /// </summary>
    public void PlayDeathAnimation()
    {
        StopAllAnimations();
        PlayAnimationInstantly(_dieAnimationName);
    }

    /// <summary>
    /// The aim clips clamp forever, so they stay at full weight until their weight is faded here
    /// over 0.1 seconds.
    /// </summary>
    public void ReleaseHookshotAnimation()
    {
        foreach (KeyValuePair<int, string> entry in hookshotValues)
        {
            if (_animationComponent.IsPlaying(entry.Value))
            {
                BlendAnimation(entry.Value, 0.0f, 0.1f);
            }
        }
    }

    /// <summary>
    /// True if any of the four climb loops plays, carried or not, moving or idle.
    /// </summary>
    public bool IsInClimbAnimation()
    {
        if (IsAnimationPlaying(_climbIdleAnimationName) ||
            IsAnimationPlaying(_climbIdleCarryAnimationName) ||
            IsAnimationPlaying(_climbAnimationName) ||
            IsAnimationPlaying(_climbCarryAnimationName))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Stops only the jump, fall, land, both run and plain walk clips; carry walk and additive walk
    /// are left alone.
    /// </summary>
    public void StopNonClimbingAnimations()
    {
        StopAnimation(_jumpAnimationName);
        StopAnimation(_jumpFallAnimationName);
        StopAnimation(_jumpLandAnimationName);
        StopAnimation(_runAnimationName);
        StopAnimation(_run2AnimationName);
        StopAnimation(_walkAnimationName);
    }

    /// <summary>
    /// Ground clips are cleared first so they do not stay blended under the climb, which uses a
    /// 0.1-second fade.
    /// </summary>
    public void PlayClimbAnimation()
    {
        StopNonClimbingAnimations();

        if (_playerCarry.isCarryingObject())
        {
            CrossFadeAnimation(_climbCarryAnimationName, 0.1f);
        }
        else
        {
            CrossFadeAnimation(_climbAnimationName, 0.1f);
        }
    }

    public void PlayPullUpAnimation(Vector3 finalPos)
    {
        // Both clips are stopped first because CrossFadeAnimation skips a clip that is already
        // playing, so a new pull-up always restarts its clip.
        StopAnimation(_pullUpCarryAnimationName);
        StopAnimation(_pullUpNoCarryAnimationName);
        _pullUpFinalPos = finalPos;
        // The clip is chosen from the carry state at the start, but Update rereads that state each
        // frame to choose which finish time applies.
        CrossFadeAnimation(!_playerCarry.isCarryingObject() ? _pullUpNoCarryAnimationName : _pullUpCarryAnimationName, 0.2f);
        // Calling this during a pull-up resets the timer and cancels a pending finish.
        _isPullingUp = true;
        _stopPullUpNextUpdate = false;
        _timeSincePullUp = 0.0f;
    }

    /// <summary>
    /// Only moves into a turning state when the character faces or turns the other way; turning the
    /// same way again changes nothing, and this method plays no clip.
    /// </summary>
    public void PlayTurnAnimation(bool turnRight)
    {
        if (turnRight && (facing == FacingStatus.IS_LEFT || facing == FacingStatus.TURNING_LEFT))
        {
            facing = FacingStatus.TURNING_RIGHT;
        }
        else if(!turnRight && (facing == FacingStatus.IS_RIGHT || facing == FacingStatus.TURNING_RIGHT))
        {
            facing = FacingStatus.TURNING_LEFT;
        }
    }

    public void StopClimbAnimations()
    {
        StopAnimation(_climbAnimationName);
        StopAnimation(_climbCarryAnimationName);
        StopAnimation(_climbIdleAnimationName);
        StopAnimation(_climbIdleCarryAnimationName);
    }

    /// <summary>
    /// Returns 1 or -1 when settled; mid-turn it maps yaw linearly, so 90 gives 1, 180 gives 0 and
    /// 270 gives -1, and at 135 the value is 0.5.
    /// </summary>
    public float GetFacingDirection()
    {
        if (facing == FacingStatus.IS_LEFT)
        {
            return -1;
        }

        if (facing == FacingStatus.IS_RIGHT)
        {
            return 1;
        }

        return -(((transform.localEulerAngles.y - 90) / 180) * 2 - 1);
    }

    /// <summary>
    /// FixedUpdate finishes the pull-up hand-off and advances any turn by one step.
    /// </summary>
    void FixedUpdate()
    {
        // Clears the pull-up state one fixed step after Update moved the character, so IsPullingUp
        // stays true while the move takes effect.
        if (_stopPullUpNextUpdate)
        {
            _isPullingUp = false;
            _stopPullUpNextUpdate = false;
        }

        if (facing == FacingStatus.TURNING_LEFT ||
            facing == FacingStatus.TURNING_RIGHT)
        {
            float y = transform.localRotation.eulerAngles.y;
            if (facing == FacingStatus.TURNING_LEFT)
            {
                // Min clamps the step to 270, so the equality check hits exactly and the turn ends
                // there; from 90 at 15 per step this takes 12 steps.
                y = Mathf.Min(y + _turnSpeed, 270);
                if (y == 270)
                {
                    facing = FacingStatus.IS_LEFT;
                }
            }
            else
            {
                // Same clamp in the other direction, ending the turn exactly at 90.
                y = Mathf.Max(y - _turnSpeed, 90);
                if (y == 90)
                {
                    facing = FacingStatus.IS_RIGHT;
                }
            }

            // Pitch and roll are reset to 0, since only yaw is written back.
            transform.localRotation = Quaternion.Euler(0, y, 0);
        }
    }

    /// <summary>
    /// Update runs the pull-up timer each frame; at 60 frames a second a 1.2-second pull-up
    /// finishes after about 72 frames.
    /// </summary>
    void Update()
    {
        if (_isPullingUp)
        {
            _timeSincePullUp += Time.deltaTime;

            bool isCarryingObject = _playerCarry.isCarryingObject();
            // Gated on _stopPullUpNextUpdate, so it fires only once before FixedUpdate clears
            // _isPullingUp. The carry state is read again every frame, so which clip length
            // applies can change mid-pull.
            if (!_stopPullUpNextUpdate && ((isCarryingObject && _timeSincePullUp >= _carryPullUpTime) ||
                (!isCarryingObject && _timeSincePullUp >= _noCarryPullUpTime)))
            {
                // On finishing, the pull-up and climb clips are stopped and idle is snapped in
                // with no fade before the character is moved to the stored position.
                StopAnimation(_pullUpCarryAnimationName);
                StopAnimation(_pullUpNoCarryAnimationName);
                StopClimbAnimations();
                PlayAnimationInstantly(_idleAnimationName);
                transform.position = _pullUpFinalPos;
                // Setting the flag keeps this block from running again and leaves the final clear
                // of _isPullingUp to FixedUpdate.
                _stopPullUpNextUpdate = true;
            }
        }
    }
}
