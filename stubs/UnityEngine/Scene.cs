// A stand-in for Unity's engine (see README): the scene, the frame loop the host drives, messages,
// destruction, Instantiate's copies and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The host's part: scene builders, input, and one call a frame.</summary>
	public static class Host
	{
		/// <summary>One builder per scene index; Application.LoadLevel runs it.</summary>
		public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		/// <summary>Real seconds a frame lasts.</summary>
		public static float frameLength = 1f / 60f;
		/// <summary>Set by Application.Quit.</summary>
		public static bool quit;
		/// <summary>Errors logged and exceptions thrown by scripts so far.</summary>
		public static int errors;

		/// <summary>Holds a button or key (value not 0) and sets the axis of that name.</summary>
		public static void SetInput(string name, float value) { Input.Set(name, value); }

		/// <summary>Makes an object and its children a prefab: out of the scene, and given no messages.</summary>
		public static GameObject Prefab(GameObject go) { Scene.MakeTemplate(go); return go; }

		/// <summary>Loads a level at once, as at start-up.</summary>
		public static void LoadLevel(int index) { Scene.LoadLevel(index); }

		/// <summary>The objects in the scene, for the host to show.</summary>
		public static IEnumerable<GameObject> Objects() { return Scene.Objects(); }

		/// <summary>Runs one frame: fixed steps, Update, animation, LateUpdate, OnGUI, destroys, level load.</summary>
		public static void Frame()
		{
			Time._realtime += frameLength;
			double target = Time._time + frameLength * Time.timeScale;
			while (Time.timeScale > 0 && Time._fixedTime + Time.fixedDeltaTime <= target + 1e-6)
			{
				Time._fixedTime += Time.fixedDeltaTime;
				Time._time = Time._fixedTime;
				Time._deltaTime = Time.fixedDeltaTime;
				Scene.StartPending();
				Scene.SendAll("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Time._time = target;
			Time._deltaTime = frameLength * Time.timeScale;
			Scene.StartPending();
			Scene.SendAll("Update");
			foreach (GameObject go in Scene.Objects())
				if (go.activeInHierarchy)
					foreach (Component c in go._components.ToArray()) if (c is Animation) ((Animation)c).Tick(Time.deltaTime);
			Scene.SendAll("LateUpdate");
			// Sent once a frame here, while Unity calls OnGUI once for each GUI event, usually
			// several times a frame.
			Scene.SendAll("OnGUI");
			Scene.FlushDestroys();
			Input.EndFrame();
			Time.frameCount++;
			if (Scene._levelToLoad >= 0) Scene.LoadLevel(Scene._levelToLoad);
		}
	}

	internal static class Scene
	{
		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<Object> _toDestroy = new List<Object>();
		static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> _methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		internal static bool _loading;
		internal static int _levelToLoad = -1;

		internal static void Add(GameObject go) { _objects.Add(go); }
		internal static GameObject[] Objects() { return _objects.ToArray(); }

		internal static void MakeTemplate(GameObject go)
		{
			go._inScene = false;
			_objects.Remove(go);
			foreach (Transform child in go.transform._children) MakeTemplate(child.gameObject);
		}

		internal static Type FindType(string name)
		{
			Type type;
			if (_types.TryGetValue(name, out type)) return type;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(name) ?? assembly.GetType("UnityEngine." + name);
				if (type != null && typeof(Component).IsAssignableFrom(type)) break;
				type = null;
			}
			return _types[name] = type;
		}

		// The most derived method of that name, public or not, as Unity finds a message.
		static MethodInfo Method(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			MethodInfo method;
			if (_methods.TryGetValue(key, out method)) return method;
			for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1) { method = m; break; }
			return _methods[key] = method;
		}

		internal static void Call(Component c, string name, object arg = null, bool hasArg = false)
		{
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) return;
			ParameterInfo[] ps = m.GetParameters();
			try
			{
				m.Invoke(c, ps.Length == 0 ? null : new object[] { hasArg ? arg : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogError(e);
			}
		}

		internal static void Send(GameObject go, string name, object arg, bool hasArg)
		{
			if (!go._inScene || !go.activeInHierarchy) return;
			foreach (Component c in go._components.ToArray())
				if (c is MonoBehaviour && !c._destroyed) Call(c, name, arg, hasArg);
		}

		internal static void SendAll(string name)
		{
			foreach (GameObject go in Objects())
				if (go.activeInHierarchy)
					foreach (Component c in go._components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb._started && mb.enabled && !mb._destroyed && go.activeInHierarchy) Call(mb, name);
					}
		}

		internal static void Awake(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb._awoken) return;
			mb._awoken = true;
			// Only Awake is sent: OnEnable, which Unity calls right after Awake and on each later
			// enabling, is never sent by this stub.
			Call(mb, "Awake");
		}

		static void AwakeTree(GameObject go)
		{
			if (!go._activeSelf) return;
			foreach (Component c in go._components.ToArray()) Awake(c);
			foreach (Transform child in go.transform._children.ToArray()) AwakeTree(child.gameObject);
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (go.transform._parent != null && !go.transform._parent.gameObject.activeInHierarchy) return;
			if (active) { if (!_loading) AwakeTree(go); }
			else DisableTree(go);
		}

		static void DisableTree(GameObject go)
		{
			foreach (Component c in go._components.ToArray())
				if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && ((MonoBehaviour)c)._awoken) Call(c, "OnDisable");
			foreach (Transform child in go.transform._children.ToArray())
				if (child.gameObject._activeSelf) DisableTree(child.gameObject);
		}

		// Start runs once, before a script's first Update or FixedUpdate; a Start that makes new
		// objects has theirs run in the same pass.
		internal static void StartPending()
		{
			for (bool more = true; more; )
			{
				more = false;
				foreach (GameObject go in Objects())
					foreach (Component c in go._components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && !mb._started && mb._awoken && mb.enabled && !mb._destroyed && go.activeInHierarchy)
						{
							mb._started = more = true;
							Call(mb, "Start");
						}
					}
			}
		}

		internal static void Destroy(Object obj, bool now)
		{
			if (!now) { if (!_toDestroy.Contains(obj)) _toDestroy.Add(obj); return; }
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				// As in Unity, the object is already inactive when its scripts get OnDisable.
				bool wasActive = go.activeInHierarchy && go._inScene;
				go._activeSelf = false;
				if (wasActive) DisableTree(go);
				if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
				// Scripts get OnDisable but never OnDestroy, which Unity sends to each destroyed
				// script.
				DestroyTree(go);
			}
			else if (c is Transform) Destroy(c.gameObject, true);
			else if (c != null)
			{
				if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && c.gameObject.activeInHierarchy && c.gameObject._inScene) Call(c, "OnDisable");
				c.gameObject._components.Remove(c);
				c._destroyed = true;
			}
			else obj._destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			go._destroyed = true;
			_objects.Remove(go);
			foreach (Component c in go._components) c._destroyed = true;
			foreach (Transform child in go.transform._children.ToArray()) DestroyTree(child.gameObject);
		}

		internal static void FlushDestroys()
		{
			while (_toDestroy.Count > 0)
			{
				Object[] batch = _toDestroy.ToArray();
				_toDestroy.Clear();
				foreach (Object o in batch) if (o) Destroy(o, true);
			}
		}

		internal static void LoadLevel(int index)
		{
			_levelToLoad = -1;
			foreach (GameObject go in Objects())
				if (go.transform._parent == null && !go._kept && go) Destroy(go, true);
			Action build;
			if (!Host.scenes.TryGetValue(index, out build)) { Debug.LogError("No scene " + index); return; }
			_loading = true;
			try { build(); }
			finally { _loading = false; }
			foreach (GameObject go in Objects())
				if (go.transform._parent == null && go.activeInHierarchy) AwakeTree(go);
		}

		// Copies an object as Unity's Instantiate does: the hierarchy with every component and its
		// serialized fields, references inside the copied hierarchy pointing at the copy.
		internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (source == null) return original.Clone();
			var map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(source, null, map);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, !(pair.Key is MonoBehaviour));
			if (position.HasValue)
			{
				root.transform.position = position.Value;
				root.transform.rotation = rotation;
			}
			if (root.activeInHierarchy && !_loading) AwakeTree(root);
			return original is Component ? map[original] : root;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, true);
			copy.layer = source.layer;
			copy._activeSelf = source._activeSelf;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform._parent = parent;
			if (parent != null) parent._children.Add(copy.transform);
			foreach (Component c in source._components)
				if (!(c is Transform))
				{
					Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.Attach(cc);
					map[c] = cc;
				}
			foreach (Transform child in source.transform._children) CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, bool all)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!all && !((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))) continue;
					object value = CopyValue(f.GetValue(from), map, all);
					// Unity's serializer gives an empty text, list or array, never null.
					if (value == null && !all && !typeof(Object).IsAssignableFrom(f.FieldType))
						value = f.FieldType == typeof(string) ? "" : f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : f.FieldType.IsGenericType ? Activator.CreateInstance(f.FieldType) : null;
					f.SetValue(to, value);
				}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.Namespace == "UnityEngine" && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, bool all)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
			Object o = value as Object;
			if (o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			Type t = value.GetType();
			if (t.IsArray)
			{
				Array a = (Array)value, copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, all), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) list.Add(CopyValue(item, map, all));
				return list;
			}
			if (t.Namespace == "UnityEngine" && t.IsValueType || !t.IsDefined(typeof(SerializableAttribute), false)) return value;
			object clone = Activator.CreateInstance(t, true);
			CopyFields(value, clone, t, map, all);
			return clone;
		}
	}
}
