using UnityEngine;

/// <summary>
/// Moves a rigidbody toward a desired velocity by pushing it with forces instead of setting the
/// velocity directly.
/// </summary>
public class PeonMover : MonoBehaviour 
{
	private WallSensor _wallSensor;
	private FloorSensor _floorSensor;

	public float _desiredHorizontalVelocity = 0;
	public float _desiredVerticalVelocity = 0;
	public float _gravity = 7f;		// Constant downward acceleration every frame
	public float _jumpVerticalForce = 60;
	public float _jumpHorizontalForce = 25;

	public float _velocityMultiplier = 7;		// How do we speed up or slow down?  This value represents our target velocity
	public float _forceMultiplier = 30;		// How do we get there?  We apply a force to our rigidbody in order to push us we want to go

	private bool _needToJump = false;

	public bool _shouldUpdate = false;

	// Use this for initialization
	private void Start()
	{
		_wallSensor = gameObject.GetComponentInChildren<WallSensor>();
		_floorSensor = gameObject.GetComponentInChildren<FloorSensor>();
	}
	
	private void FixedUpdate()
	{
		// A jump is requested from outside and applied on the next physics step, then cleared so
		// it fires once.
		if ( _needToJump )
		{
			rigidbody.AddForce( Vector3.up * _jumpVerticalForce );
			// The horizontal push follows the current direction of travel; Mathf.Sign of 0 is 1,
			// so a standing jump pushes right.
			rigidbody.AddForce( Vector3.right * Mathf.Sign( rigidbody.velocity.x ) * _jumpHorizontalForce );
			_needToJump = false;
		}

		// Movement!
		if ( _shouldUpdate )
		{
			GameObject nearestObject = _wallSensor.NearestCollidingObject;
			float desiredXVelocity = 0;
			// The input is followed with nothing near the wall sensor, or while moving away from it.
			if ( nearestObject == null || Vector3.Dot( nearestObject.transform.position - transform.position, new Vector3( _desiredHorizontalVelocity, 0, 0 ) ) < 0 )
			{
				desiredXVelocity = _desiredHorizontalVelocity * _velocityMultiplier;
			}
			else
			{
				// Otherwise the target is full speed away from the nearest object.
				desiredXVelocity = _velocityMultiplier * Mathf.Sign( transform.position.x - nearestObject.transform.position.x );
			}
			float xVelocityChange = desiredXVelocity - rigidbody.velocity.x;
			// The force grows with the velocity gap: a target of 7 against a velocity of 2 at a
			// 0.02 step with multiplier 30 gives 3.
			rigidbody.AddForce(	new Vector3( xVelocityChange  * Time.fixedDeltaTime * _forceMultiplier, 0, 0 ) );

			float desiredYVelocity = 0;
			// Vertically, only moving toward the object pushes away from it.
			if ( nearestObject == null || Vector3.Dot( nearestObject.transform.position - transform.position, new Vector3( 0, _desiredVerticalVelocity, 0 ) ) <= 0 )
			{
				desiredYVelocity = _desiredVerticalVelocity * _velocityMultiplier;
			}
			else
			{
				desiredYVelocity = _velocityMultiplier * Mathf.Sign( transform.position.y - nearestObject.transform.position.y );
			}

			float yVelocityChange = desiredYVelocity - rigidbody.velocity.y;
			rigidbody.AddForce(	new Vector3( 0, yVelocityChange  * Time.fixedDeltaTime * _forceMultiplier, 0 ) );
		}

		// Apply gravity
		rigidbody.AddForce(	Vector3.down * _gravity  );
	}

	public bool isGrounded
	{
		get
		{
			if ( _floorSensor.NearestCollidingObject )
			{
				return true;
			}
			return false;
		}
	}

	public void Jump()
	{
		_needToJump = true;
	}

	// Interface with monster brain
	public float HorizontalInput
	{
		set { _desiredHorizontalVelocity = value; }
	}

	public float VerticalInput
	{
		set { _desiredVerticalVelocity = value; }
	}

	public void Stop()
	{
		_desiredHorizontalVelocity = 0;
		_desiredVerticalVelocity = 0;
	}

	/// <summary>
	/// Kinematic bodies are left alone; setting their velocity has no effect.
	/// </summary>
	public void HaltVelocity()
	{
		if ( !rigidbody.isKinematic )
		{
			rigidbody.velocity = Vector3.zero;
			_desiredHorizontalVelocity = 0;
			_desiredVerticalVelocity = 0;
		}
	}

	public void HaltHorizontalVelocity()
	{
		if ( !rigidbody.isKinematic )
		{
			rigidbody.velocity = new Vector3( 0, rigidbody.velocity.y, 0 );
			_desiredHorizontalVelocity = 0;
		}
	}

	public void HaltVerticalVelocity()
	{
		if ( !rigidbody.isKinematic )
		{
			rigidbody.velocity = new Vector3( rigidbody.velocity.x, 0, 0 );
			_desiredVerticalVelocity = 0;
		}
	}

	private void OnTriggerEnter( Collider other )
	{
	}

	private void OnTriggerExit( Collider other )
	{

	}
}
