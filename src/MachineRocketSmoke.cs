/*
 * Drives a smoke emitter from its height above _plane. After a 0.2 second delay, emission turns on
 * if _startEnabled is set. Each physics step blends the upward local velocity and the emission
 * rate between their starting values, reached 40 units above the plane, and a final velocity of
 * -16 and emission of 15 near it. At or below 3 units above the plane emission is zero, and
 * particles that sink under the plane are pinned to its height and spread sideways.
 */
using UnityEngine;

public class MachineRocketSmoke : MonoBehaviour {

    public bool _startEnabled = true;

    private ParticleEmitter _smoke;
    public ParticleEmitter Smoke
    {
        get
        {
            return _smoke;
        }
    }

    public GameObject _plane;
    private float _planePosY;

    private float _originalVelY;
    private float _originalEmission;

    private float _delayDuration = 0.2f;

    private float _scaleFactor;
    private float _scalingPosY = 40;
    private float _stopEmitPosY = 3;
    private float _velRange;
    private float _finalVelY = -16;

    private float _emissionRange;
    private float _finalEmission = 15;

	// Use this for initialization
	void Start () {
        _smoke = particleEmitter;
        _originalVelY = _smoke.localVelocity.y;
        _originalEmission = _smoke.maxEmission;

        _smoke.emit = false;

        // Height captured once here for the blend; the particle clamp in Update reads the plane's
        // current height instead.
        _planePosY = _plane.transform.position.y;

        // Equals 1/37, mapping heights of 3 to 40 units above the plane onto 0 to 1.
        _scaleFactor = 1 / (_scalingPosY - _stopEmitPosY);
        _velRange = _originalVelY - _finalVelY;
        _emissionRange = _originalEmission - _finalEmission;
	}
	
	void FixedUpdate () {
        if (_delayDuration > 0)
        {
            _delayDuration -= Time.deltaTime;
            if (_delayDuration <= 0)
            {
                _smoke.emit = _startEnabled;
            }
        }

        // Find delta between plane and smoke...
        float yDiff = _smoke.transform.position.y - _planePosY - _stopEmitPosY;

        // Example: 21.5 units above the plane gives a yDiff of 18.5 and a scale of 0.5, so an
        // original velocity y of 0 becomes -16 + 16 * 0.5 = -8.
        float scale = Mathf.Clamp(yDiff * _scaleFactor, 0, 1);

        // Change velocity linearly from the original to the final velocity
        Vector3 newVel = _smoke.localVelocity;
        newVel.y = _finalVelY + _velRange * scale;
        _smoke.localVelocity = newVel;

        // Change emission linearly from the original to the final emission
        float newEmission = 0;
        if (yDiff > 0)
        {
            newEmission = _finalEmission + _emissionRange * scale;
        }

        _smoke.maxEmission = newEmission;
        _smoke.minEmission = newEmission;
	}

    void Update()
    {
        if (_plane != null)
        {
            Particle[] particles = _smoke.particles;

            float planeY = _plane.transform.position.y;

            for (int i = 0; i < particles.Length; ++i)
            {
                Particle p = particles[i];

                if (p.position.y < planeY)
                {
                    Vector3 newPos = p.position;
                    newPos.y = planeY;

                    p.position = newPos;

                    // The cross product with a random unit vector points at right angles to the
                    // old velocity, with at most 0.3 of its speed; zeroing y keeps the spread flat
                    // along the plane.
                    Vector3 newVel = Vector3.Cross(p.velocity * 0.3f, Random.onUnitSphere);
                    newVel.y = 0;

                    p.velocity = newVel;

                    p.energy *= 0.5f;

                    particles[i] = p;
                }
            }

            _smoke.particles = particles;
        }
    }
}
