/*
 * Sets the layers and wrap modes of the gyrocopter's animation clips, which Gyrocopter then plays
 * by name. Higher layers override lower ones, so stun, get_hit and dead on layer 3 win over the
 * mouth and lean clips, and idle_additive adds on top.
 */
using UnityEngine;

public class GyrocopterAnimations : MonoBehaviour
{
	
	private Animation _animation;

	void Start () {

		_animation = this.GetComponentInChildren<Animation>();

		_animation.Stop();

		int layer = 0;
		var idleAnim = _animation["idle"];
		idleAnim.layer = layer;
		idleAnim.blendMode = AnimationBlendMode.Blend;
		idleAnim.wrapMode = WrapMode.Loop;
		// A random starting phase keeps several copters from bobbing in step.
		_animation["idle"].normalizedTime = Random.Range(0f, 1f);

		layer = 1;
		var leanForwardAnim = _animation["lean_forward"];
		leanForwardAnim.layer = layer;
		leanForwardAnim.wrapMode = WrapMode.Once;
		var leanBackAnim = _animation["lean_backward"];
		leanBackAnim.layer = layer;
		leanBackAnim.wrapMode = WrapMode.Once;

		layer = 2;
		var mouthOpenAnim = _animation["mouth_open"];
		mouthOpenAnim.layer = layer;
		// Holds the open pose until mouth_close is played.
		mouthOpenAnim.wrapMode = WrapMode.ClampForever;
		var mouthCloseAnim = _animation["mouth_close"];
		mouthCloseAnim.layer = layer;
		mouthCloseAnim.wrapMode = WrapMode.Once;

		layer = 3;
		var stunAnim = _animation["stun"];
		stunAnim.layer = layer;
		stunAnim.wrapMode = WrapMode.Loop;
		var deadAnim = _animation["dead"];
		deadAnim.layer = layer;
		deadAnim.wrapMode = WrapMode.Loop;
		var getHit = _animation["get_hit"];
		getHit.layer = layer;
		getHit.wrapMode = WrapMode.Once;

		layer = 4;
		var idleAdditive = _animation["idle_additive"];
		idleAdditive.layer = layer;
		idleAdditive.blendMode = AnimationBlendMode.Additive;
		idleAdditive.wrapMode = WrapMode.Loop;

		_animation.Play("idle");

	}
}
