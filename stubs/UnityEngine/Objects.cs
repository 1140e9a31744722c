// A stand-in for Unity's engine (see README): objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum HideFlags { HideAndDontSave = 13 }
	public enum Space { Self = 1 }

	public class Object
	{
		static int _lastID;
		[NonSerialized] int _id = ++_lastID;
		[NonSerialized] internal bool _destroyed;
		string _name;

		public string name
		{
			get { Component c = this as Component; return c != null ? c.gameObject.name : _name; }
			set { Component c = this as Component; if (c != null) c.gameObject.name = value; else _name = value; }
		}
		public HideFlags hideFlags { get; set; }
		internal virtual Object Clone() { Object copy = (Object)MemberwiseClone(); copy._id = ++_lastID; return copy; }
		public int GetInstanceID() { return _id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o._destroyed; }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		public static bool operator ==(Object x, Object y)
		{
			if (IsNull(x) || IsNull(y)) return IsNull(x) && IsNull(y);
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static void Destroy(Object obj) { if (obj) Scene.Destroy(obj, false); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DestroyImmediate(Object obj) { if (obj) Scene.Destroy(obj, true); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go) go.transform.root.gameObject._kept = true;
		}
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Scene.Objects())
				if (go.activeInHierarchy)
				{
					if (type.IsInstanceOfType(go)) return go;
					foreach (Component c in go._components)
						if (type.IsInstanceOfType(c)) return c;
				}
			return null;
		}
		public static Object Instantiate(Object original) { return Scene.Instantiate(original, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Scene.Instantiate(original, position, rotation); }
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> _components = new List<Component>();
		[NonSerialized] internal bool _activeSelf = true, _kept, _inScene = true;
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			Scene.Add(this);
		}
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			_inScene = inScene;
			Attach(new Transform());
			if (inScene) Scene.Add(this);
		}
		internal void Attach(Component c) { c._gameObject = this; _components.Add(c); }

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)_components[0]; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		internal bool activeInHierarchy
		{
			get { return _activeSelf && !_destroyed && (transform._parent == null || transform._parent.gameObject.activeInHierarchy); }
		}
		// Reads whether the object and its parents are active; setting it is SetActive.
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			if (_inScene) Scene.ActivationChanged(this, value);
		}

		public static GameObject Find(string name)
		{
			// Names are compared whole, so a path such as "a/b" finds nothing in this stub, while
			// Unity's GameObject.Find follows '/' down the hierarchy.
			foreach (GameObject go in Scene.Objects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(Scene.FindType(className)); }
		internal Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (_inScene && activeInHierarchy && !Scene._loading) Scene.Awake(c);
			return c;
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in _components)
				if (type.IsInstanceOfType(c) && !c._destroyed) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { Type t = Scene.FindType(type); return t == null ? null : GetComponent(t); }
		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}
		// Depth first, this object first; inactive objects are skipped, as in Unity.
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> result = new List<T>();
			Collect(this, result, !_inScene);
			return result.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> result, bool template) where T : Component
		{
			if (!go._activeSelf && !template) return;
			foreach (Component c in go._components)
				if (c is T && !c._destroyed) result.Add((T)c);
			foreach (Transform child in go.transform._children) Collect(child.gameObject, result, template);
		}

		public void SendMessage(string methodName) { Scene.Send(this, methodName, null, false); }
		public void SendMessage(string methodName, object value) { Scene.Send(this, methodName, value, true); }
		public void SendMessageUpwards(string methodName)
		{
			for (Transform t = transform; t != null; t = t._parent) t.gameObject.SendMessage(methodName);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public T GetComponent<T>() where T : Component { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : Component { return _gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return _gameObject.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
		public void SendMessageUpwards(string methodName) { _gameObject.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value)
		{
			for (Transform t = transform; t != null; t = t._parent) t.gameObject.SendMessage(methodName, value);
		}
		public void BroadcastMessage(string methodName) { Broadcast(_gameObject, methodName); }
		static void Broadcast(GameObject go, string methodName)
		{
			go.SendMessage(methodName);
			foreach (Transform child in go.transform._children.ToArray()) Broadcast(child.gameObject, methodName);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				// Only disabling calls back: setting enabled to true here never calls OnEnable,
				// which Unity calls for a behaviour on an active object.
				if (!value && this is MonoBehaviour && gameObject.activeInHierarchy) Scene.Call(this, "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool _awoken, _started;
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
		public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.localToWorldMatrix.MultiplyPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return Quaternion.Rotate(rotation, Vector3.forward); } }
		public Vector3 right { get { return Quaternion.Rotate(rotation, Vector3.right); } }
		public Vector3 up { get { return Quaternion.Rotate(rotation, Vector3.up); } }
		internal Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
				return _parent == null ? local : Matrix4x4.Multiply(_parent.localToWorldMatrix, local);
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.Inverse(); } }

		// Setting the parent keeps the world position, rotation and scale, as in Unity; a parent
		// that is this transform or below it is refused.
		public Transform parent
		{
			get { return _parent; }
			set
			{
				if (value == _parent) return;
				for (Transform t = value; t != null; t = t._parent) if (t == this) return;
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				if (_parent != null) _parent._children.Remove(this);
				_parent = value;
				if (value != null)
				{
					value._children.Add(this);
					if (!value.gameObject._inScene) Scene.MakeTemplate(gameObject);
					Vector3 ps = value.lossyScale;
					scale = new Vector3(ps.x != 0 ? scale.x / ps.x : 0, ps.y != 0 ? scale.y / ps.y : 0, ps.z != 0 ? scale.z / ps.z : 0);
				}
				position = pos;
				rotation = rot;
				_localScale = scale;
			}
		}
		public Transform root { get { return _parent == null ? this : _parent.root; } }

		public void Translate(Vector3 translation) { position += Quaternion.Rotate(rotation, translation); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 eulerAngles) { _localRotation = _localRotation * Quaternion.Euler(eulerAngles); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		/// <summary>
		/// relativeTo is ignored, so the turn is always about the local axis, while in Unity
		/// Space.World turns the transform about the world axis.
		/// </summary>
		public void Rotate(Vector3 axis, float angle, Space relativeTo) { _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis); }
		// The angle is in radians, as in Unity's old RotateAroundLocal.
		public void RotateAroundLocal(Vector3 axis, float angle) { Rotate(axis, angle * Mathf.Rad2Deg, Space.Self); }

		// A name may be a path of child names joined by '/'.
		public Transform FindChild(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t._children) if (c.gameObject.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform GetChild(int index) { return _children[index]; }
		public int GetChildCount() { return _children.Count; }
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
