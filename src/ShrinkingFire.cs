/*
 * Over _effectDuration seconds, scales the emitter's velocities and the animator's forces down
 * linearly from their starting values to _finalRatio of them, then stops emission. Each step
 * multiplies the values captured in Start, so the scaling does not compound.
 */
using UnityEngine;

public class ShrinkingFire : MonoBehaviour {

    public float _effectDuration = 30;
    public float _finalRatio = 0.25f;
    private float _durationLeft;

    private ParticleEmitter _emitter;
    private ParticleAnimator _animator;

    private Vector3 _initialWorldVelocity;
    private Vector3 _initialLocalVelocity;
    private Vector3 _initialRndVelocity;
    private Vector3 _initialForce;
    private Vector3 _initialRndForce;

    void Start()
    {
        _emitter = particleEmitter;
        _animator = GetComponent<ParticleAnimator>();

        _durationLeft = _effectDuration;

        _initialWorldVelocity = _emitter.worldVelocity;
        _initialLocalVelocity = _emitter.localVelocity;
        _initialRndVelocity = _emitter.rndVelocity;

        _initialForce = _animator.force;
        _initialRndForce = _animator.rndForce;
    }

	void FixedUpdate () {
        _durationLeft -= Time.deltaTime;

        if (_durationLeft <= 0)
        {
            // Velocities and forces keep the last values set while emission stays off.
            _emitter.emit = false;
        }
        else
        {
            // Example: duration 30, final ratio 0.25 and 15 seconds left give 0.25 + 0.75 * 0.5 =
            // 0.625.
            float ratio = _finalRatio + (1 - _finalRatio) * _durationLeft / _effectDuration;

            _emitter.worldVelocity = _initialWorldVelocity * ratio;
            _emitter.localVelocity = _initialLocalVelocity * ratio;
            _emitter.rndVelocity = _initialRndVelocity * ratio;

            _animator.force = _initialForce * ratio;
            _animator.rndForce = _initialRndForce * ratio;
        }
	}
}
