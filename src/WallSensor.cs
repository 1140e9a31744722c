/*
 * Tracks blocks that overlap this trigger, and walls too when DetectWalls is set, keyed by
 * instance ID, so that NearestCollidingObject can return the closest one. Trigger callbacks add
 * entries and drop blocks that are carried or kinematic. The getter first scrubs entries that are
 * destroyed, stale, no longer valid or being carried.
 */
using UnityEngine;
using System.Collections.Generic;

public class WallSensor : MonoBehaviour {

	bool _detectWalls = false;
	
	/// <summary>
	/// Pairs an object with a countdown that starts at three; IsRecent holds while the countdown is
	/// above zero, and Age stops it at zero.
	/// </summary>
	struct CollisionFrame
	{
		GameObject _obj;
		int _frame;
		
		static int _maxFrameCount = 3;
		
		public CollisionFrame( GameObject obj )
		{
			_obj = obj;
			_frame = _maxFrameCount;
		}
		
		public GameObject GameObject
		{
			get{ return _obj; }
		}
		
		public bool IsRecent
		{
			get{ return _frame > 0; }
		}
		
		public void Age()
		{
			if( _frame > 0 )
			{
				--_frame;
			}
		}
		
		public void Renew()
		{
			_frame = _maxFrameCount;
		}
	};
	
	/// <summary>
	/// Keys are the instance IDs of validated objects, so a hit through a BlockSensor is stored
	/// under its parent block.
	/// </summary>
	private Dictionary<int, CollisionFrame> _collisions = new Dictionary<int, CollisionFrame>();
	
	public GameObject NearestCollidingObject
	{
		get{
			ScrubNullCollisions();
			float minDist = System.Single.MaxValue;
			GameObject retVal = null;
			foreach( CollisionFrame cf in _collisions.Values )
			{
				GameObject go = cf.GameObject;
				// Squared distances keep the same order as real distances; with no entries the
				// result is null.
				float curDist = (go.transform.position - transform.position).sqrMagnitude;
				if( curDist < minDist )
				{
					minDist = curDist;
					retVal = go;
				}
			}
			return retVal;
		}
	}
	
	private void ScrubNullCollisions()
	{
		List<int> badObjects = new List<int>();
		foreach( KeyValuePair<int, CollisionFrame> kvp in _collisions )
		{
			CollisionFrame collisionFrame = kvp.Value;
			GameObject go = collisionFrame.GameObject;
			Block block = go == null ? null : go.GetComponent<Block>();
			if( go == null || !( kvp.Value.IsRecent && Validate(go) != null && ( block == null || !block.IsBeingCarried ) ) )
			{
				// Keys are gathered first because removing from a dictionary while enumerating it
				// throws.
				badObjects.Add( kvp.Key );
			}
		}
		foreach( int i in badObjects )
		{
			_collisions.Remove( i );
		}
	}
	
	GameObject Validate( GameObject obj )
	{
		Block b = obj.GetComponent<Block>();
        BlockSensor blockSensor = obj.GetComponent<BlockSensor>();
		// A BlockSensor's collider stands for the Block on its parent.
		if ( blockSensor != null )
			b = blockSensor.transform.parent.GetComponent<Block>();
		
        // Non-floor blocks count; anything else counts only when wall detection is on and the
        // object has a Wall component.
        if (b != null && !b.IsFloor)
		{
			return b.gameObject;
		}
		else if( _detectWalls && obj.GetComponent<Wall>() != null )
		{
			return obj;
		}
		else
		{
			return null;
		}
	}

	void OnTriggerEnter( Collider otherCollider )
	{
        GameObject obj = Validate(otherCollider.gameObject);
		if( obj != null )
		{
            Block block = obj.GetComponent<Block>();
            if (block != null)
            {
                // A carried or kinematic block is removed at once rather than waiting for a scrub.
                if (block.IsBeingCarried || block.rigidbody.isKinematic)
                {
                    _collisions.Remove(obj.GetInstanceID());
                    return;
                }
            }
            if (_collisions.ContainsKey(obj.GetInstanceID()))
            {
                _collisions[obj.GetInstanceID()].Renew();
            }
            else
            {
                _collisions[obj.GetInstanceID()] = new CollisionFrame(obj);
            }
        }
	}
	
	void OnTriggerStay( Collider otherCollider )
	{
        GameObject obj = Validate(otherCollider.gameObject);
		if( obj != null )
		{
            Block block = obj.GetComponent<Block>();
            if (block != null)
            {
                if (block.IsBeingCarried || block.rigidbody.isKinematic)
                {
                    _collisions.Remove(obj.GetInstanceID());
                    return;
                }
            }
            if (_collisions.ContainsKey(obj.GetInstanceID()))
            {
                _collisions[obj.GetInstanceID()].Renew();
            }
            else
            {
                _collisions[obj.GetInstanceID()] = new CollisionFrame(obj);
            }
        }
    }
	
	void OnTriggerExit( Collider otherCollider )
	{
        GameObject obj = Validate(otherCollider.gameObject);
		// Validating here yields the same key that enter and stay stored, including the parent
		// block for a BlockSensor.
		if( obj )
		{
            _collisions.Remove(obj.GetInstanceID());
		}
	}

    public void CleanOutCollisions()
    {
        _collisions.Clear();
    }
	
	public bool DetectWalls
	{
		set{ _detectWalls = value; }
	}
}
