/*
 * An enemy that drives toward a goal picked by the AI director, turning its model and turret to
 * face that way. Awake caches the mover, its starting gravity and the child trigger, and Start
 * takes the first goal. Each FixedUpdate asks for a new goal when there is none or it lies within
 * 3 units on x, sets facing and horizontal input, and stops when its trigger reports something in
 * the way. Gravity is switched off while it is grounded. At zero health it first becomes dazed,
 * and only zero health while dazed kills it and leaves a block.
 */
using UnityEngine;

public class TurretPeon : Enemy 
{
	private Turret _turret;
	private PeonMover _mover;
	private float _gravity;
	private PeonTrigger _myTrigger;

	public Animation _animation;

	private void Start()
	{
		base.Start();

		if ( !_turret )
		{
			_turret = GetComponentInChildren<Turret>();
		}

		_director.AssignNewGoal( this );
	}

	protected override void Awake()
	{
		base.Awake();
		_mover = GetComponent<PeonMover>();
		// Kept so that FixedUpdate can restore the mover's gravity when airborne, after zeroing it
		// on the ground.
		_gravity = _mover._gravity;
		_myTrigger = GetComponentInChildren<PeonTrigger>();
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		// Update AI
		if ( _director )
		{
			if ( !_optimalGoal ||
				 Mathf.Abs( transform.position.x - _optimalGoal.transform.position.x ) <= 3f )
			{
				// Find a new optimal goal
				_director.AssignNewGoal( this );
			}

			Vector3 optimalPos = _optimalGoal.transform.position;
			// An equal x counts as moving right, so the direction becomes +1.
			if ( optimalPos.x < transform.position.x )
			{
				_moveDirection = -1;
			}
			else
			{
				_moveDirection = 1;
			}
			
			if ( MoveDirection == 1 )
			{
				_animation.transform.rotation = Quaternion.Euler( 0, 180, 0 );
				_animation.transform.localPosition = new Vector3( -0.33f, 0, 0 );
				_turret.transform.localPosition = new Vector3( 1, _turret.transform.localPosition.y, _turret.transform.localPosition.z );
			}
			else
			{
				_animation.transform.rotation = Quaternion.Euler( 0, 0, 0 );
				_animation.transform.localPosition = new Vector3( 0, 0, 0 );
				_turret.transform.localPosition = new Vector3( -1.6f, _turret.transform.localPosition.y, _turret.transform.localPosition.z );
			}
			_turret.ChangeFacingDirection( _moveDirection );

			if ( _myTrigger.TurretCanMove )
			{
				_mover.HorizontalInput = _moveDirection;
			}
			else
			{
				_mover.HorizontalInput = 0;
			}
		}

		// Turn off gravity when we're touching the ground
		if ( _mover.isGrounded )
		{
			rigidbody.useGravity = false;
			_mover._gravity = 0;
		}
		else
		{
			rigidbody.useGravity = true;
			_mover._gravity = _gravity;
		}
	}

	public override void OnZeroHealth()
	{
		if( IsDazed )
		{
			KillEnemyAndCreateBlock();
		}
		else
		{
			OnDaze( 0 );
		}
	}

	protected void OnDeath()
	{
		// AI Director
		base.OnDeath();
	}

	public override void UpdateDazedCount( int playerNumber )
	{
		Globals.IncrementStats( Stats.pgplayerenemiesdazed, 1, playerNumber );
		Globals.IncrementStats( Stats.pgturretemysdazed, 1, playerNumber );
	}

	public override void UpdateUnconsciousCount( int playerNumber )
	{
		Globals.IncrementStats( Stats.pgenemieskilled, 1, playerNumber );
		Globals.IncrementStats( Stats.pgturretemyskilled, 1, playerNumber );
	}
}
