using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Groups level objects switched together; Start deactivates everything until Activate is called.
/// </summary>
public class Phase : MonoBehaviour {

	public List<GameObject> _enemySpawners;
	public List<GameObject> _killVolumes;
	public List<GameObject> _trapVolumes;
	public GameObject _winTrigger;
	public PeonTargetPoint _leftPeonTarget;
	public PeonTargetPoint _rightPeonTarget;
	public GyrocopterLaneMarker _gyrocopterLaneMarker;
	public List<Catwalk> _catwalksToLockMoveUp;
	public List<Catwalk> _catwalksToLockMoveDown;
	public float _cameraY;
	public float _floorHeight;

	// these are overrides you can set on a per-phase basis
	// if they are not set, they will use the config settings
	public float _maxCameraZoom = -1f;
	public string _objective = "";

	private AIDirector _director;
	// Use this for initialization
	void Start () {
		_director = Globals._game.Director;
		// turn this off on start
		Deactivate();
	}

	public void Activate(){
		foreach( GameObject g in _enemySpawners){
			g.active = true;
			EnemySpawner s = g.GetComponent<EnemySpawner>();
			if (s){
				s.activate();
			}
		}
		foreach( GameObject g in _killVolumes){
			g.active = true;
			
			// moved through the kill volume to activate the kill volume
			g.transform.Translate(Vector3.forward * 100);
			g.transform.Translate(Vector3.forward * -100);
		}		
		foreach( GameObject g in _trapVolumes){
			g.active = true;
		}
		foreach( Catwalk c in _catwalksToLockMoveDown){
			c._lockPlayerGoingDown = true;
		}		
		foreach( Catwalk c in _catwalksToLockMoveUp){
			c._lockPlayerGoingUp = true;
		}
		if (_winTrigger){
			_winTrigger.active = true;
		}

		// set the peon goals only when both targets are present
		if( _leftPeonTarget != null && _rightPeonTarget != null )
		{
			// Peon goals need both ends; a phase with one target keeps the previous goals.
			_director.SetPeonGoalNodes( _leftPeonTarget, _rightPeonTarget );
		}
		
		// if there is a gyro lane marker, activate it
		if( _gyrocopterLaneMarker )
		{
			_director._gyrocopterLaneMarker = _gyrocopterLaneMarker;
		}
	}

	public void Deactivate(){
		foreach( GameObject g in _enemySpawners){
			// Spawners may already be destroyed, so null entries are skipped here but not in
			// Activate.
			if(g){
				EnemySpawner s = g.GetComponent<EnemySpawner>();
				if (s){
					s.deactivate();
				}
				g.active = false;
			}
		}
		foreach( GameObject g in _killVolumes){
			g.active = false;
		}		
		foreach( Catwalk c in _catwalksToLockMoveDown){
			c._lockPlayerGoingDown = false;
		}		
		foreach( Catwalk c in _catwalksToLockMoveUp){
			c._lockPlayerGoingUp = false;
		}
		foreach( GameObject g in _trapVolumes){
			g.active = false;
		}
		if (_winTrigger){
			_winTrigger.active = false;
		}
	}
}
