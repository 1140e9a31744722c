/*
 * Keeps the shared registry of the AI: enemies, non-floor blocks, spawners, barriers, blocking
 * volumes and gyrocopters, all added and removed by their own Register/Unregister calls. Each
 * physics step it pushes the spawn toggle to every spawner, hands out enemy raycast turns in
 * rotation, and lets the lane marker place the gyrocopters. The Assign*Goal methods choose between
 * the left and right target points by distance on x alone. Those target points must be set through
 * SetPeonGoalNodes or the inspector before any goal is assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIDirector : MonoBehaviour {
	
	public PeonTargetPoint _leftTarget = null;
	public PeonTargetPoint _rightTarget = null;

	public List<Enemy> _enemies = new List<Enemy>();
	public List<Block> _blocks = new List<Block>();
	public List<EnemySpawner> _enemySpawners = new List<EnemySpawner>();
	public List<PeonBarrier> _peonBarriers = new List<PeonBarrier>();
	public List<BlockingVolume> _blockingVolumes = new List<BlockingVolume>();
	public List<Gyrocopter> _gyrocopters = new List<Gyrocopter>();
	public GyrocopterLaneMarker _gyrocopterLaneMarker;

	public bool _spawning = true;
	
	/// <summary>
	/// How many raycast turns ManageRaycasts hands out per physics step.
	/// </summary>
	private int _raycastsPerFrame = 10;
	public int CurrentEnemiesInGame { get { return _enemies.Count; } }
	
	private static AIDirector _director = null;
	
	public int MAX_PEONS_IN_GAME = 20;
	/// <summary>
	/// Distance on x, in units, under which an enemy counts as having reached its goal.
	/// </summary>
	private float _minimumDistanceFromGoal = 7.0f;

	/// <summary>
	/// If read before any instance exists, creates a new "AI Director" object; AddComponent runs
	/// Awake, which stores the instance.
	/// </summary>
	public static AIDirector Singleton {
		get {
			if (_director == null) {
				_director = new GameObject("AI Director").AddComponent<AIDirector>();
			}
			return _director;
		}
	}
	
	void Awake() {
		if (_director != null) {
			// Reached when a second instance wakes, such as a scene copy after Singleton already
			// made one; the newer one then replaces the stored instance.
			Debug.LogError("ERROR: Director was created twice! (Did you attempt to access the director via AIDirector.Singleton from a call in an Awake?  That would be too early.)");
		}
		_director = this;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate () {
		HandleSpawners();
		ManageRaycasts();
		if (_gyrocopterLaneMarker) {
			_gyrocopterLaneMarker.AssignGyrocoptersToLanes(_gyrocopters);
		}
	}
	
	void HandleSpawners() {
		if (Input.GetKeyDown(KeyCode.Keypad0)) _spawning = !_spawning;
		foreach(EnemySpawner e in _enemySpawners) {
			e._shouldSpawn = _spawning;	
 		}
	}

	/// <summary>
	/// Gives the target whose x is farther from the enemy: with the enemy at x=2, left at 0 and
	/// right at 10, left is closer (2 &lt; 8), so right is chosen. Returns true only when a goal
	/// was assigned.
	/// </summary>
	public bool AssignFartherGoal(Enemy enemy) {
		GameObject old = GetOldGoal(enemy);
		// Reassigns when no goal is set or the enemy is within 7 units on x of its current goal;
		// with a goal set, GetOldGoal returns a non-null point, so old is only read when it
		// exists.
		if (enemy._optimalGoal == null || Mathf.Abs(old.transform.position.x - enemy.transform.position.x) < _minimumDistanceFromGoal) {
			if (Mathf.Abs(_leftTarget.transform.position.x - enemy.transform.position.x) < Mathf.Abs(_rightTarget.transform.position.x - enemy.transform.position.x)) {
				enemy._optimalGoal = _rightTarget.gameObject;
			} else {
				enemy._optimalGoal = _leftTarget.gameObject;
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Mirror of AssignFartherGoal: with the same numbers it assigns left. It sets only
	/// _optimalGoal and leaves _currentGoal unchanged.
	/// </summary>
	public bool AssignCloserGoal(Enemy enemy) {
		GameObject old = GetOldGoal(enemy);
		if (enemy._optimalGoal == null || Mathf.Abs(old.transform.position.x - enemy.transform.position.x) < _minimumDistanceFromGoal) {
			if (Mathf.Abs(_leftTarget.transform.position.x - enemy.transform.position.x) > Mathf.Abs(_rightTarget.transform.position.x - enemy.transform.position.x)) {
				enemy._optimalGoal = _rightTarget.gameObject;
			} else {
				enemy._optimalGoal = _leftTarget.gameObject;
			}
			return true;
		}
		return false;
	}
	
	public bool AssignNewGoal(Enemy e) {
		GameObject old = GetOldGoal (e);
		// A goal that is neither target gives a null old, so the goal stays. A target goal that is
		// within reach flips to the opposite target.
		if (e._optimalGoal == null || (old && Mathf.Abs(old.transform.position.x - e.transform.position.x) < _minimumDistanceFromGoal)) {
			if (e._optimalGoal == _leftTarget.gameObject) {
				e._optimalGoal = _rightTarget.gameObject;
			} else if (e._optimalGoal == _rightTarget.gameObject) {
				e._optimalGoal = _leftTarget.gameObject;
			} else if (Mathf.Abs(_leftTarget.transform.position.x - e.transform.position.x) < Mathf.Abs(_rightTarget.transform.position.x - e.transform.position.x)) {
				e._optimalGoal = _rightTarget.gameObject;
			} else {
				e._optimalGoal = _leftTarget.gameObject;
			}
			
			// Unlike the other two methods, this one also makes the new goal the current one.
			e._currentGoal = e._optimalGoal;
			return true;
		}
		return false;
	}
	

	/// <summary>
	/// Returns the goal being replaced: the current optimal goal, or null if there is no goal or it
	/// is neither target point.
	/// </summary>
	GameObject GetOldGoal(Enemy e) {
		if (e._optimalGoal) {
			if (e._optimalGoal == _leftTarget.gameObject || e._optimalGoal == _rightTarget.gameObject) {
				return e._optimalGoal;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Collision is ignored only against volumes registered at this moment. Floor blocks get that
	/// too but are kept out of _blocks.
	/// </summary>
	public void RegisterBlock(Block b) {
		foreach (BlockingVolume bv in _blockingVolumes) {
			if (!bv._collideWithBlocks) {
				Physics.IgnoreCollision(b.collider, bv.collider);
			}
		}
		if (!b.IsFloor) {
			_blocks.Add(b);
		}
	}
	
	public void UnregisterBlock(Block b) {
		_blocks.Remove(b);
	}
	
	/// <summary>
	/// Every enemy passes through each registered barrier. Enemies with a Gyrocopter component are
	/// also listed for lane assignment.
	/// </summary>
	public void RegisterEnemy(Enemy e) {
		if (e) {
			foreach (PeonBarrier barrier in _peonBarriers) {
				if (barrier && e) {
					Physics.IgnoreCollision(e.collider, barrier.collider);
				}
			}
			foreach (BlockingVolume bv in _blockingVolumes) {
				if (!bv._collideWithEnemies) {
					Physics.IgnoreCollision(e.collider, bv.collider);
				}
			}

			_enemies.Add(e);
			if (e.GetComponent<Gyrocopter>()) _gyrocopters.Add(e.GetComponent<Gyrocopter>());
		}
	}
	
	public void UnregisterEnemy(Enemy e) {
		_enemies.Remove(e);
		if (e.GetComponent<Gyrocopter>()) _gyrocopters.Remove(e.GetComponent<Gyrocopter>());
	}
	
	public void RegisterEnemySpawner(EnemySpawner e) {
		_enemySpawners.Add(e);
	}
	
	public void UnregisterEnemySpawner(EnemySpawner e) {
		_enemySpawners.Remove(e);
	}
	
	public void RegisterPeonBarrier(PeonBarrier p) {
		_peonBarriers.Add(p);
	}
	
	public void UnregisterPeonBarrier(PeonBarrier p) {
		_peonBarriers.Remove(p);
	}
	
	public void RegisterBlockingVolume(BlockingVolume v) {
		_blockingVolumes.Add(v);
    }

    public void UnregisterBlockingVolume(BlockingVolume v)
    {
        _blockingVolumes.Remove(v);
    }


    /// <summary>
    /// Round robin: the head enemy is asked to raycast and then moved to the tail. With 3 enemies
    /// and 10 turns, each is asked 3 or 4 times per step. Destroyed entries still take a turn.
    /// </summary>
    public void ManageRaycasts() {
		for(int i = 0; i < _raycastsPerFrame; i++) {
			if (_enemies.Count > 0) {
				if (_enemies[0]) {
					_enemies[0].RaycastNextFrame();
				}
				Enemy enemy = _enemies[0];
				_enemies.Remove(enemy);
				_enemies.Add(enemy); //Send the enemy to the end of the queue
			}
		}
	}

	public void SetPeonGoalNodes(PeonTargetPoint left, PeonTargetPoint right) {
		_leftTarget = left;
		_rightTarget = right;
	}
	
	public void DestroyAllEnemies() {
		foreach(Enemy e in _enemies) {
			if (e != null) GameObject.Destroy(e.gameObject);
		}
		_enemies.Clear();	
	}
	
	/// <summary>
	/// Destroys every enemy and spawner object and empties both lists.
	/// </summary>
	public void Shutdown() {
		DestroyAllEnemies();
		foreach(EnemySpawner e in _enemySpawners) {
			GameObject.Destroy(e.gameObject);	
		}
		_enemySpawners.Clear();
	}
}
