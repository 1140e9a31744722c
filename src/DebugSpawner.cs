/*
 * Each frame adds the frame time to a counter. Once the counter reaches the delay, it spawns the
 * prefab at this object's position and rotation and restarts the count.
 */
using UnityEngine;

public class DebugSpawner : MonoBehaviour
{
    public GameObject _spawnPrefab;
    public float _delay;
    float _currentDelay;

    void Start()
    {

    }

    void Update()
    {
        if(_currentDelay < _delay)
        {
            _currentDelay += Time.deltaTime;
        }
        else
        {
            _currentDelay = 0;
            Instantiate(_spawnPrefab, transform.position, transform.rotation);
        }
    }
}
