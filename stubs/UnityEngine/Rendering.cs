// A plain stand-in written for this project for Unity's rendering types: renderers, materials,
// shaders, textures, Graphics.Blit, Camera, Light, LineRenderer, Canvas, Animator and Gizmos.
// Nothing is drawn; the objects keep the values the game sets and reads back, and Camera does the
// real projection maths for ScreenPointToRay.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideAndDontSave = 61,
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		Shader(string shaderName)
		{
			name = shaderName;
		}

		/// <summary>The shader of that name; the same object for the same name.</summary>
		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (found)
			{
				if (!found.TryGetValue(name, out var shader))
				{
					shader = new Shader(name);
					found.Add(name, shader);
				}
				return shader;
			}
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Shader shader { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		public HideFlags hideFlags { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
			colors["_Color"] = Color.white;
		}

		/// <summary>A copy of source: its shader, name, offset and every value set on it.</summary>
		public Material(Material source)
		{
			if (source == null) throw new ArgumentNullException(nameof(source));
			shader = source.shader;
			name = source.name;
			mainTextureOffset = source.mainTextureOffset;
			foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
			foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
			foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
		}

		/// <summary>The "_Color" property, as in Unity.</summary>
		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0f; }
		public void SetColor(string name, Color value) { colors[name] = value; }
		public Color GetColor(string name) { return colors.TryGetValue(name, out var v) ? v : new Color(0f, 0f, 0f, 0f); }
		public void SetTexture(string name, Texture value) { textures[name] = value; }
	}

	public class Texture : Object
	{
	}

	public class RenderTexture : Texture
	{
		public int width { get; set; }
		public int height { get; set; }
		public int depth { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public static RenderTexture GetTemporary(int width, int height)
		{
			return new RenderTexture(width, height, 0);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
		}
	}

	/// <summary>Nothing is rendered, so a blit does nothing.</summary>
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
	}

	public class Renderer : Component
	{
		Material shared;
		// The copy this renderer made for itself on the first read of material; a clone of the
		// renderer (Instantiate) starts without one and makes its own.
		[NonSerialized] Material instance;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return shared; }
			set { shared = value; }
		}

		/// <summary>
		/// The renderer's own material: the first read clones sharedMaterial into a new Material
		/// named "&lt;name&gt; (Instance)" and uses it from then on, so changes to it touch only
		/// this renderer. Assigning a material makes it the shared one.
		/// </summary>
		public Material material
		{
			get
			{
				if (shared == null) return null;
				if (!ReferenceEquals(shared, instance))
				{
					instance = new Material(shared);
					instance.name = shared.name + " (Instance)";
					shared = instance;
				}
				return instance;
			}
			set
			{
				shared = value;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		// Unity's default line: two points from the origin one unit forward.
		Vector3[] positions = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			if (index < 0 || index >= positions.Length)
			{
				Debug.LogError("LineRenderer.GetPosition index out of bounds!");
				return new Vector3(0f, 0f, 0f);
			}
			return positions[index];
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		/// <summary>The normalized viewport rectangle on the screen.</summary>
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		/// <summary>Width over height of the camera's part of the screen.</summary>
		public float aspect
		{
			get
			{
				float w = Screen.width * rect.width;
				float h = Screen.height * rect.height;
				return h > 0f ? w / h : 1f;
			}
		}

		/// <summary>The first enabled camera on an active GameObject tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera cam in FindObjectsOfType<Camera>())
				{
					if (cam != null && cam.isActiveAndEnabled && cam.CompareTag("MainCamera"))
						return cam;
				}
				return null;
			}
		}

		/// <summary>
		/// The ray from the near plane through a point in screen pixels (origin bottom left),
		/// using the camera's position, rotation, field of view, aspect and viewport rect.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Rect r = rect;
			float pixelX = Screen.width * r.x;
			float pixelY = Screen.height * r.y;
			float pixelW = Screen.width * r.width;
			float pixelH = Screen.height * r.height;

			float vx = pixelW > 0f ? (position.x - pixelX) / pixelW : 0.5f;
			float vy = pixelH > 0f ? (position.y - pixelY) / pixelH : 0.5f;

			float tanHalf = MathF.Tan(fieldOfView * 0.5f * MathF.PI / 180f);
			var local = new Vector3((vx * 2f - 1f) * tanHalf * aspect, (vy * 2f - 1f) * tanHalf, 1f);

			Quaternion rotation = transform.rotation;
			Vector3 onNearPlane = rotation * new Vector3(local.x * nearClipPlane, local.y * nearClipPlane, nearClipPlane);
			Vector3 direction = (rotation * local).normalized;
			return new Ray(transform.position + onNearPlane, direction);
		}
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
	}

	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2,
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera { get; set; }
	}

	/// <summary>Keeps the parameters it is given; no animation is played.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0f; }
	}

	/// <summary>Editor drawing: there is no scene view, so drawing does nothing.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawCube(Vector3 center, Vector3 size) { }
	}
}
