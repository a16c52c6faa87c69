// Stand-in for the Unity engine, written for the scripts in src/: plain physics, no physics engine.
// Boxes are aligned to the world axes; bodies move with their velocity, wheels drive them, bodies
// falling onto a static solid come to rest on its top, and overlapping boxes send contact messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody>() is Rigidbody r) return r;
				return null;
			}
		}

		internal virtual bool Box(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
		internal bool live => enabled && !destroyed && go.inScene && go.activeInHierarchy;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool Box(out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.TransformPoint(center), s = Vector3.Scale(size, transform.lossyScale);
			Vector3 h = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2;
			min = c - h;
			max = c + h;
			return true;
		}
	}

	public class WheelCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public float suspensionDistance { get; set; } = 0.3f;
		public float motorTorque { get; set; }
		public float brakeTorque { get; set; }
		public float steerAngle { get; set; }
		public float rpm { get; internal set; }
		public bool isGrounded { get; internal set; }
	}

	public class Rigidbody : Component
	{
		[NonSerialized] internal Vector3 force;
		public float mass { get; set; } = 1;
		public float drag { get; set; }
		public Vector3 velocity { get; set; }
		/// <summary>
		/// Neither angularVelocity nor centerOfMass is read by the step in this stub, so no body
		/// ever turns from them. In Unity a body spins with its angular velocity about its center
		/// of mass.
		/// </summary>
		public Vector3 angularVelocity { get; set; }
		public Vector3 centerOfMass { get; set; }
		public bool isKinematic { get; set; }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public void MovePosition(Vector3 position) => transform.position = position;
		public void AddRelativeForce(float x, float y, float z) => force += transform.TransformDirection(new Vector3(x, y, z));
		/// <summary>
		/// The position is ignored here and only the force is added. Unity also applies a torque
		/// when the force acts away from the center of mass.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position) => this.force += force;

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 d = transform.position - explosionPosition;
			if (d.magnitude <= explosionRadius) force += d.normalized * explosionForce * (1 - d.magnitude / explosionRadius);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider ? collider.transform : null;
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Clear()
		{
			touching.Clear();
			gravity = new Vector3(0, -9.81f, 0);
		}

		static List<Collider> Colliders()
		{
			var list = new List<Collider>();
			foreach (var g in Host.objects)
				if (g.inScene && g.activeInHierarchy)
					foreach (var c in g.components)
						if (c is Collider k && k.enabled && !(k is WheelCollider)) list.Add(k);
			return list;
		}

		/// <summary>
		/// These overloads test every layer, Ignore Raycast included. Unity's default mask leaves
		/// that layer out.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) => Raycast(origin, direction, out _, distance, -1);
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) => Raycast(origin, direction, out _, distance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) => Raycast(origin, direction, out hitInfo, distance, -1);

		/// <summary>The nearest hit; colliders that hold the origin are skipped.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
			=> Cast(origin, direction, distance, c => (layerMask >> c.gameObject.layer & 1) == 1, out hitInfo);

		static bool Cast(Vector3 origin, Vector3 direction, float distance, Func<Collider, bool> use, out RaycastHit hit)
		{
			hit = default;
			Vector3 d = direction.normalized;
			float best = distance;
			bool any = false;
			foreach (var c in Colliders())
			{
				if (!use(c) || !c.Box(out var min, out var max)) continue;
				if (Enter(origin, d, min, max, out float t, out Vector3 n) && t <= best)
				{
					best = t;
					any = true;
					hit = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
				}
			}
			return any;
		}

		static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tEnter, out Vector3 normal)
		{
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-9f)
				{
					if (os[i] < mins[i] || os[i] > maxs[i]) { tEnter = 0; normal = default; return false; }
					continue;
				}
				float a = (mins[i] - os[i]) / ds[i], b = (maxs[i] - os[i]) / ds[i];
				if (a > b) (a, b) = (b, a);
				if (a > near) { near = a; axis = i; }
				far = Math.Min(far, b);
			}
			tEnter = near;
			float[] ns = new float[3];
			ns[axis] = ds[axis] > 0 ? -1 : 1;
			normal = new Vector3(ns[0], ns[1], ns[2]);
			return near >= 0 && near <= far;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			var list = new List<Collider>();
			foreach (var c in Colliders())
			{
				if (!c.Box(out var min, out var max)) continue;
				var closest = new Vector3(Math.Clamp(position.x, min.x, max.x), Math.Clamp(position.y, min.y, max.y), Math.Clamp(position.z, min.z, max.z));
				if ((closest - position).sqrMagnitude <= radius * radius) list.Add(c);
			}
			return list.ToArray();
		}

		/// <summary>One physics step: bodies move, wheels drive them, then contacts send their messages.</summary>
		internal static void Step(float dt)
		{
			var all = Colliders();
			var statics = all.FindAll(c => !c.isTrigger && c.attachedRigidbody == null);
			foreach (var g in Host.objects.ToArray())
				if (g.inScene && g.activeInHierarchy && g.rigidbody is Rigidbody body && !body.isKinematic) Move(body, dt, statics);
				else if (g.rigidbody is Rigidbody still) still.force = Vector3.zero;
			Contacts(all);
		}

		static void Move(Rigidbody body, float dt, List<Collider> statics)
		{
			Vector3 v = body.velocity;
			var wheels = new List<WheelCollider>();
			foreach (WheelCollider w in body.GetComponentsInChildren(typeof(WheelCollider)))
				if (w.enabled)
				{
					w.isGrounded = Cast(w.transform.position, -Vector3.up, w.radius + w.suspensionDistance, c => !c.isTrigger && c.attachedRigidbody != body, out _);
					wheels.Add(w);
				}
			var grounded = wheels.FindAll(w => w.isGrounded);
			// A body with any grounded wheel gets no gravity in this stub. In Unity gravity acts
			// on every non-kinematic body that uses it, and the wheels' suspension holds the car
			// up.
			if (grounded.Count == 0) v += gravity * dt;
			else v = Drive(body, wheels, grounded, v, dt);
			v *= Math.Max(0, 1 - body.drag * dt);
			v += body.force / body.mass * dt;
			body.force = Vector3.zero;
			body.velocity = v;
			body.transform.position += v * dt;
			float lift = 0;
			foreach (var mine in body.GetComponentsInChildren(typeof(Collider)))
			{
				var c = (Collider)mine;
				if (c.isTrigger || !c.enabled || !c.Box(out var min, out var max)) continue;
				foreach (var s in statics)
				{
					s.Box(out var smin, out var smax);
					bool over = min.x < smax.x && max.x > smin.x && min.z < smax.z && max.z > smin.z;
					if (over && v.y <= 0 && min.y < smax.y && min.y - v.y * dt >= smax.y - 0.05f) lift = Math.Max(lift, smax.y - min.y);
				}
			}
			if (lift > 0)
			{
				body.transform.position += new Vector3(0, lift, 0);
				body.velocity = new Vector3(v.x, 0, v.z);
			}
		}

		static Vector3 Drive(Rigidbody body, List<WheelCollider> wheels, List<WheelCollider> grounded, Vector3 v, float dt)
		{
			var t = body.transform;
			float speed = Vector3.Dot(v, t.forward), motor = 0, brake = 0;
			foreach (var w in grounded) { motor += w.motorTorque / w.radius; brake += w.brakeTorque / w.radius; }
			speed += motor / body.mass * dt;
			float slow = brake / body.mass * dt;
			speed = Math.Abs(speed) <= slow ? 0 : speed - Math.Sign(speed) * slow;
			float front = float.NegativeInfinity, back = float.PositiveInfinity, steer = 0;
			int count = 0;
			foreach (var w in wheels)
			{
				float z = t.InverseTransformPoint(w.transform.position).z;
				front = Math.Max(front, z);
				back = Math.Min(back, z);
			}
			foreach (var w in wheels)
				if (t.InverseTransformPoint(w.transform.position).z >= front - 0.1f) { steer += w.steerAngle; count++; }
			steer /= Math.Max(count, 1);
			float wheelbase = Math.Max(front - back, 0.5f);
			float yaw = (float)(speed * Math.Tan(steer * Math.PI / 180) / wheelbase * dt * 180 / Math.PI);
			t.rotation = Quaternion.Euler(0, yaw, 0) * t.rotation;
			foreach (var w in wheels) w.rpm = (float)(speed / (2 * Math.PI * w.radius) * 60);
			return t.forward * speed + new Vector3(0, Math.Max(v.y, 0), 0);
		}

		static void Contacts(List<Collider> all)
		{
			var now = new HashSet<(Collider, Collider)>();
			var boxes = new Dictionary<Collider, (Vector3, Vector3, Rigidbody)>();
			foreach (var c in all) if (c.Box(out var min, out var max)) boxes[c] = (min, max, c.attachedRigidbody);
			var list = new List<Collider>(boxes.Keys);
			for (int i = 0; i < list.Count; i++)
			{
				var (amin, amax, arb) = boxes[list[i]];
				for (int j = i + 1; j < list.Count; j++)
				{
					var (bmin, bmax, brb) = boxes[list[j]];
					if (arb == null && brb == null || arb == brb) continue;
					if (amin.x < bmax.x && amax.x > bmin.x && amin.y < bmax.y && amax.y > bmin.y && amin.z < bmax.z && amax.z > bmin.z)
						now.Add((list[i], list[j]));
				}
			}
			foreach (var p in now)
			{
				bool trigger = p.Item1.isTrigger || p.Item2.isTrigger;
				if (!touching.Contains(p)) Both(p, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger, boxes);
				else if (!trigger) Both(p, "OnCollisionStay", false, boxes);
			}
			foreach (var p in touching)
				if (!now.Contains(p) && p.Item1.live && p.Item2.live)
				{
					bool trigger = p.Item1.isTrigger || p.Item2.isTrigger;
					Both(p, trigger ? "OnTriggerExit" : "OnCollisionExit", trigger, boxes);
				}
			touching = now;
		}

		static void Both((Collider, Collider) p, string message, bool trigger, Dictionary<Collider, (Vector3, Vector3, Rigidbody)> boxes)
		{
			Tell(p.Item1, p.Item2, message, trigger, boxes);
			Tell(p.Item2, p.Item1, message, trigger, boxes);
		}

		static void Tell(Collider self, Collider other, string message, bool trigger, Dictionary<Collider, (Vector3, Vector3, Rigidbody)> boxes)
		{
			object arg = other;
			if (!trigger)
			{
				Vector3 point = Vector3.zero;
				if (boxes.TryGetValue(self, out var a) && boxes.TryGetValue(other, out var b))
					point = (new Vector3(Math.Max(a.Item1.x, b.Item1.x), Math.Max(a.Item1.y, b.Item1.y), Math.Max(a.Item1.z, b.Item1.z))
						+ new Vector3(Math.Min(a.Item2.x, b.Item2.x), Math.Min(a.Item2.y, b.Item2.y), Math.Min(a.Item2.z, b.Item2.z))) / 2;
				Vector3 mine = self.attachedRigidbody ? self.attachedRigidbody.velocity : Vector3.zero;
				Vector3 theirs = other.attachedRigidbody ? other.attachedRigidbody.velocity : Vector3.zero;
				arg = new Collision { relativeVelocity = theirs - mine, contacts = new[] { new ContactPoint { point = point, thisCollider = self, otherCollider = other } } };
			}
			var body = self.attachedRigidbody;
			if (self.gameObject.activeInHierarchy) Host.Send(self.gameObject, message, arg);
			if (body && body.gameObject != self.gameObject) Host.Send(body.gameObject, message, arg);
		}
	}
}
