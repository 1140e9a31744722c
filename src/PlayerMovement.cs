/*
 * Drives a player's movement and its animations through the sibling Mover, PlayerAnimations,
 * PlayerAttack and Bow components, and tells what the player stands on by raycasting down from the
 * player's CenterMarker. Start needs a parent with PlayerControls and a Globals._players entry for
 * that player number. FixedUpdate undoes any physics step that moves the body farther than
 * _maxVelocity, putting back the last position and velocity.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour {

	private Mover _mover;
	private PlayerAnimations _animations;
	private PlayerAttack _playerAttack;
	private Bow _bow;
	private Vector3 _lastPosition = Vector3.zero;
	private int _preventCatapultCount = 0;
	public float _maxVelocity = 10.0f;
	private Vector3 _lastVelocity = Vector3.zero;
	private int _maxPreventCatapultCount = 10;
	private int _playerNumber;
	private CenterMarker _centerMarker;

	// Use this for initialization
	static float _runWalkBoundary = 0.7f;
	void Start()
	{
		_mover = GetComponent<Mover>();
		_animations = GetComponent<PlayerAnimations>();
		_playerAttack = GetComponent<PlayerAttack>();
		_bow = GetComponent<Bow>();
		transform.localRotation = Quaternion.Euler (0.0f, 90.0f, 0.0f);
		_lastPosition = transform.position;
		_lastVelocity = rigidbody.velocity;
		_playerNumber = transform.parent.GetComponent<PlayerControls>()._playerNumber;
		_centerMarker = Globals._players[_playerNumber]._centerMarker;
	}

	void FixedUpdate()
	{
		Vector3 distanceMoved = transform.position - _lastPosition;
		// This compares the distance moved in one physics step, not a speed; for example, 12 units
		// in a step with the default 10 is undone.
		if (distanceMoved.magnitude > _maxVelocity)
		{
            // Up to ten corrections in a row are tried; after that the error is logged and the
            // editor is paused.
            if( _preventCatapultCount < _maxPreventCatapultCount )
            {
				Debug.LogError( "PREVENTING CATAPULT " + _preventCatapultCount);
				_preventCatapultCount++;
				Debug.Log( "Current position: " + transform.position + " Last position: " + _lastPosition + " Distance: " + (transform.position - _lastPosition).magnitude);
                Debug.Log( "Current velocity: " + rigidbody.velocity + " Last velocity: " + _lastVelocity );
				transform.position = _lastPosition;
				// A last velocity that is already over the limit would launch the body again, so
				// it is set to zero instead.
				if( _lastVelocity.magnitude < _maxVelocity )
				{
					rigidbody.velocity = _lastVelocity;
				}
                else
                {
                    rigidbody.velocity = Vector3.zero;
                }
			}
			else
			{
				Debug.LogError( "EPIC FAIL TO RESOLVE CATAPULT" );
				Debug.Break();
			}
			
		}
		else
		{
			// Any normal step resets the count of corrections in a row.
			_preventCatapultCount = 0; 
		}
        // These are recorded after any correction, so the next step measures from the restored
        // state.
        _lastVelocity = rigidbody.velocity;
		_lastPosition = transform.position;
	}
	
	public void SetFacing( float direction ) 
	{
		if (direction != 0.0f && _playerAttack.IsAttacking == false && _mover.IsClimbing == false)
		{
			_animations.PlayTurnAnimation( Mathf.Sign(direction) == 1 );
		}
	}
	
	public GameObject IsOnABlock()
	{
		if( _mover.IsGrounded && ( _mover.IsClimbing == false ) )
		{
			Ray ray = new Ray( _centerMarker.transform.position, Vector3.down );
			RaycastHit hit;
			// Only layers 9 and 13 are hit, within 2.5 units below the center marker; while
			// climbing no block is ever reported.
			if( Physics.Raycast(ray, out hit, 2.5f, (1 << 9) | (1 << 13) ) )
			{
				return hit.collider.gameObject;
			}
				
		}
		
		return null;
	}

    public Enemy IsOnAnEnemy()
    {
        if (_mover.IsGrounded)
        {
            Ray ray = new Ray(_centerMarker.transform.position, Vector3.down);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 2.5f, 1 << 11))
            {
                // A Gyrocopter on the enemy layer counts as no enemy.
                return hit.collider.gameObject.GetComponent<Gyrocopter>() != null ? null : hit.collider.gameObject.GetComponent<Enemy>();
            }
        }

        return null;
    }
	
	public Catwalk IsOnACatwalk()
	{
		if( _mover && _mover.IsGrounded && _centerMarker )
		{
			Ray ray = new Ray( _centerMarker.transform.position, Vector3.down );
			RaycastHit hit;
			if( Physics.Raycast(ray, out hit, 2.5f ) )
			{
				Transform parent = hit.collider.transform.parent;
				if( parent )
				{
					// A collider on any layer counts; the Catwalk is looked for on the hit
					// collider's parent and that parent's children.
					return parent.GetComponentInChildren<Catwalk>();
				}
			}
		}
		return null;
	}
	
	public bool IsFacingLeft
	{
		get{ return _animations.facing == PlayerAnimations.FacingStatus.IS_LEFT ||
				_animations.facing == PlayerAnimations.FacingStatus.TURNING_LEFT; }
	}
	
	public bool IsFacing( GameObject otherObject )
	{
		// True when facing left matches whether the nearest point on the other object's box lies
		// to the left of this player.
		return IsFacingLeft == ( Gnomath.NearestPointOnOOBB( otherObject.transform, transform.position ).x < transform.position.x );
	}

	public bool IsGrounded
	{
		get{ return _mover.IsGrounded; }
	}
	
	public void Move( Vector3 currentDirection )
	{
		if( _animations.IsPullingUp )
		{
			return;
		}
		// Climbing with any x or y input plays the climb animation; otherwise x chooses the
		// animation: idle at zero, run above 0.7 in magnitude, walk for anything else, so 0.5
		// walks and -0.9 runs.
		if( _mover.IsClimbing && ( currentDirection.x != 0.0f || currentDirection.y != 0.0f ) )
		{
			_animations.PlayClimbAnimation();
		
		}
		else if( currentDirection.x == 0.0f )
		{
			_animations.PlayIdleAnimation();
		}
		else if( Mathf.Abs( currentDirection.x ) > _runWalkBoundary )
		{
			_animations.PlayRunAnimation();
		}
		else
		{
			_animations.PlayWalkAnimation();
		}
		
		// While a melee or bow attack is charging, the mover is stopped, but the chosen animation
		// still plays.
		if (((_playerAttack.IsChargeAttacking == false) && (_bow.IsCharging == false)) )
		{
			_mover.Input = currentDirection;
		}
		else
		{
			_mover.Stop();
		}
	}

	public int GetPlayerNumber()
	{
		return(_playerNumber);
	}
	
	public void MoveReleased()
	{
        _animations.PlayIdleAnimation();
		_mover.Input = Vector3.zero;
	}

    public void StopMovement()
    {
		_mover.Stop();
	}

    public Vector3 GetForwardVector()
    {
        return IsFacingLeft ? Vector3.left : Vector3.right;
    }

    #region jump
	public void Jump()
	{
		// A jump is ignored while an attack is under way.
		if (_playerAttack.IsAttacking == false)
		{
			_animations.CrossFadeAnimation(PlayerAnimations._jumpAnimationName, 0.05f);
			_mover.StartJumping(false,false);
		}
	}
	
	public void JumpReleased()
	{
		_mover.StopJumping();
	}
	#endregion
}
