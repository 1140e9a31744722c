using UnityEngine;
using System.Collections.Generic;

// sits on rock prefab.

public class BarrierRock : MonoBehaviour {
  public float _playerBumpForce = 300;
  public float _lifetimeAfterTouchingGround2 = 2f; // How long a rock lasts after it touches the ground
	public List<string> _collisionTypes = new List<string>();
  public float _fireDamageTimeInterval = 0.3f; // Damage every 0.3 seconds
  public int _fireDamageAmount = 1; // Deals 1 damage every interval
  public float _fireDuration = 3f; // Damage for 3 seconds total

  private float _groundTolerance = 1.5f;
  private BarrierRock _next = null;
  private BarrierRock _previous = null;
  private static Transform _ground = null;
  private RockEmitter _emitter;
  /// <summary>
  /// float.MaxValue marks that the rock has not yet touched the ground.
  /// </summary>
  private float _timeToDestroy = float.MaxValue;
  private static bool _clampsEnemies = true;
  public static bool ClampsEnemies {
    get { return _clampsEnemies; }
    set { _clampsEnemies = value; }
  }


  // PROPERTIES ---------

  public RockEmitter Emitter {set{_emitter = value;}}
  public BarrierRock Next {set{_next = value;}}
  public BarrierRock Previous {set{_previous = value;}}
  public static Transform Ground {set{_ground = value;}}

  bool IsAboveGround {
    get {
      // The rock counts as grounded once its bottom is within 1.5 units of the ground renderer's
      // top.
      return collider.bounds.min.y - _groundTolerance > _ground.renderer.bounds.max.y;
    }
  }

  bool HasNormal {
    get {
      // A normal exists only between two neighbouring rocks and when it faces the emitter
      // direction.
      return _next != null && _previous != null && Vector3.Dot(Normal, _emitter.Direction) > 0;
    }
  }

  // The normal of the wall on one side of this rock.
  // It is the average normal of the walls on both sides (they are the same wall at every rock).
  Vector3 Normal {
    get {
      // Sum of unit vectors to both neighbours; for a straight wall this sum can approach zero
      // length.
      Vector3 n = (_next.transform.position - transform.position).normalized + (_previous.transform.position - transform.position).normalized;
      n.Normalize();
      if(Vector3.Dot(n, _emitter.Direction) > 0)
          return n;
      else
          return -n;
    }
  }
  
  // OPERATION ---------

  void Update() {

    // Now clamp all objects in this rock's territory to not be on the other side of the wall.
    // We do this because we could be missing a player just passing between rows, so only the current
    // and the most recent row are clamped.
    if(HasNormal) {
      // Clamping runs for every rock with a normal, so each entity is tested against every such
      // rock each frame.
      foreach(Player player in Globals._players.Values) {
        if(player._mover)
          ClampTransform(player._mover.transform);
      }
      if (_clampsEnemies) {
        foreach(Enemy enemy in AIDirector.Singleton._enemies) {
          if (enemy)
            ClampTransform(enemy.transform);
        }
      }
      foreach(Block block in Block.AllNonfloorBlocks) {
        if (block)
          ClampTransform(block.transform);
      }
    }
  }
  void FixedUpdate() {
    // Destroy a rock a while after it contacts the ground
    if (_timeToDestroy == float.MaxValue && !IsAboveGround) {
      // Arms the timer once, so the rock is destroyed 2 seconds after it first reaches the ground.
      _timeToDestroy = Time.time + _lifetimeAfterTouchingGround2;
    }
    if (Time.time > _timeToDestroy) {
      GameObject.DestroyObject(gameObject);
      return;
    }
  }
  // Clamp the transform to the other side of the wall if it is not in the correct territory
  // (it's closer to the second barrier or it has straddled the first barrier)
  bool IsInTerritory(Transform other) {
    // Most recent barrier could equal this
    BarrierRock recentBarrier = _emitter.MostRecentBarrier == null ? this : _emitter.MostRecentBarrier;
    // An object is in territory while it is behind the most recent barrier along the emitter
    // direction.
    return Vector3.Dot(other.transform.position - recentBarrier.transform.position, _emitter.Direction) < 0;
  }
  void ClampTransform(Transform other) {
    if (IsInTerritory(other)) {
      Vector3 offset = other.position - transform.position;
      Vector3 normal = Normal;
      if(Vector3.Dot(normal, offset) < 0) {
        
        Debug.DrawRay(transform.position, offset, Globals.sRed);
        Debug.DrawRay(transform.position, Vector3.Project(offset, -normal), Globals.sYellow);
        Debug.DrawRay(transform.position, Vector3.Project(-Vector3.Project(offset, -normal), _emitter.Direction), Globals.sBlue);
        // Only the part of the penetration that lies along the emitter direction is undone, so
        // sideways motion along the wall is kept.
        other.position = other.position + Vector3.Project(-Vector3.Project(offset, -normal), _emitter.Direction);
      }
    }
  }
	
	void OnTriggerEnter(Collider otherCollider) {
		
		// Objects of the listed types are pushed away; living players are also set on fire.
		// Anything else that is a loose block gets knocked off.
		if (IsAboveGround) {
			foreach (string type in _collisionTypes) {
				// Types are checked in list order; the first match handles the collider and ends
				// the method.
				if (otherCollider.GetComponent(type)) {
					otherCollider.rigidbody.AddForce(_emitter.Direction * _playerBumpForce);
					if (type == "Mover") {
						// Assumes a Mover sits under a parent carrying PlayerControls.
						int playerNumber = otherCollider.transform.parent.GetComponent<PlayerControls>().GetPlayerNumber();
						if(!Globals._players[playerNumber]._gameInfo._isDead)
							burnPlayer(otherCollider);
					}
					return;
				}
			}
			Block block = otherCollider.GetComponent<Block>();
			if (!block) {
				BlockSensor sensor = otherCollider.GetComponent<BlockSensor>();
				if (sensor) {
					block = sensor.transform.parent.GetComponent<Block>();
				}
			}
			if (block && !block.IsFloor) {
				// Disconnecting before the push lets the block move on its own instead of with the
				// structure it is attached to.
				block.Disconnect();
				block.rigidbody.AddForce(_emitter.Direction * _playerBumpForce);
			}
		}
  }

	void burnPlayer(Collider playerCollider) {
		FireDamage fire = playerCollider.GetComponent<FireDamage>();
		if (fire == null) {
			fire = playerCollider.gameObject.AddComponent<FireDamage>();
			fire._damageAmount = _fireDamageAmount;
			fire._damageTimeInterval = _fireDamageTimeInterval;
			fire._duration = _fireDuration;
		} else {
			// Repeated hits extend the existing fire instead of stacking damage.
			fire.RefreshDuration();
		}
	}
}
