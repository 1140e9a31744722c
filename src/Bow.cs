/*
 * Runs a charge-and-release dynamite launcher ability. ButtonPressed starts a charge, subject to
 * the cooldown and, in the air, to an ability stat. After _timeBeforeCharging, Update marks the
 * shot charged, ramps the launch speed and draws the predicted arc. SetAngleToVector steers the
 * aim. ButtonReleased spawns one to three dynamite configured from the player's stats and tracks
 * them in _movingDynamite. FixedUpdate moves dynamite that has become a mine into _mines and
 * destroys the oldest mines beyond the per-player cap. removeDynamiteFromLists and ClearDynamite
 * keep those two lists in step with destroyed dynamite.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bow : PersistentAbility
{

    public float _spawnDistance = 2f;
    public float _cooldown = 1.5f, _timeBeforeCharging = 0.3f;
    public float _maxChargeTime = 2f;
    /// <summary>
    /// Scales _maxChargeTime through SetMaxChargeTime. A value of 0.5 halves the time needed to
    /// reach full speed.
    /// </summary>
    float _maxChargeTimeMultiplier = 1.0f;
    public int _spreadAngle = 5;
    public float _defaultAngle = 10f;
    public float _minAmmoSpeed = 14f;
    public float _maxAmmoSpeed = 22f;
    public float parabolaDrawDistance = 8f;
    int numParabolaVertices = 20;
    public Dynamite _ammoPrefab;
    public Transform _startLocation;
    public Material _bowChargeMaterial;
    public float _chargeBowSwitchDirDeadZone = 0.3f;
    /// <summary>
    /// The most mines this bow keeps alive. FixedUpdate destroys the oldest beyond this count.
    /// </summary>
    public int _maxMinesForCurrentPlayer = 5;

    //private
    private Vector3 _fireOffset;
    private float _fireAngle;
    private Quaternion _fireAngleQuat;
    private LineRenderer _parabolaRenderer;
    private PlayerMovement _movement;
    private Mover _mover;
    private int _playerNumber;
    bool _inAirShotStarted = false;
    /// <summary>
    /// Time.time at the last accepted press. It is the reference for both the charge delay and the
    /// speed ramp.
    /// </summary>
    float _buttonPressTime;
    /// <summary>
    /// Time.time of the last actual shot, which drives the cooldown.
    /// </summary>
    float _fireTime;
    bool _charged;
    /// <summary>
    /// Taken from the ammo prefab, so the drawn arc uses the same gravity the dynamite is given.
    /// </summary>
    float _ammoGravity;
    float _currentAmmoSpeed;
    List<Dynamite> _movingDynamite;
    List<Dynamite> _mines;
    AudioSource _audioSource;

    public float MaxChargeTime
    {
        get
        {
            return _maxChargeTime * _maxChargeTimeMultiplier;
        }
    }

    // Use this for initialization
    void Start()
    {
        base.Start();
        _movement = GetComponent<PlayerMovement>();
        _mover = GetComponent<Mover>();
        _audioSource = GetComponent<AudioSource>();
        _playerNumber = transform.parent.GetComponent<PlayerControls>()._playerNumber;

        _ammoGravity = _ammoPrefab._gravity;

        //Parabola renderer
        GameObject parabola = new GameObject();
        parabola.name = "Parabola Renderer";
        parabola.transform.parent = gameObject.transform;
        _parabolaRenderer = parabola.AddComponent<LineRenderer>();
        _parabolaRenderer.material = _bowChargeMaterial;
        Color playerColor = Globals._players[_playerNumber]._color;
        _parabolaRenderer.material.color = new Color(playerColor.r, playerColor.g, playerColor.b, 0.6f);
        _parabolaRenderer.SetWidth(0.2f, 0.05f);
        _parabolaRenderer.SetVertexCount(numParabolaVertices);
        _parabolaRenderer.renderer.enabled = false;
        _parabolaRenderer.renderer.castShadows = false;
        _movingDynamite = new List<Dynamite>();
        _mines = new List<Dynamite>(_maxMinesForCurrentPlayer);
    }

    // Update is called once per frame
    void Update()
    {
        //Needs to charge, but maybe not yet. Small wait time to fire immediately.
        if (_isButtonDown && !_charged && Time.time - _buttonPressTime > _timeBeforeCharging)
        {
            _charged = true;
            Globals.PlaySound(GnomadSound.PL_CHARGEDYNAMITE, _audioSource, false);
            // Facing left mirrors the default angle. With _defaultAngle 10, the aim becomes 170
            // degrees.
            _fireAngle = _movement.IsFacingLeft ? 180 - _defaultAngle : _defaultAngle;
            _currentAmmoSpeed = _minAmmoSpeed;
            CalculateAngles();
        }
        if (_charged)
        {
            if (_currentAmmoSpeed < _maxAmmoSpeed)
            {
                // Speed ramps linearly from the end of the charge delay. With min 14, max 22,
                // delay 0.3 and MaxChargeTime 2, at 1.3 seconds after the press t is 0.5 and the
                // speed is 18. Lerp clamps t at 1, so the speed settles at 22, and the guard then
                // stops recomputing it.
                _currentAmmoSpeed = Mathf.Lerp(_minAmmoSpeed, _maxAmmoSpeed, (Time.time - _buttonPressTime - _timeBeforeCharging) / MaxChargeTime);
            }

            //draw parabola
            DrawParabola();
        }
        if (_inAirShotStarted && _movement.IsGrounded)
        {
            _inAirShotStarted = false;
        }
    }

    void FixedUpdate()
    {
        // Dynamite that has become a mine moves from the moving list to the mine list, where it
        // counts toward the cap.
        for (int i = 0; i < _movingDynamite.Count; i++)
        {
            Dynamite dyn = _movingDynamite[i];
            if (dyn.IsAMine())
            {
                _movingDynamite.RemoveAt(i);
                _mines.Add(dyn);
            }
        }
        // Mines are removed from the front, which holds the oldest. With a cap of 5 and 6 mines,
        // only the first one added is destroyed.
        while (_mines.Count > _maxMinesForCurrentPlayer)
        {
            Dynamite oldestMine = _mines[0];
            _mines.RemoveAt(0);
            oldestMine.destroyObject();
        }
    }

    /// <summary>
    /// Looks only in the list that matches the dynamite's current mine state.
    /// </summary>
    public void removeDynamiteFromLists(Dynamite dynamite)
    {
        if (dynamite.IsAMine())
        {
            _mines.Remove(dynamite);
        }
        else
        {
            _movingDynamite.Remove(dynamite);
        }
    }

    /// <summary>
    /// Destroys all of this bow's dynamite and mines and cancels any charge and arc display.
    /// </summary>
    public void OnZeroHealth()
    {
        ClearDynamite();
        _isButtonDown = false;
        _charged = false;
        _parabolaRenderer.renderer.enabled = false;
    }

    /// <summary>
    /// Plays the hit animation only while the button is held.
    /// </summary>
    void HasBeenAttacked()
    {
        if (_isButtonDown)
        {
            _animations.PlayAnimationInstantly(PlayerAnimations._getHitAnimationName);
        }
    }

    public override void ButtonPressed()
    {
        //Can't charge right after you released one.
        if (Time.time < _fireTime + _cooldown)
        {
            return;
        }
            
        // An airborne charge is allowed only with the rangedinairability stat. It then starts the
        // mover's float, which ButtonReleased stops.
        if (!_movement.IsGrounded)
        {
            if (Globals.GetStats(Stats.rangedinairability, _playerNumber) == 0)
            {
                return;
            }
            _inAirShotStarted = true;
            _mover.StartFloatAttack();
        }
        _isButtonDown = true;
        _buttonPressTime = Time.time;
        _animations.StopAnimation(PlayerAnimations._bowChargeAnimationName);
        _animations.CrossFadeAnimation(PlayerAnimations._bowChargeAnimationName,0.3f);
        Globals.PlaySound(GnomadSound.PL_CHARGEDYNAMITE,_audioSource,true);
        _fireOffset.z = 0;
        _fireAngle = _movement.IsFacingLeft ? 180 - _defaultAngle : _defaultAngle;
        CalculateAngles();
        // Resetting the speed here means a release before the charge delay fires at _minAmmoSpeed.
        _currentAmmoSpeed = _minAmmoSpeed;
        rigidbody.velocity = Vector3.zero;
    }

    /// <summary>
    /// Turns the angle into a unit direction in the XY plane, for example 10 degrees gives about
    /// (0.985, 0.174, 0). The rotation made from it orients each spawned dynamite.
    /// </summary>
    void CalculateAngles()
    {
        _fireOffset.y = Mathf.Sin(_fireAngle * Mathf.Deg2Rad);
        _fireOffset.x = Mathf.Cos(_fireAngle * Mathf.Deg2Rad);
        _fireAngleQuat = Quaternion.LookRotation(_fireOffset);
    }

    public void SetAngleToVector(Vector2 dir)
    {
        // Without the arc ability, input only flips between the two default angles, and only once
        // x passes the dead zone on either side.
        if (Globals.GetStats(Stats.arcability, _playerNumber) == 0)
        {
            if (dir.x < -_chargeBowSwitchDirDeadZone)
            {
                _animations.PlayTurnAnimation(false);
                _fireAngle = 180 - _defaultAngle;
            }
            else if (dir.x > _chargeBowSwitchDirDeadZone)
            {
                _animations.PlayTurnAnimation(true);
                _fireAngle = _defaultAngle;
            }
        }
        else
        {
            // The input's y is negated before Atan2. For example, dir (1, -1) gives 45 degrees.
            // Results between 0 and -90 clamp to 0, and results below -90 clamp to 180, so the aim
            // never points below horizontal.
            _fireAngle = Mathf.Atan2(-dir.y, dir.x) * Mathf.Rad2Deg;
            if (_fireAngle < 0 && _fireAngle >= -90)
            {
                _fireAngle = 0;
            }
            else if (_fireAngle < -90)
            {
                _fireAngle = 180;
            }
        }
        CalculateAngles();
    }

    void DrawParabola()
    {
        if (!_parabolaRenderer.renderer.enabled)
        {
            _parabolaRenderer.renderer.enabled = true;
        }
        // The time step is chosen so that, at the current speed, the straight-line component
        // covers parabolaDrawDistance across the vertices. With 8, 20 and 14 this is about 0.0286
        // seconds, or 0.4 units per step, and the last of 20 vertices sits 7.6 units out.
        float parabolaIncrement = parabolaDrawDistance / numParabolaVertices / _currentAmmoSpeed;
        //Walks along possible positions in parabola and draws them out to screen.
        float t = 0f;
        for (int i = 0; i < numParabolaVertices; i++)
        {
            // Uses the projectile formula: spawn point, plus velocity times t along the aim, minus
            // half gravity times t squared upward.
            Vector3 pos = _startLocation.position + _spawnDistance * _fireOffset + t * _currentAmmoSpeed * _fireOffset
                - 0.5f * _ammoGravity * t * t * Vector3.up;
            _parabolaRenderer.SetPosition(i, pos);
            t += parabolaIncrement;
        }       
    }

    /// <summary>
    /// Destroys the oldest dynamite first in each list until both lists are empty.
    /// </summary>
    public void ClearDynamite()
    {
        while (_movingDynamite.Count > 0)
        {
            Dynamite oldestMovingDynamite = _movingDynamite[0];
            _movingDynamite.RemoveAt(0);
            oldestMovingDynamite.destroyObject();
        }
        _movingDynamite.Clear();
        while (_mines.Count > 0)
        {
            Dynamite oldestMine = _mines[0];
            _mines.RemoveAt(0);
            oldestMine.destroyObject();
        }
        _mines.Clear();
    }

    public override void ButtonReleased()
    {
        _isButtonDown = false;
        _charged = false;
        if (_inAirShotStarted)
        {
            _mover.StopFloatAttack(true);
        }
        // Arc stats are counted only if the arc was shown, meaning the charge delay had passed.
        // Any angle other than the default counts as aimed.
        if (_parabolaRenderer.renderer.enabled)
        {
            SendMessageUpwards("IncrementPlayerStat", Stats.pgprojectilearc);
            if (_fireAngle != _defaultAngle)
            {
                SendMessageUpwards("IncrementPlayerStat", Stats.pgprojectileaim);
            }
            _parabolaRenderer.renderer.enabled = false;
        }

        _animations.PlayAnimation(PlayerAnimations._bowReleaseAnimationName);
        Globals.PlaySound(GnomadSound.PL_RELEASEDYNAMITE, _audioSource, false);
        // The release animation and sound always play, but dynamite spawns only after the
        // cooldown. Because the press check uses < and this one uses >, a press at exactly the
        // cooldown edge can charge without firing.
        if (Time.time > _fireTime + _cooldown)
        {
            //Create up to three dynamite
            int multiAmount = 1;
            // Three dynamite needs both multi stats, and the three-shot stat alone gives one.
            if (Globals.GetStats(Stats.twomultiability, _playerNumber) != 0)
            {
                multiAmount = 2;
                if (Globals.GetStats(Stats.threemultiability, _playerNumber) != 0)
                {
                    multiAmount = 3;
                }
            }

            for (int i = 0; i < multiAmount; i++)
            {
                Vector3 randomVec = Vector3.zero;
                // Each shot gets its own random tilt about x of up to plus or minus _spreadAngle
                // degrees, applied after the aim rotation.
                randomVec.x = _spreadAngle * (2.0f * Random.value - 1);
                Quaternion angleDev = Quaternion.Euler(randomVec);
                Dynamite dyn = Instantiate(_ammoPrefab, _startLocation.position + _spawnDistance * _fireOffset, _fireAngleQuat * angleDev) as Dynamite;
                dyn.SetSpeed(_currentAmmoSpeed);
                dyn.SetShooter(_playerNumber, null);
                dyn.SourceBow = this;
                _movingDynamite.Add(dyn);
                if (Globals.GetStats(Stats.bounceability, _playerNumber) != 0)
                {
                    dyn.SetBounceAbility(true);
                }
                else
                {
                    dyn.SetBounceAbility(false);
                }

                if (Globals.GetStats(Stats.rangedaoeability, _playerNumber) != 0)
                {
                    dyn.SetAOEStatus(true);
                }
                else
                {
                    dyn.SetAOEStatus(false);
                }

                if (Globals.GetStats(Stats.firerangedability, _playerNumber) != 0)
                {
                    dyn.SetFireStatus(true);
                }
                else
                {
                    dyn.SetFireStatus(false);
                }
                Globals.IgnoreCollisionsWithPlayers(dyn.collider);
                SendMessageUpwards("IncrementPlayerStat", Stats.pgprojectiles);
            }
            if (_inAirShotStarted)
            {
                SendMessageUpwards("IncrementPlayerStat", Stats.pgprojectileia);
            }

            if (_animations.IsAnimationPlaying(PlayerAnimations._bowChargeAnimationName))
            {
                _animations.BlendAnimation(PlayerAnimations._bowChargeAnimationName, 0.0f, 0.2f);
            }
            // Only a real shot restarts the cooldown.
            _fireTime = Time.time;
        }
    }

    public bool IsCharged()
    {
        return _charged;
    }

    public bool IsCharging {
        get { return _isButtonDown; }
    }

    public void SetMaxChargeTime(float newScale)
    {
        _maxChargeTimeMultiplier = newScale;
    }
}
