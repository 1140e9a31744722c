using UnityEngine;
using System.Collections.Generic;

public class OneWayWall : MonoBehaviour {
	
	//	Items passing through the catwalk currently
	public List<GameObject> _passingObjects;
	protected OneWayWallOutside _outside;
	
	protected Bounds _colliderBounds;
	protected Vector3 _localUpVector;
	protected float _localUpMaxBounds;
	
	protected virtual void Start () {
		_passingObjects = new List<GameObject>();
		// The underside trigger must be a sibling under the same parent.
		_outside = transform.parent.GetComponentInChildren<OneWayWallOutside>();
		_colliderBounds = collider.bounds;
		
		// Local up vector to compute direction
		_localUpVector = transform.up;
		// Get the corners of the collider bounds
		float p0 = Vector3.Dot(_colliderBounds.min, _localUpVector);
		float p1 = Vector3.Dot(_colliderBounds.max, _localUpVector);
		// Store the top bound of it for comparison
		_localUpMaxBounds = Mathf.Max(p0, p1);
	}
	
	protected virtual void FixedUpdate()
	{
		for(int i = 0; i < _passingObjects.Count; ){
			GameObject obj = _passingObjects[i];
			if(obj == null)
			{
				// Object is destroyed
				_passingObjects.RemoveAt(i);
			}
			else
			{
				Bounds otherBounds = obj.collider.bounds;
				// If we are no longer within either catwalk, stop passing through, and don't ignore physics
				if(!Gnomath.IntersectAABB(_outside.collider.bounds, otherBounds )
				   && !Gnomath.IntersectAABB(collider.bounds, otherBounds) )
				{
					Physics.IgnoreCollision(obj.collider, collider, false);
					_passingObjects.RemoveAt(i);
				}
				else
				{
					++i;
				}
			}
		}		
	}
	
	// If the object has reached the floor trigger, letting it pass through
	public virtual void objectInsideBottomTrigger(GameObject obj)
	{
		Bounds bounds = obj.collider.bounds;
		
		// Check if entire object is less than the top, so we can ignore it
		float center = Vector3.Dot(bounds.center, _localUpVector);
		// An object whose centre is below the top passes at once.
		if(center < _localUpMaxBounds )
		{
			passObject(obj);
		}
		else
		{
			// Compare bottom of bounds with the max
			float p0 = Vector3.Dot(bounds.max, _localUpVector);
			float p1 = Vector3.Dot(bounds.min, _localUpVector);
			float bottom = Mathf.Min(p0, p1);
			// Take average of centre and bottom.
			float comp = (bottom + center) * 0.5f;
			if(comp < _localUpMaxBounds)
			{
				passObject(obj);
			}
		}
	}
	
	public void passObject(GameObject obj)
	{
		Physics.IgnoreCollision(obj.collider, collider);
		if(_passingObjects.Contains(obj) == false)
		{
			_passingObjects.Add(obj);
		}
	}
	
	void OnDrawGizmos()
	{
		Color col = new Color(.50f, .50f, .50f, .50f);
		Gizmos.color=col;
		
		Gizmos.DrawCube(transform.position, collider.bounds.size);
	}
	
	public bool PhysicsIgnoreCheck(Collider thisCollider, Collider other)
	{
		// Triggers are always skipped, and ignored for good unless they are floor sensors.
		if(other.isTrigger) {
			if( ( !(other.GetComponent<FloorSensor>()) ) ) {
				Physics.IgnoreCollision(thisCollider, other);
			}
			return true;
		}

		Block otherBlock = other.GetComponent<Block>();
		if( otherBlock && otherBlock.IsFloor )
		{
			Physics.IgnoreCollision(thisCollider, other);
			return true;
		}
		
		return false;
	}
	

}
