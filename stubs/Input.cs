// Stand-in for the Unity engine, written for the scripts in src/: input, screen, device facts,
// quality settings, application and player preferences. The host (Host.cs) sets what a device would.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>(), held = new Dictionary<string, float>();
		internal static readonly HashSet<string> down = new HashSet<string>(), up = new HashSet<string>();
		internal static readonly List<(string, Vector3)> mouseEvents = new List<(string, Vector3)>();
		internal static Touch[] current = new Touch[0];
		internal static Vector3 accel;

		/// <summary>
		/// An axis name with no value set gives 0 in this stub, unlike Unity, which throws an
		/// ArgumentException for an axis the Input Manager does not define.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;

		/// <summary>As Unity's keyboard axes: toward the held value at 3 a second, snapping to 0 on a reversal.</summary>
		internal static void Smooth(float dt)
		{
			foreach (var (axis, target) in held)
			{
				float v = GetAxis(axis);
				if (v * target < 0) v = 0;
				axes[axis] = Math.Abs(target - v) <= 3 * dt ? target : v + Math.Sign(target - v) * 3 * dt;
			}
		}
		/// <summary>
		/// An unknown key name gives false here, unlike Unity, which throws an ArgumentException
		/// for it.
		/// </summary>
		public static bool GetKeyDown(string name) => down.Contains(name);
		public static bool GetKeyUp(string name) => up.Contains(name);
		public static Touch[] touches => (Touch[])current.Clone();
		public static int touchCount => current.Length;
		public static Touch GetTouch(int index) => current[index];
		public static Vector3 acceleration => accel;
		public static Vector3 mousePosition { get; private set; }

		internal static void Dispatch()
		{
			foreach (var (message, point) in mouseEvents.ToArray())
			{
				mousePosition = point;
				GUITexture top = null;
				foreach (var g in Host.objects.ToArray())
					if (g.inScene && g.activeInHierarchy && g.guiTexture is GUITexture t && t.enabled && t.HitTest(point)
						&& (top == null || t.transform.position.z > top.transform.position.z)) top = t;
				if (top) top.gameObject.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
			}
			mouseEvents.Clear();
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
		}

		internal static void Clear()
		{
			axes.Clear();
			held.Clear();
			EndFrame();
			mouseEvents.Clear();
			current = new Touch[0];
			accel = Vector3.zero;
			mousePosition = Vector3.zero;
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
	}

	public static class SystemInfo
	{
		public static bool supportsAccelerometer { get; internal set; }
		public static int processorCount { get; internal set; } = 2;
		public static int graphicsMemorySize { get; internal set; } = 512;
	}

	public static class QualitySettings
	{
		public static int masterTextureLimit { get; set; }
	}

	public static class Application
	{
		internal static string openedURL;
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>No scene files exist: the name of the level asked for is kept.</summary>
		public static string loadedLevelName { get; private set; } = "";
		public static void LoadLevel(string name) => loadedLevelName = name;
		/// <summary>
		/// Only records the address in openedURL, where Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) => openedURL = url;

		internal static void Clear()
		{
			openedURL = null;
			loadedLevelName = "";
			targetFrameRate = -1;
		}
	}

	public class WWW
	{
		public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
	}

	/// <summary>Kept in memory for the run.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
		public static void SetString(string key, string value) => strings[key] = value;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => strings.TryGetValue(key, out var v) ? v : defaultValue;
		internal static void Clear() => strings.Clear();
	}
}
