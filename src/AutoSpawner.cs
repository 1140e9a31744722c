using System.Collections.Generic;
using UnityEngine;

/// Spawns objects on a time schedule with a per-object maximum
/// such that only a certain number of the objects
/// are created at a given time.
/// If the objects are destroyed they will be respawned.
/// The position and rotation of the spawner will be used for spawning.
public class AutoSpawner : MonoBehaviour
{
  // Prefab of the object to be spawned.
  public GameObject _prefab;
  // List of objects that have been spawned.
  private List<GameObject> _objects;

  // Maximum number of objects that cannot be exceeded.
  public int _maxObjects = 3;
  // Time between spawning objects.
  public float _period = 1.0f;
  // The next time that an object can be spawned.
  private float _nextSpawnTime = -float.MaxValue;

  // Awake is called once
  private void Awake()
  {
    // The list is sized to the cap up front; it can still grow if _maxObjects is raised later.
    _objects = new List<GameObject>(_maxObjects);
    // Disable the mesh at run-time
    this.renderer.enabled = false;
  }

  // Called every FixedUpdate tick.
  private void FixedUpdate()
  {
    // If we're able to spawn an object, do so.
    if (IsAbleToSpawn)
    {
      Spawn();
    }
  }

  // Determines if we are currently able to spawn an object.
  private bool IsAbleToSpawn
  {
    get
    {
      // Strictly greater, so with the initial -MaxValue the first tick always passes the time
      // check.
      return Time.fixedTime > _nextSpawnTime &&
          NumObjects < _maxObjects;
    }
  }

  // Determines the number of objects in existence.
  // Removes all objects that are no longer alive from the list.
  private int NumObjects
  {
    get
    {
      // Unity's overloaded == makes destroyed objects compare equal to null, so they are dropped
      // here and free a slot for respawn.
      ClearDeadObjects();
      return _objects.Count;
    }
  }

  // Creates a new object and sets the timer for the next spawn.
  private void Spawn()
  {
    _objects.Add((GameObject)Instantiate(_prefab, transform.position, transform.rotation));
    // The period counts from this spawn, so at period 1.0 and spawn at 4.2 the next spawn is after
    // 5.2.
    _nextSpawnTime = Time.fixedTime + _period;
  }

  // Clears the dead objects out of the list.
  private void ClearDeadObjects()
  {
    // Walks backwards so RemoveAt does not shift entries not yet visited.
    for (int i = _objects.Count - 1; i >= 0; --i)
    {
      if (_objects[i] == null)
      {
        _objects.RemoveAt(i);
      }
    }
  }
}
