/*
 * Runs a melee hit volume that is switched on for a timed window by Activate and switched off by
 * Deactivate or by Update once activationLength passes. Targets touched before the activation's
 * timeout are buffered in _seenWhileInactive and struck once the timeout passes. Later touches are
 * struck at once. Validate lets each target be struck only once per activation, through
 * objectsHit, which Deactivate clears. DoDamageTo applies damage, impact sounds, burning, charge
 * knockback and stat counts, and any block hit ends the attack. SetPlayerAttack must run before
 * any hit or activation, because those paths read _playerAttack and _movement.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackTriggerVolume : MonoBehaviour
{
    PlayerAttack _playerAttack;
    float _timeSinceActivated;
    float _activationLength;
    float _timeout;
    bool _affectsIfDazed;
    bool _isActive;
    bool _isChargeAttack;
    int _damageToDeal;
    float _forceToPush;
    /// <summary>
    /// Holds resolved targets that entered during the inactive or pre-timeout phase. Activate does
    /// not clear it, so entries left from before an activation are struck once that activation's
    /// timeout passes, unless OnTriggerExit removed them first.
    /// </summary>
    List<GameObject> _seenWhileInactive;
    PlayerMovement _movement;
    Mover _mover;
    TrailRenderer _trail;
    float _originalTrailTime;
    /// <summary>
    /// After Deactivate the trail stays visible and shrinks over 0.15 seconds, and is only disabled
    /// when that countdown reaches zero.
    /// </summary>
    float _trailFadeoutTime = 0.15f, _trailFadeoutLeft = 0f;

    /// <summary>
    /// Targets already damaged in the current activation. Validate checks it, and Deactivate
    /// empties it.
    /// </summary>
    List<GameObject> objectsHit;
    
    float _enemyForceMultiplier = 1.0f;
    
    AudioSource _audioSource;

    public float EnemyForceMultiplier
    {
        set { _enemyForceMultiplier = value; }
    }

        
    public bool IsActive
    {
        get { return _isActive; }
    }

    public bool IsChargeAttack
    {
        get { return _isChargeAttack; }
    }


    void Start()
    {
        objectsHit = new List<GameObject>();
        _mover = GetComponent<Mover>();
        _seenWhileInactive = new List<GameObject>();
        // The trail is created as a child of this volume, so it follows the swing. Its starting
        // time is saved so that Activate and the fade can scale from it.
        GameObject trailPrefab = Resources.Load("Effects/MotionTrail", typeof(GameObject)) as GameObject;
        GameObject trail = Instantiate(trailPrefab) as GameObject;
        trail.transform.parent = transform;
        trail.transform.position = transform.position;
        _trail = trail.GetComponent<TrailRenderer>();
        _trail.startWidth = 1.5f;
        _trail.enabled = false;
        _originalTrailTime = _trail.time;
        // This copies the multiplier only if SetPlayerAttack already ran before Start. Otherwise
        // SetPlayerAttack copies it itself.
        if (_playerAttack)
        {
            _enemyForceMultiplier = _playerAttack._enemyForceMultiplier;
        }
    }

    void Update()
    {
        if (_isActive)
        {
            _timeSinceActivated += Time.deltaTime;
            if (_timeSinceActivated >= _activationLength)
            {
                Deactivate();
            }
            // Once the timeout has passed, every buffered target that still exists is struck in
            // one pass. The list is then emptied so none of them is struck twice.
            if (_timeSinceActivated >= _timeout && _seenWhileInactive.Count != 0)
            {
                for (int i = 0; i < _seenWhileInactive.Count; i++)
                {
                    GameObject seenObject = _seenWhileInactive[i];
                    if (seenObject)
                    {
                        DoDamageTo(Validate(seenObject));
                    }
                }
                _seenWhileInactive.Clear();
            }
        }

        if (_trailFadeoutLeft > 0)
        {
            _trailFadeoutLeft -= Time.deltaTime;
            if (_trailFadeoutLeft <= 0)
            {
                _trail.enabled = false;
            }
            else
            {
                // The trail length scales linearly with the time left. For example, with 0.075 of
                // 0.15 seconds left, percent is 0.5 and the trail time is half its original.
                float percent = _trailFadeoutLeft / _trailFadeoutTime;
                _trail.time = _originalTrailTime * percent;
            }
        }
    }

    /// <summary>
    /// Returns at once for null, which is how duplicates and unrecognised objects rejected by
    /// Validate are skipped. Enemy, SpecialHitPoints and Block effects are checked independently,
    /// so one object can receive several of them.
    /// </summary>
    void DoDamageTo(GameObject otherObject)
    {
        if (otherObject == null)
        {
            return;
        }
        Enemy hitEnemy = otherObject.GetComponent<Enemy>();
        if (hitEnemy)
        {
            // For now, only play impact sounds for peons and cannon enemies
            if (otherObject.GetComponent<Peon>())
            {
                Globals.PlaySound(GnomadSound.PL_HIT, _audioSource, false);
            }
            else if (otherObject.GetComponent<CannonEnemy>())
            {
                Globals.PlaySound(GnomadSound.PL_HITCANNON, _audioSource, false);
            }

            if (hitEnemy._canBeDamagedByHammer)
            {
                hitEnemy.TakeDamageFromPlayer(_damageToDeal, _playerAttack.gameObject, _affectsIfDazed, true, null);
            }

            // A hit while the mover is airborne triggers its post-attack float.
            if (_mover && !_mover.IsGrounded)
            {
                _mover.ActivatePostAttackFloat();
            }

            if (Globals.GetStats(Stats.firemeleeability, _playerAttack.GetPlayerNumber()) != 0)
            {
                Globals.BurnEnemy(hitEnemy.gameObject, _playerAttack.gameObject, null);
            }

            if (_isChargeAttack)
            {
                if (otherObject.GetComponent<Peon>())
                {
                    Vector3 vectorFromTrigger = _playerAttack.blockAttackMovementVector;
                    Rigidbody rigidBodyHit = otherObject.GetComponent<Peon>().rigidbody;
                    // The horizontal push is the attack vector's x scaled by the player's forward
                    // x, so it points the way the player faces. z is zeroed to keep the push in
                    // the play plane.
                    Vector3 forceDirection = new Vector3(vectorFromTrigger.x * _movement.GetForwardVector().x, vectorFromTrigger.y, 0);
                    rigidBodyHit.AddForce(forceDirection * _forceToPush * _enemyForceMultiplier);
                }

                SendMessageUpwards("IncrementPlayerStat", Stats.pgcmeleeemyhit);
            }
            else
            {
                SendMessageUpwards("IncrementPlayerStat", Stats.pgqmeleehit);
            }
        }
        SpecialHitPoints special = otherObject.GetComponent<SpecialHitPoints>();
        if (special && !special._dynamiteOnly)
        {
            special.TakeDamage(_damageToDeal);
        }
        Block block = otherObject.GetComponent<Block>();
        if (block)
        {
            if (_isChargeAttack)
            {
                // Sticky is cleared only for the ApplyForce call and set back to true afterwards,
                // whatever it was before.
                block.Sticky = false;
                Vector3 vectorFromTrigger = _playerAttack.blockAttackMovementVector;
                block.ApplyForce(new Vector3(vectorFromTrigger.x * _movement.GetForwardVector().x, vectorFromTrigger.y, 0), _forceToPush);

                block.Sticky = true;
                SendMessageUpwards("IncrementPlayerStat", Stats.pgcmeleeblokhit);
            }
            // Any block hit, charged or not, ends the player's attack.
            _playerAttack.StopAttack();
        }
    }

    void OnTriggerEnter(Collider otherCollider)
    {
        // Until the volume is active and past its timeout, touches are only recorded after being
        // mapped to a target. Unrecognised objects map to null and are not recorded.
        if (!_isActive || _timeSinceActivated < _timeout)
        {
            GameObject obj = getGameObject(otherCollider.gameObject);
            if (obj)
            {
                _seenWhileInactive.Add(obj);
            }
            return;
        }
        DoDamageTo(Validate(otherCollider.gameObject));
      
    }
    void OnTriggerExit(Collider other)
    {
        if (_seenWhileInactive.Contains(other.gameObject))
        {
            _seenWhileInactive.Remove(other.gameObject);
        }
    }
    /// <summary>
    /// Caches the owner's movement and audio components and takes its enemy force multiplier.
    /// DoDamageTo and Activate depend on these.
    /// </summary>
    public void SetPlayerAttack(PlayerAttack playerAttack)
    {
        _playerAttack = playerAttack;
        _movement = playerAttack.gameObject.GetComponent<PlayerMovement>();
        _audioSource = playerAttack.gameObject.GetComponent<AudioSource>();
        _enemyForceMultiplier = playerAttack._enemyForceMultiplier;
    }
    /// <summary>
    /// Returns the resolved target only the first time it is seen in an activation. Later calls
    /// return null, so DoDamageTo ignores them.
    /// </summary>
    GameObject Validate(GameObject obj)
    {
        GameObject gObj = getGameObject(obj);
        if (gObj != null && !objectsHit.Contains(gObj))
        {
            objectsHit.Add(gObj);
            return gObj;
        }
        return null;
    }
    /// <summary>
    /// Maps a touched object to what should take the hit. Non-floor blocks, enemies and
    /// SpecialHitPoints objects map to themselves. A Flesh part maps to its Character. Floor blocks
    /// and anything else map to null.
    /// </summary>
    GameObject getGameObject(GameObject obj)
    {
        Block block = obj.GetComponent<Block>();
        if (block && !block.IsFloor)
        {
            return obj;
        }
        Flesh flesh = obj.GetComponent<Flesh>();
        if (flesh)
        {
            return flesh.Character;
        }
        if (obj.GetComponent<Enemy>() || obj.GetComponent<SpecialHitPoints>())
        {
            return obj;
        }
        return null;
    }

    /// <summary>
    /// Resets the timer and trail and cancels any fade still running from the previous swing. Quick
    /// attacks also count an in-air stat when the player is not grounded.
    /// </summary>
    public void Activate(int damageToDeal, float forceToPush, 
        bool isChargeAttack, bool affectsIfDazed, float timeout, float activationLength)
	{
        _activationLength = activationLength;
        _damageToDeal = damageToDeal;
        _forceToPush = forceToPush;
        _isChargeAttack = isChargeAttack;
        _timeout = timeout;
        _affectsIfDazed = affectsIfDazed;
        _isActive = true;
        _timeSinceActivated = 0;
        _trail.enabled = true;
        _trail.time = _originalTrailTime;
        _trailFadeoutLeft = 0f;
        if (_isChargeAttack)
        {
            SendMessageUpwards("IncrementPlayerStat", Stats.pgcmelees);
        }
        else
        {
            SendMessageUpwards("IncrementPlayerStat", Stats.pgqmelees);
            if (!_movement.IsGrounded)
            {
                SendMessageUpwards("IncrementPlayerStat", Stats.pgqmeleeia);
            }
        }
	}

	public void Deactivate()
	{
        // Starts the trail fade and clears the hit record so the next activation can strike the
        // same targets again.
        _trailFadeoutLeft = _trailFadeoutTime;
        objectsHit.Clear();
	    _isActive = false;
	}
}
