/*
 * In each late update, any player whose mover exists and lies outside this object's box is moved
 * to the nearest point on the child named ResolutionVolume.
 */
using UnityEngine;

public class TrapVolume : MonoBehaviour {

	private Transform _resolutionVolume;
	
	// Use this for initialization
	void Start() 
	{
		// Iterating a Transform visits only its direct children, and the first child with that
		// name is used.
		foreach( Transform t in GetComponentInChildren<Transform>() )
		{
			if( t.gameObject.name == "ResolutionVolume" )
			{
				_resolutionVolume = t;
				break;
			}
		}
	}
	
	void LateUpdate() 
	{
		foreach( Player player in Globals._players.Values )
		{
			if( player._mover )
			{
				GameObject playerObj = player._mover.gameObject;
				if( playerObj )
				{
					Transform playerTransform = playerObj.transform;
					if( !Gnomath.IsPointInsideOOBBInclusive( transform, playerTransform.position ) )
					{
						playerTransform.position = Gnomath.NearestPointOnOOBB( _resolutionVolume, playerTransform.position );
					}
				}
			}
		}
	}
}
