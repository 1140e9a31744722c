using UnityEngine;

public class PlayerAttack : MonoBehaviour
{
    /// <summary>
    /// Minimum gap in seconds between two enemy bounces, so standing on an enemy for several frames
    /// doesn't deal damage every frame. Also reused as a trigger-volume timing and as a blend time.
    /// </summary>
    const float _minEnemyJumpTime = .1f;
    public int _quickAttackDamage;				// The amount of damage that the player does with a quick attack
    public float _cooldownTimeQuickAttack;		// The cooldown time between quick attacks
    public int _maxNumStrikes;                  // The maximum number of strikes allowed in a combo
    public int _lastStrikeNumber;               // Tracks which strike in the combo we're on
    public float _continueComboStrikeTime;      // The amount of time between strikes before another strike (allow continue combo?)
    public float _stopComboStrikeTime;          // The amount of time between strikes before we force a cooldown
    public bool _allowContinueCombo;            // Are we currently inside the "allow continue combo" window?
    public float _timeBeforeCharging;			// How long we have to hold down the attack button before we start charging up a charge attack
    public float _chargeTime;					// How long we have to charge up a charge attack, before it's fully charged
    public float _cooldownTimeChargeAttack;		// How long the cooldown time is for the charge attack
    public int _minChargeDamage;				// The amount of damage the charge attack does at its lowest setting (when it starts charging)
    public int _maxChargeDamage;				// The amount of damage the charge attack does at its strongest (when it's fully charged)
    public int _minChargeForce;                 // The min enemy force when the player charge attacks an enemy
    public int _maxChargeForce;                 // The max enemy force when the player charge attacks an enemy
    public float _enemyForceMultiplier;			// Amount to multiply enemy force
    public int _chargeBarWidth;					// The width of the charge bar when it's displayed
    public int _chargeBarHeight;				// The height of the charge bar when it's displayed
    private AttackTriggerVolume _attackVolume;	// A trigger volume that encompasses the area that can be attacked by the player

    public CenterMarker _playerCenter;

    //  GROUND POUND ATTACK
    public bool _inAirAttackStarted;
    public float _inAirSpeedOnAttack;			// Amount to multiple speed by when we're in the air and pressing down to attack
    public float _inAirTimeBeforeGroundPound;	// How long the player needs to be in the air before a ground pound is activated (when pressing down to attack)
    public float _groundPoundSpeedMultiplier;	// The amount to increase falling speed by when ground pounding
    public int _groundPoundDamage;              // The amount of damage ground pound inflicts
    public bool _isGroundPoundUpgraded;         // Whether we have the ground pond upgrade (AoE)
    public float _cooldownTimeGroundPound;      // The amount of time before you can use ground pound again
    public int _jumpOnEnemyDamageTaken;         // The amount of damage we take when jumping on monsters
    public int _jumpOnEnemyDamageDealt;         // The amount of damage we deal when jumping on monsters
    public float _jumpOnEnemyNewJumpHeight;     // The amount of force we get from bounding off monsters

    // UPGRADED GROUND POUND
    public float _gpBaseAttackDist;             // The amount of distance the unupgraded gp does
    public float _gpUpgrFullDamageRadius;       // The radius from the player that players receive FULL DAMAGE from our upgraded gp
    public float _gpUpgrMinDamageRadius;        // The maximum radius players get damaged by our upgraded gp
    public int _gpUpgrMaxDamage;                // The max amount of damage our upgraded gp can inflict
    public int _gpUpgrMinDamage;                // The minimum amount of damage our upgraded gp can inflict
    public GameObject _gpUpgrExplosionEffect;   // The explosion particle effect for our upgraded gp

    // CHARACTER BOOST
    public float _attackBoostVelocity;			// The amount added to the player's velocity when she attacks while moving
    public float _attackBoostDuration;			// The amount of time the velocity is added for when the player attacks

    // Kill Toggles
    public bool _chargeAttackKillsEnemies;
    public bool _quickAttackKillsEnemies;
    public bool _groundPoundKillsEnemies;
    public bool _jumpingKillsEnemies;

    public Vector3 blockAttackMovementVector;

    private enum AttackState { IDLE, NOT_YET_CHARGING, CHARGING, CHARGED, GROUND_POUND, IN_COMBO };

    private float _timePressed;					// Keeps track of how long the player is holding down the attack button (to determine whether to do a charged attack)
    private bool _isPressingAttack;		        // Is the player currently pressing the attack button?
    private bool _isAttackQueued;			    // Has the player attacked while we were on cooldown?
    private bool _isOnCooldown;			        // Is the attack currently on cooldown?
    private AttackState _chargeState;

    public float _timeSinceLastPress;
    private float _cooldownTime;				// How long the cooldown will last for (it's continually processed)
    private ChargeBar _chargeBar;
    private PlayerMovement _movement;
    private PlayerControls _controls;
    private Mover _mover;
    private PlayerAnimations _animations;
    private AudioSource _audioSource;
    private int _playerNumber;                  // The player this script belongs to
    private float _lastEnemyJumpTime;
    private float _meleeDamageScale = 1.0f;

    /// <summary>
    /// Casts a ray and returns the component of type T whose object is closest to this player, or
    /// null if no hit carries one. Distance is measured from this transform, not from
    /// startLocation, so with several hits the nearest to the player wins.
    /// </summary>
    private T NearestAttackable<T>(Vector3 startLocation, Vector3 direction, float distanceToSearch) where T : Component
    {
        T result = null;
        T hitAttackable;
        float nearestAttackableDistance = float.MaxValue;
        var hits = Physics.RaycastAll(startLocation, direction, distanceToSearch);
        foreach (var hit in hits)
        {
            hitAttackable = hit.collider.gameObject.GetComponent<T>();
            if (hitAttackable != null)
            {
                float distance = Vector3.Magnitude(transform.position - hitAttackable.transform.position);
                if (distance < nearestAttackableDistance)
                {
                    nearestAttackableDistance = distance;
                    result = hitAttackable;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Reports ground pound as ACTIVE before anything else, so holding the button during a pound
    /// still reads as ACTIVE rather than CHARGING.
    /// </summary>
    public ActionManager.ActionState ActionState
    {
        get
        {
            if (_chargeState == AttackState.GROUND_POUND)
                return ActionManager.ActionState.ACTIVE;
            if (_isPressingAttack)
                return ActionManager.ActionState.CHARGING;
            return ActionManager.ActionState.IDLE;
        }
    }

    public bool IsCharging
    {
        get { return _chargeState == AttackState.CHARGING || _chargeState == AttackState.CHARGED; }
    }

    public bool IsChargeAttacking
    {
        get { return _attackVolume.IsActive && _attackVolume.IsChargeAttack; }
    }

    public bool IsAttacking
    {
        get
        {
            return _attackVolume.IsActive;
        }
    }

    /// <summary>
    /// AttackTriggerVolume must exist in a child and PlayerControls on the parent, or the lines
    /// below throw.
    /// </summary>
    void Start()
    {
        _chargeBar = gameObject.AddComponent<ChargeBar>();
        _chargeBar.transform.parent = gameObject.transform;
        _chargeBar.setBarDimensions(_chargeBarWidth, _chargeBarHeight);

        _movement = GetComponent<PlayerMovement>();
        _controls = transform.parent.GetComponent<PlayerControls>();
        _mover = GetComponent<Mover>();
        _animations = GetComponent<PlayerAnimations>();
        _audioSource = GetComponent<AudioSource>();

        _attackVolume = GetComponentInChildren<AttackTriggerVolume>();
        _attackVolume.SetPlayerAttack(this);

        _playerNumber = transform.parent.GetComponent<PlayerControls>()._playerNumber;
        // Normalized once here so it can be used as a direction; a zero vector stays zero.
        blockAttackMovementVector.Normalize();
    }

	/// <summary>
	/// Order matters: the cooldown is cleared before the queued attack is checked, so a queued
	/// press fires on the same frame the cooldown ends. Charge state is advanced last so it sees
	/// this frame's landing.
	/// </summary>
	void Update()
    {
        CheckJumpingOnEnemy();

		// Increase the time since the player last attacked
        _timeSinceLastPress += Time.deltaTime;

        UpdateAllowContinueCombo();

		// If the cooldown has finished, stop worrying about it (so the player can attack again)
        if (_timeSinceLastPress >= _cooldownTime && _isOnCooldown)
        {
            _lastStrikeNumber = 0;
            _isOnCooldown = false;
        }
		
		// If the player tried attacking during the cooldown time, do the attack now (the cooldown time has obviously finished)
		if (!_isOnCooldown && _isAttackQueued)
		{
			_isAttackQueued = false;
			StartAttack();
		}

        // Landing ends an in-air attack; only a ground pound in progress resolves its impact here.
        if (_inAirAttackStarted && _movement.IsGrounded)
        {
            _inAirAttackStarted = false;
            if (_chargeState == AttackState.GROUND_POUND)
                FinishGroundPound();
        }
		
		UpdateChargeState();
	}
	
	private void UpdateIsOnCooldown()
	{
		_isOnCooldown = IsAttacking;
	}

    /// <summary>
    /// The bounce damages the enemy, applies the bounce damage to the player through the controls,
    /// then zeroes velocity before jumping so the bounce height is the same whatever the fall
    /// speed. Gyrocopter enemies never trigger a bounce.
    /// </summary>
    private void CheckJumpingOnEnemy()
    {
        Enemy seenEnemy = _movement.IsOnAnEnemy();
        if (seenEnemy && seenEnemy.GetComponent<Gyrocopter>() == null && seenEnemy != null && Time.time - _lastEnemyJumpTime > _minEnemyJumpTime)
        {
            seenEnemy.TakeDamageFromPlayer(_jumpOnEnemyDamageDealt, gameObject, _jumpingKillsEnemies, true, null);
            _controls.MonsterAttack(_jumpOnEnemyDamageTaken, Vector3.down, seenEnemy);
            rigidbody.velocity = Vector3.zero;
            GetComponent<Mover>().StartJumping(true, false);
            _lastEnemyJumpTime = Time.time;
        }
    }

    /// <summary>
    /// Inside the continue window, the window stays open only while the first melee animation
    /// plays; once it stops, the combo count resets. Outside the window the flag is left unchanged.
    /// </summary>
    private void UpdateAllowContinueCombo()
    {
        if (_timeSinceLastPress <= _continueComboStrikeTime)
        {
            if (_animations.IsAnimationPlaying(PlayerAnimations._melee1AttackAnimationName))
            {
                _allowContinueCombo = true;
            }
            else if (_allowContinueCombo)
            {
                _allowContinueCombo = false;
                _lastStrikeNumber = 0; //Reset Combo
            }
        }
    }

    /// <summary>
    /// Runs only while the button is held. Nothing accumulates once charged, during a ground pound
    /// or combo, or when the player has no chargeability stat.
    /// </summary>
    private void UpdateChargeState()
    {
        if (!_isPressingAttack)
            return;
        if (_chargeState == AttackState.CHARGED || _chargeState == AttackState.GROUND_POUND || _chargeState == AttackState.IN_COMBO ||
            Globals.GetStats(Stats.chargeability, GetPlayerNumber()) == 0)
            return;

        _timePressed += Time.deltaTime;
        if (_chargeState == AttackState.NOT_YET_CHARGING)
        {
            // In the air, holding past the threshold turns the attack into a ground pound, but
            // only with the smashability stat.
            if (_inAirAttackStarted && 
                _timePressed > _inAirTimeBeforeGroundPound &&
                Globals.GetStats(Stats.smashability, _playerNumber) != 0)
            {
                StartGroundPound();
            }
            else if (!_inAirAttackStarted && _timePressed > _timeBeforeCharging && _lastStrikeNumber == 1)
            {
                _mover.Stop();
                _chargeState = AttackState.CHARGING;
                _animations.PlayAnimationInstantly(PlayerAnimations._meleeChargeUpBridgeAnimationName);
                _animations.QueueAnimation(PlayerAnimations._meleeChargeUpLoopAnimationName);
                _chargeBar.StartCharging();
                Globals.PlaySound(GnomadSound.PL_CHARGEUP, _audioSource, false);
            }
        }
        else if (_chargeState == AttackState.CHARGING)
        {
            // Goes from 0 at the start of charging to 1 when full, e.g. hold 1.5 s with 0.5 s
            // before charging and 2 s charge time gives 0.5.
            _chargeBar.SetChargeAmount((_timePressed - _timeBeforeCharging) / _chargeTime);
            if (_timePressed >= _timeBeforeCharging + _chargeTime)
                _chargeState = AttackState.CHARGED;
        }
    }

    /// <summary>
    /// Also resets the combo and puts the quick-attack cooldown in place, so a cancelled attack
    /// can't be chained straight into another.
    /// </summary>
    public void StopAttack()
    {
        //Gnomad Deactivate the trigger volume
        _attackVolume.Deactivate();
        _mover.StopBoost();
        StartCooldown(_cooldownTimeQuickAttack);
        this.SetLastStrike(0);

        //Stop the animation for the cancelled attack, if it's playing
        if (_animations.IsAnimationPlaying(PlayerAnimations._meleeChargeSwingAnimationName))
        {
            _animations.BlendAnimation(PlayerAnimations._meleeChargeSwingAnimationName, 0, 0.4f);
        }
        else if (_animations.IsAnimationPlaying(PlayerAnimations._melee1AttackAnimationName))
        {
            _animations.BlendAnimation(PlayerAnimations._melee1AttackAnimationName, 0, 0.2f);
        }
        else if (_animations.IsAnimationPlaying(PlayerAnimations._melee2AttackAnimationName))
        {
            _animations.BlendAnimation(PlayerAnimations._melee2AttackAnimationName, 0, 0.2f);
        }

        Globals.StopSound(_audioSource);
    }
	
	/// <summary>
	/// Without chargeability the press is released at once, so every press becomes an instant quick
	/// attack.
	/// </summary>
	public void AttackPressed()
	{
		if (!CanAttack())
			return;

        StartAttack();
        if (Globals.GetStats(Stats.chargeability, GetPlayerNumber()) == 0)
        {
            AttackReleased();
        }

	}

    private void StartAttack()
    {
        _isPressingAttack = true;
        _timePressed = 0;
        _chargeState = AttackState.NOT_YET_CHARGING;

        // Both branches count the strike. Only the first strike of a chargeable attack goes on to
        // set up the charge intro and float; later combo strikes return early.
        if (_lastStrikeNumber == 0 && Globals.GetStats(Stats.chargeability, GetPlayerNumber()) != 0)
        {
            _lastStrikeNumber++;
            _animations.BlendAnimation(PlayerAnimations._meleeChargeUpIntroAnimationName, 1, 0.2f);
        }
        else
        {
            _lastStrikeNumber++;
            return;
        }

        if (!_movement.IsGrounded)
        {
            _mover.StartFloatAttack();
            _inAirAttackStarted = true;
        }
        else
        {
			_animations.BlendAnimation(PlayerAnimations._meleeChargeUpIntroAnimationName, 1, 0.2f);
        }
    }
    
    public void AttackReleased()
    {
        _mover.StopFloatAttack(false);
        _isPressingAttack = false;
        _isAttackQueued = false;
        // IDLE means the press was never accepted, e.g. it was queued, so there is nothing to
        // release; a ground pound under way is finished on landing.
        if (_chargeState == AttackState.IDLE || _chargeState == AttackState.GROUND_POUND)
			return;
		
        if (_chargeState == AttackState.NOT_YET_CHARGING)
        {
            DoQuickAttack();
        }
        else if (_chargeState == AttackState.CHARGING || _chargeState == AttackState.CHARGED)
        {
            DoChargeAttack();
        }
        if (_animations.IsAnimationPlaying(PlayerAnimations._meleeChargeUpIntroAnimationName))
        {
            _animations.BlendAnimation(PlayerAnimations._meleeChargeUpIntroAnimationName, 0, _minEnemyJumpTime);
        }
        _chargeState = AttackState.IDLE;
    }

	/// <summary>
	/// A refused press during cooldown or past the combo limit is queued and replayed by Update
	/// once the cooldown ends. Refusals for being airborne without meleeinairability are not
	/// queued.
	/// </summary>
	private bool CanAttack()
	{
		//If we're on cooldown, and not allowed to continue a combo, set attack queued (so the player does the attack later when the cooldown finishes)
		if (_isOnCooldown && !_allowContinueCombo)
		{
			_isAttackQueued = true;
			return false;
		}
		// Without comboability the limit is one strike, so any second press is queued.
		int maxStrikes = Globals.GetStats(Stats.comboability, _playerNumber) != 0 ? _maxNumStrikes : 1;
		
		// If we were trying to do a combo
		// But we've maxed out the number of strikes in the combo, or we're outside the time window for continuing a combo:
		// Set attack queued (so when the cooldown is done we do the original attack)
		if (_lastStrikeNumber > 0 && (!_allowContinueCombo || _lastStrikeNumber >= maxStrikes))
		{
			_isAttackQueued = true;
			return false;
		}

        if (!_movement.IsGrounded && Globals.GetStats(Stats.meleeinairability, _playerNumber) == 0)
        {
            return false;
        }

		return true;
	}
	
	public void StartCooldown(float cooldownTime)
    {
        _isOnCooldown = true;
        _cooldownTime = cooldownTime;
        _timeSinceLastPress = 0;
    }

    /// <summary>
    /// Only strikes 1 and 2 have animations; later strikes, allowed when _maxNumStrikes is above 2,
    /// still deal damage without a new animation.
    /// </summary>
    private void DoQuickAttack()
    {
        if (_lastStrikeNumber == 1)
        {
            _animations.PlayAnimationInstantly(PlayerAnimations._melee1AttackAnimationName);
        }
        else if (_lastStrikeNumber == 2)
        {
            _animations.QueueAnimation(PlayerAnimations._melee2AttackAnimationName);
        }

        _mover.BoostIfMoving(_attackBoostVelocity, _attackBoostDuration);
		
        _attackVolume.Activate((int) (_quickAttackDamage * _meleeDamageScale), 0, false, _quickAttackKillsEnemies, _minEnemyJumpTime, 0.25f) ;
        StartCooldown(_cooldownTimeQuickAttack);
        Globals.PlaySound(GnomadSound.PL_QUICKATTACK, _audioSource, false);
    }

    private void DoChargeAttack()
    {
        _animations.CrossFadeAnimation(PlayerAnimations._meleeChargeSwingAnimationName, .2f);
        _chargeBar.StopCharging();

        // Charged attacks always hold past _timeBeforeCharging, so this is at least 0. Mathf.Lerp
        // clamps, so holding past full charge gives no more than the maximum.
        float chargePercent = (_timePressed - _timeBeforeCharging) / _chargeTime;

        // The damage scale is applied to both ends before rounding, e.g. 10 and 30 at scale 1.5
        // and 50% charge gives round(30) = 30.
        int finalChargeAmount = (int)Mathf.Round(Mathf.Lerp(_minChargeDamage*_meleeDamageScale, _maxChargeDamage*_meleeDamageScale, chargePercent));
        float finalChargeForce = Mathf.Lerp(_minChargeForce, _maxChargeForce, chargePercent);

        _attackVolume.Activate(finalChargeAmount, finalChargeForce, true, _chargeAttackKillsEnemies, .2f, .4f);
        StartCooldown(_cooldownTimeChargeAttack);
        SetLastStrike(0);
    }

    /// <summary>
    /// Being hit while charging cancels the charge and puts the quick-attack cooldown in place. The
    /// hit animation is skipped while an attack volume is active, so a swing isn't interrupted
    /// visually.
    /// </summary>
    void HasBeenAttacked()
    {
        // If they're charging, and hit, stop charging
        if (_isPressingAttack && IsCharging)
        {
            _isPressingAttack = false;
            _chargeState = AttackState.NOT_YET_CHARGING;
            StopAttack();
            StartCooldown(_cooldownTimeQuickAttack);

            _animations.PlayAnimationInstantly(PlayerAnimations._getHitAnimationName);
            _chargeBar.StopCharging();
        }
        if (!_attackVolume.IsActive)
            _animations.PlayAnimation(PlayerAnimations._getHitAnimationName);
    }

    /// <summary>
    /// The cooldown starts at the dive so no other attack begins mid-fall. The button counts as
    /// released so charge state stops advancing.
    /// </summary>
    private void StartGroundPound()
    {
        _isPressingAttack = false;
        StartCooldown(_cooldownTimeGroundPound);

        _chargeState = AttackState.GROUND_POUND;
        _mover.StopFloatAttack(false);
        _mover.Dive();
        _animations.PlayAnimation(PlayerAnimations._groundPoundStartAnimationName);
    }

    /// <summary>
    /// With the AoE upgrade, damage falls off between the two radii around the player; otherwise
    /// one enemy is hit, first checking below the player, then in front. Burning applies only with
    /// the firemeleeability stat.
    /// </summary>
    private void FinishGroundPound() 
    {
        // Increment Attack Count
        SendMessageUpwards("IncrementPlayerStat", Stats.pgsmelees);

        _animations.PlayAnimationInstantly(PlayerAnimations._groundPoundEndAnimationName);
        Globals.PlaySound(GnomadSound.PL_HIT, _audioSource, false);
        _chargeState = AttackState.IDLE;

        //Gnomad Ground Pound Upgrade: AoE Damage
        Vector3 forwardVector = _movement.GetForwardVector();
        bool burnsEnemies;
        if (Globals.GetStats(Stats.firemeleeability, _playerNumber) == 0) {
            burnsEnemies = false;
        } else {
            burnsEnemies = true;
        }

        if (Globals.GetStats(Stats.aoesmashability, _playerNumber) != 0) 
        {
            Globals.CreateEffect(_gpUpgrExplosionEffect, transform.position);
            Gnomath.AOEDamage<Enemy>(gameObject, null, gameObject.transform.position, _gpUpgrFullDamageRadius, _gpUpgrMinDamageRadius, _gpUpgrMinDamage, _gpUpgrMaxDamage, _groundPoundKillsEnemies, burnsEnemies);
        }
        else
        {
            // Now killing enemies, either in front of player or below the player
            Enemy nearestEnemy = NearestAttackable<Enemy>(_playerCenter.transform.position, Vector3.down, _gpBaseAttackDist);
            if (!nearestEnemy)
            {
                nearestEnemy = NearestAttackable<Enemy>(_playerCenter.transform.position, forwardVector, _gpBaseAttackDist);
            }
            if (nearestEnemy)
            {
                nearestEnemy.TakeDamageFromPlayer(_groundPoundDamage, gameObject, _groundPoundKillsEnemies, true, null);

                if (burnsEnemies)
                {
                    Globals.BurnEnemy(nearestEnemy.gameObject, gameObject, null);
                }
            }
        }
        // The cooldown restarts at impact, so the ground pound's cooldown counts from landing, not
        // from the dive.
        StartCooldown(_cooldownTimeGroundPound);
    }

    public int GetPlayerNumber()
    {
        return _playerNumber;
    }
    
    /// <summary>
    /// True while the button is held or a press is waiting for the cooldown to end.
    /// </summary>
    public bool AttackHasBeenPressed()
    {
        return _isPressingAttack || _isAttackQueued;
    }

    public void SetLastStrike(int newLastStrike)
    {
        _lastStrikeNumber = newLastStrike;
    }

    /// <summary>
    /// Applied to quick and charge damage only; ground pound and bounce damage are not scaled.
    /// </summary>
    public void SetMeleeDamageScale(float newScale)
    {
        _meleeDamageScale = newScale;
    }
}
