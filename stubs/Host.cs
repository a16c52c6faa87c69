// Stand-in for the Unity engine, written for the scripts in src/: the host's side that Unity's
// editor and player would do. It keeps the scene, copies prefabs, steps frames (Awake, Start, fixed
// steps with physics, Update, coroutines), feeds input and device facts, and resets to an empty scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static List<Component> pendingAwake = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Exceptions thrown by scripts; each is printed, as Unity's console does, and the frame goes on.</summary>
		public static readonly List<Exception> errors = new List<Exception>();
		public static int frameCount { get; private set; }
		/// <summary>The last address given to Application.OpenURL: no browser runs here.</summary>
		public static string openedURL => Application.openedURL;

		public static void Reset()
		{
			foreach (var g in objects.ToArray()) if (!g.destroyed && g.transform.parent == null) g.DestroyNow();
			objects.Clear();
			pendingAwake.Clear();
			coroutines.Clear();
			errors.Clear();
			frameCount = 0;
			Time.frameTime = Time.fixedTime = Time.real = 0;
			Time.timeScale = 1;
			Input.Clear();
			Physics.Clear();
			Network.Clear();
			PlayerPrefs.Clear();
			Application.Clear();
			AudioListener.pause = false;
			QualitySettings.masterTextureLimit = 0;
			Screen.width = 1024;
			Screen.height = 768;
			SetDevice(false, 2, 512);
		}

		/// <summary>Keeps a built hierarchy out of the scene, as a prefab asset: not found, not updated.</summary>
		public static GameObject Prefab(GameObject root)
		{
			foreach (var g in root.GetAll()) g.prefab = true;
			return root;
		}

		public static void SetDevice(bool accelerometer, int processors, int graphicsMemory)
		{
			SystemInfo.supportsAccelerometer = accelerometer;
			SystemInfo.processorCount = processors;
			SystemInfo.graphicsMemorySize = graphicsMemory;
		}

		/// <summary>Runs frames of the given real length for that many seconds of real time.</summary>
		public static void Run(float seconds, float frame = 0.02f)
		{
			for (double t = frame / 2; t < seconds; t += frame) Step(frame);
		}

		/// <summary>One frame of the given real length.</summary>
		public static void Step(float frame = 0.02f)
		{
			frameCount++;
			Time.real += frame;
			Time.frameDelta = frame * Time.timeScale;
			var pending = pendingAwake;
			pendingAwake = new List<Component>();
			foreach (var c in pending)
			{
				if (c.destroyed || c.go.prefab) continue;
				if (c.go.activeInHierarchy) Awake(c);
				else pendingAwake.Add(c);
			}
			foreach (var b in Behaviours())
				if (!b.started && Live(b)) { b.started = true; Call(b, "Start", null); }
			Input.Smooth(frame);
			Input.Dispatch();
			Time.frameTime += Time.frameDelta;
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.frameTime + 1e-7)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixed = true;
				foreach (var b in Behaviours()) if (b.started && Live(b)) Call(b, "FixedUpdate", null);
				Physics.Step(Time.fixedDeltaTime);
				Time.inFixed = false;
			}
			foreach (var b in Behaviours()) if (b.started && Live(b)) Call(b, "Update", null);
			foreach (var c in coroutines.ToArray())
			{
				if (c.done || c.lastFrame == frameCount) continue;
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { Stop(c); continue; }
				bool ready = c.waitFor is Coroutine inner ? inner.done : c.waitFor is WaitForSeconds ? Time.frameTime >= c.resumeAt - 1e-6 : true;
				if (ready) Advance(c);
			}
			foreach (var g in objects.ToArray())
				foreach (var c in g.components.ToArray())
					if (c is Renderer r && !r.destroyed && g.inScene && r.wasVisible != r.isVisible)
					{
						r.wasVisible = !r.wasVisible;
						Send(g, r.wasVisible ? "OnBecameVisible" : "OnBecameInvisible", null);
					}
			Input.EndFrame();
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var g in objects.ToArray())
				foreach (var c in g.components.ToArray())
					if (c is MonoBehaviour b && b.awoken && Live(b)) list.Add(b);
			return list;
		}

		static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.go.inScene && b.go.activeInHierarchy;

		static void Awake(Component c)
		{
			if (c is MonoBehaviour b && !b.awoken) { b.awoken = true; Call(b, "Awake", null); }
		}

		/// <summary>Public array and string fields that the class leaves null start empty, as Unity's serializer gives them.</summary>
		internal static void Serialized(Component c)
		{
			foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				if (!f.IsNotSerialized && f.GetValue(c) == null)
					if (f.FieldType == typeof(string)) f.SetValue(c, "");
					else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
		}

		internal static void AwakeUnder(GameObject g)
		{
			foreach (var o in g.GetAll())
				if (o.activeInHierarchy)
					foreach (var c in o.components.ToArray())
						if (!pendingAwake.Contains(c)) Awake(c);
		}

		internal static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			for (var k = type; found == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
				foreach (var m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
			return methods[(type, name)] = found;
		}

		/// <summary>Calls a message method, passing the value when it takes one; an IEnumerator result runs as a coroutine.</summary>
		internal static bool Call(MonoBehaviour b, string name, object value)
		{
			var m = Method(b.GetType(), name);
			if (m == null) return false;
			Invoke(b, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			return true;
		}

		internal static void Invoke(MonoBehaviour b, MethodInfo m, object[] args)
		{
			try
			{
				if (m.Invoke(b, args) is IEnumerator e) StartCoroutine(b, e, null);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
			catch (ArgumentException e) { Report(e); }
		}

		internal static void Report(Exception e)
		{
			errors.Add(e);
			Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static bool Send(GameObject g, string name, object value)
		{
			if (!g.activeInHierarchy) return false;
			bool any = false;
			foreach (var c in g.components.ToArray())
				if (c is MonoBehaviour b && !b.destroyed) any |= Call(b, name, value);
			return any;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner.go.activeInHierarchy)
			{
				Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { routine = routine, owner = owner, methodName = name };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			c.lastFrame = frameCount;
			try
			{
				if (c.routine.MoveNext())
				{
					c.waitFor = c.routine.Current;
					if (c.waitFor is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
					return;
				}
			}
			catch (Exception e) { Report(e); }
			Stop(c);
		}

		static void Stop(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (var c in coroutines.ToArray()) if (c.owner == owner && c.methodName == name) Stop(c);
		}

		internal static void StopInactiveCoroutines()
		{
			foreach (var c in coroutines.ToArray()) if (!c.owner.go.activeInHierarchy) Stop(c);
		}

		/// <summary>Instantiate: copies a whole hierarchy, mapping references inside it to their copies.</summary>
		internal static Object Copy(Object original, Vector3? position, Quaternion? rotation)
		{
			var source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var copy = CopyTree(source, map);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			foreach (var pair in map)
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			foreach (var g in copy.GetAll())
				if (g.activeInHierarchy)
					foreach (var c in g.components.ToArray()) Awake(c);
			return original is Component ? (Object)map[original] : copy;
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			var g = new GameObject(source.name) { tag = source.tag, layer = source.layer, self = source.self };
			map[source] = g;
			map[source.transform] = g.transform;
			g.transform.localPosition = source.transform.localPosition;
			g.transform.localRotation = source.transform.localRotation;
			g.transform.localScale = source.transform.localScale;
			foreach (var c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(n);
				map[c] = n;
			}
			foreach (var child in source.transform.children) CopyTree(child.gameObject, map).transform.SetParentLocal(g.transform);
			return g;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (var k = from.GetType(); k != typeof(Object); k = k.BaseType)
			{
				bool engine = k.Assembly == typeof(Host).Assembly;
				foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.Attributes & (FieldAttributes.NotSerialized | FieldAttributes.InitOnly)) != 0) continue;
					if (!engine && !f.IsPublic) continue;
					f.SetValue(to, MapValue(f.GetValue(from), map));
				}
			}
		}

		static object MapValue(object value, Dictionary<object, object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out var n) ? n : o;
			if (value is Array a)
			{
				var c = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) c.SetValue(MapValue(a.GetValue(i), map), i);
				return c;
			}
			return value;
		}

		// The loopback network, as the host sees it.
		public static IReadOnlyList<RPCCall> sentRPCs => Network.sent;
		/// <summary>The buffered calls, from this process and from peers, that a peer joining later would get.</summary>
		public static IReadOnlyList<RPCCall> bufferedRPCs => Network.buffered;

		/// <summary>Another peer on the loopback network, numbered as the server numbers its players.</summary>
		public static NetworkPlayer Peer(int index) => new NetworkPlayer("127.0.0.1", 25000 + index) { index = index };

		/// <summary>Makes this process the client that the server numbered so, as Network.Connect would.</summary>
		public static void JoinAsClient(int index)
		{
			Network.isClient = true;
			Network.isServer = false;
			Network.player = Peer(index);
		}

		/// <summary>Network.Instantiate on a peer's behalf: the copy's views are owned by that player.</summary>
		public static Object InstantiateFor(NetworkPlayer owner, Object prefab, Vector3 position, Quaternion rotation)
		{
			var o = Object.Instantiate(prefab, position, rotation);
			var g = o as GameObject ?? ((Component)o).gameObject;
			foreach (NetworkView v in g.GetComponentsInChildren(typeof(NetworkView))) v.viewID = Network.AllocateViewID(owner);
			return o;
		}

		/// <summary>Delivers a peer's call as the network would: its [RPC] method runs with a NetworkMessageInfo from that peer.</summary>
		public static void ReceiveRPC(NetworkViewID view, string name, NetworkPlayer sender, RPCMode mode, params object[] args)
		{
			if (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered)
				Network.buffered.Add(new RPCCall { view = view, name = name, mode = mode, sender = sender, args = args });
			Network.Deliver(NetworkView.Find(view), name, sender, args);
		}

		/// <summary>Sends a network message (OnPlayerDisconnected and the like) to every behaviour, as Unity does.</summary>
		public static void Broadcast(string message, object value)
		{
			foreach (var b in Behaviours()) Call(b, message, value);
		}

		// Input, fed by the host.
		/// <summary>The value a key or stick holds the axis at; GetAxis moves toward it frame by frame.</summary>
		public static void SetAxis(string axis, float value) => Input.held[axis] = value;
		public static void KeyDown(string key) => Input.down.Add(key);
		public static void KeyUp(string key) => Input.up.Add(key);
		public static void SetTouches(params Touch[] touches) => Input.current = touches;
		public static void SetAcceleration(Vector3 acceleration) => Input.accel = acceleration;
		/// <summary>A mouse press, release or drag at a screen point, sent in the next frame to the GUITexture under it.</summary>
		public static void Mouse(string message, Vector3 screenPoint) => Input.mouseEvents.Add((message, screenPoint));
	}
}
