/*
 * Handles a heavy object that can be dropped. startDropping turns on gravity physics and makes its
 * colliders pass through the catwalks. While it falls, collisions damage and push players at or
 * below it, kill non-floor blocks at or below it, and end the fall on a floor block.
 */
using UnityEngine;

public class MachineHeart : MonoBehaviour {
	public int _damageToPlayer = 30;
	public float _pushForce = 500;
	public float _bodyTeleportDistance = 5;
	
	bool _isFalling = false;
	
	public void IgnoreCollisionsWithCatwalks()
	{
		foreach(Catwalk catwalk in Globals._game._catwalks)
		{
			Physics.IgnoreCollision(collider, catwalk.collider, true);
			// GetComponentsInChildren also returns this object's own collider.
			Collider[] children = GetComponentsInChildren<Collider>();
			foreach(Collider childcollider in children)
				Physics.IgnoreCollision(childcollider, catwalk.collider, true);
		}
	}
	
	public void startDropping()
	{
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		_isFalling = true;
		IgnoreCollisionsWithCatwalks();
	}
	
	public void stopDropping()
	{
		_isFalling = false;
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
	}
	
	public void OnCollisionEnter(Collision colInfo)
	{
		// Collisions before startDropping or after landing do nothing.
		if(!_isFalling)
			return;
		
		GameObject collidedObject = colInfo.gameObject;
		
		if(collidedObject.GetComponent<PlayerName>())
		{
			// The PlayerName collider is on a child, so damage goes to its parent.
			GameObject playerObject = collidedObject.transform.parent.gameObject;
			if(collidedObject.transform.position.y <= transform.position.y)
			{
				PlayerHitPoints playerHitPoints = playerObject.GetComponent<PlayerHitPoints>();
				playerHitPoints.TakeDamage(_damageToPlayer);
				
				Vector3 dirVector = Vector3.right;
				// The push is away from the heart's x; an equal x pushes right.
				if(collidedObject.transform.position.x < transform.position.x)
					dirVector = Vector3.left;
				
				// A dead body is moved by _bodyTeleportDistance instead of pushed.
				if(!playerHitPoints.IsDead())
					collidedObject.rigidbody.AddForce(dirVector*_pushForce);
				else
					playerObject.transform.Translate(dirVector*_bodyTeleportDistance);
			}
		}
		else
		{
			Block block = collidedObject.GetComponent<Block>();
			if(block != null)
			{
				if(block.IsFloor)
				{
					// Gravity stays on; only stopDropping makes it kinematic.
					_isFalling = false;
				}
				else if(collidedObject.transform.position.y <= transform.position.y)
				{
					collidedObject.GetComponent<HitPoints>().Kill();
				}
			}
		}
	}
}
