// Stand-in for the Unity engine, written for the scripts in src/: plain components that keep what
// is set. Nothing is drawn and no sound device is used.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Material() { }
		public Material(Material source) { name = source.name + " (Instance)"; foreach (var p in source.colors) colors[p.Key] = p.Value; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out var c) ? c : Color.white;
		public void SetColor(string propertyName, Color color) => colors[propertyName] = color;
	}

	public class Renderer : Component
	{
		Material shared;
		[NonSerialized] bool instanced;
		/// <summary>Visibility at the end of the last frame, to send OnBecameVisible and OnBecameInvisible.</summary>
		[NonSerialized] internal bool wasVisible;
		public bool enabled { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		/// <summary>
		/// In Unity, isVisible also needs some camera to see the renderer. Here it is true whenever
		/// the renderer is enabled and its object active.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public Material sharedMaterial { get => shared; set { shared = value; instanced = false; } }

		/// <summary>This renderer's own copy, made on first read, as in Unity.</summary>
		public Material material
		{
			get
			{
				if (!instanced) { shared = shared ? new Material(shared) : new Material(); instanced = true; }
				return shared;
			}
			set => sharedMaterial = value;
		}
	}

	public class Mesh : Object
	{
		Vector3[] points = new Vector3[0];
		public Vector3[] vertices { get => (Vector3[])points.Clone(); set => points = (Vector3[])value.Clone(); }
	}

	public class MeshFilter : Component
	{
		Mesh shared;
		[NonSerialized] bool instanced;
		public Mesh sharedMesh { get => shared; set { shared = value; instanced = false; } }

		public Mesh mesh
		{
			get
			{
				if (!instanced) { var m = new Mesh(); if (shared) m.vertices = shared.vertices; shared = m; instanced = true; }
				return shared;
			}
			set => sharedMesh = value;
		}
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1;
	}

	public class Camera : Behaviour
	{
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		readonly Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		int Index(int x, int y) => Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1);
		public Color GetPixel(int x, int y) => pixels[Index(x, y)];
		public void SetPixel(int x, int y, Color color) => pixels[Index(x, y)] = color;
	}

	public class GUIElement : Behaviour { }

	public class GUIText : GUIElement
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	public class GUITexture : GUIElement
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture { get; set; }

		/// <summary>The screen box of its transform: position x, y and localScale as fractions of the screen.</summary>
		public bool HitTest(Vector3 screenPosition)
		{
			Vector3 p = transform.position, s = transform.localScale;
			float x = screenPosition.x / Screen.width, y = screenPosition.y / Screen.height;
			return Math.Abs(x - p.x) <= Math.Abs(s.x) / 2 && Math.Abs(y - p.y) <= Math.Abs(s.y) / 2;
		}
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		public float minEmission { get; set; }
		public float maxEmission { get; set; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Unity's isPlaying turns false when a clip ends. Here it stays true until Stop.
		/// </summary>
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		/// <summary>No sound device: nothing plays.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public static class AudioListener
	{
		public static bool pause { get; set; }
	}
}
