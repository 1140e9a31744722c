/*
 * Controls a set of player spawner objects for a checkpoint. The spawners start disabled in Awake,
 * are enabled by Activate, and Activate can also destroy all humans through Globals. The static
 * Reset destroys all humans with the opposite flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class Checkpoint : MonoBehaviour {

    [SerializeField] public List<GameObject> _playerSpawners;
    [SerializeField]
    public Phase _phaseToLoad;

    [SerializeField]
    public bool _shouldKillAndRespawnPlayers;

    void Awake()
    {
        Deactivate();
    }

	public void Activate()
    {
        foreach (GameObject spawner in _playerSpawners)
        {
            // Missing spawner entries are skipped here and in Deactivate.
            if(spawner)
                spawner.SetActive(true);
        }
        if(_shouldKillAndRespawnPlayers)
        {
            Globals.DestroyAllHumans(false);
        }
    }

    public void Deactivate()
    {
        foreach (GameObject spawner in _playerSpawners)
        {
            if (spawner)
                spawner.SetActive(false);
        }
    }

    public static void Reset()
    {
        Globals.DestroyAllHumans(true);
    }
}
