using UnityEngine;

public class RegisterWithAIDirector : MonoBehaviour 
{
	// Use this for initialization
	private void Start()
	{
		// Get the AI Director
		AIDirector director = Globals._game.Director;

		if ( GetComponent<Block>() )
		{
			director.RegisterBlock( GetComponent<Block>() );
		}
		// Only enemy registration checks that the director exists; the block and spawner branches
		// use it directly.
		if ( GetComponent<Enemy>() && director )
		{
			director.RegisterEnemy( GetComponent<Enemy>() );
		}
		if ( GetComponent<EnemySpawner>() )
		{
			director.RegisterEnemySpawner( GetComponent<EnemySpawner>() );
		}
	}

	// Update is called once per frame
	private void Update()
	{
	}

	private void OnZeroHealth()
	{
		// Get the AI Director
		AIDirector director = Globals._game.Director;

		if ( GetComponent<Block>() )
		{
			director.UnregisterBlock( GetComponent<Block>() );
		}
	}
}
