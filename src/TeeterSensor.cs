/*
 * Reports whether a short ray from this sensor, with its x flipped by the parent Mover's facing,
 * hits the wall or block layers.
 */
using UnityEngine;

public class TeeterSensor : MonoBehaviour {

	private const int _wallLayer = 14;
	private const int _blockLayer = 9;
	private const int _selectionMask = (1 << _wallLayer) | (1 << _blockLayer);
	private Mover _mover;
	private Vector3 _direction = Vector3.zero;
	
	void Start()
	{
		_mover = transform.parent.GetComponent<Mover>();
		// This is computed once: the Vector3 becomes a Vector4 with a w of zero, so the matrix
		// product leaves out translation, and z is dropped so the ray stays in the x-y plane.
		_direction = transform.localToWorldMatrix * Vector3.forward * 0.5f;
		_direction.z = 0.0f;
	}
	
	public void Draw()
	{
		Ray direction = Direction;
		// The ray is red when not grounded, green when grounded and not turning, and blue while
		// turning.
		Debug.DrawRay( direction.origin, Direction.direction, !IsGrounded ? Globals.sRed : !IsTurning ? Globals.sGreen : Globals.sBlue );
	}
	
	public bool IsGrounded
	{
		get{
			Ray direction = Direction;
			// The ray reaches the wall or block layers within the half unit of _direction; the
			// ray's own direction is normalized.
			return Physics.Raycast( direction, _direction.magnitude, _selectionMask );
			}
	}

	bool IsTurning
	{
		get{ 
			return (transform.rotation.eulerAngles.y != 90.0f) && (transform.rotation.eulerAngles.y != 270.0f); }
	}
	
	Ray Direction
	{
		get
		{
			Vector3 adjustedDirection = _direction;
			adjustedDirection.x *= _mover.FacingDirection.x;
		
			return new Ray( transform.position, adjustedDirection );
		}
	}
}
