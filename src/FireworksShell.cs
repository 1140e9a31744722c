/*
 * Moves a shell by hand under its own gravity for _lifetime seconds while shortening its trail,
 * then hides and stops it and spawns a particle burst beside it. Five seconds after exploding the
 * shell destroys itself. Its velocity, gravity and lifetime are set by the launcher before Start
 * runs.
 */
using UnityEngine;

/// <summary>
/// Behaves like a shotgun shell, but just for fireworks...
/// </summary>
public class FireworksShell : MonoBehaviour {

    private float _explosionLifetime = 5;

    public Vector3 _velocity;
    public float _gravity;
    public float _lifetime;
    private float _lifetimeRemaining;

    private TrailRenderer _trail;
    private float _originalTrailTime;

    private bool _hasExploded;

    static GameObject _fireworksParticlesPrefab;

	// Use this for initialization
	void Start () {
        _trail = GetComponent<TrailRenderer>();

        _lifetimeRemaining = _lifetime;

        _originalTrailTime = _trail.time;

        _fireworksParticlesPrefab = Resources.Load("Effects/Fireworks/FireworksParticles", typeof(GameObject)) as GameObject;
	}
	
	void FixedUpdate () {
        if (!_hasExploded)
        {
            _lifetimeRemaining -= Time.deltaTime;

            if (_lifetimeRemaining <= 0)
            {
                Explode();
            }
            else
            {
                // Trail length shrinks in step with remaining life: with half the lifetime left,
                // the trail time is half the original.
                _trail.time = _originalTrailTime * (_lifetimeRemaining / _lifetime);

                // Velocity is updated before position, so each step moves with the velocity
                // already bent by gravity.
                _velocity += Vector3.down * _gravity * Time.deltaTime;

                transform.Translate(_velocity * Time.deltaTime);
            }
        }
        else
        {
            _explosionLifetime -= Time.deltaTime;

            if (_explosionLifetime <= 0)
            {
                Destroy(gameObject);
            }
        }
    }

    private void Explode()
    {
        _hasExploded = true;

        renderer.enabled = false;

        _velocity = Vector3.zero;
        _gravity = 0;

        _trail.autodestruct = true;

        GameObject fw = Instantiate(_fireworksParticlesPrefab, transform.position, Quaternion.identity) as GameObject;
        // Parented to the shell's parent rather than the shell, so the burst survives the shell's
        // Destroy.
        fw.transform.parent = transform.parent;
    }
}
