using System.Collections.Generic;
using UnityEngine;

public class Wall : MonoBehaviour{

	/// <summary>
	/// The registry is static and lasts across scenes until DestroyAll clears it.
	/// </summary>
	private static List<Wall> _walls = new List<Wall>(); //A static list all walls

	void Awake()
	{
		// Every wall registers itself on Awake, and layer 14 is forced whatever the editor sets.
		_walls.Add(this);
		
		//Set layer to wall
		this.gameObject.layer = 14;
	}

	private void Destroy()
	{
		//remove this wall from static list
		_walls.Remove(this);
		DestroyObject(this);
	}
	
	//Loops over _walls list and destroy all walls
	//used to clean up memory between games
	public static void DestroyAll()
	{
		foreach(Wall w in _walls)
		{
			// This destroys the components, not their GameObjects.
			DestroyObject(w);
		}
		
		_walls.Clear();
	}

	public static void AllWallsIgnoreCollisions(GameObject other)
	{
		if (_walls != null)
		{
			foreach(Wall w in _walls)
			{
				// Destroyed walls compare equal to null in Unity, so they are skipped.
				if (w != null)
					Physics.IgnoreCollision(w.collider, other.collider);
			}
		}
	}

	public static bool IsWall(GameObject obj)
	{
		return (obj.GetComponent<Wall>() != null);
	}
}
