// A stand-in for Unity's engine (see README): time, input, the application, the screen, resources,
// logging and the other static services the scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		internal static double _time, _fixedTime, _realtime;
		internal static float _deltaTime;
		public static float time { get { return (float)_time; } }
		public static float fixedTime { get { return (float)_fixedTime; } }
		public static float deltaTime { get { return _deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		/// <summary>
		/// Advances by Host.frameLength on each Host.Frame, not by the wall clock as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)_realtime; } }
	}

	public enum KeyCode { A = 97, I = 105, L = 108, O = 111, P = 112, Q = 113, Z = 122, Space = 32, LeftBracket = 91, RightBracket = 93, Keypad0 = 256 }

	public static class Input
	{
		static readonly Dictionary<string, float> _now = new Dictionary<string, float>(), _before = new Dictionary<string, float>();

		internal static void Set(string name, float value) { _now[name] = value; }
		internal static void EndFrame()
		{
			_before.Clear();
			foreach (KeyValuePair<string, float> pair in _now) _before[pair.Key] = pair.Value;
		}
		static bool Held(Dictionary<string, float> state, string name) { float v; return state.TryGetValue(name, out v) && v != 0f; }

		/// <summary>
		/// Gives the value the host last set, with no smoothing, sensitivity or dead zone, whereas
		/// Unity applies its input settings to axes.
		/// </summary>
		public static float GetAxis(string axisName) { float v; return _now.TryGetValue(axisName, out v) ? v : 0f; }
		public static bool GetButton(string buttonName) { return Held(_now, buttonName); }
		public static bool GetButtonDown(string buttonName) { return Held(_now, buttonName) && !Held(_before, buttonName); }
		public static bool GetButtonUp(string buttonName) { return !Held(_now, buttonName) && Held(_before, buttonName); }
		/// <summary>
		/// Reads the button named after the key (Space, A, Keypad0), which the host sets through
		/// Host.SetInput; Unity reads the physical key instead.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return GetButtonDown(key.ToString()); }
	}

	public static class Application
	{
		public static string dataPath { get; set; } = Directory.GetCurrentDirectory();
		public static void LoadLevel(int index) { Scene._levelToLoad = index; }
		public static void Quit() { Host.quit = true; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public static class SystemInfo
	{
		// Nothing is drawn, so image effects are not supported.
		public static bool supportsImageEffects { get { return false; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Host.errors++; Console.WriteLine("ERROR: " + message); }
		/// <summary>
		/// Only prints a line; in Unity, Debug.Break pauses the editor.
		/// </summary>
		public static void Break() { Console.WriteLine("Debug.Break"); }
		public static void DebugBreak() { Console.WriteLine("Debug.DebugBreak"); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public static class GUI
	{
		// True on the frame the host clicks (Mouse0) inside the rectangle, at MouseX, MouseY in GUI
		// pixels (y counted from the top).
		public static bool Button(Rect position, string text)
		{
			float x = Input.GetAxis("MouseX"), y = Input.GetAxis("MouseY");
			return Input.GetButtonDown("Mouse0") && x >= position.xMin && x < position.xMax && y >= position.yMin && y < position.yMax;
		}
	}

	public class TextAsset : Object
	{
		internal string _text;
		public override string ToString() { return _text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
		static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o = Load(path);
			return systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}

		// path.xml or path.txt: text; path.prefab: a prefab; a placeholder image, font or sound.
		public static Object Load(string path)
		{
			Object o;
			if (_loaded.TryGetValue(path, out o)) return o;
			string file = Path.Combine(Folder, path);
			if (File.Exists(file + ".xml") || File.Exists(file + ".txt"))
				o = new TextAsset { _text = File.ReadAllText(File.Exists(file + ".xml") ? file + ".xml" : file + ".txt") };
			else if (File.Exists(file + ".prefab"))
				o = LoadPrefab(Path.GetFileName(path), File.ReadAllLines(file + ".prefab"));
			else if (File.Exists(file + ".png"))
			{
				byte[] png = File.ReadAllBytes(file + ".png");
				o = png.Length >= 24 ? new Texture2D(BigEndian(png, 16), BigEndian(png, 20)) : new Texture2D(1, 1);
			}
			else if (File.Exists(file + ".ttf")) o = new Font();
			else if (File.Exists(file + ".wav")) o = new AudioClip();
			if (o != null) o.name = Path.GetFileName(path);
			return _loaded[path] = o;
		}
		static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

		// One component type name a line; an indented "field = value" line sets a public field of
		// the component above it (a vector is written "x, y, z").
		static GameObject LoadPrefab(string name, string[] lines)
		{
			GameObject go = new GameObject(name, false);
			Component current = null;
			foreach (string line in lines)
			{
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
				if (!char.IsWhiteSpace(line[0]))
				{
					Type type = Scene.FindType(line.Trim());
					if (type == null) throw new InvalidDataException("No component " + line.Trim() + " for prefab " + name);
					current = go.GetComponent(type) ?? go.AddComponent(type);
					continue;
				}
				int eq = line.IndexOf('=');
				string field = line.Substring(0, eq).Trim(), text = line.Substring(eq + 1).Trim();
				MemberInfo member = (MemberInfo)current.GetType().GetField(field) ?? current.GetType().GetProperty(field);
				Type target = member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
				object value;
				if (target == typeof(string)) value = text;
				else if (target.IsEnum) value = Enum.Parse(target, text);
				else if (typeof(Object).IsAssignableFrom(target))
				{
					Object loaded = Load(text);
					value = typeof(Component).IsAssignableFrom(target) ? ((GameObject)loaded).GetComponent(target) : loaded;
				}
				else if (target == typeof(Vector3))
				{
					float[] v = Array.ConvertAll(text.Split(','), x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture));
					value = new Vector3(v[0], v[1], v[2]);
				}
				else value = Convert.ChangeType(text, target, System.Globalization.CultureInfo.InvariantCulture);
				if (member is FieldInfo) ((FieldInfo)member).SetValue(current, value);
				else ((PropertyInfo)member).SetValue(current, value);
			}
			return go;
		}
	}
}
