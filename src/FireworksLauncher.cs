/*
 * Fires fireworks from random points inside this object's rendered bounds, either as shells that
 * fly and then burst or, in insta mode, as bursts placed straight at the point where a shell would
 * end. StartLaunching or LaunchForDuration fires one at once and arms Update. Update then fires
 * again each time the random delay picked by the last Launch has passed, until StopLaunching is
 * called or the duration runs out. Launch hands velocity, lifetime and gravity to each
 * FireworksShell.
 */
using UnityEngine;

public class FireworksLauncher : MonoBehaviour {

    public float _minDelay = 0.25f;
    public float _maxDelay = 1f;
    public float _minLifetime = 1.5f;
    public float _maxLifetime = 2f;
    public float _gravity = 3;
    public float _minUpVelocity = 6;
    public float _maxUpVelocity = 8;
    public float _maxAngleFromVertical = 15;

    private bool _isLaunching;

    private bool _launchForDuration;
    private float _duration;

    private float _timeSinceLastLaunch;
    private float _curDelay;

    private bool _instaLaunch;

    /// <summary>
    /// Shared by every launcher; Awake loads each prefab only while it is still null.
    /// </summary>
    static GameObject _fireworksPrefab;
    static GameObject _fireworksParticlesPrefab;

    private Vector3 _extents;

    private float _tanMaxAngle;

	// Use this for initialization
	void Awake () {
	    if (_fireworksPrefab == null)
        {
            _fireworksPrefab = Resources.Load("Effects/Fireworks/FireworksShell", typeof(GameObject)) as GameObject;
        }

        if (_fireworksParticlesPrefab == null)
        {
            _fireworksParticlesPrefab = Resources.Load("Effects/Fireworks/FireworksParticles", typeof(GameObject)) as GameObject;
        }
	}

    void Start()
    {
        _extents = renderer.bounds.extents;

        // Tangent of the cone half-angle; 15 degrees gives about 0.268, which Launch uses to cap
        // horizontal speed.
        _tanMaxAngle = Mathf.Tan(_maxAngleFromVertical * Mathf.Deg2Rad);
    }
	
	// Update is called once per frame
	void Update () {
        if (_isLaunching)
        {
            _timeSinceLastLaunch += Time.deltaTime;

            if (_launchForDuration)
            {
                _duration -= Time.deltaTime;
                if (_duration <= 0)
                {
                    StopLaunching();
                    // Returns so no firework is launched on the frame the duration ends.
                    return;
                }
            }

            if (_timeSinceLastLaunch > _curDelay)
            {
                Launch();
            }
        }
	}

    public void StartLaunching( bool instaLaunch )
    {
        _isLaunching = true;
        _instaLaunch = instaLaunch;
        Launch();
    }

    public void StopLaunching()
    {
        _isLaunching = false;
        _launchForDuration = false;
    }

    public void LaunchForDuration(float seconds, bool instaLaunch)
    {
        _duration = seconds;
        _launchForDuration = true;
        _isLaunching = true;

        _instaLaunch = instaLaunch;
        Launch();
    }

    public void Launch()
    {
        GameObject fw = null;
        if (_instaLaunch)
        {
            fw = Instantiate(_fireworksParticlesPrefab, transform.position, Quaternion.identity) as GameObject;
        }
        else
        {
            fw = Instantiate(_fireworksPrefab, transform.position, Quaternion.identity) as GameObject;
        }
        
        fw.transform.parent = transform;

        Vector3 rndPos = Vector3.zero;
        rndPos.x = Random.Range(-_extents.x, _extents.x);
        rndPos.y = Random.Range(-_extents.y, _extents.y);

        fw.transform.Translate(rndPos);

        // Compute a random velocity
        float vu = Random.Range(_minUpVelocity, _maxUpVelocity);
        // Horizontal speed is at most vu times the tangent, so the launch stays inside the cone: a
        // vu of 7 allows at most about 1.88 sideways.
        Vector2 h = Random.insideUnitCircle * vu * _tanMaxAngle;
        Vector3 velocity = new Vector3( h.x, vu, h.y );

        // Compute a random lifetime
        float lifetime = Random.Range(_minLifetime, _maxLifetime);

        if (_instaLaunch) 
        {
            rndPos = Vector3.zero;
            rndPos.x = velocity.x * lifetime;
            // Ballistic end point after lifetime seconds, v*t - g*t*t/2: vu 7, lifetime 2 and
            // gravity 3 give 14 - 6 = 8 units up, where a shell with the same values would
            // explode.
            rndPos.y = velocity.y * lifetime + 0.5f * -_gravity * lifetime * lifetime;
            rndPos.z = velocity.z * lifetime;

            fw.transform.Translate(rndPos);
        }
        else 
        {
            FireworksShell shell = fw.GetComponent<FireworksShell>();

            // Set right after Instantiate, before the shell's Start copies _lifetime into its
            // countdown.
            shell._gravity = _gravity;
            shell._lifetime = lifetime;
            shell._velocity = velocity;
        }

        _timeSinceLastLaunch = 0;
        // The next launch waits for this newly drawn delay, counted from zero.
        _curDelay = Random.Range(_minDelay, _maxDelay);
    }
}
