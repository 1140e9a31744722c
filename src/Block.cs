/*
 * A Unity component for a square block that links to touching blocks through four side sensors. It
 * keeps a neighbor per side, a group dictionary shared by every block in the group, and integer
 * grid coordinates measured from a group root. OnBlockCollision either links two blocks of the
 * same group whose coordinates already sit side by side, or turns the other group's slots to
 * match, recomputes coordinates and merges the groups when no two blocks would share a cell.
 * FormConnection then snaps the other block into place and creates a Connection. Floor blocks live
 * in their own static registry, are hidden, are put back when they drift, and go kinematic again
 * after a relaxation delay. Neighbor walks with a stack or a queue reuse a per-block visited flag,
 * which each walk first resets over its group.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Block : MonoBehaviour
{
	/// <summary>
	/// When true, FixedUpdate repaints each of the four sensors with its color from _sensorColors
	/// and keeps the sensor's current alpha.
	/// </summary>
	public static bool _debugMode = false;
	/// <summary>
	/// Scales the one-unit step FormConnection uses to place a snapped block, so with 1.1 the
	/// neighbor's center lands 1.1 units from this block's center along the chosen side.
	/// </summary>
	public static float _idleDistanceMultiplier = 1.1f;

	/// <summary>
	/// FixedUpdate limits speed only while the block moves down. Speed above this value shrinks by
	/// at most the decay ratio per physics step. Example with 10 and 0.2: speed 20 becomes min(20,
	/// max(10, 16)) = 16, then 12.8, then 10.24, then 10.
	/// </summary>
	[NonSerialized]
	public float _terminalVelocity = 10.0f;
	[NonSerialized]
	public float _terminalVelocityDecayRatio = 0.2f;
	/// <summary>
	/// Returned by BreakForce except inside the window after MakeConnectionsUnbreakable.
	/// </summary>
	[NonSerialized]
	public float _breakForce = 50.0f;
	/// <summary>
	/// OnBlockCollision ignores contacts while either block has had connection activity within this
	/// many seconds of Time.time.
	/// </summary>
	[NonSerialized]
	public float _minConnectionDelay = 0.5f;
	[NonSerialized]
	public float _minFloorKinematicDelay = 1.0f;
	/// <summary>
	/// Length, in fixed time, of the window after MakeConnectionsUnbreakable during which
	/// BreakForce reports infinity.
	/// </summary>
	[NonSerialized]
	public float _maxUnbreakableTimeAfterSnap = 0.1f;
	/// <summary>
	/// A floor block farther than this from its start position fails InRangeOfStart and is put back
	/// in Update.
	/// </summary>
	[NonSerialized]
	public float _maxFloorDisplacement = 0.1f;
	private const int _blockLayer = 9; // this is also defined in the editor
	/// <summary>
	/// Mask with only the block layer bit set; it limits the surface raycasts to blocks.
	/// </summary>
	private const int _blockLayerMask = 1 << _blockLayer;
	/// <summary>
	/// Awake files the block in the floor or non-floor registry by this flag, and DestroyBlock
	/// looks in the registry chosen by its value at destruction time. A change after Awake
	/// therefore leaves the block listed where DestroyBlock will not find it.
	/// </summary>
	[NonSerialized]
	public bool _floor = false;
	[NonSerialized]
	public bool _surfaceFloor = false; // if true, it's the side you can touch,
									   // else it's the middle of the floor
	public int _baseExp = 10;
	
	[NonSerialized]
	public bool _debugVerbose = false;

	private bool _sticky = true;

	/// <summary>
	/// Indexed by sensor slot, so each slot keeps its own debug color.
	/// </summary>
	private static Color[] _sensorColors = {
		Globals.sRed, Globals.sGreen, Globals.sBlue, Globals.sYellow };

	/// <summary>
	/// Quarter turns applied to this block's slot arrays by Rotate, kept in 0..3.
	/// </summary>
	private int _rotation = 0;
	private float _timeOfLastConnectionActivity;								// used to keep connections from overlapping.
	/// <summary>
	/// Starting at float.MinValue makes the difference in BreakForce enormous, so a fresh block is
	/// breakable at once.
	/// </summary>
	private float _lastUnbreakableTime = float.MinValue;					// used to make force and gravity dissolve fire connections

	private bool _isBeingCarried;

	public bool IsBeingCarried
	{
		get { return _isBeingCarried; }
		set { _isBeingCarried = value; }
	}

	/// <summary>
	/// Example with the default window of 0.1: after MakeConnectionsUnbreakable at fixedTime 5.00
	/// this returns infinity until 5.10 and the normal break force afterwards.
	/// </summary>
	public float BreakForce
	{
		get
		{
			if (Time.fixedTime - _lastUnbreakableTime < _maxUnbreakableTimeAfterSnap) {
				return Mathf.Infinity;
			} else {
				return _breakForce;
			}
		}
	}
	/// <summary>
	/// Slot i holds the sensor whose side steps _directions[i] in grid coordinates. Start fills the
	/// array from the children and RotateSubroutine permutes it.
	/// </summary>
	private BlockSensor[] _sensors = new BlockSensor[4];
	/// <summary>
	/// Slot i holds the block linked across side i. Links are made in pairs, this block at i and
	/// the other block at the opposite slot (i + 2) % 4.
	/// </summary>
	private Block[] _neighbors = new Block[4];
	/// <summary>
	/// Used as a set. All members hold the same dictionary instance, so comparing two blocks'
	/// _group with == tells whether they share a group.
	/// </summary>
	private Dictionary<Block, bool> _group = new Dictionary<Block, bool>();
	/// <summary>
	/// The two diagonals split the plane into four quarter sectors. The signs of the other block's
	/// up vector dotted with _basisA and _basisB pick the sector.
	/// </summary>
	private static readonly Vector3 _basisA = Vector3.up + Vector3.right;
	private static readonly Vector3 _basisB = Vector3.up + Vector3.left;
	/// <summary>
	/// Indexed by physical rotation: 0 up, 1 left, 2 down, 3 right in this block's local frame.
	/// </summary>
	private static readonly Vector3[] _orientations = {
		Vector3.up, Vector3.left, Vector3.down, Vector3.right };

	private List<Connection> _connections = new List<Connection>();
	/// <summary>
	/// RemoveConnection only queues here, and Update applies the queue. Calls made while Disconnect
	/// or MakeConnectionsUnbreakable iterate _connections therefore do not change that list
	/// mid-loop, which would make List enumeration throw.
	/// </summary>
	private List<Connection> _connectionsToRemove = new List<Connection>();
	/// <summary>
	/// Grid cell relative to the group root, written by VisitAndCalculateCoordinate. The root block
	/// holds zero.
	/// </summary>
	private Coordinate _cachedCoordinate = Coordinate.zero;
	
	/// <summary>
	/// Static registries used as sets. Awake adds to them; DestroyBlock and DestroyAll remove from
	/// them.
	/// </summary>
	private static Dictionary<Block, bool> _allFloorBlocks = new Dictionary<Block, bool>();
	private static Dictionary<Block, bool> _allNonfloorBlocks = new Dictionary<Block, bool>();

	[NonSerialized]
	public Renderer _renderer;
	/// <summary>
	/// Found in Start. MonsterAttack deals no damage when it is missing.
	/// </summary>
	protected HitPoints _hitPoints;

	/// <summary>
	/// Update offsets the renderer with two sine waves at slightly different rates. The amplitude
	/// falls linearly from 0.1 to zero over 0.7 seconds, which at 60 fps is about 0.0024 per frame.
	/// </summary>
	private const float _maxShakeAmplitude = 0.1f;
	private const float _shakeFrequency = 60.0f;
	private const float _shakeDuration = 0.7f;
	private const float _pulseTime = 0.5f;
	private float _currentShakeAmplitude;

	public bool Sticky
	{
		get { return _sticky; }
		// Turning stickiness off tears down all connections at once.
		set { _sticky = value; if (!_sticky) Disconnect(); }
	}

	public bool IsFloor { get { return _floor; } }
	public bool IsFloorRoot { get { return IsFloor && !_surfaceFloor; } }
	public bool IsFloorSurface { get { return IsFloor && _surfaceFloor; } }
	/// <summary>
	/// The ray direction has length 2, so the block counts as top when no block-layer collider lies
	/// within 2 units above its center, or when the first block hit is being carried.
	/// </summary>
	public bool IsTopBlock
	{
		get {
			Ray ray = new Ray(transform.position, 2 * Vector3.up);
			RaycastHit hit;
			return (!Physics.Raycast(ray, out hit, ray.direction.magnitude, _blockLayerMask)
				|| hit.collider.GetComponent<Block>().IsBeingCarried);
		}
	}
	/// <summary>
	/// Same test as IsTopBlock, toward the left; IsRightSurface does it toward the right.
	/// </summary>
	public bool IsLeftSurface
	{
		get {
			Ray ray = new Ray(transform.position, 2 * Vector3.left);
			RaycastHit hit;
			return (!Physics.Raycast(ray, out hit, ray.direction.magnitude, _blockLayerMask)
				|| hit.collider.GetComponent<Block>().IsBeingCarried);
		}
	}
	public bool IsRightSurface
	{
		get {
			Ray ray = new Ray(transform.position, 2 * Vector3.right);
			RaycastHit hit;
			return (!Physics.Raycast(ray, out hit, ray.direction.magnitude, _blockLayerMask)
				|| hit.collider.GetComponent<Block>().IsBeingCarried);
		}
	}
	public Block[] Neighbors { get { return _neighbors; } }

	private float _floorRelaxationTime = 1.0f;
	private float _timeToSteadyFloor = float.MaxValue;
	private Vector3 _initialPosition = Vector3.zero;
	private Quaternion _initialRotation = Quaternion.identity;

	private int _timesDropped; //to calculate EXP
	
	/// <summary>
	/// Non-floor blocks always pass. Comparing squared lengths avoids a square root, so the default
	/// 0.1 becomes a 0.01 limit.
	/// </summary>
	public bool InRangeOfStart { get { return !IsFloor || (_initialPosition - transform.position).sqrMagnitude <= _maxFloorDisplacement * _maxFloorDisplacement; } }
	/// <summary>
	/// A live view of the registry's keys. Adding or removing blocks while iterating it throws.
	/// </summary>
	public static Dictionary<Block, bool>.KeyCollection AllNonfloorBlocks { get { return Block._allNonfloorBlocks.Keys; } }

	public static int	LayerMask
	{
		get { return Block._blockLayerMask; }
	}

	/// <summary>
	/// Makes the given collider pass through every registered floor block. The null check skips
	/// blocks already destroyed, which Unity's equality treats as null.
	/// </summary>
	public static void FloorBlocksIgnore(Collider other) {
		foreach (Block floorBlock in _allFloorBlocks.Keys) {
			if (floorBlock != null)
				Physics.IgnoreCollision(floorBlock.collider, other);
		}
	}

	/// <summary>
	/// Z is flattened before the start pose is recorded, so the floor reset target lies in the play
	/// plane.
	/// </summary>
	void	Awake()
	{
		transform.position = new Vector3(transform.position.x, transform.position.y, 0.0f);
		_renderer = GetComponentInChildren<Renderer>();
		_initialPosition = transform.position;
		_initialRotation = transform.rotation;

		if (IsFloor) {
			_allFloorBlocks[this] = true;
		} else {
			_allNonfloorBlocks[this] = true;
		}
	}

	/// <summary>
	/// Grid steps for slots 0..3: up, right, down, left. Directions below is a separate array, so
	/// changes made through it do not reach the private copy.
	/// </summary>
	private static readonly Coordinate[] _directions = {
		new Coordinate(0, 1), new Coordinate(1, 0),
		new Coordinate(0, -1), new Coordinate(-1, 0) };

	public static Coordinate[] Directions = {
		new Coordinate(0, 1), new Coordinate(1, 0),
		new Coordinate(0, -1), new Coordinate(-1, 0) };

	/// <summary>
	/// One flag shared by every walk below. Each walk resets it over its group first, so walks must
	/// not run nested.
	/// </summary>
	private bool _visited = false;
	private Block _cachedVisitedBy = null;

	// Start is called just before any of the Update methods is called the first time.
	void	Start()
	{
		// Floor blocks stop colliding with walls and are hidden. Surface floor pieces are made
		// kinematic here.
		if (IsFloor) {
			Wall.AllWallsIgnoreCollisions(this.gameObject);
			MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
			foreach (MeshRenderer meshRenderer in meshRenderers) {
				meshRenderer.enabled = false;
			}

			if (IsFloorSurface) {
				rigidbody.isKinematic = true;
			}
		}

		// Replaces the four-slot array with the child sensors, whose child order sets the first
		// slot order. UpdateSensorIndices reads four entries, so fewer children would fail there.
		_sensors = gameObject.GetComponentsInChildren<BlockSensor>();

		UpdateSensorIndices();
		// Each block starts as the only member of its own group.
		_group[this] = true;

		_glower = GetComponentInChildren<Glower>();
		
		AIDirector.Singleton.RegisterBlock(this);
		_hitPoints = gameObject.GetComponent<HitPoints>();

		// Keeps only the z rotation and zero depth, so the block turns and moves only in the 2D
		// plane.
		Quaternion rotation = transform.rotation;
		rotation.eulerAngles = new Vector3(0, 0, rotation.eulerAngles.z);
		transform.rotation = rotation;
		Vector3 position = transform.position;
		position.z = 0;
		transform.position = position;
	}
	
	/// <summary>
	/// Writes each sensor's slot number into it, so OnBlockCollision's sensor.Index names the slot.
	/// It must run again after every reorder.
	/// </summary>
	private void UpdateSensorIndices()
	{
		for (int i = 0; i < 4; i++) {
			_sensors[i].Index = i;
		}
	}
	
	// Update is called once per frame
	void	Update()
	{
		// Debug drawing for floor blocks. The slider runs over the relaxation period; after
		// RelaxFloor at fixedTime 3 it goes from 3 to 4.
		if (IsFloor) {
			GnomeUtil.DrawDebugRect(Gnomath.CenteredRect(transform.position, 1, 1),
				rigidbody.isKinematic ? Color.green : Color.red);

			if (!rigidbody.isKinematic) {
				GnomeUtil.DrawDebugSlider(
					transform.position + Vector3.down,
					Gnomath.Unlerp(_timeToSteadyFloor - _floorRelaxationTime,
					_timeToSteadyFloor, Time.fixedTime),
					Color.white);
			}

			Debug.DrawLine(_initialPosition, transform.position, Color.yellow);
			GnomeUtil.DrawDebugRect(Gnomath.CenteredRect(transform.position, _maxFloorDisplacement * 2.0f, _maxFloorDisplacement * 2.0f), InRangeOfStart ? Color.green : Color.red);
		}
		// Snaps a drifted floor block back to its start pose and stops it if it is dynamic.
		if (IsFloor && !InRangeOfStart) {
			transform.position = _initialPosition;
			transform.rotation = _initialRotation;
			if (!rigidbody.isKinematic) {
				rigidbody.velocity = Vector3.zero;
			}
		}
		
		// Applies the removals queued by RemoveConnection.
		foreach (Connection connectionToRemove in _connectionsToRemove) {
			_connections.Remove(connectionToRemove);
		}
		_connectionsToRemove.Clear();

		if (_renderer) {
			if (_currentShakeAmplitude > 0) {
				_renderer.transform.localPosition = new Vector3(Mathf.Sin(Time.time * _shakeFrequency), Mathf.Sin(1.1f * Time.time * _shakeFrequency), 0) * _currentShakeAmplitude;
				_currentShakeAmplitude -= _maxShakeAmplitude * Time.deltaTime / _shakeDuration;
			} else {
				_renderer.transform.localPosition = new Vector3();
			}
		}
	}

	private void FixedUpdate()
	{
		// Only falling dynamic bodies are limited; rising or sideways motion keeps its speed.
		if (!rigidbody.isKinematic) {
			Vector3 velocity = rigidbody.velocity;
			if (velocity.y < 0.0f) {
				float speed = rigidbody.velocity.magnitude;
				if (speed > 0.0f) {
					rigidbody.velocity = rigidbody.velocity / speed
						* Mathf.Min(speed, Mathf.Max(_terminalVelocity, speed * (1.0f - _terminalVelocityDecayRatio)));
				}
			}
		}
		// float.MaxValue means no pending deadline, so this fires only after RelaxFloor.
		if (IsFloor && Time.fixedTime > _timeToSteadyFloor) {
			SteadyFloor();
		}
		if (_debugMode) {
			for (int i = 0; i < 4; ++i) {
				float oldOpacity = _sensors[i].renderer.material.color.a;
				Color rgb = _sensorColors[i];
				_sensors[i].renderer.material.color = new Color(rgb.r, rgb.g, rgb.b, oldOpacity);
			}
		}
	}

	/// <summary>
	/// The timestamp is set before each connection's UpdateBreakForce runs, so any BreakForce read
	/// made there sees the infinite value.
	/// </summary>
	public void MakeConnectionsUnbreakable()
	{
		_lastUnbreakableTime = Time.fixedTime;
		foreach (Connection connection in _connections) {
			connection.UpdateBreakForce();
		}
	}

	/// <summary>
	/// Both blocks' activity stamps are checked, so either one being recently touched blocks the
	/// contact.
	/// </summary>
	public void OnBlockCollision(Block otherBlock, BlockSensor sensor)
	{
		if (Time.time - _timeOfLastConnectionActivity < _minConnectionDelay
				|| Time.time - otherBlock._timeOfLastConnectionActivity < _minConnectionDelay) {
			return;
		}

		// Only an empty slot on this side can take a new link.
		if (_neighbors[sensor.Index] == null) {
			// Same group: blocks are linked only when their cached cells are already one step
			// apart along this sensor's direction.
			if (otherBlock._group == _group)
			{
				if (_cachedCoordinate + _directions[sensor.Index] == otherBlock._cachedCoordinate) {
					// Vector3 converts to a Vector4 with w = 0, so the matrices turn the other
					// block's up direction into this block's frame without translation.
					Vector3 upDir = transform.worldToLocalMatrix
						* (otherBlock.transform.localToWorldMatrix
						* Vector3.up);
					bool bySideB = Vector3.Dot(upDir, _basisA) > 0;
					bool bySideA = Vector3.Dot(upDir, _basisB) > 0;
					int physicalRotation;
					// Example: local up (0,1) gives 0, (-1,0) gives 1, (0,-1) gives 2, (1,0) gives
					// 3, matching _orientations.
					if (!bySideB) {
						physicalRotation = bySideA ? 1 : 2;
					} else {
						physicalRotation = bySideA ? 0 : 3;
					}
					// The other block's slot that faces this block.
					int otherIndex = (sensor.Index + 2) % 4;
					// Nothing is recorded when the other block's opposite slot is taken, so
					// neighbors stay two-sided.
					if (otherBlock._neighbors[otherIndex] != null) {
						return;
					}
					_neighbors[sensor.Index] = otherBlock;
					otherBlock._neighbors[otherIndex] = this;
					FormConnection(otherBlock, physicalRotation);
				}
			} else {
				// joining groups by rotation
				Vector3 upDir = transform.worldToLocalMatrix
					* (otherBlock.transform.localToWorldMatrix
					* Vector3.up);
				bool bySideB = Vector3.Dot(upDir, _basisA) > 0;
				bool bySideA = Vector3.Dot(upDir, _basisB) > 0;
				int physicalRotation;
				if (!bySideB) {
					physicalRotation = bySideA ? 1 : 2;
				} else {
					physicalRotation = bySideA ? 0 : 3;
				}
				
				// Adds both blocks' stored turns to the physical one. Example: physical 1, other
				// 0, this 0 gives 1, so the other group turns by -1.
				int rotation = physicalRotation;
				rotation = (4 + rotation + otherBlock._rotation) % 4;
				rotation = (4 + rotation - _rotation) % 4;
				otherBlock.RotateGroup(-rotation);
				
				// Re-roots the grid: this block at zero and the other block one step along the
				// touching side. Each group is then walked from its own block, because the groups
				// are not yet linked.
				_cachedCoordinate = Coordinate.zero;
				otherBlock._cachedCoordinate = _directions[sensor.Index];
				CalculateGroupCoordinates(this);
				otherBlock.CalculateGroupCoordinates(this);
				
				int otherIndex = (sensor.Index + 2) % 4;
				// A merge is refused when the opposite slot is taken or any two blocks would share
				// a cell. In that case the rotation and coordinates set above stay as they are.
				if (otherBlock._neighbors[otherIndex] == null && !GroupsIntersect(this, otherBlock)) {
					MergeGroups(this, otherBlock);
					_neighbors[sensor.Index] = otherBlock;
					otherBlock._neighbors[otherIndex] = this;
					FormConnection(otherBlock, physicalRotation);
				}
			}
		}
	}
	
	private BlockSensor SensorOpposite(BlockSensor otherSensor)
	{
		Vector3 upDir = otherSensor.transform.localToWorldMatrix * Vector3.down;
		float bestMatch = float.MinValue;
		BlockSensor sensor = null;
		foreach (BlockSensor destSensor in _sensors) {
			if (destSensor != null) {
				Vector3 destDir = destSensor.transform.localToWorldMatrix * Vector3.up;
				float dotProduct = Vector3.Dot(destDir, upDir);
				if (dotProduct > bestMatch) {
					bestMatch = dotProduct;
					sensor = destSensor;
				}
			}
		}
		return sensor;
	}

	/// <summary>
	/// Moves every member of B into A's dictionary and points each one at it. B's dictionary keeps
	/// its old keys but no block references it any more.
	/// </summary>
	private static void MergeGroups(Block blockA, Block blockB)
	{
		Dictionary<Block, bool> groupA = blockA._group;
		Dictionary<Block, bool> groupB = blockB._group;

		// change group not only of b, but all blocks of b
		foreach (Block block in groupB.Keys) {
			groupA[block] = true;
			block._group = groupA;
		}
	}

	private void FormConnection(Block otherBlock, int physicalRotation)
	{
		// align block properly
		if (!IsFloorRoot || !otherBlock.IsFloorRoot) {
			// Gives the other block's existing connections the infinite BreakForce window while it
			// is moved below.
			otherBlock.MakeConnectionsUnbreakable();
			// Picks the local axis closest to the direction toward the other block. Example: a
			// local direction of (0.95, 0.32) gives dot products 0.32 up, -0.95 left, -0.32 down
			// and 0.95 right, so right is chosen.
			Vector3 normalizedCenterDirection = transform.worldToLocalMatrix
				* (otherBlock.transform.position - transform.position).normalized;
			Vector3 directionTowards = Vector3.zero;
			float bestMatch = float.MinValue;
			foreach (Vector3 baseAngle in _orientations) {
				float dotProduct = Vector3.Dot(baseAngle, normalizedCenterDirection);
				if (dotProduct > bestMatch) {
					directionTowards = baseAngle;
					bestMatch = dotProduct;
				}
			}
			otherBlock.transform.position = transform.position
				+ (Vector3)(transform.localToWorldMatrix * directionTowards)
				* _idleDistanceMultiplier;

			// Turns the other block so its up vector points along this block's axis for
			// physicalRotation, which snaps it to a quarter turn.
			otherBlock.transform.rotation = Quaternion.FromToRotation(Vector3.up,
					transform.localToWorldMatrix * _orientations[physicalRotation]);
			
			// clear any velocity of the moved block to prevent jerking
			if (!otherBlock.rigidbody.isKinematic) {
				// The moved block takes this block's velocity, or stops if this block is
				// kinematic, so the pair moves together.
				otherBlock.rigidbody.velocity = rigidbody.isKinematic ? Vector3.zero : rigidbody.velocity;
			}
			// A floor block hit by a non-floor block turns dynamic until FixedUpdate steadies it.
			if (!IsFloor && otherBlock.IsFloor) {
				otherBlock.RelaxFloor();
			}
		}
		// The linked pair stops colliding with each other.
		Physics.IgnoreCollision(collider, otherBlock.collider, true);
		
		// connect the blocks (Connect raises some flags)
		new Connection(this, otherBlock);
		
		// consider in each block's regard, the instant the connection was
		// formed as its 'instant of last connection activity'
		SetLastConnectionTime(otherBlock);
		otherBlock.SetLastConnectionTime(this);

		//Allow turrets to display their range when they are connected to a block
		Turret turret = otherBlock.GetComponentInChildren<Turret>();
		if (turret)
		{
			turret.DisplayRange();
		}
	}

	/// <summary>
	/// Starts the timer that FixedUpdate checks to call SteadyFloor.
	/// </summary>
	private void RelaxFloor()
	{
		rigidbody.isKinematic = false;
		_timeToSteadyFloor = Time.fixedTime + _floorRelaxationTime;
	}
	private void SteadyFloor()
	{
		rigidbody.isKinematic = true;
		_timeToSteadyFloor = float.MaxValue;
	}

	/// <summary>
	/// Assumes both groups' cached cells share one frame, as they do after the re-rooting in
	/// OnBlockCollision. It returns at the first cell found in both groups.
	/// </summary>
	private static bool GroupsIntersect(Block blockA, Block blockB)
	{
		Dictionary<Coordinate, bool> coords = new Dictionary<Coordinate, bool>(blockA._group.Keys.Count + blockB._group.Keys.Count);
		foreach (Block block in blockA._group.Keys) {
			coords[block._cachedCoordinate] = true;
		}
		foreach (Block block in blockB._group.Keys) {
			if (coords.ContainsKey(block._cachedCoordinate)) {
				return true;
			}
		}
		return false;
	}

	public bool IsConnectedByNeighborGraph(Block otherBlock)
	{
		foreach (Block block in _group.Keys) {
			block._cachedVisitedBy = null;
		}
		return VisitAndCheckConnection(this) || otherBlock.VisitAndCheckConnection(otherBlock);
	}

	bool VisitAndCheckConnection(Block root)
	{
		_cachedVisitedBy = root;
		foreach (Block block in _neighbors) {
			if (block != null) {
				if (block._cachedVisitedBy == null) {
					block.VisitAndCheckConnection(root);
				} else if (block._cachedVisitedBy != root) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The walk starts at the block this is called on. Its argument is passed along but not read.
	/// </summary>
	private void CalculateGroupCoordinates(Block root)
	{
		foreach (Block block in _group.Keys) {
			block._visited = false;
		}
		VisitAndCalculateCoordinate(root);
	}
	/// <summary>
	/// Depth-first. An unvisited neighbor in slot i gets this cell plus _directions[i]; for example
	/// (0,0) gives slot 1 the cell (1,0). In a loop, the first path to reach a block sets its cell.
	/// </summary>
	private void VisitAndCalculateCoordinate(Block from)
	{
		_visited = true;
		for (int i = 0; i < 4; ++i)
		{
			Block block = _neighbors[i];
			if (block != null && !block._visited) {
				block._cachedCoordinate = _cachedCoordinate + _directions[i];
				block.VisitAndCalculateCoordinate(this);
			}
		}
	}

	/// <summary>
	/// Every member turns by the same count. The modulo arithmetic handles counts from -4 upward;
	/// below that it produces a negative index.
	/// </summary>
	private void	RotateGroup(int rotations)
	{
		foreach (Block block in _group.Keys) {
			block.Rotate(rotations);
		}
	}

	private void	Rotate(int rotations)
	{
		RotateSubroutine(rotations);
		_rotation = (4 + _rotation + rotations) % 4;
	}

	// rotates to the right, behavior similar to transform.RotateAround()
	private void	RotateSubroutine(int rotations)
	{
		{
			// New slot k takes old slot (k + rotations) % 4. With 1, slot 0 takes old slot 1 and
			// slot 3 takes old slot 0. Sensors and neighbors move together and the transform is
			// not touched.
			BlockSensor sensor0 = _sensors[(4 + rotations) % 4];
			BlockSensor sensor1 = _sensors[(5 + rotations) % 4];
			BlockSensor sensor2 = _sensors[(6 + rotations) % 4];
			BlockSensor sensor3 = _sensors[(7 + rotations) % 4];
			_sensors[0] = sensor0;
			_sensors[1] = sensor1;
			_sensors[2] = sensor2;
			_sensors[3] = sensor3;
			
			Block block0 = _neighbors[(4 + rotations) % 4];
			Block block1 = _neighbors[(5 + rotations) % 4];
			Block block2 = _neighbors[(6 + rotations) % 4];
			Block block3 = _neighbors[(7 + rotations) % 4];
			_neighbors[0] = block0;
			_neighbors[1] = block1;
			_neighbors[2] = block2;
			_neighbors[3] = block3;
		}		

		UpdateSensorIndices();
	}
	
	/// <summary>
	/// Stamps both blocks so they cannot reconnect for _minConnectionDelay. Only this block's slots
	/// are cleared; the other block's link back is left as it is.
	/// </summary>
	public void RemoveNeighbor(Block otherBlock)
	{
		SetLastConnectionTime(otherBlock);
		otherBlock.SetLastConnectionTime(this);
		for (int i = 0; i < 4; ++i) {
			if (_neighbors[i] == otherBlock) {
				_neighbors[i] = null;
			}
		}
	}
	
	/// <summary>
	/// Run after links are removed. Blocks still reachable from here get a fresh dictionary and
	/// leave the old one, which keeps the rest. Example: in chain A-B-C with B-C cut, A's call
	/// gives {A,B} and leaves {C}.
	/// </summary>
	public void FormNewGroup()
	{
		foreach (Block block in _group.Keys) {
			block._visited = false;
		}
		List<Block> newGroup = new List<Block>();
		VisitAndJoinGroup(newGroup);
		Dictionary<Block, bool> oldGroup = _group;
		_group = new Dictionary<Block, bool>();
		foreach (Block block in newGroup) {
			_group[block] = true;
			block._group = _group;
			oldGroup.Remove(block);
		}
	}
	
	/// <summary>
	/// Depends on the visited reset done by FormNewGroup.
	/// </summary>
	private void VisitAndJoinGroup(List<Block> newGroup)
	{
		newGroup.Add(this);
		_visited = true;
		foreach (Block block in _neighbors) {
			if (block != null && !block._visited) {
				block.VisitAndJoinGroup(newGroup);
			}
		}
	}

	/// <summary>
	/// Passing null stamps the time even on floor blocks. RemoveConnection calls made during
	/// Destroy only queue, so this loop's list stays unchanged until Clear.
	/// </summary>
	public void Disconnect()
	{
		SetLastConnectionTime(null);
		foreach (Connection connection in _connections) {
			if(connection!=null)
				connection.Destroy();
		}
		_connections.Clear();
	}

	public void AddConnection(Connection connection)
	{
		_connections.Add(connection);
	}

	/// <summary>
	/// Takes effect at the next Update.
	/// </summary>
	public void RemoveConnection(Connection connection)
	{
		_connectionsToRemove.Add(connection);
	}

	/// <summary>
	/// Unity's DestroyObject removes the object at the end of the frame, so the component is still
	/// reachable until then.
	/// </summary>
	public void DestroyBlock()
	{
		Disconnect();
		if (_allFloorBlocks != null && IsFloor && _allFloorBlocks.ContainsKey(this)) {
			_allFloorBlocks.Remove(this);
		}
		if (_allNonfloorBlocks != null && !IsFloor && _allNonfloorBlocks.ContainsKey(this)) {
			_allNonfloorBlocks.Remove(this);
		}
		if (gameObject != null) {
			DestroyObject(gameObject);
		}
	}

	/// <summary>
	/// The keys are copied and the registry cleared before destroying. Removing entries while
	/// enumerating Keys would throw, and DestroyBlock then finds nothing to remove.
	/// </summary>
	public static void DestroyAll(bool doDestroyNormalBlocks, bool doDestroyFloorBlocks)
	{
		if (doDestroyNormalBlocks) {
			List<Block> allNonfloorBlocksList = new List<Block>();
			foreach (Block block in _allNonfloorBlocks.Keys) {
				allNonfloorBlocksList.Add(block);
			}
			_allNonfloorBlocks.Clear(); // frees blocks to be recreated during gameloop
			foreach (Block block in allNonfloorBlocksList) {
				if (block) {
					block.DestroyBlock();
				}
			}
		}
		
		if (doDestroyFloorBlocks) {
			List<Block> allFloorBlocksList = new List<Block>();
			foreach (Block block in _allFloorBlocks.Keys) {
				allFloorBlocksList.Add(block);
			}
			_allFloorBlocks.Clear(); // frees blocks to be recreated during gameloop
			foreach (Block block in allFloorBlocksList) {
				if (block) {
					block.DestroyBlock();
				}
			}
		}
	}

	/// <summary>
	/// Iterative depth-first walk over a caller-supplied stack. Floor neighbors are left out, but
	/// the starting block is included even if it is floor. The visited check at pop skips blocks
	/// pushed twice, and the stack ends empty.
	/// </summary>
	public void getConnectedBlocks(List<Block> connectedBlocks, Stack<Block> processingStack)
	{
		// run along unvisited neighbors until there
		// are no unvisited neighbors of neighbors remaining

		//resetting the visited flags
		foreach (Block block in _group.Keys) {
			block._visited = false;
		}

		//processing all the neighbors(recursively!)
		processingStack.Push(this);
		while (processingStack.Count > 0)
		{
			Block currentBlock = processingStack.Pop();
			if (currentBlock._visited)
			{
				continue;
			}
			currentBlock._visited = true;
			connectedBlocks.Add(currentBlock);

			for (int x = 0; x < 4; ++x)
			{
				Block neighbor = currentBlock.Neighbors[x];
				if (neighbor != null && !neighbor._visited && !neighbor.IsFloor)
				{
					processingStack.Push(neighbor);
				}
			}
		}
	}

	/// <summary>
	/// Returns true if other is this block. Floor blocks other than the start are not crossed, and
	/// the stack is cleared on success so it can be reused.
	/// </summary>
	public bool isConnectedTo(Block other, Stack<Block> processingStack)
	{
		// resetting the visited flags
		foreach (Block block in _group.Keys) {
			block._visited = false;
		}

		// processing all the neighbors(recursively!)
		processingStack.Push(this);
		while (processingStack.Count > 0)
		{
			Block currentBlock = processingStack.Pop();
			currentBlock._visited = true;
			//check if current block is the one you are looking for
			if (currentBlock == other)
			{
				processingStack.Clear();
				return true;
			}

			for (int x = 0; x < 4; ++x)
			{
				Block neighbor = currentBlock.Neighbors[x];
				if (neighbor != null && !neighbor._visited && !neighbor.IsFloor)
				{
					processingStack.Push(neighbor);
				}
			}
		}
		//if block was not found return false
		return false;
	}

	/// <summary>
	/// Breadth-first walk limited by the grid distance from this block's cell, checked before
	/// enqueueing. Example with range 1 from (0,0): (1,1) is included and (2,1) is not.
	/// </summary>
	public void getConnectedBlocksInRange(int range, List<Block> connectedBlocks, Queue<Block> processingQueue)
	{
		
		// run along unvisited neighbors until there
		// are no unvisited neighbors of neighbors remaining

		//resetting the visited flags
		foreach (Block block in _group.Keys) {
			block._visited = false;
		}

		//processing all the neighbors(recursively!)
		//Range works ON NON BLOCKS 
		processingQueue.Enqueue(this);
		while (processingQueue.Count > 0)
		{
			Block currentBlock = processingQueue.Dequeue();
			if (currentBlock._visited)
			{
				continue;
			}
			currentBlock._visited = true;
			connectedBlocks.Add(currentBlock);

			for (int x = 0; x < 4; ++x)
			{
				Block neighbor = currentBlock.Neighbors[x];
				if (neighbor != null && !neighbor._visited && !neighbor.IsFloor && getRange(_cachedCoordinate, neighbor._cachedCoordinate) <= range)
				{
					processingQueue.Enqueue(neighbor);
				}
			}

			
		}

		//Clear the queue to ensure nothing is in it
		processingQueue.Clear();
	}

	/// <summary>
	/// The dictionary doubles as a visited set: blocks already in it are skipped and their entries
	/// left unchanged. Each new entry stores the range, zero time since connection and the block's
	/// BlockHitPoints component.
	/// </summary>
	public void getConnectedBlocksInRange(int range, Dictionary<Block, Generator.BlockInfo> connectedBlocks, Queue<Block> processingQueue)
	{
		
		// run along unvisited neighbors until there
		// are no unvisited neighbors of neighbors remaining

		//resetting the visited flags
		foreach (Block block in _group.Keys) {
			block._visited = false;
		}

		//processing all the neighbors(recursively!)
		//Range works ON NON BLOCKS 
		processingQueue.Enqueue(this);

		while (processingQueue.Count > 0)
		{
			Block currentBlock = processingQueue.Dequeue();
			currentBlock._visited = true;
			if (connectedBlocks.ContainsKey(currentBlock))
			{
				continue;
			}

			Generator.BlockInfo currentBlockInfo = new Generator.BlockInfo();
			currentBlockInfo._range = getRange(_cachedCoordinate, currentBlock._cachedCoordinate);
			currentBlockInfo._timeSinceConnection = 0f;
			currentBlockInfo._hp = currentBlock.GetComponent<BlockHitPoints>();
			connectedBlocks.Add(currentBlock, currentBlockInfo);

			for (int x = 0; x < 4; ++x)
			{
				Block neighbor = currentBlock.Neighbors[x];
				if (neighbor != null && !neighbor._visited && !neighbor.IsFloor && getRange(_cachedCoordinate, neighbor._cachedCoordinate) <= range)
				{
					processingQueue.Enqueue(neighbor);
				}
			}

			
		}
	}

	//Updated function to use the cached coordinates of each block instead of erroneous calculations
	private int getRange(Coordinate origin, Coordinate other)
	{
		// Largest axis difference, so diagonal steps count as one. Example: (0,0) to (2,-3) gives
		// 3.
		return Mathf.Max(Mathf.Abs(origin.X - other.X), Mathf.Abs(origin.Y - other.Y));
	}

	/// <summary>
	/// Unlike the other walks this one crosses floor neighbors. It returns true at the first floor
	/// block reached, including this block.
	/// </summary>
	public bool towerIsConnectedToGround(Stack<Block> processingStack)
	{
		// resetting the visited flags
		foreach (Block block in _group.Keys) {
			block._visited = false;
		}

		// processing all the neighbors(recursively!)
		processingStack.Push(this);
		while (processingStack.Count > 0)
		{
			Block currentBlock = processingStack.Pop();
			currentBlock._visited = true;
			//check if current block is the one you are looking for
			if (currentBlock._floor)
			{
				processingStack.Clear();
				return true;
			}

			for (int x = 0; x < 4; ++x)
			{
				Block neighbor = currentBlock.Neighbors[x];
				if (neighbor != null && !neighbor._visited)
				{
					processingStack.Push(neighbor);
				}
			}
		}
		//if block was not found return false
		return false;
	}
	/// <summary>
	/// Found in Start. Glow, InstantGlow and StopGlow forward to it.
	/// </summary>
	private Glower _glower;
	public void		Glow(Color color, float strength)
	{
		_glower.Glow(color, strength);
	}

	public void		InstantGlow(Color color, float strength)
	{
		_glower.InstantGlow(color, strength);
	}

	public void		StopGlow()
	{
		_glower.StopGlow();
	}

	/// <summary>
	/// A floor block ignores stamps caused by another block, so it never delays attachments through
	/// that check. A null argument always stamps.
	/// </summary>
	private void	SetLastConnectionTime(Block other)
	{
		if (other != null && IsFloor) {
			return;
		}
		_timeOfLastConnectionActivity = Time.time;
	}

	/// <summary>
	/// A non-positive amount does nothing. The direction is normalized, so only amount sets the
	/// size of the force, and the stamp keeps a pushed block from connecting for
	/// _minConnectionDelay.
	/// </summary>
	public void ApplyForce(Vector3 direction, float amount)
	{
		if (amount <= 0) {
			return;
		}
		SetLastConnectionTime(null);
		this.rigidbody.AddForce(direction.normalized * amount, ForceMode.Force);
	}
	
	/// <summary>
	/// Returns true when this hit leaves health at or below zero, and shakes the block otherwise.
	/// It does not destroy the block itself.
	/// </summary>
	public bool MonsterAttack(int damage)
	{
		if (_hitPoints) {
			_hitPoints.TakeDamage(damage);
			if (_hitPoints.GetHealth() <= 0) {
				return true;
			} else {
				StartShake();
				return false;
			}
		}
		return false; // Monsters should avoid blocks without hitpoints
	}

	protected void	OnZeroHealth()
	{
		AIDirector.Singleton.UnregisterBlock(this);
		DestroyBlock();
	}

	/// <summary>
	/// A dynamic body is stopped and moved through MovePosition, which takes effect at the physics
	/// step; a kinematic one is placed directly.
	/// </summary>
	public void SetAbsolutePosition(Vector3 position)
	{
		if (!rigidbody.isKinematic) {
			rigidbody.velocity = Vector3.zero;
			rigidbody.MovePosition(position);
		} else {
			transform.position = position;
		}
	}

    /// <summary>
    /// Returns the live array, so edits through it change the links.
    /// </summary>
    public Block[] GetNeighbors()
    {
        return _neighbors;
    }


	public int	GetTimesDropped()
	{
		return _timesDropped;
	}

	//Drop() is called whenever someone drops this block
	public void Drop()
	{
		_timesDropped++;
	}

	/// <summary>
	/// Restarts the shake at full amplitude; Update then fades it out.
	/// </summary>
	public void StartShake()
	{
		_currentShakeAmplitude = _maxShakeAmplitude;
	}
}
