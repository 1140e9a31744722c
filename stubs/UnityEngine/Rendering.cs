// A stand-in for Unity's engine (see README): renderers, materials, textures, cameras, GUI elements
// and particles keep what the scripts set and give it back; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Always true here, whereas in Unity it reports whether the shader can run on the current
		/// graphics hardware.
		/// </summary>
		public bool isSupported { get { return true; } }
	}

	public class Material : Object
	{
		[NonSerialized] Dictionary<string, object> _properties = new Dictionary<string, object>();
		Shader _shader;

		public Material(Shader shader) { _shader = shader; }
		internal Material(Material source) { _shader = source._shader; _properties = new Dictionary<string, object>(source._properties); name = source.name; }
		internal override Object Clone() { return new Material(this); }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return Get<Texture>("_MainTex"); } set { SetTexture("_MainTex", value); } }
		/// <summary>
		/// True only for names set through this stub's setters or copied from a source material. In
		/// Unity the answer comes from the properties the shader declares, whether set or not.
		/// </summary>
		public bool HasProperty(string propertyName) { return _properties.ContainsKey(propertyName); }
		T Get<T>(string propertyName) { object v; return _properties.TryGetValue(propertyName, out v) ? (T)v : default(T); }
		public Color GetColor(string propertyName) { return Get<Color>(propertyName); }
		public Vector4 GetVector(string propertyName) { return Get<Vector4>(propertyName); }
		public void SetColor(string propertyName, Color color) { _properties[propertyName] = color; }
		public void SetVector(string propertyName, Vector4 vector) { _properties[propertyName] = vector; }
		public void SetFloat(string propertyName, float value) { _properties[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { _properties[propertyName] = texture; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { _properties[propertyName + "_Offset"] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { _properties[propertyName + "_Scale"] = scale; }
	}

	public class Texture : Object
	{
		internal int _width = 1, _height = 1;
		public int width { get { return _width; } }
		public int height { get { return _height; } }
	}

	public class Texture2D : Texture
	{
		Color[] _pixels;
		public Texture2D(int width, int height) { _width = width; _height = height; _pixels = new Color[width * height]; }
		public void SetPixel(int x, int y, Color color) { _pixels[y * _width + x] = color; }
		/// <summary>
		/// The mip level is ignored and the single pixel array is returned, where Unity gives the
		/// pixels of the requested mip level.
		/// </summary>
		public Color[] GetPixels(int miplevel) { return (Color[])_pixels.Clone(); }
		public void SetPixels(Color[] colors, int miplevel) { _pixels = (Color[])colors.Clone(); }
		/// <summary>
		/// Empty here; in Unity, Apply uploads the pixel changes to the graphics card.
		/// </summary>
		public void Apply() { }
	}

	public class Font : Object { }

	public class Renderer : Component
	{
		public bool enabled = true, castShadows = true;
		[SerializeField] Material _material;
		[NonSerialized] bool _instanced;

		// The first read gives this renderer its own copy of the material, as in Unity.
		public Material material
		{
			get
			{
				if (!_instanced) { _material = _material ? new Material(_material) : new Material((Shader)null); _instanced = true; }
				return _material;
			}
			set { _material = value; _instanced = true; }
		}
		// A unit box under the transform.
		public Bounds bounds
		{
			get { Vector3 s = transform.lossyScale; return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))); }
		}
		public bool isVisible
		{
			get
			{
				Camera cam = Camera.main;
				if (!enabled || cam == null) return false;
				Bounds b = bounds;
				Rect r = cam.pixelRect;
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = cam.WorldToScreenPoint(b.Corner(i));
					if (p.z > 0 && p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax) return true;
				}
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] _positions = new Vector3[2];
		float _startWidth = 1f, _endWidth = 1f;
		public void SetVertexCount(int count) { Array.Resize(ref _positions, count); }
		public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
		public void SetWidth(float start, float end) { _startWidth = start; _endWidth = end; }
	}

	public class TrailRenderer : Renderer
	{
		public bool autodestruct;
		public float startWidth = 1f, time = 5f;
	}

	public enum CameraClearFlags { Depth = 3 }

	public class Camera : Behaviour
	{
		[NonSerialized] static readonly List<Camera> _all = new List<Camera>();
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = (CameraClearFlags)1;
		public Rect rect = new Rect(0, 0, 1, 1);
		public bool isOrthoGraphic;
		Matrix4x4? _projection, _worldToCamera;
		float? _aspect;

		public Camera() { _all.Add(this); }

		// The first enabled, active camera made.
		public static Camera main
		{
			get
			{
				// Unlike this stub, Unity picks the first enabled camera tagged MainCamera; tags
				// play no part here.
				_all.RemoveAll(c => c._destroyed);
				foreach (Camera c in _all)
					if (c.enabled && c.gameObject._inScene && c.gameObject.activeInHierarchy) return c;
				return null;
			}
		}

		public int GetScreenWidth() { return Screen.width; }
		public int GetScreenHeight() { return Screen.height; }
		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		public float aspect { get { return _aspect ?? pixelWidth / pixelHeight; } set { _aspect = value; } }

		public Matrix4x4 projectionMatrix
		{
			get { return _projection ?? Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
			set { _projection = value; }
		}
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (_worldToCamera.HasValue) return _worldToCamera.Value;
				Matrix4x4 flip = new Matrix4x4 { m00 = 1, m11 = 1, m22 = -1, m33 = 1 };
				return Matrix4x4.Multiply(flip, Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).Inverse());
			}
			set { _worldToCamera = value; }
		}

		float TanHalfFov { get { return Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f); } }
		Vector2 Ndc(Vector3 p) { Rect r = pixelRect; return new Vector2((p.x - r.x) / r.width * 2f - 1f, (p.y - r.y) / r.height * 2f - 1f); }

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector2 n = Ndc(position);
			Vector3 local = new Vector3(n.x * TanHalfFov * aspect, n.y * TanHalfFov, 1f);
			Vector3 world = Quaternion.Rotate(transform.rotation, local);
			return new Ray(transform.position + world * nearClipPlane, world);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Rotate(Quaternion.Inverse(transform.rotation), position - transform.position);
			Rect r = pixelRect;
			// Always a perspective projection: isOrthoGraphic is never read, while Unity projects
			// orthographic cameras without dividing by depth.
			float nx = local.x / (local.z * TanHalfFov * aspect), ny = local.y / (local.z * TanHalfFov);
			return new Vector3(r.x + (nx + 1f) / 2f * r.width, r.y + (ny + 1f) / 2f * r.height, local.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector2 n = Ndc(position);
			Vector3 local = new Vector3(n.x * TanHalfFov * aspect * position.z, n.y * TanHalfFov * position.z, position.z);
			return transform.position + Quaternion.Rotate(transform.rotation, local);
		}
	}

	public enum TextAnchor { UpperCenter = 1, MiddleCenter = 4, MiddleRight = 5 }

	public class GUIElement : Behaviour
	{
		internal virtual Vector2 PixelSize { get { return new Vector2(); } }
		// The element's rectangle in pixels: its viewport position on the screen, and its size.
		public Rect GetScreenRect()
		{
			Vector3 p = transform.position;
			Vector2 size = PixelSize;
			return new Rect(p.x * Screen.width, p.y * Screen.height, size.x, size.y);
		}
	}

	public class GUIText : GUIElement
	{
		public string text = "";
		public TextAnchor anchor;
		public Font font;
		[NonSerialized] Material _material;
		// The font's material, with a blank font texture: one is made on first use.
		public Material material
		{
			get { if (_material == null) _material = new Material((Shader)null) { mainTexture = new Texture2D(256, 256) }; return _material; }
			set { _material = value; }
		}
		// Ten pixels a character and twenty a line: there is no font to measure.
		internal override Vector2 PixelSize
		{
			get
			{
				int widest = 0;
				string[] lines = (text ?? "").Split('\n');
				foreach (string line in lines) widest = Math.Max(widest, line.Length);
				return new Vector2(widest * 10, lines.Length * 20);
			}
		}
	}

	public class GUITexture : GUIElement
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;
		public Rect pixelInset;
		internal override Vector2 PixelSize { get { return new Vector2(pixelInset.width, pixelInset.height); } }
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public struct Particle
	{
		public Vector3 position, velocity;
		public float energy;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minEmission, maxEmission;
		public Vector3 localVelocity, worldVelocity, rndVelocity;
		public Particle[] particles = new Particle[0];
	}

	public class ParticleAnimator : Component
	{
		public Vector3 force, rndForce;
	}
}
