/*
 * Stops any clip, then makes idle loop additively on layer 2, on top of lower layers.
 */
using UnityEngine;

public class TurretPeonAnimations : MonoBehaviour 
{
	// Use this for initialization
	private void Start()
	{
		animation.Stop();

		int priority = 2;

		// idle
		AnimationState idle = animation[ "idle" ];
		idle.layer = priority;
		idle.blendMode = AnimationBlendMode.Additive;
		idle.wrapMode = WrapMode.Loop;
	}
}
