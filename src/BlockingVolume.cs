/*
 * Sets up a box that registers itself with the game's AIDirector, snaps to z = 0 and gets a child
 * trigger carrying BlockingVolumeKillTrigger. Each frame, depending on its flags, it drops
 * collisions with players and resets its rotation to identity. When their flags are off, enemies
 * and blocks are excluded pair by pair on first contact.
 */
using UnityEngine;

public class BlockingVolume : MonoBehaviour
{
	private AIDirector _director;
	
	public bool _collideWithPlayers, _killPlayers,
				_collideWithPlayerProjectiles, _killPlayerProjectiles,
				_collideWithEnemies, _killEnemies,
				_collideWithEnemyProjectiles, _killEnemyProjectiles,
				_collideWithBlocks, _killBlocks, _forceAxisAlignment;
	
	public AIDirector Director { get { return _director; } }
	
	private void Start( )
	{
		_director = Globals._game.Director;
		_director.RegisterBlockingVolume( this );
		
		Vector3 pos = transform.position;
		pos.z = 0;
		transform.position = pos;
		
		// The child has identity local rotation, zero offset and unit scale, so it takes on the
		// volume's placement and size.
		GameObject killTrigger = new GameObject( "KillTrigger" );
		killTrigger.AddComponent<BlockingVolumeKillTrigger>( );
		killTrigger.transform.parent = transform;
		killTrigger.transform.localRotation = Quaternion.identity;
		killTrigger.transform.localPosition = Vector3.zero;
		killTrigger.transform.localScale = Vector3.one;
		BoxCollider killCol = killTrigger.AddComponent<BoxCollider>( );
		killCol.isTrigger = true;
	}
	
	void Update( )
	{
		if ( !_collideWithPlayers )
		{
			Globals.IgnoreCollisionsWithPlayers( collider );
		}
		if ( _forceAxisAlignment )
		{
			transform.rotation = Quaternion.identity;
		}
	}
	
	private void OnCollisionEnter( Collision colInfo )
	{
		GameObject other = colInfo.gameObject;
		
		// IgnoreCollision only takes effect after this first contact, and it lasts for that
		// collider pair.
		if ( !_collideWithEnemies && other.GetComponent<Enemy>( ) )
			Physics.IgnoreCollision( colInfo.collider, collider, true );
		if ( !_collideWithBlocks && other.GetComponent<Block>( ) )
			Physics.IgnoreCollision( colInfo.collider, collider, true );
	}
	
	void OnDrawGizmos( )
	{
		Color gizmoColor = new Color( 0.5f, 0.5f, 0.5f, 0.2f );
		Gizmos.color = gizmoColor;
		Gizmos.DrawCube( transform.position, collider.bounds.size );
	}
}
