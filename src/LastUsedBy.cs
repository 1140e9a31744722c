using UnityEngine;

public class LastUsedBy : MonoBehaviour 
{ 
	///_player is the Last Player whose growler hit this Turret
	/// It is useful for tracking who to give deathXP to when the Player Destroys this Turret.
	/// If _timeTilExpire is set, it will forget _player after its time til expire is up, and can therefore be hit by a growler again.
	/// This is used in FlamingBarrel, where we want to _timeTilExpire after the last time a player has hit the barrel with a growler (not immediate)
	 
	//attributes:
	public bool _doesExpire = false;
	public float _timeTilExpire = 0;
	private float _currentTimeTilExpire = 0;
	public PlayerMovement _player;	//this is public so it is also accessible by the ability that should damage its parent
	
	void Start()
	{
	    
	}
	
	void Update()
	{
		// The timer runs only while a player is remembered. It is not reset when _player is
		// replaced, so a new hit inherits the time already counted.
		if(_doesExpire && _player)
		{
			if(_currentTimeTilExpire < _timeTilExpire)
			{
				_currentTimeTilExpire += Time.deltaTime;
			}
			else
			{
				// Forgetting the player also resets the timer for the next hit.
				_player = null;
				_currentTimeTilExpire = 0;
			}
		}
	}
}
