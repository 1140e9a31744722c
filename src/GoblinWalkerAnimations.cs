/*
 * Drives a goblin walker's Animation clips and turns its animated steps into real movement. Start
 * gives each clip a layer, wrap mode and blend mode, then stops all of them. Enter, StartWalking,
 * StopWalking, DestroyGear and OpenHatch start clips, and Update runs the timers that move things
 * on: entering leads to walking, each finished walk cycle shifts _movingStuff by the root joint's
 * x travel and restarts the clip, a blocked move fades to idle, and a second destroyed gear opens
 * the hatch. LateUpdate then overrides the animated pose to pin the root joint or hide the front
 * leg.
 */
using UnityEngine;

public class GoblinWalkerAnimations : MonoBehaviour {

	//animation fields
	public static string walkName = "walk";

	/// <summary>
	/// Each name must match a clip on the Animation component, because Start uses the lookups
	/// without checking them.
	/// </summary>
	public static string spawnLeftName = "spawn-left";
	public static string spawnRightName = "spawn-right";
	public static string idleName = "idle-standing";
	public static string idleWreckedName = "idle-wrecked";
	public static string rightGearDestroyName = "right-gear-destroy";
	public static string leftGearDestroyName = "left-gear-destroy";
	public static string blockMovingName = "cant-move";
	public static string hatchOpenName = "hatch-open";
	public static string enterName = "enter";

	//internal variables
	private float walkTime = 0.0f;

	/// <summary>
	/// Seconds since the current walk cycle started, compared against walkTime, which is the
	/// cycle's length in real seconds.
	/// </summary>
	private float timeSinceJump = 0.0f;
	private bool isWalking = false;
	/// <summary>
	/// Set by StopWalking, and nothing in this class sets it back to false. While it is true,
	/// finished walk cycles no longer move _movingStuff, and LateUpdate pins the root joint.
	/// </summary>
	private bool freezePosition = false;

	private float gearDestroyTime = 0.0f;
	private bool oneGearDestroyed = false;
	private bool bothGearsDestroyed = false;
	private float timeSinceBothGearsDestroyed = 0.0f;

	private float blockMovingTime = 0.0f;
	private float timeSinceBlockMoving = 0.0f;

	private bool movingBlocked = false;
	private bool isEntering = false;
	private float enterTime = 0.0f;
	private float _timeSinceEnter = 0;

    public bool IsEntering
    {
        get { return isEntering; }
    }

    public bool IsWalking
    {
        get { return isWalking; }
    }

	//leg positions
	public GameObject rootJoint;
    public GameObject _gearLeftObject;
    public GameObject _gearRightObject;

	public MachineRocketSmoke _leftRocket;
	public MachineRocketSmoke _rightRocket;

	public GameObject _movingStuff;
	private Vector3 _prevPosition;
	
	public bool _scaleLegBoneToZero = false;
	public Transform _frontLegBone;

	public float walkSpeedMultiplier = 1.0f;
	
	/// <summary>
	/// Seconds that DestroyGear passes to RockEmitter.StopSpawning.
	/// </summary>
	private float _legCrashAnimationLength = 5.0f;

	// Use this for initialization
	private void Start () {

		var walk = animation[walkName];
		walk.layer = 0;
		walk.wrapMode = WrapMode.ClampForever;
		walk.speed = walkSpeedMultiplier;	// default 1

		// Real duration of one walk cycle is the clip length divided by the playback speed; for
		// example, a 2 s clip at multiplier 2 lasts 1 s.
		walkTime = walk.length / walkSpeedMultiplier;

        var enter = animation[enterName];
        enter.layer = 0;
        enter.wrapMode = WrapMode.ClampForever;
        enterTime = enter.length;

		//IDLE ANIMATIONS
		var idle = animation[idleName];
		idle.layer = 1;
		idle.wrapMode = WrapMode.Loop;
		var idleBroken = animation[idleWreckedName];
		idleBroken.layer = 1;
		idleBroken.wrapMode = WrapMode.Loop;

		//BREAK ONE GEAR ANIMATION
		var rightDestroy = animation[rightGearDestroyName];
		rightDestroy.layer = 2;
		rightDestroy.wrapMode = WrapMode.ClampForever;
		rightDestroy.blendMode = AnimationBlendMode.Blend;
		gearDestroyTime = rightDestroy.length;

		//BREAK BOTH GEAR ANIMATION
		var blockMoving = animation[blockMovingName];
		blockMoving.layer = 2;
		blockMoving.wrapMode = WrapMode.ClampForever;
		blockMoving.blendMode = AnimationBlendMode.Blend;
		// Update starts its one-second crossfade to idle half a second before the cant-move clip
		// ends.
		blockMovingTime = blockMoving.length - 0.5f;

		//BREAK ONE GEAR ANIMATION
		var leftDestroy = animation[leftGearDestroyName];
		leftDestroy.layer = 3;
		leftDestroy.wrapMode = WrapMode.ClampForever;
		leftDestroy.blendMode = AnimationBlendMode.Blend;

		//SPAWN LEFT ANIMATION
		var spawnLeft = this.animation[spawnLeftName];
		spawnLeft.layer = 4;
		spawnLeft.wrapMode = WrapMode.Once;
		spawnLeft.blendMode = AnimationBlendMode.Additive;

		//SPAWN RIGHT ANIMATION
		var spawnRight = this.animation[spawnRightName];
		spawnRight.layer = 5;
		spawnRight.wrapMode = WrapMode.Once;
		spawnRight.blendMode = AnimationBlendMode.Additive;

        var hatch = this.animation[hatchOpenName];
        hatch.layer = 6;
        hatch.wrapMode = WrapMode.ClampForever;
        hatch.blendMode = AnimationBlendMode.Additive;

        //SET IDLE POSITION
        animation.Stop();

		// Both gears start hidden, but only when both are assigned.
		if(_gearLeftObject && _gearRightObject) {
			_gearLeftObject.SetActive(false);
			_gearRightObject.SetActive(false);
		}
		
	}

    public void Enter()
    {
        animation.Play(enterName);
        this.isEntering = true;
        _timeSinceEnter = 0;
    }
	
	public void StartWalking() {
        // StopSameLayer stops only other layer-0 clips such as enter, so idle, damage and spawn
        // layers keep running.
        this.animation.Play(walkName, PlayMode.StopSameLayer);
        this.isWalking = true;
		_prevPosition = this.transform.position;
	}
	
	public void StopWalking() {
		// Transfers the distance walked in the unfinished cycle before freezing, the same way
		// Update does at the end of each cycle.
		float myAmount = rootJoint.transform.position.x - _prevPosition.x;
		_movingStuff.transform.Translate(Vector3.right * myAmount);
		_prevPosition = this.transform.position;

		freezePosition = true;

		// Fades walk to zero weight and cant-move to full weight over 0.4 s; movingBlocked then
		// lets Update hand over to idle.
		animation.Blend(walkName, 0.0f, 0.4f);
		animation.Blend(blockMovingName, 1.0f, 0.4f);
		movingBlocked = true;
	}
	
	public void SpawnLeft() {
		animation.Play(spawnLeftName);
	}
	
	public void SpawnRight() {
		animation.Play(spawnRightName);
	}
	
	/// <summary>
	/// Each call counts as one gear: the first call only sets oneGearDestroyed, and any later call
	/// marks both as destroyed, whichever side was passed.
	/// </summary>
	public void DestroyGear(bool isLeftGear) {

		string anim;

		//play appropriate falling animation
		if(isLeftGear) {
			anim = leftGearDestroyName;

			//nuke left rocket
			_leftRocket.Smoke.emit = false;
			RockEmitter rocketRocks = _leftRocket.transform.parent.GetComponentInChildren<RockEmitter>();
			if(rocketRocks)
				rocketRocks.StopSpawning(_legCrashAnimationLength);

		} else {
			anim = rightGearDestroyName;

			_rightRocket.Smoke.emit = false;
			RockEmitter rocketRocks = _rightRocket.transform.parent.GetComponentInChildren<RockEmitter>();
			if(rocketRocks)
				rocketRocks.StopSpawning(_legCrashAnimationLength);
		}

		//if this is the second gear
        if (oneGearDestroyed)
        {
	        // The second gear's clip is made additive, so it adds onto the first gear's pose
	        // instead of blending over it.
	        animation[anim].blendMode = AnimationBlendMode.Additive;
	        bothGearsDestroyed = true;
        }                
		else
		{
			this.oneGearDestroyed = true;
		}

		animation.Blend(anim, 1.0f, 1.0f);
		
	}
	
	public void OpenHatch() {
        // StopAll ends the walk, cant-move and gear clips while the wrecked idle fades in; the
        // hatch clip on layer 6 then plays on top.
        this.animation.CrossFade(idleWreckedName, 0.5f, PlayMode.StopAll);
        this.animation.Play(hatchOpenName);
        Globals.PlaySound(GnomadSound.W_HATCH, Globals.GetMenuAudioSource(), false);
	}
	
	public void HideFrontLeg() {
		_scaleLegBoneToZero = true;
	}
	
	public void ShowFrontLeg() {
		_scaleLegBoneToZero = false;
	}

	private void Update() {
		if (isWalking) {
			timeSinceJump += Time.deltaTime;
			// Example: with walkTime 1.2 s, once the timer reaches it, a rootJoint at x 5.2 and a
			// _prevPosition.x of 4 shift _movingStuff 1.2 to the right, and the walk restarts.
			if(timeSinceJump >= walkTime) {
				if(!freezePosition) {
					float myAmount = rootJoint.transform.position.x - _prevPosition.x;
					_movingStuff.transform.Translate(Vector3.right * myAmount);
					_prevPosition = this.transform.position;
				}
				timeSinceJump = 0f;
				// Rewind is needed because the ClampForever walk clip would otherwise hold its
				// last frame.
				animation.Rewind(walkName);
				animation.Play(walkName, PlayMode.StopSameLayer);
			}
		}

		if(bothGearsDestroyed) {
			timeSinceBothGearsDestroyed += Time.deltaTime;
			// gearDestroyTime is the right-gear clip's length, used whichever gear fell second.
			// OpenHatch runs once because the flag is cleared right after.
			if(timeSinceBothGearsDestroyed > gearDestroyTime) {
				OpenHatch();
				bothGearsDestroyed = false;
			}
		}

		if(movingBlocked) {
			timeSinceBlockMoving += Time.deltaTime;
			if(timeSinceBlockMoving > blockMovingTime) {
                animation.CrossFade(idleName, 1.0f, PlayMode.StopAll);
				movingBlocked = false;
			}
		}

        if (isEntering)
        {
            _timeSinceEnter += Time.deltaTime;
            // Once the enter clip's length has passed, entering always hands over to walking.
            if (_timeSinceEnter >= enterTime)
            {
                isEntering = false;
                StartWalking();
            }
        }

    }

	private void LateUpdate()  {
		// Runs after animation each frame, so it overrides the root joint's animated x and z and
		// keeps only its height.
		if (freezePosition) {
			var p = new Vector3(0, rootJoint.transform.localPosition.y, 0);
			rootJoint.transform.localPosition = p;
		}

		// Scaling to zero here overrides any scale the animation writes to the bone this frame.
		if(_scaleLegBoneToZero && _frontLegBone) {
			_frontLegBone.transform.localScale = Vector3.zero;
		}
	}
}
