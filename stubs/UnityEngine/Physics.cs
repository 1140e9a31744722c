// A stand-in for Unity's engine (see README): axis-aligned box physics. Rigidbodies move by gravity,
// forces and velocity; fixed joints hold jointed bodies together and break past their breakForce;
// a body that overlaps a solid collider is pushed out along the axis of least overlap; overlapping
// boxes get trigger and collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0 }

	public class Collider : Component
	{
		public bool isTrigger;
		// The box in the collider's own space.
		internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }
		public Bounds bounds
		{
			get
			{
				// The box around the turned box: each world half-size is the sum of the local
				// half-sizes along the matrix's absolute row.
				Bounds local = LocalBox;
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 e = local.extents;
				Vector3 size = new Vector3(
					Math.Abs(m[0, 0]) * e.x + Math.Abs(m[0, 1]) * e.y + Math.Abs(m[0, 2]) * e.z,
					Math.Abs(m[1, 0]) * e.x + Math.Abs(m[1, 1]) * e.y + Math.Abs(m[1, 2]) * e.z,
					Math.Abs(m[2, 0]) * e.x + Math.Abs(m[2, 1]) * e.y + Math.Abs(m[2, 2]) * e.z) * 2f;
				return new Bounds(m.MultiplyPoint(local.center), size);
			}
		}
		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t._parent)
				{
					Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
					if (r) return r;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		internal override Bounds LocalBox { get { return new Bounds(center, new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius)); } }
	}

	public class CharacterController : Collider
	{
		public Vector3 velocity { get; internal set; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f;
		public bool useGravity = true, isKinematic, freezeRotation;
		[NonSerialized] Vector3 _force;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode) { _force += force; }
		public void MovePosition(Vector3 position) { transform.position = position; }

		internal void Step(float dt)
		{
			if (!isKinematic)
			{
				if (useGravity) velocity += Physics.gravity * dt;
				velocity += _force / mass * dt;
				transform.position += velocity * dt;
			}
			_force = Vector3.zero;
		}
	}

	public class Joint : Component
	{
		[SerializeField] Rigidbody _connectedBody;
		public float breakForce = Mathf.Infinity;
		// The connected body's offset from this one when it was connected.
		[SerializeField] internal Vector3 _offset;
		public Rigidbody connectedBody
		{
			get { return _connectedBody; }
			set { _connectedBody = value; if (value) _offset = value.transform.position - transform.position; }
		}
	}
	public class FixedJoint : Joint { }

	public class Collision
	{
		internal Collider _collider;
		public Collider collider { get { return _collider; } }
		public GameObject gameObject { get { return _collider.gameObject; } }
	}

	public class ControllerColliderHit
	{
		public CharacterController controller { get; internal set; }
		public GameObject gameObject { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Vector3 point { get; internal set; }
	}

	public struct RaycastHit
	{
		internal Collider _collider;
		internal Vector3 _point;
		internal float _distance;
		public Collider collider { get { return _collider; } }
		public Vector3 point { get { return _point; } }
		public float distance { get { return _distance; } }
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<long> _ignored = new HashSet<long>();
		static readonly Dictionary<long, KeyValuePair<Collider, Collider>> _touching = new Dictionary<long, KeyValuePair<Collider, Collider>>();

		static long Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (long)x << 32 | (uint)y : (long)y << 32 | (uint)x;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (ignore) _ignored.Add(Key(collider1, collider2));
			else _ignored.Remove(Key(collider1, collider2));
		}

		static List<Collider> Colliders(int layerMask)
		{
			List<Collider> result = new List<Collider>();
			foreach (GameObject go in Scene.Objects())
				if (go.activeInHierarchy && (layerMask & 1 << go.layer) != 0)
					foreach (Component c in go._components)
						if (c is Collider && !c._destroyed) result.Add((Collider)c);
			return result;
		}

		// Moves the rigidbodies, holds the joints, pushes bodies out of solid colliders, then sends
		// Enter, Stay and Exit to the pairs whose boxes start, keep or stop overlapping. Solid boxes
		// a skin apart still touch, so a body resting on another stays in touch with it.
		internal static void Step(float dt)
		{
			var joints = new List<Joint>();
			foreach (GameObject go in Scene.Objects())
				if (go.activeInHierarchy)
					foreach (Component c in go._components.ToArray())
						if (c is Rigidbody) ((Rigidbody)c).Step(dt);
						else if (c is Joint) joints.Add((Joint)c);
			var groups = HoldJoints(joints, dt);

			List<Collider> all = Colliders(-1);
			Bounds[] boxes = new Bounds[all.Count];
			Rigidbody[] bodies = new Rigidbody[all.Count];
			for (int i = 0; i < all.Count; i++) { boxes[i] = all[i].bounds; bodies[i] = all[i].attachedRigidbody; }
			var now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
			// Sweep along x: only boxes whose x spans meet can overlap.
			int[] order = new int[all.Count];
			for (int i = 0; i < order.Length; i++) order[i] = i;
			Array.Sort(order, (x, y) => x == y ? 0 : boxes[x].min.x != boxes[y].min.x ? boxes[x].min.x.CompareTo(boxes[y].min.x) : x.CompareTo(y));
			for (int oi = 0; oi < order.Length; oi++)
				for (int oj = oi + 1, i = order[oi], j; oj < order.Length && boxes[j = order[oj]].min.x <= boxes[i].max.x + Skin; oj++)
				{
					Collider a = all[i], b = all[j];
					bool trigger = a.isTrigger || b.isTrigger;
					if (bodies[i] != null && bodies[i] == bodies[j]) continue;
					if (!trigger && bodies[i] == null && bodies[j] == null) continue;
					Bounds box = boxes[i];
					if (!trigger) box.extents += Vector3.one * Skin;
					if (!box.Intersects(boxes[j])) continue;
					long key = Key(a, b);
					if (_ignored.Contains(key)) continue;
					now[key] = new KeyValuePair<Collider, Collider>(a, b);
				}
			// The messages see the bodies as they met; then the solid pairs still in touch are
			// pushed apart.
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> pair in now)
				Contact(pair.Value.Key, pair.Value.Value, _touching.ContainsKey(pair.Key) ? "Stay" : "Enter");
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> pair in _touching)
				if (!now.ContainsKey(pair.Key) && pair.Value.Key && pair.Value.Value && pair.Value.Key.gameObject.activeInHierarchy && pair.Value.Value.gameObject.activeInHierarchy)
					Contact(pair.Value.Key, pair.Value.Value, "Exit");
			_touching.Clear();
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> pair in now)
			{
				_touching[pair.Key] = pair.Value;
				Collider a = pair.Value.Key, b = pair.Value.Value;
				if (a && b && !a.isTrigger && !b.isTrigger && !_ignored.Contains(pair.Key))
					PushApart(a, b, a.attachedRigidbody, b.attachedRigidbody, groups);
			}
		}

		const float Skin = 0.001f;

		// A jointed group of bodies: its members, and whether a kinematic member holds it still.
		class Group { internal readonly List<Rigidbody> members = new List<Rigidbody>(); internal bool held; }

		static Group GroupOf(Rigidbody body, Dictionary<Rigidbody, Group> groups)
		{
			Group group;
			if (!groups.TryGetValue(body, out group))
			{
				groups[body] = group = new Group();
				group.members.Add(body);
				group.held = body.isKinematic;
			}
			return group;
		}

		// Joins the bodies of the joints into groups that move as one, each body at its joint's
		// offset; a group with a kinematic body stays put. A joint whose hold on a body takes
		// more than its breakForce (the change of velocity times the mass, over the step) breaks.
		static Dictionary<Rigidbody, Group> HoldJoints(List<Joint> joints, float dt)
		{
			while (true)
			{
				var groups = new Dictionary<Rigidbody, Group>();
				var links = new Dictionary<Rigidbody, List<KeyValuePair<Rigidbody, Vector3>>>();
				foreach (Joint joint in joints)
				{
					Rigidbody a = joint.GetComponent<Rigidbody>(), b = joint.connectedBody;
					if (joint._destroyed || !a || !b || !b.gameObject.activeInHierarchy || a == b) continue;
					Link(links, a, b, joint._offset);
					Link(links, b, a, -joint._offset);
					Group ga = GroupOf(a, groups), gb = GroupOf(b, groups);
					if (ga == gb) continue;
					ga.held |= gb.held;
					foreach (Rigidbody m in gb.members) { ga.members.Add(m); groups[m] = ga; }
				}
				var velocities = new Dictionary<Group, Vector3>();
				foreach (Group group in groups.Values)
				{
					if (velocities.ContainsKey(group)) continue;
					Vector3 velocity = Vector3.zero;
					float mass = 0;
					if (!group.held)
						foreach (Rigidbody m in group.members) { velocity += m.velocity * m.mass; mass += m.mass; }
					velocities[group] = mass > 0 ? velocity / mass : velocity;
				}
				bool broke = false;
				foreach (Joint joint in joints)
				{
					Rigidbody a = joint.GetComponent<Rigidbody>(), b = joint.connectedBody;
					if (joint._destroyed || !a || !groups.ContainsKey(a)) continue;
					Vector3 v = velocities[groups[a]];
					if (Math.Max(Hold(a, v), Hold(b, v)) / dt > joint.breakForce) { Scene.Destroy(joint, true); broke = true; }
				}
				if (broke) continue;
				foreach (KeyValuePair<Group, Vector3> pair in velocities) Move(pair.Key, pair.Value, links);
				return groups;
			}
		}

		static void Link(Dictionary<Rigidbody, List<KeyValuePair<Rigidbody, Vector3>>> links, Rigidbody from, Rigidbody to, Vector3 offset)
		{
			if (!links.ContainsKey(from)) links[from] = new List<KeyValuePair<Rigidbody, Vector3>>();
			links[from].Add(new KeyValuePair<Rigidbody, Vector3>(to, offset));
		}

		// The change of velocity times the mass that holding a body at the group's velocity takes.
		static float Hold(Rigidbody body, Vector3 velocity)
		{
			return body.isKinematic ? 0 : (velocity - body.velocity).magnitude * body.mass;
		}

		// Places each member at its offset from the first (a kinematic one if the group has one),
		// the group where the members' mass puts it, and gives them the group's velocity.
		static void Move(Group group, Vector3 velocity, Dictionary<Rigidbody, List<KeyValuePair<Rigidbody, Vector3>>> links)
		{
			Rigidbody first = group.members.Find(m => m.isKinematic) ?? group.members[0];
			var offsets = new Dictionary<Rigidbody, Vector3> { { first, Vector3.zero } };
			var queue = new Queue<Rigidbody>();
			queue.Enqueue(first);
			while (queue.Count > 0)
			{
				Rigidbody m = queue.Dequeue();
				foreach (KeyValuePair<Rigidbody, Vector3> link in links[m])
					if (!offsets.ContainsKey(link.Key)) { offsets[link.Key] = offsets[m] + link.Value; queue.Enqueue(link.Key); }
			}
			Vector3 position = first.transform.position;
			if (!group.held)
			{
				float mass = 0;
				position = Vector3.zero;
				foreach (Rigidbody m in group.members) { position += (m.transform.position - offsets[m]) * m.mass; mass += m.mass; }
				position /= mass;
			}
			foreach (Rigidbody m in group.members)
				if (!m.isKinematic) { m.transform.position = position + offsets[m]; m.velocity = velocity; }
		}

		// Pushes the moving side of a solid pair out along the axis of least overlap and zeroes its
		// velocity toward the other; two moving sides share the way. A jointed group moves whole.
		static void PushApart(Collider a, Collider b, Rigidbody ra, Rigidbody rb, Dictionary<Rigidbody, Group> groups)
		{
			Group ga = ra ? GroupOf(ra, groups) : null, gb = rb ? GroupOf(rb, groups) : null;
			bool moveA = ga != null && !ga.held, moveB = gb != null && !gb.held;
			if (!moveA && !moveB || ga == gb) return;
			Bounds x = a.bounds, y = b.bounds;
			Vector3 overlap = Vector3.Min(x.max, y.max) - Vector3.Max(x.min, y.min), apart = x.center - y.center;
			if (overlap.x <= 0 || overlap.y <= 0 || overlap.z <= 0) return;
			Vector3 by = overlap.x <= overlap.y && overlap.x <= overlap.z ? new Vector3(apart.x >= 0 ? overlap.x : -overlap.x, 0, 0)
				: overlap.y <= overlap.z ? new Vector3(0, apart.y >= 0 ? overlap.y : -overlap.y, 0)
				: new Vector3(0, 0, apart.z >= 0 ? overlap.z : -overlap.z);
			if (moveA && moveB) by *= 0.5f;
			if (moveA) Push(ga, by);
			if (moveB) Push(gb, -by);
		}

		static void Push(Group group, Vector3 by)
		{
			Vector3 normal = by.normalized;
			foreach (Rigidbody m in group.members)
			{
				m.transform.position += by;
				float toward = Vector3.Dot(m.velocity, normal);
				if (toward < 0) m.velocity -= normal * toward;
			}
		}

		static void Contact(Collider a, Collider b, string phase)
		{
			if (!a || !b) return;
			if (a.isTrigger || b.isTrigger)
			{
				Scene.Send(a.gameObject, "OnTrigger" + phase, b, true);
				Scene.Send(b.gameObject, "OnTrigger" + phase, a, true);
			}
			else if (phase != "Stay")
			{
				Scene.Send(a.gameObject, "OnCollision" + phase, new Collision { _collider = b }, true);
				Scene.Send(b.gameObject, "OnCollision" + phase, new Collision { _collider = a }, true);
			}
		}

		// Slab test against a box; a ray that starts inside the box does not hit it, as in Unity.
		static bool Hit(Ray ray, Bounds box, out float distance)
		{
			distance = 0;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { box.min.x, box.min.y, box.min.z }, hi = { box.max.x, box.max.y, box.max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			distance = tmin;
			return tmin <= tmax && tmin >= 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				float d;
				if (Hit(ray, c.bounds, out d) && d <= distance)
					hits.Add(new RaycastHit { _collider = c, _distance = d, _point = ray.GetPoint(d) });
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits.ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) { return RaycastAll(new Ray(origin, direction), distance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layermask) { return RaycastAll(new Ray(origin, direction), distance, layermask); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit hit; return Raycast(ray, out hit, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				Vector3 closest = Vector3.Max(b.min, Vector3.Min(b.max, position));
				if ((closest - position).sqrMagnitude <= radius * radius) result.Add(c);
			}
			return result.ToArray();
		}
	}
}
