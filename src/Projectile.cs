/*
 * Moves a scripted projectile whose position is recomputed every physics step from elapsed time: a
 * straight line plus a gravity drop, pinned to the z = 0 plane. On its first contact that is not
 * ignored, it deals direct damage or, for splash shots, area damage instead. Player shots hit
 * enemies and enemy shots hit players and blocks; the projectile then spawns its death particles
 * and destroys itself. It also destroys itself once its lifetime passes. The shooter number and
 * turret from SetShooter are passed into the damage calls and used for hit stats.
 */
using UnityEngine;

public class Projectile : MonoBehaviour 
{

    public bool _shouldSpin;
    public enum ProjectileRotationMode
    {
        NONE,
        SPIN,
        MATCH_MOVEMENT_VECTOR
    }

    public float _speed = 3f;
    public int _damage = 1;
    public bool _killAfterLifetime = true;
    public float _lifetime = 3f;
    public float _gravity = 1.0f;
    public ProjectileRotationMode _myRotation = ProjectileRotationMode.MATCH_MOVEMENT_VECTOR;

    protected float _creationTime;
    protected float _lastHitTime;
    public Vector3 _direction = Vector3.zero;
    protected Vector3 _startPosition;
    protected Vector3 _lastPosition = Vector3.zero;
    protected Vector3 _forwardMovementVector = Vector3.forward;

    /// <summary>
    /// This is the key used to look the firing player up in Globals._players.
    /// </summary>
    protected int _shooter;//player number
    protected Turret _turret;

    protected bool _isFiredByEnemy;
    public bool IsFiredByEnemy
    {
        get { return _isFiredByEnemy; }
    }
    public bool _canKillEnemies;
    public bool _doesAOE;
    public float _minAOERadius = 3;
    public float _maxAOERadius = 6;
    public int _minAOEDamage = 1;
    public int _maxAOEDamage = 3;
    public bool _shootsFire;

    public GameObject _deathParticlesPrefab;//particles created by the floor

    /// <summary>
    /// Set only by destroyObject; OnTriggerEnter and CheckAndDoDamage both stop early once it is
    /// true.
    /// </summary>
    protected bool _hasHit;

    public void SetShooter(int shooter, Turret turret)
    {
        _shooter = shooter;
        _turret = turret;
    }

    public int GetShooter()
    {
        return _shooter;
    }

    public void SetAOEStatus(bool doesAOE)
    {
        this._doesAOE = doesAOE;
    }

    public void SetFireStatus(bool shootsFire)
    {
        this._shootsFire = shootsFire;
    }

    public void SetFiredByEnemy(bool firedByEnemy)
    {
        _isFiredByEnemy = firedByEnemy;
    }

    protected virtual void Start()
    {
        _creationTime = Time.time;
        // This is the time origin for the flight formula in FixedUpdate, which measures the path
        // from here and from _startPosition.
        _lastHitTime = _creationTime;

        //what direction am I traveling?
        if (_direction.magnitude == 0)
        {
            // A zero direction means none was given before Start, so the object's facing is used.
            // A direction from SetDirection is not normalized, and its length multiplies the
            // speed.
            _direction = transform.forward;
            _direction.Normalize();
        }

        _startPosition = transform.position;
    }

    public virtual void destroyObject()
    {
        if (_deathParticlesPrefab != null && transform != null)
        {
            Globals.CreateEffect(_deathParticlesPrefab, transform.position);
        }

        _hasHit = true;

        Destroy(gameObject);
    }
    protected virtual void Update()
    {
        // Created at t = 10 with lifetime 3, the projectile is destroyed on the first frame after
        // t = 13.
        if (_killAfterLifetime && Time.time > _creationTime + _lifetime)
        {
            destroyObject();
        }
    }

    protected virtual void FixedUpdate()
    {
        // Dropping z keeps the flight in the x-y plane; a direction with a z part therefore moves
        // more slowly than _speed.
        _direction.z = 0;
        //the projectile doesn't actually use physics; its position is computed from time
        transform.position = _startPosition + (Time.time - _lastHitTime) * _speed * _direction;

        // The drop is half of gravity times time squared: after 2 s with gravity 1 it falls 2
        // units while travelling 6 units forward at speed 3.
        transform.position -= .5f * _gravity * (Time.time - _lastHitTime) * (Time.time - _lastHitTime) * Vector3.up;

        Vector3 difference = transform.position - _lastPosition;
        // Taken from this step's position minus the last step's, so it follows the curved path,
        // gravity included.
        _forwardMovementVector = difference;
        if (_myRotation == ProjectileRotationMode.MATCH_MOVEMENT_VECTOR)
        {
            // A zero step has no direction to look along, so rotation is left unchanged, for
            // example on the first step if the projectile starts exactly where _lastPosition was.
            if (difference != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(difference, Vector3.up);
            }
        }
        else if (_myRotation == ProjectileRotationMode.SPIN)
        {
            // Spins 10 units per second about the local forward axis, whatever the direction of
            // travel.
            transform.RotateAroundLocal(Vector3.forward, 10 * Time.deltaTime);
        }

        _lastPosition = transform.position;

        transform.position = new Vector3(transform.position.x, transform.position.y, 0);
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        // A spent shot does nothing more, so a second contact in the same step splashes no more.
        if (_hasHit || ignoredObjectCheck(other))
        {
            return;
        }

        // Direct damage goes first; for a splash shot it only finds the target and records stats,
        // and the area calls below do the damage.
        CheckAndDoDamage(other);
        if (_doesAOE && !_isFiredByEnemy)
        {
            Player shooter;
            GameObject shooterObj = null;
            // If the shooter or its mover is missing, shooterObj stays null and the splash still
            // happens.
            if (Globals._players.TryGetValue(_shooter, out shooter))
            {
                if (shooter != null)
                {
                    if (shooter._mover != null)
                    {
                        shooterObj = shooter._mover.gameObject;
                    }

                }
            }

            Gnomath.AOEDamage<Enemy>(shooterObj, _turret, this.transform.position, _minAOERadius, _maxAOERadius,
                _minAOEDamage, _maxAOEDamage, _canKillEnemies, _shootsFire);
        }

        if (_doesAOE && _isFiredByEnemy)
        {
            // An enemy splash hurts player movers and blocks alike, with no shooter or turret
            // attached.
            Gnomath.AOEDamage<PlayerMovement>(null, null, transform.position, _minAOERadius, _maxAOERadius,
                _minAOEDamage, _maxAOEDamage, _canKillEnemies, _shootsFire);
            Gnomath.AOEDamage<Block>(null, null, transform.position, _minAOERadius, _maxAOERadius,
                _minAOEDamage, _maxAOEDamage, _canKillEnemies, _shootsFire);
        }

        // Any contact that passed the ignore check ends the shot, even one that took no damage.
        destroyObject();

    }

    /// <summary>
    /// Returns true for contacts the projectile should pass through; the checks run in order and
    /// the first match decides.
    /// </summary>
    protected bool ignoredObjectCheck(Collider other)
    {
        //ignore trigger objs
        if (other.isTrigger && other.GetComponent<Flesh>() == false
            && other.GetComponent<Gyrocopter>() == false
            && other.GetComponent<SpecialHitPoints>() == false)
        {
            // A trigger collider is ignored unless it carries Flesh, Gyrocopter or
            // SpecialHitPoints.
            return true;
        }

        //ignore catwalks
        if (other.GetComponent<Catwalk>())
        {
            return true;
        }

        //ignore floors below projectiles
        Block otherBlock = other.GetComponent<Block>();
        if (otherBlock != null && otherBlock.IsFloor)
        {
            return true;
        }

        //blade props, for instance
        BlockingVolume blockingVolume = other.GetComponent<BlockingVolume>();
        // A blocking volume decides by its flag for the shooter's side, and no later check is
        // reached for it.
        if (blockingVolume != null)
        {
            if (!_isFiredByEnemy)
            {
                return !blockingVolume._collideWithPlayerProjectiles; //only collide w/things mean to collide with projectiles
            }
            else
            {
                return !blockingVolume._collideWithEnemyProjectiles; //only collide w/things mean to collide with projectiles
            }

        }

        //ignore crystals
        if (other.GetComponent<Glower>())
        {
            return true;
        }

        //ignore incoming projectiles
        if (other.GetComponent<Projectile>())
        {
            return true;
        }

        if (other.GetComponent<HookshotCollisionManager>())
        {
            return true;
        }

        // Enemy shots pass through gyrocopters and their sensors, but player shots can strike
        // them.
        if (IsFiredByEnemy && (other.GetComponent<Gyrocopter>() || other.GetComponent<GyrocopterSensor>()))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true when a target of the right side was found, even when a splash shot leaves the
    /// actual damage to its area calls.
    /// </summary>
    protected bool CheckAndDoDamage(Collider other)
    {
        if (other && !_hasHit)
        {
            if (!_isFiredByEnemy) //human-fired projectile
            {
                Enemy enemy = other.GetComponent<Enemy>();

                if (enemy == null)
                {
                    // A hit on a body part resolves to the Enemy on its owning character.
                    Flesh flesh = other.GetComponent<Flesh>();
                    if (flesh && flesh.Character)
                    {
                        enemy = flesh.Character.GetComponent<Enemy>();
                    }
                }

                if (enemy != null)
                {
                    GameObject player = null;
                    Player p;
                    if (Globals._players.TryGetValue(_shooter, out p))
                    {
                        if (p != null)
                        {
                            if (p._mover != null)
                            {
                                player = p._mover.gameObject;
                            }
                        }
                    }
                    //i damage enemies iff i don't have an AOE effect
                    if (!_doesAOE)
                    {
                        enemy.TakeDamageFromPlayer(_damage, player, false, false, _turret);

                        if (_shootsFire)
                        {
                            Globals.BurnEnemy(enemy.gameObject, player, _turret);
                        }

                    }
                    // The hit stat is counted for the shooter's PlayerControls on the mover's
                    // parent, whether or not the shot splashes.
                    if (player && player.transform && player.transform.parent)
                    {
                        PlayerControls pc = player.transform.parent.GetComponent<PlayerControls>();

                        if (pc)
                        {
                            Globals.IncrementStats(Stats.pgprojectilehit, 1, pc._playerNumber);
                        }

                    }
                    return true;
                }
                else // see if it's a special thing that can be destroyed
                {
                    // SpecialHitPoints takes direct damage even from a splash shot.
                    SpecialHitPoints specialPoints = other.GetComponent<SpecialHitPoints>();
                    if (specialPoints != null)
                    {
                        specialPoints.TakeDamage(_damage);
                        return true;
                    }
                }
            }
            else if (_isFiredByEnemy) // enemy-fired projectile
            {
                PlayerKillableControls pkc = null;
                if (other.transform && other.transform.parent)
                {
                    // Player body colliders keep their controls on the parent object.
                    pkc = other.transform.parent.GetComponent<PlayerKillableControls>();
                }


                // As with player shots, a splash shot leaves the struck target to its splash.
                if (pkc)
                {
                    if (!_doesAOE)
                        pkc.MonsterAttack(_damage, transform.position, null);
                    return true;
                }
                else
                {
                    // A block counts as a target only when no player controls were found.
                    Block block = other.gameObject.GetComponent<Block>();
                    if (block)
                    {
                        if (!_doesAOE)
                            block.MonsterAttack(_damage);
                        return true;
                    }
                }
            }


        }
        return false;
    }

    public System.Collections.Generic.List<Vector3> GetTrajectory(Vector3 startPos, Quaternion rotation, float distanceOut)
    {
        System.Collections.Generic.List<Vector3> retPoints = new System.Collections.Generic.List<Vector3>();

        return retPoints;
    }

    public void SetDirection(Vector3 direction)
    {
        _direction = direction;
    }

    public void SetSpeed(float speed)
    {
        _speed = speed;
    }







}
