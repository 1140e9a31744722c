using UnityEngine;
using System.Collections.Generic;

#region EnemySpawner

public class EnemySpawner : MonoBehaviour
{
    // Prefab List
    public List<GameObject> _thingsToSpawn;

    public bool _shouldSpawn = false;
    public Vector3 _spawnRegion = new Vector3(5f, 5f, 7.5f);
    private List<GameObject> _currentWaveEnemies = new List<GameObject>();
    public int _enemiesSpawnedThisWave = 0;
    protected int _numSpawned = 0;
    public float _stuckEnemyKillTime = 2.0f;
    protected GameObject _mostRecentlySpawnedEnemy;
    protected float _killTimer = 0;
    GnomadEvent _eventBeingSpawnedFor;
    public Dictionary<GnomadEvent, List<GameObject>> _enemySpawnListForEvent;
    Dictionary<GameObject, List<GameObject>> _eventSpawnListForEnemy;

    public int CurrentWaveRemainingCount
    {
        get
        {
            // Counts both the queued prefabs and the live enemies of the current wave, so a wave
            // is still "remaining" while anything is queued or alive.
            return _currentWaveEnemies.Count + _thingsToSpawn.Count;
        }
    }

	public Vector3 _spawnVelocity;
    private AIDirector _director;
    public bool _isActive;

    /// <summary>
    /// Shared by every EnemySpawner: at most one enemy is spawned per frame across all spawners. It
    /// is set in Spawn and cleared in LateUpdate.
    /// </summary>
    public static bool _spawnedThisFrame = false;

	// Use this for initialization
	void Start ()
    {        
        _director = Globals._game.Director;
        _director._enemySpawners.Add(this);
        _enemySpawnListForEvent = new Dictionary<GnomadEvent, List<GameObject>>();
        _eventSpawnListForEnemy = new Dictionary<GameObject, List<GameObject>>();
        // Backdating the blocked time by one cooldown lets the first spawn happen at once, without
        // waiting the 0.2 seconds.
        _lastBlockedTime = -_cooldown;
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Here the spawner is only spawning once per frame.
        if (!_spawnedThisFrame)
        {
            // Added code that will kill the most recently spawned enemy if it's stuck within the spawning box too long
            if (_mostRecentlySpawnedEnemy && !Globals._isGamePaused)
            {
                // The most recently spawned enemy is tracked only while it stays inside this
                // spawner's bounds; once it leaves, tracking stops and the stuck timer no longer
                // applies.
                if (containsObjectBounds(_mostRecentlySpawnedEnemy.collider.bounds))
                {
                    // Hack: we're expecting the spawner to destroy this enemy in ClearSpawner, so we don't need to worry about that.
                    _killTimer -= Time.deltaTime;
                    // After _stuckEnemyKillTime seconds (2.0 by default) inside the box, the enemy
                    // is killed. Kill is called again on every following frame until the object
                    // goes away.
                    if (_killTimer <= 0)
                    {
                        HitPoints hitpoints = _mostRecentlySpawnedEnemy.GetComponent<HitPoints>();
                        if (hitpoints)
                        {
                            hitpoints.Kill();
                        }
                    }
                }
                else
                {
                    _mostRecentlySpawnedEnemy = null;
                }
            }

            // Spawn is attempted only when something is queued and every gate in CanSpawn passes;
            // _shouldSpawn mirrors that result for this frame.
            if (_thingsToSpawn.Count > 0 && CanSpawn())
            {
                _shouldSpawn = true;
                Spawn();
            }
            else
            {
                _shouldSpawn = false;
            }
        }
	}

    private bool CanSpawn()
    {
        // The gates are checked in order: not game over, cooldown since the last overlap,
        // population caps, and no enemy overlapping the spawn box. Because of short-circuiting,
        // the overlap check that sets _lastBlockedTime runs only if the earlier gates pass.
        return !Globals._game.IsGameOver() &&
               Time.time > _cooldown + _lastBlockedTime &&
               !tooManyEnemies() &&
               !isOverlappingEnemy();
    }

    /// <summary>
    /// The fallback cap for gyrocopters, used only when the director has no lane marker.
    /// </summary>
    static int _maxGyrocopters = 4;
    private bool tooManyEnemies()
    {
        // Only the next queued prefab decides which cap applies. The list must not be empty here,
        // and the caller checks Count > 0 first.
        if (_thingsToSpawn[0].GetComponent<Gyrocopter>())
        {
            // Temporary code to figure out where we might cap gyrocopters wrt players.
            if (_director._gyrocopterLaneMarker != null)
            {
                // With a lane marker, gyrocopters are capped at one per lane, so 3 lanes allow at
                // most 3.
                if (_director._gyrocopters.Count >= _director._gyrocopterLaneMarker._numOfLanes)
                {
                    return true;
                }
            }
            else if (_director._gyrocopters.Count >= _maxGyrocopters)
            {
                return true;
            }
        }
        else if (_director.CurrentEnemiesInGame >= _director.MAX_PEONS_IN_GAME)
        {
            return true;
        }
        return false;
    }

    void LateUpdate()
    {
        // LateUpdate runs after every Update in the frame, so the next frame starts with the
        // shared one-per-frame flag clear again.
        _spawnedThisFrame = false;
    }

    private bool isOverlappingEnemy()
    {
        foreach (Enemy enemy in _director._enemies)
        {
            // Check to see if our bounds overlap the enemy's bounds.
            if (containsObjectBounds(enemy.collider.bounds))
            {
                // An overlap restarts the cooldown, so spawning waits at least _cooldown seconds
                // after the box was last found blocked.
                _lastBlockedTime = Time.time;
                return true;
            }
        }
        return false;
    }

    float _cooldown = .2f;
    float _lastBlockedTime;

    private void Spawn()
    {
        if (_thingsToSpawn.Count > 0)
        {
            GameObject newEnemy = null;
            Vector3 location = this.transform.position;


            // Both branches spawn at the spawner's own position and rotation; only enemies that
            // are not gyrocopters get the initial _spawnVelocity.
            if (!_thingsToSpawn[0].GetComponent<Gyrocopter>())
            {
                newEnemy = (GameObject)Instantiate(_thingsToSpawn[0], location, this.transform.rotation);
                newEnemy.rigidbody.velocity = _spawnVelocity;
                spawnEvent(newEnemy);
            }
            else
            {
                newEnemy = (GameObject)Instantiate(_thingsToSpawn[0], location, this.transform.rotation);
                spawnEvent(newEnemy);
            }

            if (newEnemy)
            {
                // Setting the flag here stops every other spawner from spawning for the rest of
                // this frame.
                _spawnedThisFrame = true;
                // Now loop over all the players who are currently dead and don't have a PlayerSpawner
                // and tell Unity to ignore collisions between them and the new enemy.
                foreach (Player player in Globals._players.Values)
                {
                    // Dead players who still have a mover are kept from colliding with the new
                    // enemy. Players who die after this spawn are not covered.
                    if (player._gameInfo._isDead && player._mover)
                    {
                        Physics.IgnoreCollision(player._mover.collider, newEnemy.collider);
                    }
                }
            }
        }
    }

    private void spawnEvent(GameObject newEnemy)
    {
        // Load the list of all enemies that have currently been spawned in this wave/event.
        //  We do this so we know WHEN spawning is over, because counting up to the # spawned
        //  leaves us vulnerable to people dying before the end of the wave.  We want them
        //  to die, but we don't want the event to end.
        SpawnTracker sTracker = newEnemy.AddComponent<SpawnTracker>();
        sTracker.SetSpawner(this);
        _currentWaveEnemies.Add(newEnemy);
        // The head of the queue is removed only after the enemy has been added to the wave list,
        // so CurrentWaveRemainingCount never drops by two for one spawn.
        _thingsToSpawn.RemoveAt(0);
        _mostRecentlySpawnedEnemy = newEnemy;
        _killTimer = _stuckEnemyKillTime;
        // A very large invulnerability time keeps the new enemy from taking damage while the
        // HitPoints component honours that timer.
        newEnemy.GetComponent<HitPoints>()._invulnerabilityTime = 1000000.0f;

        _numSpawned++;

        // Enemies are linked to an event only if BeginNewWave registered that event. Otherwise
        // there is no entry in _eventSpawnListForEnemy, and a lookup by key in Forget would throw.
        if (_enemySpawnListForEvent.ContainsKey(_eventBeingSpawnedFor))
        {
            List<GameObject> spawnListForEvent = _enemySpawnListForEvent[_eventBeingSpawnedFor];
            spawnListForEvent.Add(newEnemy);

            // Dictionary.Add throws if this enemy object is already a key.
            _eventSpawnListForEnemy.Add(newEnemy, spawnListForEvent);
        }
    }

    public void BeginNewWave(GnomadEvent e)
    {
        // Starting a new wave drops anything still queued from the previous one. Enemies that are
        // already alive stay in the per-event lists.
        ClearSpawner();
        _currentWaveEnemies.Clear();
        // Make sure this wave has a spawn registered to it
        if (!_enemySpawnListForEvent.ContainsKey(e))
        {
            // An event seen again keeps its existing list, so enemies still alive from an earlier
            // wave of it continue to count.
            _enemySpawnListForEvent.Add(e, new List<GameObject>());
        }

        // Don't lose track of what event we're currently spawning for.
        _eventBeingSpawnedFor = e;
        _enemiesSpawnedThisWave = 0;
    }

    public void SpawnInstructions(GameObject prefab, int num, GnomadEvent e)
    {
        // Inactive spawners ignore instructions completely, and the wave count is not increased.
        if (_isActive)
        {
            // If num is zero or negative, nothing is queued, but the wave count still changes by
            // num.
            for (int i = 0; i < num; i++)
            {
                _thingsToSpawn.Add(prefab);
            }

            _enemiesSpawnedThisWave += num;
        }
    }

    public bool isSpawnDeadForEvent(GnomadEvent e)
    {
        if (!_enemySpawnListForEvent.ContainsKey(e))
        {
            return false; //This spawner hasn't spawned anything for the event, so it's not relevant
        }
        List<GameObject> spawnListForEvent = _enemySpawnListForEvent[e];

        // Both the spawn list for the event has to be empty, and all things TO spawn have to be empty
        //  the event CAN'T be the current spawning event.
        return spawnListForEvent.Count == 0 && (_eventBeingSpawnedFor != e || _thingsToSpawn.Count == 0);
    }

    public void ClearSpawner()
    {
        _thingsToSpawn.Clear();
    }

    public void Forget(GameObject gameObject)
    {
        // Uses the indexer, which throws KeyNotFoundException for an enemy that was never linked
        // to an event, so the null check below never catches that case.
        _numSpawned--;
        _currentWaveEnemies.Remove(gameObject);

        // Also remove it from the list of living enemies, but remember we may have split attackers out for this event.
        List<GameObject> spawnListForEnemy = _eventSpawnListForEnemy[gameObject];
        if (spawnListForEnemy != null)
            spawnListForEnemy.Remove(gameObject);
    }

    void OnDrawGizmos()
    {
    }

    public bool containsObjectBounds(Bounds otherBounds)
    {
        // Only the x and y extents are compared; z is ignored. Touching edges count as overlap
        // because the comparisons are inclusive.
        Bounds b = collider.bounds;

        if ((otherBounds.min.x <= b.max.x && otherBounds.max.x >= b.min.x) &&
            (otherBounds.min.y <= b.max.y && otherBounds.max.y >= b.min.y))
        {
            return true;
        }

        return false;
    }

    public void activate()
    {
        _isActive = true;
    }

    public void deactivate()
    {
        _isActive = false;
        // Deactivating also empties the queue, so nothing spawns later from old instructions.
        ClearSpawner();
    }
}

#endregion
#region PlayerSpawner

public class PlayerSpawner : MonoBehaviour
{
    public int _playerNum;
    // The game object used to spawn player.
    //  Should almost always be Ulrich, but just in case.
    public GameObject _spawnPrefab;
    public Vector3 _spawnRegion;
    public bool DEBUG_INVINCIBILITY = false;

	private bool _hasSpawned = false;

    public void Reset()
    {
        _hasSpawned = false;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Globals.sRed;
        Gizmos.DrawCube(transform.position, _spawnRegion);
    }

    void Start()
    {
        // Removes this spawner if the player slot below it (for numbers above 1) is not in use.
        // Destroy takes effect at the end of the frame, so the loop below still runs.
        if ((_playerNum - 1 > 0) && !Globals._players.ContainsKey(_playerNum - 1))
        {
            Object.Destroy(this.gameObject);
        }
        // Make sure this player doesn't have a nonexistent number.
        while (!Globals._players.ContainsKey(_playerNum) && _playerNum < Menu._controllerNumbers.Length)
        {
            _playerNum++;
        }
    }

    void LateUpdate()
    {
        // Spawns at most once until Reset clears _hasSpawned. The check happens in LateUpdate, so
        // the player registry is read after this frame's Updates.
        if (Globals._players.ContainsKey(_playerNum) && !Globals._isGamePaused && !_hasSpawned)
        {
            Spawn();
        }
    }

    private void Spawn()
    {
        // A player who has won is skipped and _hasSpawned stays false, so the check repeats on
        // every frame.
        if (Globals._players[_playerNum]._gameInfo._hasWon)
        {
            return;
        }

        if (_spawnPrefab)
        {

            Player player = Globals._players[_playerNum];

            Vector3 location = this.transform.position;
            Vector3 offset;
            // The offset is uniform in each axis within plus or minus _spawnRegion, so a region of
            // (2,0,1) gives x in [-2,2], y = 0 and z in [-1,1].
            Vector3 randomOffset = new Vector3(Random.Range(-_spawnRegion.x, _spawnRegion.x),
                                               Random.Range(-_spawnRegion.y, _spawnRegion.y),
                                               Random.Range(-_spawnRegion.z, _spawnRegion.z));
            offset = location + randomOffset;

            // With no object yet, the player is created. A dead player's existing mover is only
            // moved; a player who is alive and not dead just has the flags set.
            if (!Globals._players[_playerNum]._gameObject)
            {
                GameObject newPlayer = (GameObject)Instantiate(_spawnPrefab, offset, this.transform.rotation);
                // Set the controller number
                PlayerControls pControls = newPlayer.GetComponent<PlayerControls>();
                pControls.SetPlayerNumber(_playerNum);
                player._controls = pControls;

                PlayerHitPoints pHitPoints = newPlayer.GetComponent<PlayerHitPoints>();
                pHitPoints.DEBUG_INVINCIBILITY = DEBUG_INVINCIBILITY;

                // Add the mover's reference.
                player._mover = newPlayer.GetComponentInChildren<Mover>();
                // The mover has to be assigned before this line, because the center marker is
                // looked up under it.
                player._centerMarker = player._mover.GetComponentInChildren<CenterMarker>();
                player._gameObject = newPlayer;
                // Runs after _gameObject is set, so the new player is included.
                Globals.IgnorePlayersInternalCollisions();

                // Update the statistics and stuff
                player._profile.UpdateLevelSpecificBonuses();
                // Level bonuses are applied before healing so that full health uses the updated
                // maximum.
                pHitPoints.ToFullHealth();
            }
            else if (Globals._players[_playerNum]._gameInfo._isDead)
            {
                player._mover.gameObject.transform.position = offset;
            }
            player._gameInfo._isDead = false;
            _hasSpawned = true;
        }
        else
        {
            Debug.Log("Error: cannot find prefab to spawn.");
        }
    }
}

#endregion
#region SpawnTracker

public class SpawnTracker : MonoBehaviour
{
    public EnemySpawner _spawner;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void SetSpawner(EnemySpawner spawner)
    {
        _spawner = spawner;
    }

    public void OnDisable()
    {
        // If this object is destroyed, tell the spawner to forget about it.
        if (!this.gameObject.active && _spawner != null)
            _spawner.Forget(this.gameObject);
    }
}

#endregion
#region Spawner
/// <summary>
/// Currently, this does what we want it to do: one instance spawns new enemies
/// </summary>
public class Spawner : MonoBehaviour
{
    public enum SpawnerType
    {
        Regular,
        Once,
        Wave,
        Replace,
    };
    public SpawnerType _spawnerType;
    public Vector3 _spawnRegion;
    public bool _shouldSpawn = false;

    //need to camera dependent
    public GameObject _spawnPrefab;

    // Time the spawner will wait before starting its instruction sets
    public float _delayTime;

    // Time the spawner will wait between waves
    public float _timeBetweenWaves;

    // Waves are what we use to time enemy spawning
    public int _waveSize;      //--how many enemies spawn each wave

    protected float _lastTime;
    public int _numSpawned = 0;
    void OnDrawGizmos()
    {
        Gizmos.color = Globals.sRed;
        Gizmos.DrawCube(transform.position, _spawnRegion);
    }

    void Start()
    {
        _lastTime = Time.time;
    }
    #region Method Stubs
    /// <summary>
    /// Called by SpawnTracker when a one of our enemies is destroyed.
    /// </summary>
    /// <param name="gameObject"></param>
    public virtual void Forget(GameObject gameObject)
    {
        _numSpawned--;
    }
    #endregion
}

#endregion
#region TestSpawner

public class TestSpawner : MonoBehaviour
{
    //what we want to spwan
    public GameObject spawnObject;

    public int numToSpawn;
    public int numPerRow;
    int currentIndex = 0;
    int maxNumToSpawn = 999;

    public float distanceBetweenObjectsHoriz;
    public float distanceBetweenObjectsVert;

    public Vector3 startSpawnLocation;

    public string createButton;
    public string destroyButton;

    //list of stuff
    GameObject[] spawnedStuff;
    // Use this for initialization
    void Start()
    {
        spawnedStuff = new GameObject[maxNumToSpawn];

        for (int i = 0; i < numToSpawn; ++i)
        {
            // Objects are laid out row by row: with numPerRow = 4, index 5 goes to column 1, row
            // 1. numPerRow must be nonzero.
            int yIndex = i / numPerRow;
            int xIndex = i % numPerRow;

            spawnedStuff[i] = (GameObject)Instantiate(spawnObject, startSpawnLocation + new Vector3(xIndex * distanceBetweenObjectsHoriz, yIndex * distanceBetweenObjectsVert, 0), Quaternion.identity);
            currentIndex = i;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Each object bobs along y with a phase offset of 0.1 radians per index, which makes a
        // wave across the grid.
        for (int i = 0; i <= currentIndex; ++i)
        {
            // With nothing spawned at Start, slot 0 stays empty.
            if (!spawnedStuff[i])
                continue;
            Transform t = spawnedStuff[i].transform;
            t.position = t.position + new Vector3(0, 0.02f * Mathf.Sin(Time.time + 0.1f * i), 0);
        }

        // GetButton is true on every frame the button is held, so one object is created per frame
        // while it is pressed, until maxNumToSpawn are out.
        if (Input.GetButton(createButton) && currentIndex + 1 < maxNumToSpawn)
        {
            currentIndex++;

            int yIndex = currentIndex / numPerRow;
            int xIndex = currentIndex % numPerRow;

            spawnedStuff[currentIndex] = (GameObject)Instantiate(spawnObject, startSpawnLocation + new Vector3(xIndex * distanceBetweenObjectsHoriz, yIndex * distanceBetweenObjectsVert, 0), Quaternion.identity);
        }

        if (Input.GetButton(destroyButton))
        {
            // Index 0 is never destroyed. Returning here also ends this frame's Update.
            if (currentIndex == 0)
                return;
            Destroy(spawnedStuff[currentIndex]);
            currentIndex--;
        }
    }
}

#endregion
#region RockEmitter

public class RockEmitter : MonoBehaviour
{
    public GameObject _rockPrefab;
    public Transform _ground;
    BarrierRock _lastRock;
    public float _spawnDelay = .001f;
    private float _rockShootSpeed = 3.0f;
    public float _groundTolerance = 1.5f;
    public Vector3 _direction = Vector3.right;
    public Vector3 Direction
    {
        get
        {
            return _direction;
        }
    }

    public void StopSpawning(float delay)
    {
        _spawnStopDelay = delay;
    }

    bool IsAboveGround
    {
        get
        {
            Bounds thisbounds = this.collider.bounds;
            // Counts as above ground only when the emitter's bottom is more than _groundTolerance
            // above the top of the ground renderer.
            return thisbounds.min.y - _groundTolerance > _ground.renderer.bounds.max.y;
        }
    }
    #region Public Methods and Properties
    public BarrierRock MostRecentBarrier
    {
        get
        {
            return _lastRock;
        }
    }
    #endregion
    // Use this for initialization
    void Start()
    {
        // Ground is static, so the emitter that starts last sets it for all BarrierRocks.
        BarrierRock.Ground = _ground;
    }

    /// <summary>
    /// Starting at -MaxValue makes the first FixedUpdate spawn immediately.
    /// </summary>
    float _nextSpawnTime = -float.MaxValue;
    float _spawnStopDelay = -1.0f;
    void FixedUpdate()
    {
        // Hack for the jungle level:
        if (_spawnStopDelay >= 0)
        {
            _spawnStopDelay -= Time.deltaTime;
            if (_spawnStopDelay <= 0)
            {
                this.gameObject.active = false;
            }
        }
        else if (Time.time > _nextSpawnTime)
        {
            // At most one rock is spawned per FixedUpdate, so a _spawnDelay shorter than the fixed
            // step still gives only one rock per step.
            Spawn();
        }
    }

    void Spawn()
    {
        BarrierRock next = (GameObject.Instantiate(_rockPrefab, this.transform.position, Quaternion.identity) as GameObject).GetComponent<BarrierRock>();
        // The local left direction is turned into world space with the full matrix, so the
        // object's scale also multiplies the speed of 3.
        next.rigidbody.velocity = this.transform.localToWorldMatrix * Vector3.left * _rockShootSpeed;
        next.Emitter = this;
        // Rocks form a doubly linked chain in spawn order. _lastRock is always the newest rock.
        next.Previous = _lastRock;
        if (_lastRock)
        {
            _lastRock.Next = next;
        }
        _lastRock = next;
        _nextSpawnTime = Time.time + _spawnDelay;
    }

    bool IsGround(GameObject gameObject)
    {
        return gameObject.GetComponent<Wall>() != null;
    }
}

#endregion
#region BlendMode

public enum BlendMode
{
    Copy,
    Multiply,
    MultiplyDouble,
    Add,
    AddSmoooth,
    Blend,
}

#endregion
#region DataItem

public struct DataItem
{
    public NamedVariable _var;
    public FUNC parse;
    public delegate void FUNC();
}

#endregion
#region SoundManager

public enum GnomadSound 
{
    /* Menu general sounds */
    M_NAVIGATION,  /*Menu Navigation*/
    M_SELECTION,  /*Menu Selection*/
    M_DENIED,   /*Choice Denied*/
    M_SUCCESS,   /*Option Successfully selected*/
    M_BACK,     /*back button*/
    M_LEAVELEVEL,  /* Player Leaving Level */
    M_VICTORY,  /* Level complete */
    M_GAMEOVER,  /* Game over */
    M_PAUSE,    /* Pausing the game */
    M_LEVELUP,    /* Player Leveling Up */
    M_PICKUP,    /* PLayer Pick Up health pack */
    M_SMACK,    /* Combo Smash sound */
    /* Menu general sounds end */
    /* World sounds */
    W_MOVE,/*world motion*/
    W_PLANTFOOT,/*foot plant*/
    W_INTRO,
    W_LAND,
    W_GEARDESTRUCTION,
    W_HATCH,
    W_GEARALARM,
    W_MACHINEAMBIENCE,
    W_LIFT,
    /* World sounds end */
    /* Player sounds */
    PL_JUMP,    /* player jump */
    PL_QUICKATTACK,/*player attack*/
    PL_HIT,/* player hit*/
    PL_HITCANNON,/*player hit*/
    PL_CHARGEUP,/*player charging attack*/
    PL_CHARGERELEASE,/* release charged attack*/
    PL_CHARGEDYNAMITE,/* Charging Dynamite */
    PL_RELEASEDYNAMITE,/* Releasing Dynamite */
    PL_FIREHOOKSHOT,
    PL_PLACEBLOCK,
    PL_PLACEGENERATORBLOCK,
    PL_DIE,/* player dies*/
    PL_LAND,/* player is landing*/
    /* Player sounds end */
    /* Padlite sounds*/
    PE_ATTACK,/* enemy attack*/
    PE_HIT,/* enemy hit*/
    PE_DIE,/* enemy die*/
    PE_MOVEMENT, /*enemy movement*/
    PE_CLIMB,/* enemy climbing*/
    PE_IMPACT,/*enemy impact*/
    /* End of Padlite Sounds */
    /* Cannon Sounds */
    C_FIRE,/* fire cannon*/
    C_MOVE,/* cannon moving*/
    C_HIT,/*hit by blocker*/
    C_DIE,/*cannon explodes*/
    /* End of Cannon Sounds */
    /* Generator Sounds */
    GE_HEAL,/* healing*/
    GE_HIT,/* just got hit*/
    GE_PLACE,/*place generator block*/
    GE_DESTROYED,/*generator dies*/
    /* End of Generator Sounds */
    /* Gyrocopter Sounds */
    GY_MOVING,/*doing work*/
    GY_BOMBING,/*dropping bombs*/
    GY_DESTROY, //its destructoin
    /* End of Gyrocopter Sounds */
    /* Tank Sounds */
    T_SHOOT,/*fires laser*/
    T_IMPACT,/*hits the ground*/
    /* End of Tank Sounds */
};

public enum EnemySounds
{
    ATTACK,
    HIT,
    DIE,
    MOVEMENT,
    CLIMB,
    IMPACT
};
#endregion

#region Tooltips

public struct Tooltip
{
    public string _message;
    public Texture2D _image;
}

#endregion

public enum TooltipStatus
{
    Undisplayed = 0,
    Once,
    Twice
}

public enum StatDisplayCondition
{
    Never = 0,
    Postgame,
    PostgameTeam,
    StatsScreen,
    Always,
    Persistent,
    Size
} ;

public enum StatDisplayType
{
    Float = 0,
    Int,
    Time,
    Percentage,
    Bool,
    Size,
} ;

/// <summary>
/// These are all the stats that CAN be displayed somewhere.
/// If you add a stat, you need to make sure that you also put it
/// somewhere in the StatData and that it can be displayed somewhere.
/// </summary>
public enum Stats
{
    unlock_ability,
    timeplayed,           // Probably not going to record this one at the time.
    teamtimeplayed,
    teamdistance,
    distance,           
    pgdistance,
    teamjumps,
    jumps,
    pgjumps,
    hookshots,
    pghookshots,
    blocksshot,
    pgblocksshot,
    blocksshotpercentage,           // Percentage, display free
    pgblocksshotpercentage,
    playersshot,
    pgplayersshot,
    playersshotpercentage,          // Percentage, display free
    pgplayersshotpercentage,
    enemiesshot,
    pgenemiesshot,
    enemiesshotpercentage,          // Percentage, display free
    pgenemiesshotpercentage,
    teamqmelees,
    qmelees,
    pgqmelees,
    qmeleehit,
    pgqmeleehit,
    teamqmeleehitprct,              // Percentage, display free
    qmeleehitprct,                  // Percentage, display free
    pgqmeleehitprct,                // Percentage, display free
    qmeleeia,
    pgqmeleeia,
    qmeleeiaprct,                   // Percentage, display free
    pgqmeleeiaprct,                 // Percentage, display free
    cmelees,
    pgcmelees,
    cmeleeemyhit,
    pgcmeleeemyhit,
    cmeleeemyhitprct,               // Percentage, display free
    pgcmeleeemyhitprct,             // Percentage, display free
    cmeleeblokhit,
    pgcmeleeblokhit,
    cmeleeblokhitprct,              // Percentage, display free
    pgcmeleeblokhitprct,            // Percentage, display free
    smelees,
    pgsmelees,
    smeleeemyhit,
    pgsmeleeemyhit,
    smeleeemyhitprct,               // Percentage, display free
    pgsmeleeemyhitprct,             // Percentage, display free
    teamprojectiles,
    projectiles,
    pgprojectiles,
    projectilehit,
    pgprojectilehit,
    teamprojectilehitprct,          // Percentage, display free
    projectilehitprct,              // Percentage, display free
    pgprojectilehitprct,            // Percentage, display free
    projectileia,
    pgprojectileia,
    projectileiaprct,               // Percentage, display free
    pgprojectileiaprct,
    projectilearc,
    pgprojectilearc,
    projectilearcprct,              // Percentage, display free
    pgprojectilearcprct,
    blocksdrop,
    pgblocksdrop,
    blocksdroponedge,
    pgblocksdroponedge,
    blocksdroponedgeprct,           // Percentage, display free
    pgblocksdroponedgeprct,
    blocksdropbelowplyr,
    pgblocksdropbelowplyr,
    blocksdropbelowplyrprct,        // Percentage, display free
    pgblocksdropbelowplyrprct,
    specials,
    pgspecials,
    defends,
    pgdefends,
    screenshots,
    pgscreenshots,
    enemyhits,
    pgenemyhits,
    enemymeleehits,
    pgenemymeleehits,
    enemyprojectilehits,
    pgenemyprojectilehits,
    towerheight,
    tallesttowerheight,
    pgtallesttowerheight,
    allblocksintwr,
    mostallblocksintwr,
    pgmostallblocksintwr,
    normalbloksintwr,
    mostnormalbloksintwr,
    pgmostnormalbloksintwr,
    stickybloksintwr,
    moststickybloksintwr,
    pgmoststickybloksintwr,
    turretbloksintwr,
    mostturretbloksintwr,
    pgmostturretbloksintwr,
    generatorbloksintwr,
    mostgeneratorbloksintwr,
    pgmostgeneratorbloksintwr,
    buffedturetbloksintwr,
    mostbuffedturetbloksintwr,
    pgmostbuffedturetbloksintwr,
    teamdamagerecieved,
    damagerecieved,
    pgdamagerecieved,
    teamdamagedealt,
    damagedealt,
    pgdamagedealt,
    teamdeaths,
    deaths,
    pgdeaths,
    teamtimesrevived,
    timesrevived,
    pgtimesrevived,
    revives,
    pgrevives,
    /// <summary>
    /// Values from 124 onward are pinned, so the members above must add up to exactly 124 or values
    /// will clash or leave gaps.
    /// </summary>
    teamplayerenemiesdazed = 124, //METHOD CHANGED
    playerenemiesdazed, //METHOD CHANGED
    pgplayerenemiesdazed, //METHOD CHANGED
    teamplayerpeonsdazed, //METHOD CHANGED
    playerpeonsdazed, //METHOD CHANGED
    pgplayerpeonsdazed, //METHOD CHANGED
    teamstickypeonsdazed, //METHOD CHANGED
    stickypeonsdazed, //METHOD CHANGED
    pgstickypeonsdazed, //METHOD CHANGED
    teamturretemysdazed, //METHOD CHANGED
    turretemysdazed, //METHOD CHANGED
    pgturretemysdazed, //METHOD CHANGED
    teamflyemysdazed, //METHOD CHANGED
    flyemysdazed, //METHOD CHANGED
    pgflyemysdazed, //METHOD CHANGED
    teamenemieskilled, //METHOD CHANGED
    enemieskilled, //METHOD CHANGED
    pgenemieskilled, //METHOD CHANGED
    teampeonskilled, //METHOD CHANGED
    peonskilled, //METHOD CHANGED
    pgpeonskilled, //METHOD CHANGED
    teamstickypeonskilled, //METHOD CHANGED
    stickypeonskilled, //METHOD CHANGED
    pgstickypeonskilled, //METHOD CHANGED
    teamturretemyskilled, //METHOD CHANGED
    turretemyskilled, //METHOD CHANGED
    pgturretemyskilled, //METHOD CHANGED
    teamflyemyskilled, //METHOD CHANGED
    flyemyskilled, //METHOD CHANGED
    pgflyemyskilled, //METHOD CHANGED
    teamtankskilled,
    tankskilled,
    pgtankskilled,
    teamexpearned,
    pgexpearned,
    totalexp,
    level,
    hookplayertime,
    hookenemytime,
    qmeleeiatime,
    combotime,
    combos,
    smashtime,
    arctime,
    iathrowtime,
    specialtime,
    stunblocktime,
    stunblocks,
    teamtowerenemiesdazed,
    timenearrevive,
    pgprojectileaim,       // ADDED STAT
    experiencespent,
    comboability,
    chargeability,
    meleeinairability,
    smashability,
    aoesmashability,
    specialability,
    firemeleeability,
    arcability,
    bounceability,
    twomultiability,
    rangedinairability,
    threemultiability,
    rangedaoeability,
    firerangedability,
    tworateability,
    hookshotplayerability,
    threerateability,
    hookshotenemiesability,
    aoeturretsability,
    missileturretability,
    fireturretability,
    walljumps,          // ADDED STAT
    pgwalljumps,
    towerenemiesdazed,
    pgtowerenemiesdazed,
    hookaimtime,       //ADDED STAT
};

public enum SkillTrees
{
    Melee,
    Ranged,
    Build,
}
