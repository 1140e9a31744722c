/*
 * Drives a player's grappling hook through three states: idle aiming, firing toward a point or a
 * chosen target, and returning with whatever it caught. While idle, AimHookshot calls
 * FindBestShotDirection to pick the in-range Hookshotable whose direction best matches the stick,
 * making it glow and marking it targeted. HookshotPressed starts a shot through enableHookshot.
 * FixedUpdate then moves the hook end each physics step, calls PickUpObject on contact, and while
 * returning drags the caught object until RetractAndCheckIfReturned reports arrival, when the
 * object is handed to PlayerCarryManager. ReleaseObject, HookshotReleased and OnZeroHealth undo
 * the carry changes, and StopGlows clears the target flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hookshot : MonoBehaviour {
	/// <summary>
	/// FixedUpdate and ActionState branch on this value, and setState can overwrite it directly.
	/// </summary>
	public HookshotState currentState;

	private LineRenderer line;
	public Material lineMaterial;

	public GameObject hookshotEnd;
	public Transform handLocation;

	public Transform aimCenter;

	public GameObject _hookshotFireEffect;

	private PlayerCarryManager _playerCarryManager;
	/// <summary>
	/// Target position recorded on the previous firing step, used to detect a target that is not
	/// moving.
	/// </summary>
	private Vector3 lastTargetPos;

	private float lineWidth = 0.05f;

	/// <summary>
	/// Set by AimHookshot; used as the flight path when there is no target and for the launch angle
	/// in enableHookshot.
	/// </summary>
	private Vector3 normalizedHookshotDirection = Vector3.zero;
	public float hookshotAimOffsetHoriz = 1;
	public float hookshotAimOffsetVert = 1;
	public float hookshotFireSpeed = 15;
	public float hookshotReturnSpeed = 30;
	public float hookshotDistance = 7;
	/// <summary>
	/// Cosine threshold for accepting a target: 0.95 lets a target lie up to about 18 degrees off
	/// the aim direction.
	/// </summary>
	public float minTargetDotProduct = .95f;
	/// <summary>
	/// Changed only through SetHookshotRangeMultiplier; with the defaults HookshotDistance is 7 * 1
	/// = 7.
	/// </summary>
	float hookshotDistanceMultiplier = 1f;

	public float _highlightedObjectGlowBrightness = 0.4f;

	/// <summary>
	/// The hook counts as returned within 1.1 units of aimCenter, or within 2.5 units while it
	/// carries an object.
	/// </summary>
	public float hookshotReturnProximity = 1.1f;
	public float hookshotPlusBoxReturnProximity = 2.5f;

	// Raycast Vars
	public Hookshotable _bestTarget = null;
	public Hookshotable _lastBestTarget = null;

	/// <summary>
	/// Shared by the firing and returning phases to spot a distance that grows between steps; reset
	/// to infinity on each state change so the first comparison never trips.
	/// </summary>
	float lastFrameDistFromTarget = float.PositiveInfinity;

    List<Vector3> _blockDirections = new List<Vector3>();
    PlayerAnimations _animations = null;

	AudioSource _audioSource = null;
    PlayerMovement _movement = null;

	int _playerNumber = 0;

    /// <summary>
    /// ACTIVE while the hook is out (FIRING or RETURNING), IDLE otherwise.
    /// </summary>
    public ActionManager.ActionState ActionState
    {
        get
        {
            if (currentState == HookshotState.FIRING || currentState == HookshotState.RETURNING)
            {
                return ActionManager.ActionState.ACTIVE;
            }
            else
            {
                return ActionManager.ActionState.IDLE;
            }
        }
    }

    /// <summary>
    /// Effective range, for example 7 * 1.5 = 10.5 after SetHookshotRangeMultiplier(1.5).
    /// </summary>
    public float HookshotDistance
    {
        get
        {
            return hookshotDistance * hookshotDistanceMultiplier;
        }
    }

	/// <summary>
	/// Null whenever no target is currently selected.
	/// </summary>
	public GameObject CurrentTarget {
		get
		{
			if(!_bestTarget)
				return null;

			return _bestTarget.gameObject;
		}
	}

	// Use this for initialization
	void Start () {
		
		// Sibling components used by the aiming, firing and carrying code below.
		_playerCarryManager = gameObject.GetComponent<PlayerCarryManager>();
		_animations = gameObject.GetComponent<PlayerAnimations>();
		_audioSource = gameObject.GetComponent<AudioSource>();
        _movement = gameObject.GetComponent<PlayerMovement>();

		// The line renderer sits on a separate object parented to this object's parent, not to the
		// player, and stays hidden until a shot is fired; its two vertices are the hand and the
		// hook end.
		GameObject lineObject = new GameObject();
		lineObject.name = "Hookshot Line Renderer";
		lineObject.transform.parent = gameObject.transform.parent.transform;
		line = lineObject.AddComponent<LineRenderer>();
		line.SetWidth(lineWidth, lineWidth);
		line.SetVertexCount(2);
		line.material = lineMaterial;
		line.renderer.enabled = false;
		line.renderer.castShadows = false;
		
		// Instantiate replaces the prefab reference in this field with the spawned copy, so
		// hookshotEnd refers to the scene instance from then on; it stays hidden and inactive
		// until enableHookshot.
		hookshotEnd = (GameObject) Instantiate(hookshotEnd, new Vector3(0, 1, 0), Quaternion.identity);
		hookshotEnd.transform.parent = gameObject.transform;
		hookshotEnd.renderer.enabled = false;
		hookshotEnd.active = false;
		// Gives the hook end's collision handler a back-reference to this hookshot.
		HookshotCollisionManager manager = hookshotEnd.GetComponent<HookshotCollisionManager>();
		manager.SetHookshot(this);
	}

	public void SetPlayerNumber (int number) {
		_playerNumber = number;
	}
	
	/// <summary>
	/// Casts from origin to the target's GetPositionOf point, with the ray only as long as that
	/// distance, so objects behind the target are ignored. Hits on the target itself never count.
	/// Any other hit carrying Block, Enemy, Wall or BlockForcefield blocks the shot, as does a
	/// player-grab Hookshotable when canGrabPlayers is true.
	/// </summary>
	private bool CheckIfOccluded(Vector3 origin, GameObject target, bool canGrabPlayers) {

		Vector3 direction = GetPositionOf(target) - origin;
		Vector3 shotDirectionNormalized = direction.normalized;

		float raycastDistanceToCheck = direction.magnitude;

		Ray ray = new Ray(origin, shotDirectionNormalized);
		RaycastHit[] hitResults = Physics.RaycastAll(ray, raycastDistanceToCheck, 19200);

		foreach (RaycastHit hit in hitResults) {
			if (target != hit.collider.gameObject) {
				if(hit.collider.GetComponent<Block>() ||
					hit.collider.GetComponent<Enemy>() ||
					hit.collider.GetComponent<Wall>() ||
					hit.collider.GetComponent<BlockForcefield>()) {

					return true;
				}
			}

			Hookshotable hookshotObj = hit.collider.gameObject.GetComponent<Hookshotable>();
			if (target != hit.collider.gameObject && hookshotObj && hookshotObj.myCanBeHitBy == Hookshotable.CanBeHitBy.UPGRADED_GRAB_PLAYERS) {
				if (canGrabPlayers) {
					return true;
				}
			}
		}

		return false;
	}
	
	/// <summary>
	/// Picks the eligible Hookshotable whose direction from aimCenter has the largest dot product
	/// with the aim. It returns that direction and the target, or the normalized input with a null
	/// target when nothing passes minTargetDotProduct.
	/// </summary>
	private Vector3 FindBestShotDirection(Vector3 shotDirection, out Hookshotable selectedObject)
    {
		Vector3 bestDirection = Vector3.zero;
		selectedObject = null;

        GameObject onABlock = _movement.IsOnABlock();
        
        Vector3 hookShotOrigin;

        // On a block, the origin is moved 0.01 past the block's edge on the side the player faces;
        // otherwise it is shifted along the forward vector by hookshotAimOffsetHoriz. Either way
        // it is raised by hookshotAimOffsetVert and z is forced to 0.
        if (onABlock)
        {
            float xVal;

            if (_movement.IsFacingLeft)
            {
                xVal = onABlock.collider.bounds.min.x - 0.01f;
            }
            else
            {
                xVal = onABlock.collider.bounds.max.x + 0.01f;
            }

            hookShotOrigin = new Vector3(xVal, (aimCenter.position.y ) + hookshotAimOffsetVert, 0);
        }
        else
        {
            hookShotOrigin = new Vector3((aimCenter.position.x + _movement.GetForwardVector().x*hookshotAimOffsetHoriz),
                                            (aimCenter.position.y ) + hookshotAimOffsetVert, 0);
        }
        

		//Be careful about reusing this function out of the hookshot code. This line is suspect.
		Debug.DrawLine(hookShotOrigin, hookShotOrigin + new Vector3(0f, 1f, 0f));

		// The search radius is 0.2 larger than the range, for example 7.2 with the defaults.
		Collider[] objectsInRange = Physics.OverlapSphere(hookShotOrigin, HookshotDistance + 0.2f, 2816);
		float maxDot = float.NegativeInfinity;

		// Normalizing makes each dot product the cosine of the angle between the aim and the
		// candidate.
		shotDirection = shotDirection.normalized;

		// An ability counts here only when its stat equals exactly 1.
		bool canGrabEnemies = Globals.GetStats (Stats.hookshotenemiesability, _playerNumber) == 1;
		bool canGrabPlayers = Globals.GetStats (Stats.hookshotplayerability, _playerNumber) == 1;
		
		_blockDirections.Clear();
		foreach (Collider collider in objectsInRange) {

			Hookshotable hookshotObj = collider.gameObject.GetComponent<Hookshotable>();
			// Skips colliders without a Hookshotable and the player's own collider.
			if (!hookshotObj || collider.gameObject == this.gameObject){
				continue;
			}

			// Direction is measured from aimCenter, not from the offset origin.
			Vector3 directionToCollider = (GetPositionOf(collider.gameObject) - aimCenter.position).normalized;

			float dot = Vector3.Dot(directionToCollider, shotDirection);

			if (hookshotObj.isCurrentlyCarried ||
				hookshotObj.myCanBeHitBy == Hookshotable.CanBeHitBy.NO_HOOKSHOTS ||
				(hookshotObj.myCanBeHitBy == Hookshotable.CanBeHitBy.UPGRADED_GRAB_ENEMIES && !canGrabEnemies) ||
				(hookshotObj.myCanBeHitBy == Hookshotable.CanBeHitBy.UPGRADED_GRAB_PLAYERS && !canGrabPlayers)) {
				continue;
				}
			
			// Skips objects targeted by someone else; this player's previous target stays eligible
			// so its highlight can persist.
			if (hookshotObj.isCurrentlyTargeted && hookshotObj != _lastBestTarget) {
				continue;
			}

			// The block the player stands on can never be picked.
			if (collider.gameObject == onABlock)
				continue;

			// A candidate counts as visible if either aimCenter or the offset origin has a clear
			// line to it.
			bool isOccluded = CheckIfOccluded(aimCenter.position, collider.gameObject, canGrabPlayers);
			if (isOccluded) {
				isOccluded = CheckIfOccluded(hookShotOrigin, collider.gameObject, canGrabPlayers);
			}

			if (isOccluded)
				continue;

			// With >=, ties go to the later collider in the overlap results.
			if (dot >= maxDot) {
				bestDirection = directionToCollider;
				maxDot = dot;
				selectedObject = collider.gameObject.GetComponent<Hookshotable>();
			}
		}
		// For example, a best dot of 0.97 returns the target's direction; a best of 0.9, or no
		// candidates at all (maxDot stays negative infinity), falls back to the raw aim.
		if (maxDot > minTargetDotProduct) {
			return bestDirection;
		}

		selectedObject = null;
		return shotDirection;
	}
	
    /// <summary>
    /// Returns the "position of a GameObject reguardless of if we're checking the position of
    /// a player or a normally spawned object.  This helps us get the bounce locations of
    /// bouncing object to slide underneith the players if we fire it at the space they
    /// are occupying.
    /// </summary>
    /// <param name="myObject">The GameObject to check location of.</param>
	Vector3 GetPositionOf(GameObject myObject) {
		// Players are located by their CenterMarker, looked up by player number in
		// Globals._players; enemies by their _center when set, else their transform; anything else
		// by its transform.
		PlayerMovement otherPlayerMovement = myObject.GetComponent<PlayerMovement>();
		Enemy enemy = myObject.GetComponent<Enemy>();

		if (otherPlayerMovement) {

            // Uses the CenterMarker because it was easier.
            CenterMarker center = Globals._players[otherPlayerMovement.GetPlayerNumber()]._centerMarker;
            return center.transform.position;
        }
		else if (enemy) {
			if (enemy._center) {
				return enemy._center.transform.position;
			} else {
				return enemy.transform.position;
			}
        }

		return myObject.transform.position;
    }

    /// <summary>
    /// This function checks to make sure that their isn't a block directly below the targeted block.  If there
    /// is one we choose that as the correct position as long as it's closer on the y axis than the x axis.
    /// </summary>
	Block BlockBelow(Block currentBlock) {
        // Examines the first four neighbor entries. A neighbor replaces the current choice when it
        // is lower and its vertical offset exceeds its horizontal one, and later neighbors are
        // compared against that new choice. A null block or an empty neighbor list returns the
        // input unchanged.
        Block blockToReturn = currentBlock;

        if (currentBlock)
        {
            Block[] neighbors = currentBlock.GetNeighbors();
            if (neighbors != null && neighbors.Length > 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (neighbors[i])
                    {
                        if (neighbors[i].transform.position.y < blockToReturn.transform.position.y)
                        {
                            if (Mathf.Abs(neighbors[i].transform.position.y - blockToReturn.transform.position.y) >
                                Mathf.Abs(neighbors[i].transform.position.x - blockToReturn.transform.position.x))
                            {
                                blockToReturn = neighbors[i];
                            }
                        }
                    }
                }
            }
        }


		return blockToReturn;
	}

	/// <summary>
	/// Advances the hook once per physics step; in FixedUpdate, Time.deltaTime is the fixed
	/// timestep.
	/// </summary>
	void FixedUpdate () {
		
		if (currentState == HookshotState.IDLE) {
			return;
		}
		
		if (currentState == HookshotState.FIRING) {
			Vector3 distanceFromSelectedTargetLeft = new Vector3(0, 0, 0);

			if (_bestTarget) {
				// aims the direction

				float distance = Time.deltaTime * hookshotFireSpeed;
				// Clamps the step so the hook cannot overshoot: at speed 15 and a 0.02 step it
				// moves 0.3 units, but only 0.2 if 0.2 remains.
				if(distance > lastFrameDistFromTarget) {
					distance = lastFrameDistFromTarget;
				}
				hookshotEnd.transform.position += (GetPositionOf(_bestTarget.gameObject) - hookshotEnd.transform.position).normalized * distance ;

				distanceFromSelectedTargetLeft = GetPositionOf(_bestTarget.gameObject) - hookshotEnd.transform.position;
				// When the gap grows between steps but the target moved less than 0.01 since the
				// last step, the hook grabs it at once instead of chasing.
				if (distanceFromSelectedTargetLeft.magnitude > lastFrameDistFromTarget)
                {
					// Target running away as hookshot gets close
					if ((_bestTarget.transform.position - lastTargetPos).magnitude < 0.01f) {
                        // trying to fire at a character that wont move
						// odd hack - just pick it up
						PickUpObject(_bestTarget.gameObject);
						return;
					}
				}

				// A gap under 0.05 units counts as contact.
				if (distanceFromSelectedTargetLeft.magnitude < 0.05f) {
					// here we have hit the thing
					PickUpObject(_bestTarget.gameObject);
					return;
				}

                // if we hit too far away, just pick it up
                if (Vector3.Magnitude(hookshotEnd.transform.position - aimCenter.position) > 3 * HookshotDistance)
                {
                    PickUpObject(_bestTarget.gameObject);
                    return;
                }

			}
            else
            {
                // if we don't have a target, move directly along line as if there was a target along it
                hookshotEnd.transform.position += normalizedHookshotDirection * Time.deltaTime * hookshotFireSpeed;

                if (Vector3.Magnitude(hookshotEnd.transform.position - aimCenter.position) > HookshotDistance)
                {
                    setHookshotReturning();
                    return;
                }
            }

			// Stored for the next step's growth check.
			lastFrameDistFromTarget = distanceFromSelectedTargetLeft.magnitude;

			//keeps track of target's position so we can tell if it is a non-moving object
			if (_bestTarget) {
				lastTargetPos = _bestTarget.transform.position;
			}
		}

		if (currentState == HookshotState.RETURNING) {
			// On arrival the hook is hidden and set idle, and any carried object is made solid and
			// handed to PlayerCarryManager, so this component drops its own reference.
			if (RetractAndCheckIfReturned ()) {
				disableHookshot();

				if (_isCarryingObject) {
					_carriedObject.collider.isTrigger = false;
					_playerCarryManager.PickUpObject (_carriedObject);
					_carriedObject = null;
					_isCarryingObject = false;
				}
			}
		}
		
		// Redrawn after the moves above so the line spans the hand to the hook end; skipped if the
		// hook was just disabled.
		if (currentState == HookshotState.FIRING || currentState == HookshotState.RETURNING) {
			line.SetPosition(0, handLocation.position);
			line.SetPosition(1, hookshotEnd.transform.position);
		}
	}
	
	/// <summary>
	/// Set by PickUpObject; cleared by ReleaseObject, HookshotReleased or the handoff in
	/// FixedUpdate.
	/// </summary>
	bool _isCarryingObject = false;
	GameObject _carriedObject = null;
	/// <summary>
	/// Distance is measured before the move. It returns true when the gap grew since the last step,
	/// when the hook is within hookshotReturnProximity, or, when carrying, within
	/// hookshotPlusBoxReturnProximity. At 2.0 units this is true with an object (2.0 &lt;= 2.5) and
	/// false without one.
	/// </summary>
	public bool RetractAndCheckIfReturned () {
		
		Vector3 distanceFromAimCenter = aimCenter.position - hookshotEnd.transform.position;
		Vector3 direction = distanceFromAimCenter.normalized;
		hookshotEnd.transform.position += direction * Time.deltaTime * hookshotReturnSpeed;

		// A carried object destroyed elsewhere compares equal to null in Unity, so the carry flag
		// is dropped instead of moving a missing object.
		if (_isCarryingObject && _carriedObject == null) {
			_isCarryingObject = false;
		}

		if (_isCarryingObject) {
			MoveObject(hookshotEnd.transform.position);
		}

		if (distanceFromAimCenter.magnitude > lastFrameDistFromTarget) {
			return true;
		}
		lastFrameDistFromTarget = distanceFromAimCenter.magnitude;
		
		if (distanceFromAimCenter.magnitude > hookshotReturnProximity) {
			if (_isCarryingObject) {
				if (distanceFromAimCenter.magnitude <= hookshotPlusBoxReturnProximity) {
					return true;
				}
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// The reset keeps the first return step's growth check from ending the return immediately.
	/// </summary>
	public void setHookshotReturning() {
		currentState = HookshotState.RETURNING;
		lastFrameDistFromTarget = float.PositiveInfinity;
	}

	/// <summary>
	/// Blocks are placed through SetAbsolutePosition; other objects have their transform set
	/// directly.
	/// </summary>
	public void MoveObject(Vector3 destination) {
		Block block = _carriedObject.GetComponent<Block>();
		if (block) {
			block.SetAbsolutePosition(destination);
		}
        else
        {
            _carriedObject.transform.position = destination;
        }
	}

	/// <summary>
	/// Switches to returning first, so a target that someone else already carries still ends this
	/// shot, just empty-handed. An enemy is replaced by the object KillEnemyAndCreateBlock returns,
	/// and that object is what gets carried.
	/// </summary>
	public void PickUpObject(GameObject gameObject) {
		Hookshotable hookshotable = gameObject.GetComponent<Hookshotable>();

		setHookshotReturning();

		if (hookshotable.isCurrentlyCarried) {
			return;
		}

		hookshotable.isCurrentlyCarried = true;
		hookshotable.isCurrentlyTargeted = false;

		Enemy enemy = gameObject.GetComponent<Enemy>();
		if (enemy) {
			gameObject = enemy.KillEnemyAndCreateBlock();
			SendMessageUpwards("IncrementPlayerStat", Stats.pgenemiesshot);
		}
		
		_isCarryingObject = true;
		_carriedObject = gameObject;
		// Grab the object and rotate it to a 90 degree stable state
		float angleToRotate = Mathf.Round((gameObject.transform.eulerAngles.z/90.0f))*90;
		gameObject.transform.rotation = Quaternion.Euler(0, 0, angleToRotate);
		gameObject.collider.isTrigger = true;
		
		// Non-player objects stop colliding with players. A grabbed player instead has its own
		// hookshot drop its object and shut down.
		if (!gameObject.GetComponent<PlayerMovement>()) {
			Globals.IgnoreCollisionsWithPlayers(_carriedObject.collider);
		} else {
			SendMessageUpwards("IncrementPlayerStat", Stats.pgplayersshot);
			Hookshot playerHookshot = gameObject.GetComponent<Hookshot>();

			if(playerHookshot) {
				playerHookshot.ReleaseObject();
				playerHookshot.disableHookshot();
			}
		}
		
		Block block = gameObject.GetComponentInChildren<Block>();
		if (block) {
			SendMessageUpwards("IncrementPlayerStat", Stats.pgblocksshot);
			block.Sticky = false;
		}
		
		// don't let it be affected by gravity
		if (gameObject.rigidbody) {
			gameObject.rigidbody.isKinematic = true;
		}
	}
	
	// Call to drop the object and disable the hookshot cleanly
	public void OnZeroHealth() {
		if (_carriedObject) {
			ReleaseObject ();
		}
		disableHookshot();
	}
	
	// Call to drop the object cleanly
	public void ReleaseObject() {
		if (!_carriedObject) {
			return;
		}

		Hookshotable hookshotable = _carriedObject.GetComponent<Hookshotable> ();
		hookshotable.isCurrentlyCarried = false;
		hookshotable.isCurrentlyTargeted = false;

		float angleToRotate = Mathf.Round((_carriedObject.transform.eulerAngles.z/90.0f))*90;
		_carriedObject.transform.rotation = Quaternion.Euler (0, 0, angleToRotate);

		_carriedObject.collider.isTrigger = false;

		// Reset the player collisions
		if (Globals._players != null && Globals._players.Count > 0) {
			foreach (Player p in Globals._players.Values) {
				if(p._mover) {
					Physics.IgnoreCollision(p._mover.collider, _carriedObject.collider, false);
				}
			}
		}

		Block block = _carriedObject.GetComponentInChildren<Block>();
		if (block) {
			block.Sticky = true;
		}

		// let it be affected by gravity again
		if (_carriedObject.rigidbody) {
			_carriedObject.rigidbody.isKinematic = false;
		}
		
		_isCarryingObject = false;
		_carriedObject = null;
	}
	
	/// <summary>
	/// Only re-aims while idle. The stick's y is negated before use. The glow moves only when the
	/// chosen target changes: the new target glows in the player's color and the old one stops.
	/// </summary>
	public void AimHookshot(Vector2 direction) {
		if (currentState != HookshotState.IDLE) {
			return;
		}

		Vector3 shotDirection = new Vector3(direction.x, -direction.y, 0);
		normalizedHookshotDirection = FindBestShotDirection(shotDirection, out _bestTarget);
		
		if(_bestTarget != null && _bestTarget != _lastBestTarget){
			_bestTarget.Glow(Globals._players[_playerNumber]._color, _highlightedObjectGlowBrightness);
			_bestTarget.isCurrentlyTargeted = true;
			if(_lastBestTarget != null){
				_lastBestTarget.isCurrentlyTargeted = false;
				_lastBestTarget.StopGlow();
			}
		}
		
		else if(_bestTarget == null && _lastBestTarget != null) {
			_lastBestTarget.isCurrentlyTargeted = false;
			_lastBestTarget.StopGlow();
		}
		
		_lastBestTarget = _bestTarget;
	}
	
	/// <summary>
	/// Starts a shot: the line collapses to a zero-length segment at the hand, the hook appears
	/// there, the state becomes FIRING and the growth check is reset.
	/// </summary>
	void enableHookshot() {
		line.renderer.enabled = true;
		line.SetPosition(0, handLocation.position);
		line.SetPosition(1, handLocation.position);
		line.transform.localScale = new Vector3(1, 1, 1);
		
		hookshotEnd.active = true;
		hookshotEnd.renderer.enabled = true;
		hookshotEnd.transform.position = handLocation.position;

		currentState = HookshotState.FIRING;
		lastFrameDistFromTarget = float.PositiveInfinity;

			
		// keeps track of target's position if it is a non-moving object
		if (_bestTarget) {
			lastTargetPos = _bestTarget.transform.position;
		}
		
		// Apply the rotation to the Hook End and play it
		float shootAngle = Mathf.Rad2Deg * Mathf.Atan2 (normalizedHookshotDirection.y, normalizedHookshotDirection.x);
		hookshotEnd.transform.rotation = Quaternion.Euler(0, 0, -90 + shootAngle);
		_animations.PlayHookshotAnimation(shootAngle);

		// The fire effect is parented to the player so it follows them.
		var hookshotEffect = Globals.CreateEffect(_hookshotFireEffect, aimCenter.position, hookshotEnd.transform.rotation);
		hookshotEffect.transform.parent = this.transform;
	}
	
	/// <summary>
	/// Hides the line and hook, returns to IDLE and clears any target highlights; the quaternion
	/// (0,0,1,0) is a 180-degree turn about z.
	/// </summary>
	public void disableHookshot() {
		line.renderer.enabled = false;
		hookshotEnd.renderer.enabled = false;

		currentState = HookshotState.IDLE;
		hookshotEnd.transform.rotation = new Quaternion (0, 0, 1, 0);
		hookshotEnd.active = false;
		StopGlows();

		_animations.ReleaseHookshotAnimation();
	}
	
	public void HookshotPressed() {
		if (currentState == HookshotState.IDLE) {
			// Fires only from idle and only when the carry manager holds nothing.
			if (_playerCarryManager.isCarryingObject() == false) {
				enableHookshot();
				Globals.PlaySound (GnomadSound.PL_FIREHOOKSHOT, _audioSource, false);
			}
		}
	}
	
	public void HookshotReleased() {
		// An object already handed to the carry manager is dropped through it first.
		if (_playerCarryManager.isCarryingObject()) {
			_playerCarryManager.ReleaseObject (false);
		}
		// Releasing the button while the object is still on the hook stops and removes any
		// CarriedObjectManager, then lets the object go: ReleaseObject makes it solid, sticky and
		// dynamic again.
		if (_carriedObject) {
			CarriedObjectManager manager = _carriedObject.GetComponent<CarriedObjectManager>();
			if (manager) {
				manager.Stop();
				Destroy(manager);
			}
			ReleaseObject();
		}

		// Cleared unconditionally, even when nothing was on the hook.
		_isCarryingObject = false;
		_carriedObject = null;
		StopGlows();
	}
	
	/// <summary>
	/// Clears the glow and targeted flag on both the current and previous targets so other players
	/// can select them again.
	/// </summary>
	public void StopGlows() {
		if (_bestTarget) {
			_bestTarget.StopGlow();
			_bestTarget.isCurrentlyTargeted = false;
		}
		
		if (_lastBestTarget) {
			_lastBestTarget.StopGlow();
			_lastBestTarget.isCurrentlyTargeted = false;
		}
		
		_bestTarget = null;
		_lastBestTarget = null;
	}
	
	public HookshotState getState() {
		return currentState;
	}
	
	public void setState(HookshotState state) {
		currentState = state;
	}
	
	public LineRenderer getLineRenderer() {
		return line;
	}
	
	public float getHookshotReturnProximity() {
		return hookshotReturnProximity;
	}
	
	public bool IsUpgradedGrabEnemies()
	{
		// Any nonzero stat value counts as the upgrade here.
		return Globals.GetStats(Stats.hookshotenemiesability, _playerNumber) != 0;
	}
	
	public bool IsUpgradedGrabPlayers()
	{
		return Globals.GetStats(Stats.hookshotplayerability, _playerNumber) != 0;
	}

	public void SetHookshotRangeMultiplier(float newScale)
	{
		hookshotDistanceMultiplier = newScale;
	}
	
	/// <summary>
	/// IDLE waits for aim input, FIRING moves the hook outward, and RETURNING pulls it back to
	/// aimCenter.
	/// </summary>
	public enum HookshotState {
		IDLE,
		FIRING,
		RETURNING
	}
}
