/*
 * Reports objects on the outer side of a one-way wall to the OneWayWall found under the same
 * parent, through objectInsideBottomTrigger. Each physics step it tests every player's mover
 * against its own bounds by AABB overlap. It also tests a batch of up to _enemiesCheckedPerFrame
 * enemies from the director's list, resuming from where the previous step stopped. Anything
 * entering its trigger is reported too, unless PhysicsIgnoreCheck says to skip it. Start must run
 * first, because it finds _oneWayWall.
 */
using System.Collections.Generic;
using UnityEngine;

public class OneWayWallOutside : TriggerVolume
{
	protected OneWayWall _oneWayWall;			//The middle of the one-way wall that we control		
	/// <summary>
	/// Cursor into director._enemies that persists between steps, so the enemy scan is spread over
	/// several frames.
	/// </summary>
	protected int _enemyListIndex;
    protected int _enemiesCheckedPerFrame = 5;

	public OneWayWallOutside() : base()
	{
	}
	
	private void Start()
	{
		// Searches the parent's children, so the middle wall must be a sibling or a descendant of
		// a sibling.
		_oneWayWall = transform.parent.GetComponentInChildren<OneWayWall>();
    }

    private void FixedUpdate()
    {
        foreach (KeyValuePair<int, Player> player_data in Globals._players)
        {
            if (player_data.Value._mover)
            {
                Collider mover_collider = player_data.Value._mover.collider;
                if (Gnomath.IntersectAABB(collider.bounds, mover_collider.bounds))
                {
                    _oneWayWall.objectInsideBottomTrigger(player_data.Value._mover.gameObject);
                }
            }
        }

        AIDirector director = Globals._game.Director;
        for (int i = 0; i < _enemiesCheckedPerFrame; ++i)
        {
            // Reaching the list end resets the cursor and ends this step. With 12 enemies and 5
            // per step, the steps cover 0–4, 5–9, then 10–11 and reset, so the fourth step starts
            // at 0 again.
            if ( _enemyListIndex >= director._enemies.Count )
            {
                _enemyListIndex = 0;
                break;
            }



            Enemy enemy = director._enemies[_enemyListIndex];
            if (enemy)
            {
                if (Gnomath.IntersectAABB(collider.bounds, enemy.collider.bounds))
                {
                    _oneWayWall.objectInsideBottomTrigger(enemy.gameObject);
                }
            }
			
			_enemyListIndex++;
        }
    }   
	
	// Check if the wall is in collision with a certain player.
	private void OnTriggerEnter(Collider other)
	{
		if (_oneWayWall.PhysicsIgnoreCheck(collider, other))
			return;
		
		GameObject obj = other.gameObject;
	
		_oneWayWall.objectInsideBottomTrigger(obj);		
	}
}
