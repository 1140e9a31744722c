/*
 * Drives a peon's animation and tells its Peon when a blocking animation has ended. Each action
 * method sets Peon.WaitingForAnimation, starts its clip once and raises a flag; FixedUpdate then
 * clears the first flag in its chain whose clip has stopped and releases the wait. It also slides
 * the model to the climb start point and flashes the model's alpha while invincible. MyAnimation
 * must be set before Start, and MyPeon before any action or climb move.
 */
using UnityEngine;

public class PeonAnimationManager : MonoBehaviour 
{
	private Animation _animation;

	private Peon _peon;
	private SkinnedMeshRenderer _model;

	protected bool _movingToClimbStartPoint = false;
	public bool _isJumpingOn = false;
	public bool _isClimbing = false;
	public bool _isScuttling = false;
	public bool _isDazed = false;
	public bool _isExitingDazed = false;
	public bool _isAttacking = false;

	protected float _climbStartDistance = 0.5f;
	private float _moveSpeed = 3.0f;

	public string _oldAnimation = "idle";

	public Vector3 _cachedWorldPosition = Vector3.zero;

	private bool _invincibilityFlash = false;
	/// <summary>
	/// StartInvincibilityFrames flips the alpha once every _invincibilityFrames + 1 calls: with 7,
	/// calls 1 to 7 count up and the eighth resets the count and flips.
	/// </summary>
	private int _invincibilityFrames = 7;
	private int _currentInvincibilityFrames = 0;

	public Animation MyAnimation 
	{
		get { return _animation; }
		set
		{
			// A null value is refused with a logged error, and the previous animation is kept.
			if ( value != null )
			{
				_animation = value;
			}
			else
			{
				Debug.LogError( "Animation provided to PeonAnimationManager is null" );
			}
		}
	}

	public Peon MyPeon
	{
		set { _peon = value; }
	}

	public bool IsPlaying
	{
		get { return _animation.isPlaying; }
	}

	public bool IsReadyToStartClimb
	{
		get { return !_movingToClimbStartPoint; }
	}

	// Use this for initialization
	private void Start()
	{
		_model = _animation.GetComponentInChildren<SkinnedMeshRenderer>();
		// ClampForever holds stun on its last frame, so the _isDazed wait in FixedUpdate ends only
		// when another clip stops it.
		_animation[ "stun" ].wrapMode = WrapMode.ClampForever;
	}
	
	private void FixedUpdate()
	{
		// Move to the start point for climbing
		if ( _movingToClimbStartPoint )
		{
			// This compares |local x| with _climbStartDistance; for example, a local x of -1.2
			// gives |1.2 - 0.5| = 0.7 still to go.
			float distanceLeft = Mathf.Abs( Mathf.Abs( _animation.transform.localPosition.x ) - _climbStartDistance );
			
			// While more than one step (3 × deltaTime, which is 0.06 at 0.02 s) remains, the model
			// steps; otherwise it snaps to exactly 0.5 × MoveDirection, so it never overshoots,
			// and goes idle.
			if ( distanceLeft > _moveSpeed * Time.deltaTime )
			{
				_animation.transform.Translate( new Vector3( 0, 0, _moveSpeed * Time.deltaTime * -_peon.MoveDirection ) );
			}
			else
			{
				_animation.transform.localPosition = new Vector3( _climbStartDistance * _peon.MoveDirection, 0, 0 );
				_movingToClimbStartPoint = false;
				PlayAnimation( "idle" );
			}
		}

		// Each FixedUpdate handles at most one flag, the first in this order whose clip has
		// stopped; any later flag waits for a following step.
		if ( _isJumpingOn && !_animation.IsPlaying( "jump_on" ) )
		{
			_peon.WaitingForAnimation = false;
			_isJumpingOn = false;
		}
		else if ( _isClimbing && !_animation.IsPlaying( "climb_up" ) )
		{
			_peon.WaitingForAnimation = false;
			_isClimbing = false;
			// Ending a climb resets the model to the peon's origin, which undoes the climb start
			// offset.
			_animation.transform.localPosition = Vector3.zero;
		}
		else if ( _isScuttling && !_animation.IsPlaying( "scuttle" ) )
		{
			_peon.WaitingForAnimation = false;
			_isScuttling = false;
		}
		else if ( _isDazed && !_animation.IsPlaying( "stun" ) )
		{
			_peon.WaitingForAnimation = false;
			_isDazed = false;
		}
		else if ( _isExitingDazed && !_animation.IsPlaying( "stun_recover" ) )
		{
			_peon.WaitingForAnimation = false;
			_isExitingDazed = false;
		}
		else if ( _isAttacking && !_animation.IsPlaying( "hit" ) && !_animation.IsPlaying( "crouch_hit" ) )
		{
			_isAttacking = false;
			_peon._nextAttackIsQuickAttack = false;
		}
	}

	/// <summary>
	/// This overload neither raises _isAttacking nor randomizes the loop start points.
	/// </summary>
	public void PlayAnimation( string animationName, float crossFadeLength )
	{
		if ( _animation && !_animation.IsPlaying( animationName ) )
		{
			_animation.CrossFade( animationName, crossFadeLength );
		}
	}

	public void PlayAnimation( string animationName )
	{
		// The attack flag is raised even when the clip is already playing or no animation is set.
		if ( animationName == "hit" || animationName == "crouch_hit" )
		{
			_isAttacking = true;
		}

		if ( _animation && !_animation.IsPlaying( animationName ) )
		{
			// Cross fade
			_animation.CrossFade( animationName, 0.1f );

			// Randomize loops
			if ( animationName == "run" || animationName == "idle" || animationName == "fall" )
			{
				// Starting any of the three loops gives all three a random start point, which
				// keeps peons from looping in step.
				_animation[ "run" ].normalizedTime = Random.value;
				_animation[ "idle" ].normalizedTime = Random.value;
				_animation[ "fall" ].normalizedTime = Random.value;
			}
		}
	}

	public void PlayHopFallAnimationNow()
	{
		// Both clips queue after whatever is playing, hop first and then fall.
		_animation.PlayQueued( "hop" );
		_animation.PlayQueued( "fall" );
	}

	public void MoveToClimbStartPoint()
	{
		_movingToClimbStartPoint = true;
	}

	public void ClimbFromGroundToPeon()
	{
		// Repeated calls do not restart the clip or raise the wait again, though the flag is set
		// either way; ClimbToNextClimbingPoint, ScuttleOnTop, EnterDaze and ExitDaze follow the
		// same pattern.
		if ( !_isJumpingOn )
		{
			_peon.WaitingForAnimation = true;
			PlayAnimation( "jump_on" );
		}
		_isJumpingOn = true;
	}

	public void ClimbToNextClimbingPoint()
	{
		if ( !_isClimbing )
		{
			_peon.WaitingForAnimation = true;
			PlayAnimation( "climb_up" );
		}
		_isClimbing = true;
	}

	public void ScuttleOnTop()
	{
		if ( !_isScuttling )
		{
			_peon.WaitingForAnimation = true;
			PlayAnimation( "scuttle" );
		}
		_isScuttling = true;
	}

	public void EnterDaze()
	{
		if ( !_isDazed )
		{
			_peon.WaitingForAnimation = true;
			PlayAnimation( "stun" );
		}
		_isDazed = true;
	}

	public void ExitDaze()
	{
		if ( !_isExitingDazed )
		{
			_peon.WaitingForAnimation = true;
			PlayAnimation( "stun_recover" );
		}
		_isExitingDazed = true;
	}

	public void GetHit()
	{
		if ( !_invincibilityFlash && !_isAttacking )
		{
			// This is skipped during an invincibility flash or an attack; PlayNow starts get_hit
			// at once instead of after the current clip.
			_animation.PlayQueued( "get_hit", QueueMode.PlayNow );
		}
	}

	public void GotHitWhileClimbing()
	{
		// Undoes any climb offset and drops the wait before all clips stop for the longer hit
		// reaction.
		_animation.transform.localPosition = Vector3.zero;
		_peon.WaitingForAnimation = false;
		_animation.Stop();
		PlayAnimation( "get_hit_longer" );
	}

	public void StartInvincibilityFrames()
	{
		// Turn off
		if ( !_invincibilityFlash )
		{
			_model.renderer.material.SetColor( "_Color", new Color( _model.renderer.material.color.r, _model.renderer.material.color.g, _model.renderer.material.color.b, 255f ) );
			_invincibilityFlash = true;
		}
		if ( _currentInvincibilityFrames < _invincibilityFrames )
		{
			_currentInvincibilityFrames++;
		}
		else
		{
			_currentInvincibilityFrames = 0;

			// The flip tests for an alpha of exactly 255, so the flash alternates between 255 and
			// 0.
			if ( _model.renderer.material.color.a == 255f )
			{
				_model.renderer.material.SetColor( "_Color", new Color( _model.renderer.material.color.r, _model.renderer.material.color.g, _model.renderer.material.color.b, 0 ) );
			}
			else
			{
				_model.renderer.material.SetColor( "_Color", new Color( _model.renderer.material.color.r, _model.renderer.material.color.g, _model.renderer.material.color.b, 255f ) );
			}
		}
	}

	public void StopInvincibilityFrames()
	{
		// Turn on
		_model.renderer.material.SetColor( "_Color", new Color( _model.renderer.material.color.r, _model.renderer.material.color.g, _model.renderer.material.color.b, 0 ) );
		_invincibilityFlash = false;
	}
}
