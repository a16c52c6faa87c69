// Stand-in for the Unity engine, written for the scripts in src/: objects, game objects, components,
// transforms and behaviours with coroutines. No engine is rebuilt; Host.cs plays the player's side.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		[NonSerialized] string objectName = "";
		[NonSerialized] internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }

		static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static implicit operator bool(Object o) => !Dead(o);
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && Dead(this);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;

		/// <summary>
		/// Acts at once, unlike Unity, which delays destruction until after the current frame's
		/// update loop. Code right after a Destroy call here already sees the object as dead.
		/// </summary>
		public static void Destroy(Object o) { if (o) o.DestroyNow(); }
		/// <summary>
		/// The same as Destroy in this stub, because Destroy already takes effect immediately.
		/// </summary>
		public static void DestroyImmediate(Object o) => Destroy(o);
		internal virtual void DestroyNow() => destroyed = true;

		public static Object Instantiate(Object original) => Host.Copy(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Host.Copy(original, position, rotation);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool self = true, prefab;

		/// <summary>
		/// Any string is accepted, unlike Unity, which throws when a tag not defined in the Tag
		/// Manager is set.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Host.objects.Add(this);
			Attach(new Transform());
		}

		internal bool inScene => !destroyed && !prefab;
		public Transform transform => (Transform)components[0];
		public bool activeSelf => self;
		public bool activeInHierarchy => self && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public bool active { get => activeInHierarchy; set => SetActive(value); }

		public void SetActive(bool value)
		{
			if (self == value) return;
			self = value;
			if (!value) Host.StopInactiveCoroutines();
			else if (activeInHierarchy && inScene) Host.AwakeUnder(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Host.Serialized(c);
			Attach(c);
			Host.pendingAwake.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

		public Component GetComponentInChildren(Type type)
		{
			var found = GetComponentsInChildren(type);
			return found.Length > 0 ? found[0] : null;
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			var list = new List<Component>();
			Collect(type, list);
			return list.ToArray();
		}

		void Collect(Type type, List<Component> list)
		{
			if (!activeInHierarchy) return;
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			foreach (var t in transform.children) t.gameObject.Collect(type, list);
		}

		public static GameObject Find(string name)
		{
			foreach (var g in Host.objects.ToArray()) if (g.inScene && g.activeInHierarchy && g.name == name) return g;
			return null;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Host.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.Log("SendMessage " + methodName + " has no receiver!");
		}

		public Renderer renderer => GetComponent<Renderer>();
		public AudioSource audio => GetComponent<AudioSource>();
		public Light light => GetComponent<Light>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public GUIText guiText => GetComponent<GUIText>();
		public GUITexture guiTexture => GetComponent<GUITexture>();
		public NetworkView networkView => GetComponent<NetworkView>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
		public Camera camera => GetComponent<Camera>();

		internal override void DestroyNow()
		{
			var all = GetAll();
			foreach (var g in all)
				foreach (var c in g.components.ToArray())
					if (c is MonoBehaviour b && b.awoken) Host.Call(b, "OnDestroy", null);
			transform.parent?.children.Remove(transform);
			foreach (var g in all)
			{
				foreach (var c in g.components) c.destroyed = true;
				g.destroyed = true;
				Host.objects.Remove(g);
			}
		}

		internal List<GameObject> GetAll()
		{
			var list = new List<GameObject> { this };
			for (int i = 0; i < list.Count; i++)
				foreach (var t in list[i].transform.children) list.Add(t.gameObject);
			return list;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		public bool active { get => go.active; set => go.active = value; }

		public Renderer renderer => go.renderer;
		public AudioSource audio => go.audio;
		public Light light => go.light;
		public Rigidbody rigidbody => go.rigidbody;
		public GUIText guiText => go.guiText;
		public GUITexture guiTexture => go.guiTexture;
		public NetworkView networkView => go.networkView;
		public ParticleSystem particleSystem => go.particleSystem;
		public Camera camera => go.camera;

		public Component GetComponent(Type type) => go.GetComponent(type);
		public T GetComponent<T>() where T : Component => go.GetComponent<T>();
		public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type);
		public Component[] GetComponentsInChildren(Type type) => go.GetComponentsInChildren(type);
		public void SendMessage(string methodName) => go.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);

		internal override void DestroyNow()
		{
			if (this is Transform) { go.DestroyNow(); return; }
			if (this is MonoBehaviour b && b.awoken) Host.Call(b, "OnDestroy", null);
			destroyed = true;
			go.components.Remove(this);
		}
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] Transform parentTransform;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				SetParentLocal(value);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(s.x / NonZero(ps.x), s.y / NonZero(ps.y), s.z / NonZero(ps.z));
			}
		}

		internal void SetParentLocal(Transform value)
		{
			parentTransform?.children.Remove(this);
			parentTransform = value;
			value?.children.Add(this);
		}

		static float NonZero(float f) => Math.Abs(f) < 1e-8f ? 1 : f;

		public Transform root => parentTransform == null ? this : parentTransform.root;
		public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
			set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
			set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(l.x / NonZero(s.x), l.y / NonZero(s.y), l.z / NonZero(s.z));
		}

		public void LookAt(Transform target) => LookAt(target.position);

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, Vector3.up);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

		/// <summary>
		/// Compares only the names of direct children, so a path such as "a/b" finds nothing here.
		/// Unity follows such paths down the hierarchy.
		/// </summary>
		public Transform Find(string name)
		{
			foreach (var c in children) if (c.name == name) return c;
			return null;
		}

		public Transform FindChild(string name) => Find(name);
		public Transform GetChild(int index) => children[index];
		public int childCount => children.Count;
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain property: turning it on or off calls no OnEnable or OnDisable here, unlike
		/// Unity.
		/// </summary>
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine_Auto(IEnumerator routine) => Host.StartCoroutine(this, routine, null);

		public Coroutine StartCoroutine(string methodName)
		{
			var m = Host.Method(GetType(), methodName);
			return m == null ? null : Host.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName) => Host.StopCoroutines(this, methodName);

		public static void print(object message) => Debug.Log(message);
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal string methodName;
		internal bool done;
		internal object waitFor;
		internal double resumeAt;
		internal int lastFrame;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Time
	{
		internal static double frameTime, fixedTime, real;
		internal static float frameDelta;
		internal static bool inFixed;
		/// <summary>
		/// Fixed at 0.02 with no setter, unlike Unity, where 0.02 is only the default and scripts
		/// may change it.
		/// </summary>
		public static float fixedDeltaTime => 0.02f;
		public static float time => (float)(inFixed ? fixedTime : frameTime);
		public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
		public static float realtimeSinceStartup => (float)real;
		public static float timeScale { get; set; } = 1;
	}
}
