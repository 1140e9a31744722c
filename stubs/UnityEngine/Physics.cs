// A stand-in for Unity's engine (see README): axis-aligned box physics. Rigidbodies move by gravity,
// forces and velocity; overlapping boxes get trigger and collision messages; nothing is pushed apart.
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
				Bounds local = LocalBox;
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = m.MultiplyPoint(local.Corner(i));
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
				return new Bounds((min + max) * 0.5f, max - min);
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
		public Rigidbody connectedBody;
		public float breakForce = Mathf.Infinity;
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

		// Moves the rigidbodies, then sends Enter, Stay and Exit to the pairs whose boxes start,
		// keep or stop overlapping.
		internal static void Step(float dt)
		{
			foreach (GameObject go in Scene.Objects())
				if (go.activeInHierarchy)
					foreach (Component c in go._components.ToArray())
						if (c is Rigidbody) ((Rigidbody)c).Step(dt);

			List<Collider> all = Colliders(-1);
			Bounds[] boxes = new Bounds[all.Count];
			Rigidbody[] bodies = new Rigidbody[all.Count];
			for (int i = 0; i < all.Count; i++) { boxes[i] = all[i].bounds; bodies[i] = all[i].attachedRigidbody; }
			var now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					bool trigger = a.isTrigger || b.isTrigger;
					if (bodies[i] != null && bodies[i] == bodies[j]) continue;
					if (!trigger && bodies[i] == null && bodies[j] == null) continue;
					long key = Key(a, b);
					if (_ignored.Contains(key) || !boxes[i].Intersects(boxes[j])) continue;
					now[key] = new KeyValuePair<Collider, Collider>(a, b);
				}
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> pair in now)
				Contact(pair.Value.Key, pair.Value.Value, _touching.ContainsKey(pair.Key) ? "Stay" : "Enter");
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> pair in _touching)
				if (!now.ContainsKey(pair.Key) && pair.Value.Key && pair.Value.Value && pair.Value.Key.gameObject.activeInHierarchy && pair.Value.Value.gameObject.activeInHierarchy)
					Contact(pair.Value.Key, pair.Value.Value, "Exit");
			_touching.Clear();
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> pair in now) _touching[pair.Key] = pair.Value;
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
