using UnityEngine;

public class PeonBarrier : MonoBehaviour 
{
	public bool _destroyBlocksOnCollision = true;

	// Use this for initialization
	private void Start()
	{
		Globals._game.Director.RegisterPeonBarrier( this );
	}
	
	// Update is called once per frame
	private void Update()
	{	
	}

	/// <summary>
	/// Only blocks are removed, and only while the flag is set.
	/// </summary>
	private void OnCollisionEnter( Collision c )
	{
		// We might have collided with a block, so take it out
		if ( _destroyBlocksOnCollision && c.gameObject.GetComponent<Block>() )
		{
			c.gameObject.GetComponent<Block>().DestroyBlock();
		}
	}

	protected void OnDrawGizmos()
	{
		Gizmos.color = Globals.sBlue;
		// Draws the collider bounds so the barrier can be seen in the editor.
		Gizmos.DrawWireCube( transform.position, collider.bounds.size );
	}
}
