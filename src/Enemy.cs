/*
 * Shared base for enemies. Awake collects the hit points, director and game. Start attaches a
 * dazed particle effect and notes whether the enemy came from a spawner, and FixedUpdate drops
 * that spawner link once the collider leaves the spawner's bounds. TakeDamageFromPlayer records
 * how much damage each player and each player's turret dealt, then either applies the damage or,
 * on a finishing hit, dazes the enemy, kills it and rolls for a dropped block. The first daze
 * turns the recorded damage into experience shares through CalculatePreDeathExperience.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Enemy : MonoBehaviour
{
	protected AIDirector _director;
	
	public GameObject _optimalGoal;
	public GameObject _currentGoal;
	public GameObject _deathParticleEffect;
	public Vector3 _deathParticleEffectOffset;
	public GameObject _center;
	/// <summary>
	/// Damage each player dealt directly. A key is added with 0 before any += on it, and each hit
	/// adds at most the health left at that moment.
	/// </summary>
	protected Dictionary<GameObject, int> _attackers = new Dictionary<GameObject, int>();
	/// <summary>
	/// Damage per player, split by the turret that dealt it, with the same per-hit cap as
	/// _attackers.
	/// </summary>
	protected Dictionary<GameObject, Dictionary<Turret, int>> _attackerTurrets = new Dictionary<GameObject, Dictionary<Turret, int>>();
	/// <summary>
	/// Pool divided by damage share in CalculatePreDeathExperience; _deathExperience is the bonus
	/// for finishing the enemy or dazing it.
	/// </summary>
	public int _totalExperienceAwarded = 100;
    public int _deathExperience = 10;
	protected Vector3 _velocity = Vector3.zero;
	public float _speed = 1.0f;
	protected EnemyHitPoints _hitPoints;
	public EnemyHitPoints HitPoints { get { return _hitPoints; } set { _hitPoints = value; } }

	public GameObject _model;

    /// <summary>
    ///  The index of spawnObjects corresponds with the index in percentageChances.
    ///  All percentageChances should add up to 100.
    /// </summary>
    public GameObject[] _spawnObjects;
    /// <summary>
    /// Read in step with _spawnObjects by index, so it must be at least as long as _spawnObjects.
    /// </summary>
    public int[] _percentageChances;
	protected Game _game;
	

	/// <summary>
	/// Copied into _currentDazeTimer in Awake; any hit on a dazed enemy sets the current timer to
	/// 0.
	/// </summary>
	public float _maxDazeTimer = 2f;
	protected Vector3 _expOffset;
	protected float _currentDazeTimer;
    public float CurrentDazeTimer { get { return _currentDazeTimer; } set { _currentDazeTimer = value; } }

	/// <summary>
	/// CannonEnemyAnimationManager compares this with 1 to choose its facing, and the attack volume
	/// scales its effect offset by it.
	/// </summary>
	protected float _moveDirection;
	public float MoveDirection
	{
		get { return _moveDirection; }
	}

	// Dazing
	protected ParticleEmitter _dazedEffect;
	/// <summary>
	/// Static, so the prefab is loaded once and shared by every enemy.
	/// </summary>
	static GameObject _dazedPrefab;
	protected bool _isDazed;
	public bool IsDazed { get { return _isDazed; } }
	/// <summary>
	/// Lets OnDaze award pre-death experience only on the first daze, however often the enemy is
	/// dazed again.
	/// </summary>
	protected bool _hasBeenDazed;

    private EnemySpawner _spawner;
    /// <summary>
    /// KillEnemyAndCreateBlock rolls for a drop only while this is true, and clears it when a call
    /// ends without creating a block.
    /// </summary>
    protected bool _shouldCreateBlock = true;
    public bool _inSpawner = true;
    public bool InSpawner { get { return _inSpawner; } set { _inSpawner = value; } }

    public OneWayWall _cachedWall;

    /// <summary>
    ///  This bool prevents us from creating another box after an attack such as an explosion.
    /// </summary>
    public bool _canBeDamagedByHammer = true;


	protected void Start()
	{
        // The effect sits 2.5 units above the enemy and is parented to it so it follows; emission
        // stays off until OnDaze.
        Vector3 dazedEffectPosition = transform.position + Vector3.up * 2.5f;

		if (_dazedPrefab == null)
		{
			_dazedPrefab = Resources.Load("Effects/DazedEffect", typeof(GameObject)) as GameObject;
		}

		GameObject dazed = Instantiate(_dazedPrefab, dazedEffectPosition, Quaternion.identity) as GameObject;
		dazed.transform.parent = transform;
		
		_dazedEffect = dazed.GetComponentInChildren<ParticleEmitter>();
		_dazedEffect.emit = false;

        // A SpawnTracker marks an enemy that started inside a spawner, which FixedUpdate then
        // watches.
        SpawnTracker spawnTracker = GetComponent<SpawnTracker>();

        if (spawnTracker)
        {
            _spawner = spawnTracker._spawner;
            InSpawner = true;    
        }
        else
        {
            InSpawner = false;
        }
	}
	
	// Use this for initialization
	protected virtual void Awake () 
	{
		_hitPoints = gameObject.GetComponent<EnemyHitPoints>();

		// _currentGoal is copied only here, so a later updateGoal changes _optimalGoal alone.
		_currentGoal = _optimalGoal;
		_game = Globals._game;
		
		if(_director == null)
			_director = FindObjectOfType(typeof(AIDirector)) as AIDirector;
		
		_currentDazeTimer = _maxDazeTimer;

		transform.rotation = Quaternion.Euler(Vector3.zero);

	}
	
	protected virtual void FixedUpdate()
	{
        // While the spawner link exists the hit points are flagged as in the spawner; the first
        // frame the bounds stop overlapping, the link is dropped for good and invulnerability time
        // is set to 0.
        if (_spawner)
        {
            _hitPoints._isInSpawner = true;

            if (!Gnomath.IntersectAABB(collider.bounds, _spawner.collider.bounds))
            {
                _hitPoints._isInSpawner = false;
                InSpawner = false;
                _spawner = null;
                GetComponent<HitPoints>()._invulnerabilityTime = 0;
            }

        }

	}

	public void updateGoal(GameObject newGoal)
	{
		_optimalGoal = newGoal; //THIS WAS CHANGED TO ASSIGN THE GOAL TO THE OPTIMAL GOAL
    }

    public virtual void OnZeroHealth()
    {
    }

	//This should be overridden in all of the derived classes, so that
	//they can each remove themselves from the AIDirector in their own 
	//separate ways.
    public virtual void OnDeath()
    {
		_director.UnregisterEnemy(this);
        
		Destroy(gameObject);
    }

	/// <summary>
	/// Npcs that dazed will override this method and define their own methodologies
	/// for dazing.
	/// </summary>
	/// <param name="extraXP"></param>
	protected virtual void OnDaze(int extraXP)
	{
		// Health is set to 1 so the enemy stays alive while dazed; ExitDaze later restores it.
		_hitPoints.SetHealth(1);
		_dazedEffect.emit = true;
		_isDazed = true;

        if (_hasBeenDazed)
            return;

        _hasBeenDazed = true;

		CalculatePreDeathExperience( extraXP );
	}

	protected virtual void ExitDaze()
	{
		_isDazed = false;
		_dazedEffect.emit = false;

		// Restores a quarter of full health, truncated: full health 30 gives 7.5, so 7.
		_hitPoints.SetHealth((int)(_hitPoints.GetFullHealth() * 0.25f));
	}
	
	public virtual void UpdateDazedCount(int playerNumber)
	{
		Globals.IncrementStats(Stats.pgplayerenemiesdazed, 1, playerNumber);
	}
	
	
	public virtual void UpdateUnconsciousCount(int playerNumber)
	{
		Globals.IncrementStats(Stats.pgenemieskilled, 1, playerNumber);
	}
	
	/// <summary>
	/// Registers the attacker with 0 damage so the += in TakeDamageFromPlayer finds the key. Turret
	/// hits are filed under the turret's owner, other hits in _attackers, and a null player records
	/// nothing.
	/// </summary>
	private void HandleNewAttacker(Turret turret, GameObject player)
	{
		if(player == null)
			return;
		
		if(turret)
		{
			if(!_attackerTurrets.ContainsKey(player))
				_attackerTurrets.Add(player, new Dictionary<Turret, int>());
			if(!_attackerTurrets[player].ContainsKey(turret))
				_attackerTurrets[player].Add(turret, 0);
		}
		else
		{
			if(!_attackers.ContainsKey(player))
				_attackers.Add(player, 0);
		}
		
	}

	public virtual void TakeDamageFromPlayer( int damage, GameObject player, bool affectsIfDazed, bool attackPlayerBack, Turret turret )
	{
		//if invulnerable we dont take damage
		if(_hitPoints.IsInvulnerable())
			return;

        // A source that is itself an Enemy counts as no player: it is not recorded and earns no
        // stats or experience.
        if (player && player.GetComponent<Enemy>())
        {
            player = null;
        }
		
		HandleNewAttacker(turret, player);
		
		if (!IsDazed)
		{
            if (GetComponent<Peon>())
            {
                if (attackPlayerBack)
                {
                    _optimalGoal = player;
                }
            }
			
			// The credit is capped at current health: with 20 health left, a 50-damage hit records
			// 20.
			if(player && turret)
				_attackerTurrets[player][turret] += Mathf.Min(_hitPoints.GetHealth(), damage);
			else if(player)
				_attackers[player] += Mathf.Min(_hitPoints.GetHealth(), damage);
			
			// A finishing hit from a player with affectsIfDazed set counts as unconscious, dazes
			// the enemy (first daze awards experience plus _deathExperience), then kills it and
			// drops a block. Any other hit just takes health.
			if (_hitPoints.GetHealth() <= damage && affectsIfDazed == true && player)
			{
				// The player object must have a parent transform; PlayerControls is looked up on
				// that parent.
				PlayerControls controls = player.transform.parent.gameObject.GetComponent<PlayerControls>();
				if (controls)
                {
					UpdateUnconsciousCount(controls._playerNumber);
                }

				OnDaze(_deathExperience);
				KillEnemyAndCreateBlock();
			}
			else
			{
				_hitPoints.TakeDamage(damage);
			}	
			
			if (IsDazed && player)
			{
				PlayerControls controls = player.transform.parent.gameObject.GetComponent<PlayerControls>();
				if (controls)
				{
					// Turret dazes count toward a separate stat; direct dazes go through the
					// overridable UpdateDazedCount.
					if(turret)
						Globals.IncrementStats(Stats.pgtowerenemiesdazed, 1, controls._playerNumber);
					else
						UpdateDazedCount(controls._playerNumber);
				}
			}
		}
		else
		{
			// Any hit on a dazed enemy zeroes the daze timer. Only a player hit with
			// affectsIfDazed finishes it, giving _deathExperience and removing all remaining
			// health.
			CurrentDazeTimer = 0;
			if (affectsIfDazed && player)
			{
				PlayerControls controls = player.transform.parent.gameObject.GetComponent<PlayerControls>();
				if (controls)
				{
					UpdateUnconsciousCount(controls._playerNumber);
					GenerateExperience( player, _deathExperience );
				}
				_hitPoints.TakeDamage(_hitPoints.GetHealth());
			}
		}
    }
	
    /// <summary>
    /// This function should kill the enemy and create the appripriate HitPoints Block that is associated with 
	/// this enemy unless Globals.npcsCanDropHitpoints is false.
    /// </summary>
    public GameObject KillEnemyAndCreateBlock()
    {
        // In Unity, Destroy takes effect after the current frame, so the transform and rigidbody
        // below can still be read.
        OnDeath(); // just in case death didn't get called yet.

		if(_deathParticleEffect)
				Globals.CreateEffect(_deathParticleEffect, transform.position + _deathParticleEffectOffset, Quaternion.identity);

        if (_shouldCreateBlock)
        {
            // Weighted roll from 1 to 100 over the running sum of chances: with chances {30, 50},
            // a roll of 1–30 picks index 0, 31–80 picks index 1, and 81–100 drops nothing.
            int rand = UnityEngine.Random.Range(1, 101);
            int accumulated = 0;

            for (int i = 0; i < _spawnObjects.Length; i++)
            {
                accumulated += _percentageChances[i];
                if (accumulated >= rand)
                {
                    // This is used to make spawning fun while not influencing the base behavior.
                    int randomAmount = UnityEngine.Random.Range(0, 4) * 90;
                    GameObject newBlock = (GameObject)Instantiate(_spawnObjects[i], transform.position, Quaternion.identity);
                    // randomAmount is 0, 90, 180 or 270 degrees about z, set on the block's
                    // renderer only.
                    newBlock.GetComponent<Block>()._renderer.transform.rotation = Quaternion.Euler(0f, 0f, randomAmount);

					// The dropped block keeps the enemy's momentum when the enemy has a rigidbody.
					if(rigidbody)
						newBlock.rigidbody.velocity = rigidbody.velocity;
					
                    return newBlock;
                }
            }

        }

        _shouldCreateBlock = false;
        return null;
    }
	
	/// <summary>
	/// Shows the amount as ExperienceText for the player number found on the player's parent;
	/// nothing is shown in the tutorial.
	/// </summary>
	public void GenerateExperience( GameObject player, int amount )
	{
		List<GameObject> objs = new List<GameObject>();
		objs.Add( player );
		
		int number = player.transform.parent.GetComponent<PlayerControls>()._playerNumber;
        if (!Globals._game._isTutorial)
        {
            Globals._game.CreateFlyingText<ExperienceText>("ExperienceText", transform.position, objs, amount.ToString(), number);
        }
	}
	
	/// <summary>
	/// Each share is min(total, damage / full health * total): with full health 200, 50 damage and
	/// a total of 100, that is 25. A player who also hit directly has turret damage folded into
	/// _attackers and gets one combined amount plus extraXP in the second loop. A turret-only
	/// player gets a text per turret, without extraXP.
	/// </summary>
	public void CalculatePreDeathExperience(int extraXP)
	{
		foreach(GameObject obj in _attackerTurrets.Keys) // only for players
		{
			if(obj && obj.transform && obj.transform.parent && obj.transform.parent.GetComponent<PlayerControls>())
			{
				
				int playerNumber = obj.transform.parent.GetComponent<PlayerControls>()._playerNumber;
				foreach(Turret turret in _attackerTurrets[obj].Keys) // for each turret
				{
					int personalExperience = Mathf.Min(_totalExperienceAwarded, (int)(((float)_attackerTurrets[obj][turret]/_hitPoints.GetFullHealth()) * _totalExperienceAwarded));
					if (personalExperience > 0)
					{
						//  The player gets some experience for doing damage to the enemy.
						PlayerMovement player = obj.GetComponent<PlayerMovement>();
						if (player)
						{
							if (_attackers.ContainsKey(obj) && _attackerTurrets[obj].ContainsKey(turret))
								_attackers[obj] += _attackerTurrets[obj][turret];
							
							List<GameObject> objs = new List<GameObject>();
							objs.Add(obj);
							if (turret != null) objs.Add(turret.gameObject);
							
							if(!_attackers.ContainsKey(obj))
							{
								if(!Globals._game._isTutorial)
								{
									Globals._game.CreateFlyingText<ExperienceText>("ExperienceText", transform.position, objs, personalExperience.ToString(), playerNumber);
								}
							}
						}
					}
				}
			}
		}
		
		foreach(GameObject player in _attackers.Keys)
		{
			if(player)
			{
				int personalExperience = Mathf.Min(_totalExperienceAwarded, (int)(((float)_attackers[player]/_hitPoints.GetFullHealth()) * _totalExperienceAwarded));
				if (player && !player.GetComponent<Enemy>())
				{
					GenerateExperience(player, personalExperience + extraXP);
				}
			}
		}
	}
	
	public virtual Vector3 GetVelocity() { return rigidbody.velocity; }
	
	/// <summary>
	/// RaycastNextFrame only sets this; nothing in this class clears it.
	/// </summary>
	protected bool _needToRaycast = true;
	public void RaycastNextFrame()
	{
		_needToRaycast = true;
	}
	
	/// <summary>
	/// True only when other carries a MachineHeart, SpecialHitPoints or EnemySpawner; null gives
	/// false.
	/// </summary>
	protected bool ShouldTurn( GameObject other )
	{
		if(other == null) return false;
		else
		{
			if (other.GetComponent<MachineHeart>() != null 
				|| other.GetComponent<SpecialHitPoints>() != null 
					|| other.GetComponent<EnemySpawner>() != null)
				return true;
		}
		return false;
	}
}
