/*
 * Carries one object for the player and decides where and when to put it down. PickUpObject claims
 * the object, makes its rigidbody light, gravity-free and non-rotating, and applies turret
 * upgrades; each FixedUpdate then moves it to a point beside the shoulders. ReleaseObject does not
 * drop at once: it only chooses a drop mode in _shouldDrop, sometimes lifting players near the
 * spot. The next FixedUpdate moves the object and sets JUSTDROPPED, and the step after that
 * FinishReleaseObject restores physics and clears _carriedObject. GetDropLocation and
 * ObstaclesExist supply the raycast placement checks, with (-1,-1,-1) meaning no usable spot.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerCarryManager : MonoBehaviour
{
	/// <summary>
	/// Layer masks for the drop raycasts, the obstacle RaycastAll and the player overlap sphere;
	/// each set bit admits one layer.
	/// </summary>
	private const int _dropRaycastMask = 8704;
	private const int _obstacleRaycastMask = 31232;
	private const int _playerLayerMask = 256;

	/// <summary>
	/// Set only through the alert methods below and read through the matching accessors;
	/// alertCollisionDone clears all three, and FinishReleaseObject calls it.
	/// </summary>
	private bool _isCollidingOnLeft, _isCollidingOnRight, _isCollidingOnTop;
	public GameObject _carriedObject = null;
	public Transform _idealCarryLocation;
	public Transform _playerCenter;
	public PlayerMovement _movement;
	public Mover _mover;
	/// <summary>
	/// Extra vertical gap used when dropping below and when lifting players out of the drop spot.
	/// </summary>
	private float _dropMargin = 0.1f;
	public float _carriedObjectGlowBrightness = 0.1f;
	/// <summary>
	/// Height of the second, raised path that side drops try when the level path hits a block.
	/// </summary>
	private float _levelTwoBlockDropHeight = 1.5f;
	private int _playerNumber = 0;
	/// <summary>
	/// Drop state machine read each FixedUpdate: NONE carries, BELOW/LEFT/RIGHT/LOCATION move the
	/// object once, JUSTDROPPED finishes the release on the following step.
	/// </summary>
	private DropBlockLocation _shouldDrop;
	public float _dropInFrontDistance = 1.8f;
	/// <summary>
	/// Only read while _shouldDrop is LOCATION.
	/// </summary>
	private Vector3 _locationToDrop;
	public PlayerAnimations _playerAnimations;
	public AudioSource _audioSource;

	public Transform _playerShoulders;
	public Vector3 offsetFromShoulders;
	public PlayerCarryTrigger _playerCarryTrigger;
	
	void Start()
	{
		// The carry target is the trigger's own transform, so moving _idealCarryLocation each step
		// also moves the trigger that reports overlaps.
		_idealCarryLocation = _playerCarryTrigger.transform;
		_playerCenter = GetComponentInChildren<CenterMarker>().transform;
	}

	/// <summary>
	/// Needs a non-null _carriedObject; Blocks are placed through SetAbsolutePosition, anything
	/// else by setting its transform.
	/// </summary>
	void MoveObject(Vector3 destination)
	{
		Block block = _carriedObject.GetComponent<Block>();
		
		if (block)
		{
			block.SetAbsolutePosition(destination);
		}
		else
		{
			_carriedObject.transform.position = destination;
		}
	}

	void FixedUpdate()
	{
		// The x part of offsetFromShoulders is multiplied by the facing direction value, mirroring
		// the carry point when facing flips; y is added unchanged and z is zero.
		_idealCarryLocation.position = _playerShoulders.position + new Vector3(_playerAnimations.GetFacingDirection() * offsetFromShoulders.x,
		                                                                   offsetFromShoulders.y, 0);

		if (_carriedObject)
		{
			if (_shouldDrop == DropBlockLocation.NONE)
			{
				MoveObject(_idealCarryLocation.position);
			}
			else if (_shouldDrop == DropBlockLocation.JUSTDROPPED)
			{
				// Reset before finishing so the state is NONE once _carriedObject is cleared.
				_shouldDrop = DropBlockLocation.NONE;
				FinishReleaseObject();
			}
			else 
			{
				if (_shouldDrop == DropBlockLocation.BELOW) 
				{
					DropBelow();
				}
				else if (_shouldDrop == DropBlockLocation.LEFT) 
				{
					if (!DropToSide())
					{
						// A failed side drop has already switched _shouldDrop to BELOW through
						// PrepDropBelow, or to NONE when that fails too, so returning here keeps
						// that state and the next step drops below or carries on instead of
						// marking the drop done.
						return;
					}
				}
				else if (_shouldDrop == DropBlockLocation.RIGHT) 
				{
					if (!DropToSide())
					{
						return;
					}
				}
				else if (_shouldDrop == DropBlockLocation.LOCATION) 
				{
					// The stored point is used as given, with no obstacle check at this stage.
					_playerAnimations.PlayAnimation(PlayerAnimations._dropBelowAnimationName);
					MoveObject(_locationToDrop);
				}

				// Each drop path that moved the object lands here, so FinishReleaseObject runs one
				// FixedUpdate later rather than in the same step.
				_shouldDrop = DropBlockLocation.JUSTDROPPED;
			}
		}
	}

	/// <summary>
	/// Returns true after moving the object to a side spot; with no side spot it falls back to
	/// PrepDropBelow, which also lifts the player.
	/// </summary>
	bool DropToSide()
	{
		Vector3 dropLoc = GetDropLocation(_shouldDrop);
		if (dropLoc == new Vector3(-1, -1, -1))
		{//can't drop to the side, drop below instead
			if (!PrepDropBelow())
			{
				_shouldDrop = DropBlockLocation.NONE;//means we slipped
			}
			return false;
		}
		_playerAnimations.PlayAnimation(PlayerAnimations._dropFrontAnimationName);
		MoveObject(dropLoc);
		// While airborne the dropped object takes the player's velocity.
		if (!_movement.IsGrounded)
		{
			PassVelocityToCarriedObject();
		}

		return true;
	}

	void DropBelow()
	{
		_playerAnimations.PlayAnimation(PlayerAnimations._dropBelowAnimationName);
		MoveObject(GetDropLocation(DropBlockLocation.BELOW));
	}

	enum HitResult
	{
		NONE,
		HIT_BLOCK,
		HIT_ENEMY
	};

	/// <summary>
	/// Returns Vector3.zero when nothing is carried and (-1,-1,-1) when no spot fits or the mode
	/// has no placement rule.
	/// </summary>
	Vector3 GetDropLocation(DropBlockLocation where)
	{
		if (!_carriedObject)
		{
			return Vector3.zero;
		}
		RaycastHit hit;
		float xOffset;
		
		if (where == DropBlockLocation.BELOW)
		{
			// Casts 5 units down from half a unit above the player, then 4 units from 0.2 to the
			// right; a hit snaps x to the hit object's x, otherwise x stays.
			Physics.Raycast(transform.position + new Vector3(0, .5f, 0), Vector3.down, out hit, 5, _dropRaycastMask);
			if (hit.collider)
			{
				xOffset = hit.collider.transform.position.x - this.transform.position.x;
			}
			else
			{
				Physics.Raycast(transform.position + new Vector3(.2f, .5f, 0), Vector3.down, out hit, 4, _dropRaycastMask);
				if (hit.collider)
				{
					xOffset = hit.collider.transform.position.x - this.transform.position.x;
				}
				else
				{
					xOffset = 0;
				}
			}
			// Example: player at (3,2,0), hit object at x 3.4, object 1 tall, margin 0.1 gives
			// xOffset 0.4 and a drop point of (3.4, 1.4, 0).
			return transform.position - new Vector3(-xOffset, _dropMargin + (_carriedObject.collider.bounds.max.y - _carriedObject.collider.bounds.min.y)/2f, 0);
		}
		else if (where == DropBlockLocation.LEFT || where == DropBlockLocation.RIGHT)
		{
			bool dropToRight = where == DropBlockLocation.RIGHT;

			// Casts 2 units sideways from 0.5 below the player, then from 2 below if the first ray
			// finds nothing.
			Physics.Raycast(transform.position - new Vector3(0, .5f, 0), new Vector3(dropToRight ? 1 : -1, 0, 0), out hit, 2, _dropRaycastMask); //this is to collide with either the terrain or the blocks only.
			if (!hit.collider)
			{
				Physics.Raycast(transform.position - new Vector3(0, 2, 0), new Vector3(dropToRight ? 1 : -1, 0, 0), out hit, 2, _dropRaycastMask);
			}
			if (hit.collider)
			{
				xOffset = hit.collider.transform.position.x - _playerCenter.position.x;
			}
			else
			{
				// With no hit the spot is a fixed distance ahead, e.g. 1.8 to the left gives
				// xOffset -1.8.
				xOffset = _dropInFrontDistance * (dropToRight ? 1 : -1);
			}
			
			// Checks the level path from the player center to the spot; an enemy rules out the
			// side drop, a block or terrain makes it try the path raised by
			// _levelTwoBlockDropHeight.
			HitResult obstaclesFound = ObstaclesExist(_playerCenter.position, 
			                      new Vector3(Mathf.Sign(xOffset), 0, 0), _carriedObject, Mathf.Abs(xOffset));

			if (obstaclesFound == HitResult.NONE)
			{
				return _playerCenter.position + new Vector3(xOffset, 0, 0);
			}
			else if (obstaclesFound != HitResult.HIT_ENEMY)
			{
				//we hit a block, let's see if we can drop it to high ground instead

				if (ObstaclesExist(_playerCenter.position + new Vector3(0, _levelTwoBlockDropHeight, 0), 
				                            new Vector3(Mathf.Sign(xOffset), 0, 0), _carriedObject, Mathf.Abs(xOffset)) == HitResult.NONE)
				{	//We didn't hit anything in the second layer, we're safe.
					return _playerCenter.position + new Vector3(xOffset, _levelTwoBlockDropHeight, 0);
				}
			}
			// Callers compare against this exact vector to detect that no side spot was found.
			return new Vector3(-1, -1, -1);
		}
		else if (where == DropBlockLocation.LOCATION)
		{
			return _locationToDrop;
		}
		return new Vector3(-1, -1, -1);
	}

	void PassVelocityToCarriedObject()
	{
		// Kinematic or missing rigidbodies keep their velocity unchanged.
		if (_carriedObject && !_carriedObject.rigidbody.isKinematic)
		{
			_carriedObject.rigidbody.velocity = this.rigidbody.velocity;
		}
	}

	bool CeilingAbove(Vector3 position)
	{
		// Anything within 3 units straight up, enemy or block, counts; the carried object and
		// catwalks do not.
		return !(ObstaclesExist(position, Vector3.up, _carriedObject, 3.0f) == HitResult.NONE);
	}
	/// <summary>
	/// Determine existence of any obstacles along a 
	/// trajectory from position up to distance in the specified direction
	/// </summary>
	/// <returns>whether or not there are any objects. </returns>
	HitResult ObstaclesExist(Vector3 position, Vector3 direction, GameObject ignoreObject, float distance)
	{
		// Returns HIT_ENEMY if any counted hit has an Enemy, even when blocks were also hit;
		// otherwise HIT_BLOCK for any other counted hit, else NONE.
		RaycastHit[] hits;
		bool hitEnemy = false, hitTerrain = false;

		hits = Physics.RaycastAll(position, direction, distance, _obstacleRaycastMask);

		foreach (RaycastHit hit in hits)
		{
			if (hit.collider.gameObject == ignoreObject)
			{
				continue;
			}
			Catwalk catwalk = hit.collider.gameObject.GetComponent<Catwalk>();
			if (catwalk)
			{
				continue;
			}
			if (hit.collider.gameObject.GetComponent<Enemy>())
			{
				hitEnemy = true;
			}
			// Every counted hit, enemy or not, sets this flag.
			hitTerrain = true;
		}
		if (hitEnemy)
		{
			return HitResult.HIT_ENEMY;
		}
		else if (hitTerrain)
		{
			return HitResult.HIT_BLOCK;
		}
		return HitResult.NONE;
	}

	public Block Block
	{
		get
		{
			// Null when nothing is carried or the object has no Block.
			return _carriedObject ? _carriedObject.GetComponent<Block>() : null;
		}
	}

	/// <summary>
	/// The object is stored before the canBeCarried check, so ReleaseObject(false) treats it as
	/// carried and runs its drop path.
	/// </summary>
	public void PickUpObject(GameObject myObject)
	{
		_carriedObject = myObject;
		Hookshotable hookshotable = _carriedObject.GetComponent<Hookshotable>();
		if (!hookshotable.canBeCarried)
		{
			ReleaseObject(false);
			return;
		}
		Block block = _carriedObject.GetComponent<Block>();
		block.IsBeingCarried = true;

		CarriedObjectManager carriedObjectManager = _carriedObject.AddComponent<CarriedObjectManager>();
		carriedObjectManager.setPlayerCarryManager(this);
		hookshotable.isCurrentlyCarried = true;
			
		// Player and object stop colliding while carried; FinishReleaseObject turns collision back
		// on.
		Physics.IgnoreCollision(this.collider, _carriedObject.collider, true);
		MoveObject(_idealCarryLocation.transform.position);

		// The tutorial prefab is spawned on each pickup until the action is recorded.
		if (!PlayerProfile.HaveAllDoneAction("heldBlock"))
		{
			Instantiate(Resources.Load("Tutorials/HookshotDrop"));
			PlayerProfile.DoAction("heldBlock");
		}

		_playerAnimations.PlayAnimation(PlayerAnimations._pickUpAnimationName);

		hookshotable.InstantGlow(Globals._players[_playerNumber]._color, _carriedObjectGlowBrightness);

		// The body is left non-kinematic but light and without gravity, and MoveObject sets its
		// position every FixedUpdate.
		Rigidbody carriedRB = _carriedObject.GetComponent<Rigidbody>();
		if (carriedRB)
		{
			carriedRB.isKinematic = false;
			carriedRB.mass = .1f;
			carriedRB.freezeRotation = true; //keeps spinning turrets from rotating the block
			carriedRB.useGravity = false;
		}

		Turret turret = _carriedObject.GetComponentInChildren<Turret>();
		if (turret)
		{
			// The 2x rate applies with the first ability; the 3x check runs only inside it, so the
			// third ability alone gives no boost.
			if (Globals.GetStats(Stats.tworateability, _playerNumber) != 0)
			{
				turret.SetAttackRateMultiplier(2f);
				if (Globals.GetStats(Stats.threerateability, _playerNumber) != 0)
				{
					turret.SetAttackRateMultiplier(3f);
				}
			}
			if (Globals.GetStats(Stats.aoeturretsability, _playerNumber) != 0)
			{
				turret.SetAOEStatus(true);
			}
			if (Globals.GetStats(Stats.missileturretability, _playerNumber) != 0)
			{
				turret.SetMissileStatus(true);
			}
			if (Globals.GetStats(Stats.fireturretability, _playerNumber) != 0)
			{
				turret.SetFireStatus(true);
			}
			turret.SetLinkedPlayer(_playerNumber);
		}
		// Upward clearance needed: center-to-carry-point distance plus half the object height,
		// e.g. 1.2 plus 0.5 gives 1.7.
		float verticalOffset = Mathf.Abs(_playerCenter.position.y - _idealCarryLocation.position.y) +
			Mathf.Abs((_carriedObject.collider.bounds.max.y - _carriedObject.collider.bounds.min.y) / 2f);
		if (ObstaclesExist(_playerCenter.position, Vector3.up, myObject,
			verticalOffset) != HitResult.NONE)
		{
			Debug.Log("We ran into an enemy/player/block trying to pick up our block, dropping it");
			ReleaseObject(false);
			return;
		}
	}

	/// <summary>
	/// Skips placement and restores physics wherever the object is now.
	/// </summary>
	public void ReleaseObjectImmediately()
	{
		if (_carriedObject)
			FinishReleaseObject();
	}

	public void ReleaseObject(bool shouldDropBelowPlayer)
	{
		if (!_carriedObject)
		{
			return;
		}
		// Airborne and not climbing forces a side drop instead of dropping below.
		if (_mover.IsAirborne && !_mover.IsClimbing)
			shouldDropBelowPlayer = false;
		// A carried object with PlayerAnimations is set at this player's position, faced right and
		// let go directly, without FinishReleaseObject.
		PlayerAnimations anims  = _carriedObject.GetComponent<PlayerAnimations>();
		if (anims)
		{
			MoveObject(this.transform.position);
			Hookshotable hooky = _carriedObject.GetComponent<Hookshotable>();
			hooky.StopGlow();
			hooky.isCurrentlyCarried = false;
			anims.transform.rotation = Quaternion.Euler(0, 90, 0);
			anims.facing = PlayerAnimations.FacingStatus.IS_RIGHT;
			_carriedObject.rigidbody.isKinematic = false;
			_carriedObject = null;
			return;
		}

		Globals.PlaySound(GnomadSound.PL_PLACEBLOCK, _audioSource, false); //go place block noise

		if (shouldDropBelowPlayer && CeilingAbove(_playerCenter.position))
			shouldDropBelowPlayer = false;

		if (shouldDropBelowPlayer)
		{
			// Below first, then to the side; if both fail the mode is NONE and the object stays
			// carried.
			if (!PrepDropBelow())
				if (!PrepDropToSide())
				{
					_shouldDrop = DropBlockLocation.NONE;//means we slipped
					return;
				}
		}
		else
		{
			// When standing on a block, try 1.5 units beside it in the facing direction; e.g. a
			// block at x 4 facing left gives x 2.5, used only if a ray from the block's center
			// finds nothing within 1.5.
			GameObject overlapObject = _movement.IsOnABlock();
			if (overlapObject != null)
			{				
				Vector3 dropLoc = overlapObject.transform.position;
				float blockWidth = 1.5f;
				Vector3 direction = Vector3.zero;
				if (_movement.IsFacingLeft)
				{
					dropLoc.x -= blockWidth;
					direction = Vector3.left;
				}
				else
				{
					dropLoc.x += blockWidth;
					direction = Vector3.right;
				}
				Ray checkSide = new Ray(overlapObject.transform.position, direction);
				if (!Physics.Raycast(checkSide, blockWidth, _dropRaycastMask))
				{//we have open space next to us, place it to the side
					_locationToDrop = dropLoc;
					_shouldDrop = DropBlockLocation.LOCATION;
					if (!MoveCollidingPlayers(_shouldDrop))
					{
						_shouldDrop = DropBlockLocation.NONE;
						return;
					}
					Globals.IncrementStats(Stats.pgblocksdroponedge, 1, _playerNumber);
				}
				else
				{
					// Side first, then below.
					if (!(PrepDropToSide() || PrepDropBelow()))
					{
						_shouldDrop = DropBlockLocation.NONE;//means we slipped
						return;
					}
				}
			}
			else
			{
				if (!(PrepDropToSide() || PrepDropBelow()))
				{
					_shouldDrop = DropBlockLocation.NONE;//means we slipped
					return;
				}
			}
		}

		// Reached only once a drop mode is set; the object itself moves on the next FixedUpdate.
		_movement.StopMovement();
		
		CarriedObjectManager carriedObjectManager = _carriedObject.GetComponent<CarriedObjectManager>();

		if (carriedObjectManager)
		{
			carriedObjectManager.SetSilenced(true); //don't clank when we put down our block
		}

		Block block = _carriedObject.GetComponent<Block>();
		if (block)
		{
			block.IsBeingCarried = false;
		}

	}

	/// <summary>
	/// The result of MoveCollidingPlayers is not checked, so the LOCATION drop goes ahead either
	/// way.
	/// </summary>
	public void DropToLocation(Vector3 newLoc)
	{
		if (!_carriedObject)
		{
			return;
		}

		_locationToDrop = newLoc;
		_shouldDrop = DropBlockLocation.LOCATION;
		MoveCollidingPlayers(_shouldDrop);
	}
	/// <summary>
	/// _shouldDrop is set before the check and left set on failure; callers reset it to NONE when
	/// every option fails.
	/// </summary>
	bool PrepDropToSide()
	{
		if (_movement.IsFacingLeft)
		{
			_shouldDrop = DropBlockLocation.LEFT;
		}
		else
		{
			_shouldDrop = DropBlockLocation.RIGHT;
		}
		return MoveCollidingPlayers(_shouldDrop);
	}

	/// <summary>
	/// Fails under a ceiling or when a player at the spot can't be lifted.
	/// </summary>
	bool PrepDropBelow()
	{
		if (CeilingAbove(_playerCenter.position))
		{
			return false;
		}

		if (!MoveCollidingPlayers(DropBlockLocation.BELOW))
		{
			return false;
		}
		_shouldDrop = DropBlockLocation.BELOW;
		// Lifts the player by object height plus 0.1 plus margin, e.g. 1.2 for a 1-tall object, so
		// the object fits underneath.
		transform.position += new Vector3(0, 0.1f + _dropMargin + (_carriedObject.collider.bounds.max.y - _carriedObject.collider.bounds.min.y), 0);
		Globals.IncrementStats(Stats.pgblocksdropbelowplyr, 1, _playerNumber);
		return true;
	}

	enum DropBlockLocation { NONE, BELOW, LEFT, RIGHT, LOCATION, JUSTDROPPED};

	#region other movement stuff
	/// <summary>
	/// Returns false when nothing is carried, no spot exists, or a player in line with the spot has
	/// a ceiling above the spot.
	/// </summary>
	bool MoveCollidingPlayers(DropBlockLocation location)
	{
		if (!_carriedObject)
		{
			return false;
		}
		Vector3 dropLocation = GetDropLocation(location);
		if (dropLocation == new Vector3(-1, -1, -1))
		{//we can't drop the block here
			return false;
		}
		// Search radius is 0.7 times the object's width.
		Collider[] cols = Physics.OverlapSphere(dropLocation, ((_carriedObject.collider.bounds.max.x - _carriedObject.collider.bounds.min.x)*.7f), _playerLayerMask);
		foreach (Collider col in cols)
		{
			if (col.GetComponent<PlayerMovement>())
			{
				Vector3 offsetFromCenter = col.transform.position - dropLocation;
				// Players more than 0.5 away horizontally are left alone.
				if (Mathf.Abs(offsetFromCenter.x) > .5f)
				{//if our colliding player ISN'T near where we're trying to drop
					continue;
				}
				if (CeilingAbove(dropLocation))
				{
					return false;
				}
				if (col.gameObject == base.gameObject)
				{//if it's ourself and we're inline, don't move ourself; couldn't resist the pun.
					continue;
				}
				float verticalOffset = _carriedObject.collider.bounds.max.y - _carriedObject.collider.bounds.min.y;
				// A player more than one object height below the spot first gets one extra height;
				// e.g. height 1 and margin 0.1 lift 1.2, or 2.2 in that case.
				if ((dropLocation - col.transform.position).y > verticalOffset )
				{
					col.gameObject.transform.position += new Vector3(0, verticalOffset, 0);
				}
				col.gameObject.transform.position += new Vector3(0, 0.1f + _dropMargin + verticalOffset, 0);//we are inline - move them up
			}
		}
		return true;
	}

	#endregion


	/// <summary>
	/// Undoes the pickup setup and leaves the object to normal physics.
	/// </summary>
	void FinishReleaseObject()
	{
		Physics.IgnoreCollision(this.collider, _carriedObject.collider, false);
		// Snaps z to the nearest multiple of 90, e.g. 100 becomes 90; x and y rotation are zeroed.
		float modifiedZrot = Mathf.Round(_carriedObject.transform.eulerAngles.z / 90f) * 90f;
		_carriedObject.transform.rotation = Quaternion.Euler(0, 0, modifiedZrot); // fix rotation so it rests on the ground perfectly
		
		Hookshotable hooky = _carriedObject.GetComponent<Hookshotable>();
		if (hooky)
		{
			hooky.StopGlow();
			hooky.isCurrentlyCarried = false;
		}

		if (_carriedObject.rigidbody)
		{
			_carriedObject.rigidbody.freezeRotation = false;
			_carriedObject.rigidbody.mass = 1.0f;
			_carriedObject.rigidbody.useGravity = true;
			_carriedObject.rigidbody.isKinematic = false;
		}

		CarriedObjectManager carriedObjectManager = _carriedObject.GetComponent<CarriedObjectManager>();

		if (carriedObjectManager)
		{
			carriedObjectManager.Stop();
			Destroy(carriedObjectManager);
		}

		Block block = _carriedObject.GetComponent<Block>();
		if (block)
		{
			block.Sticky = true;
			SendMessageUpwards("IncrementPlayerStat", Stats.pgblocksdrop);
			// Experience halves with each earlier drop and is cut to an integer, e.g. base 40
			// dropped twice gives 10, so later drops reach 0 and show no text; it is read before
			// block.Drop().
			int dropExperience = (int)(block._baseExp / Mathf.Pow(2.0f, block.GetTimesDropped()));
			if(dropExperience > 0)
			{
				List<GameObject> playerMessageTarget = new List<GameObject>();
				playerMessageTarget.Add(this.gameObject);
				
				if(!Globals._game._isTutorial)
				{
					Globals._game.CreateFlyingText<ExperienceText>("ExperienceText" ,this.transform.position, playerMessageTarget, dropExperience.ToString(), _playerNumber); //show experience gained from dropping the block
				}
			}

			block.Drop();

		}

		alertCollisionDone();

		_carriedObject = null;
	}

	public bool isCarryingObject()
	{
		return _carriedObject != null;
	}

	public bool isCarryingAndColliding()
	{
		// True only while carrying and touching on the left or right.
		return _carriedObject != null && (_isCollidingOnLeft || _isCollidingOnRight); 
	}
	public bool isCollidingOnRight()
	{
		return _isCollidingOnRight;
	}
	public bool isCollidingOnLeft()
	{
		return _isCollidingOnLeft;
	}
	public bool IsCollidingOnTop()
	{
		return _isCollidingOnTop;
	}
	public float getCarriedObjectWidth()
	{
		if (_carriedObject == null)
		{
			return 0;
		}
		else
		{
			// Zero when nothing is carried.
			return Mathf.Abs(_carriedObject.collider.bounds.max.x - _carriedObject.collider.bounds.min.x);
		}
	}
	public float getPlayerWidth()
	{
		return Mathf.Abs(this.collider.bounds.max.x - this.collider.bounds.min.x);
	}
	public void SetPlayerNumber(int number)
	{
		_playerNumber = number;
	}
	public void alertCollisionHappening(bool collideOnRight)
	{
		// Exactly one side is marked at a time.
		_isCollidingOnRight = collideOnRight;
		_isCollidingOnLeft = !collideOnRight;
	}
	public void alertCollisionDone()
	{
		_isCollidingOnRight = false;
		_isCollidingOnLeft = false;
		_isCollidingOnTop = false;
	}
	public void alertCollisionHappeningOnTop()
	{
		_isCollidingOnTop = true;
	}
	public void AlertCollisionDoneOnTop()
	{
		_isCollidingOnTop = false;
	}
}
