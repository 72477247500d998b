// Stand-in for the Unity engine: rendering state with nothing drawn. Materials, renderers, text,
// cameras and their projections, projectors, particles, animations, meshes, gizmos.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Rendering types keep their settings but draw nothing. Cameras do the projection math against
	/// Screen, and animations only record which state plays.
	/// </summary>
	public enum FilterMode { Point }
	public enum TextureWrapMode { Clamp }
	public enum RenderTextureFormat { ARGB32 }

	public class Texture : Object
	{
		public int width = 1, height = 1;
		public FilterMode filterMode;
		public int anisoLevel;
		public float mipMapBias;
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTextureFormat format;
		public bool isCubemap, isPowerOfTwo, useMipMap;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public bool Create() { return true; }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material material_;
		internal bool seen;
		public Material material
		{
			get { if (material_ == null) material_ = new Material(); return material_; }
			set { material_ = value; }
		}
		internal override void Cloned() { if (material_ != null) material_ = new Material(material_); }

		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				TextMesh tm = GetComponent<TextMesh>();
				if (tm != null) {
					int longest = (tm.text ?? "").Split('\n').Max(l => l.Length);
					s = new Vector3(longest * tm.characterSize * 0.25f * Math.Abs(s.x), tm.characterSize * 0.5f * Math.Abs(s.y), 0);
				}
				return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		// OnBecameVisible to every script of the object when its renderer first comes into the main camera's view.
		internal static void CheckVisibility()
		{
			// A renderer's seen flag never resets and OnBecameInvisible is never sent, unlike
			// Unity, which reports each time a renderer enters or leaves any camera's view.
			Camera cam = Camera.main;
			if (cam == null) return;
			foreach (GameObject go in Scene.objects.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy) continue;
				Renderer r = go.GetComponent<Renderer>();
				if (r == null || r.seen || !r.enabled || !cam.Sees(r.bounds)) continue;
				r.seen = true;
				go.SendMessage("OnBecameVisible");
			}
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1;
	}

	public class Font : Object
	{
		public Material material = new Material();
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Font font;
		public int fontSize;
		public Vector2 pixelOffset;
	}

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5;
		public float fieldOfView = 60;
		public float farClipPlane = 1000;

		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Scene.objects) {
					if (go.destroyed || go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }
		public static Camera[] allCameras
		{
			get
			{
				return Scene.objects.Where(g => !g.destroyed && g.activeInHierarchy).Select(g => g.GetComponent<Camera>())
					.Where(c => c != null && c.enabled).ToArray();
			}
		}

		// Offset from the camera through viewport point (vx, vy in -1..1) at depth 1 (perspective) or the plane offset (orthographic).
		Vector3 Offset(float vx, float vy)
		{
			Transform t = transform;
			if (orthographic) return t.right * (vx * orthographicSize * aspect) + t.up * (vy * orthographicSize);
			float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return t.forward + t.right * (vx * tan * aspect) + t.up * (vy * tan);
		}

		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 o = Offset(v.x * 2 - 1, v.y * 2 - 1);
			if (orthographic) return new Ray(transform.position + o, transform.forward);
			return new Ray(transform.position, o);
		}
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(new Vector3(p.x / Screen.width, p.y / Screen.height, 0)); }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 o = Offset(p.x / Screen.width * 2 - 1, p.y / Screen.height * 2 - 1);
			if (orthographic) return transform.position + o + transform.forward * p.z;
			return transform.position + o * p.z;
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Transform t = transform;
			Vector3 d = w - t.position;
			float z = Vector3.Dot(d, t.forward), x = Vector3.Dot(d, t.right), y = Vector3.Dot(d, t.up);
			float hw, hh;
			if (orthographic) {
				hh = orthographicSize;
			} else {
				hh = z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			}
			hw = hh * aspect;
			return new Vector3((x / hw + 1) / 2 * Screen.width, (y / hh + 1) / 2 * Screen.height, z);
		}

		internal bool Sees(Bounds b)
		{
			Transform t = transform;
			Vector3 d = b.center - t.position;
			float z = Vector3.Dot(d, t.forward);
			if (!orthographic && z <= 0) return false;
			float hh = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 e = b.extents;
			return Math.Abs(Vector3.Dot(d, t.right)) <= hh * aspect + e.x && Math.Abs(Vector3.Dot(d, t.up)) <= hh + e.y;
		}
	}

	public class Projector : Behaviour
	{
		public float aspectRatio = 1;
		public float fieldOfView = 60;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public Vector3 worldVelocity;
		public void Emit(int count) { }
	}

	public class AnimationState
	{
		public string name;
		public float speed = 1;
		public float time;
		public float length = 1;
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public string clip;
		public string playing;

		// States are made on first use.
		public AnimationState this[string name]
		{
			// Unlike Unity, which gives null for a name with no clip, any name gets a new state
			// here.
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) {
					s = new AnimationState();
					s.name = name;
					states[name] = s;
				}
				return s;
			}
		}
		public bool Play() { return Play(clip); }
		/// <summary>
		/// This always returns true, where Unity returns false when the clip does not exist.
		/// </summary>
		public bool Play(string name)
		{
			playing = this[name].name;
			return true;
		}
	}

	public class Mesh : Object
	{
		public Vector2[] uv = new Vector2[4];
	}

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
