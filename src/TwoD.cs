using UnityEngine;

/// <summary>
/// Keeps a body on the z = 0 plane and, unless allowed, lets it turn only about z.
/// </summary>
public class TwoD : MonoBehaviour 
{
	
	Quaternion _originalOrientation;

	public bool _allowRotation = false;
	//rigidbodies
	Rigidbody _rigidbody;

	Transform _transform;

	void Start()
	{
			_originalOrientation = transform.rotation;

			_rigidbody = rigidbody;
			_transform = transform;

	}

	void Update () 
	{
	
		// Kinematic bodies ignore velocity, so only the transform is clamped for them.
		if(!_rigidbody.isKinematic)
		{
			//don't allow movement in the z-axis
			Vector3 newv = _rigidbody.velocity;
			newv.z = 0;
			_rigidbody.velocity = newv;

			//only allow angular movement around the z-axis
			Vector3 newav = new Vector3();
			newav.z = _rigidbody.angularVelocity.z;
			_rigidbody.angularVelocity = newav;
		}

		//lock the object's position
		Vector3 newpos = _transform.position;
		newpos.z = 0;
		_transform.position = newpos;

		//lock the object's rotation
		if(!_allowRotation && _originalOrientation != _transform.rotation)
		{
			// Keeps the starting x and y tilt while taking the current z angle.
			_originalOrientation.eulerAngles = new Vector3(_originalOrientation.eulerAngles.x, _originalOrientation.eulerAngles.y, _transform.rotation.eulerAngles.z);

			_transform.rotation = _originalOrientation;
		}

	}
}
