/*
 * Counts the distinct Block, MachineHeart or SpecialHitPoints objects inside this trigger, and
 * flags contact with a GyrocopterBounds trigger.
 */
using UnityEngine;
using System.Collections.Generic;

public class GyrocopterSensor : MonoBehaviour {
	public int _numColliding = 0;
	/// <summary>
	/// True while at least one tracked object remains; the count moves with every add and remove on
	/// _collidingWith.
	/// </summary>
	public bool IsColliding { get { return (_numColliding == 0) ? false : true; } }
	private List<GameObject> _collidingWith = new List<GameObject>();
	private List<GameObject> _shouldRemove = new List<GameObject>();
	public bool _boundsHit = false;
	
	/// <summary>
	/// A destroyed object sends no OnTriggerExit, so Unity's null comparison finds it here and it
	/// is dropped once.
	/// </summary>
	void FixedUpdate () {
		foreach(GameObject obj in _collidingWith)
		{
			if(obj == null) _shouldRemove.Add(obj);
		}
		// This is a second pass because the first loop cannot change the list it iterates.
		foreach(GameObject obj in _shouldRemove)
		{
			_collidingWith.Remove(obj);
			_numColliding--;
		}
		_shouldRemove.Clear();
	}
	
	void OnTriggerEnter(Collider other)
	{
		if( other.GetComponent<Block>()
			|| other.GetComponent<MachineHeart>() 
			|| other.GetComponent<SpecialHitPoints>())
		{
			// One object with several colliders is counted only once.
			if(!_collidingWith.Contains(other.gameObject))
			{
				_numColliding++;
				_collidingWith.Add(other.gameObject);
			}
		}
		if(other.GetComponent<GyrocopterBounds>())
		{
			_boundsHit = true;
		}
	}
	
	void OnTriggerStay(Collider other)
	{
	}
	
	void OnTriggerExit(Collider other)
	{
		if( other.GetComponent<Block>() 
			|| other.GetComponent<MachineHeart>() 
			|| other.GetComponent<SpecialHitPoints>())
		{
			// Only a recorded object counts down, once, however many of its colliders leave.
			if(_collidingWith.Remove(other.gameObject))
			{
				_numColliding--;
			}
		}
		if(other.GetComponent<GyrocopterBounds>())
		{
			_boundsHit = false;
		}
	}
	
	/// <summary>
	/// Lets other code set the flag that the bounds triggers set.
	/// </summary>
	public void BoundsHit(bool hit)
	{
		_boundsHit = hit;
	}
}
