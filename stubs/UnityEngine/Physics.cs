// Stand-in for the Unity engine: plain physics with no solver. Box colliders, raycasts, bodies
// moving by their velocity, wheels pushing and braking on the ground, first-overlap events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// ForceMode here lacks Unity's Force mode. Bodies get no gravity, rotation or collision
	/// response, and overlaps raise only enter messages.
	/// </summary>
	public enum ForceMode { Acceleration, Impulse, VelocityChange }

	[Flags]
	public enum RigidbodyConstraints { FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32 }

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent_) {
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		internal bool Usable { get { return Alive && enabled && !gameObject.isAsset && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(transform.lossyScale, size);
				return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public struct WheelFrictionCurve
	{
		public float stiffness;
	}

	public struct JointSpring
	{
		public float spring, damper;
	}

	public struct WheelHit
	{
		public Vector3 point;
	}

	public class WheelCollider : Collider
	{
		public float radius = 0.5f;
		public float suspensionDistance = 0.3f;
		public JointSpring suspensionSpring;
		public float mass = 1;
		public float motorTorque, brakeTorque, steerAngle;
		public WheelFrictionCurve forwardFriction, sidewaysFriction;
		internal float rpm_;
		internal bool grounded;
		internal WheelHit hit;
		public float rpm { get { return rpm_; } }
		public bool isGrounded { get { return grounded; } }
		public bool GetGroundHit(out WheelHit h) { h = hit; return grounded; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1;
		public Vector3 centerOfMass;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		internal bool sleeping;

		public void Sleep() { sleeping = true; velocity = Vector3.zero; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }
		public void AddForce(Vector3 f, ForceMode mode)
		{
			sleeping = false;
			float dt = Time.fixedDeltaTime;
			// VelocityChange falls through and changes nothing, unlike Unity, which adds the
			// vector straight to the velocity and ignores mass.
			switch (mode) {
			case ForceMode.Acceleration: velocity += f * dt; break;
			case ForceMode.Impulse: velocity += f / mass; break;
			}
		}
		// Rotation dynamics are not simulated.
		public void AddTorque(Vector3 t, ForceMode mode) { }
		/// <summary>
		/// Unlike Unity, the force does not fall off with distance: any body within the radius gets
		/// the full force as an impulse away from the point.
		/// </summary>
		public void AddExplosionForce(float force, Vector3 position, float radius)
		{
			Vector3 d = transform.position - position;
			if (d.magnitude > radius) return;
			AddForce((d.magnitude < 1e-4f ? Vector3.up : d.normalized) * force, ForceMode.Impulse);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		/// <summary>Resistance each grounded wheel gives, in m/s².</summary>
		const float RollingResistance = 0.4f;
		static HashSet<long> overlapping = new HashSet<long>();

		internal static IEnumerable<Collider> Colliders()
		{
			foreach (GameObject go in Scene.objects.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components) {
					Collider col = c as Collider;
					if (col != null && col.Usable && !(col is WheelCollider)) yield return col;
				}
			}
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hit, distance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			return Cast(origin, direction, out hit, distance, layerMask, null);
		}

		static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask, Func<Collider, bool> skip)
		{
			hit = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = float.MaxValue;
			foreach (Collider c in Colliders()) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || (skip != null && skip(c))) continue;
				float t;
				Vector3 n;
				if (Slab(origin, dir, c.bounds, out t, out n) && t <= distance && t < best) {
					best = t;
					hit.collider = c;
					hit.distance = t;
					hit.point = origin + dir * t;
					hit.normal = n;
				}
			}
			return hit.collider != null;
		}

		/// <summary>
		/// A ray that starts inside a box hits it at distance 0 here, while Unity's raycasts skip
		/// colliders that contain the ray's origin.
		/// </summary>
		static bool Slab(Vector3 o, Vector3 d, Bounds b, out float t, out Vector3 normal)
		{
			float tmin = 0, tmax = float.MaxValue;
			int axis = -1;
			float sign = 0;
			normal = Vector3.zero;
			t = 0;
			Vector3 lo = b.min, hi = b.max;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(d[i]) < 1e-8f) {
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				float s = -1;
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			t = tmin;
			if (axis >= 0) normal[axis] = sign;
			else normal = -d;
			return true;
		}

		internal static void Simulate(float dt)
		{
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (GameObject go in Scene.objects.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy) continue;
				Rigidbody rb = go.GetComponent<Rigidbody>();
				if (rb != null) bodies.Add(rb);
			}
			// No gravity is added here, unlike Unity, where bodies fall by default.
			foreach (Rigidbody rb in bodies) {
				if (rb.isKinematic || rb.sleeping || !rb.Alive) continue;
				Drive(rb, dt);
				Vector3 v = rb.velocity;
				if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
				rb.velocity = v;
				rb.transform.position += v * dt;
			}
			Contacts(bodies);
		}

		// Wheels of the body: grounded ones push it along its forward axis, brake it and roll it to rest.
		static void Drive(Rigidbody rb, float dt)
		{
			Vector3 fwd = rb.transform.forward;
			float speed = Vector3.Dot(rb.velocity, fwd);
			float push = 0, slow = 0;
			foreach (WheelCollider w in rb.GetComponentsInChildren<WheelCollider>()) {
				if (!w.Usable) continue;
				RaycastHit h;
				Transform own = rb.transform;
				w.grounded = Cast(w.transform.position, Vector3.up * -1, out h, w.radius + w.suspensionDistance, ~(1 << 2),
					c => c.isTrigger || c.transform.root == own.root);
				w.hit = new WheelHit();
				if (w.grounded) {
					w.hit.point = h.point;
					push += w.motorTorque / Math.Max(w.radius, 0.01f) / rb.mass;
					slow += w.brakeTorque / Math.Max(w.radius, 0.01f) / rb.mass + RollingResistance;
				}
				w.rpm_ = speed / (2 * Mathf.PI * Math.Max(w.radius, 0.01f)) * 60;
			}
			rb.velocity += fwd * (push * dt);
			float m = rb.velocity.magnitude;
			if (m > 0 && slow > 0) rb.velocity = m <= slow * dt ? Vector3.zero : rb.velocity * ((m - slow * dt) / m);
		}

		static long Key(Collider a, Collider b)
		{
			long x = a.GetHashCode(), y = b.GetHashCode();
			return x < y ? (x << 32) ^ y : (y << 32) ^ x;
		}

		/// <summary>
		/// Only the first frame of an overlap raises a message; Unity's Stay and Exit messages are
		/// never sent.
		/// </summary>
		static void Contacts(List<Rigidbody> bodies)
		{
			List<Collider> all = Colliders().ToList();
			HashSet<long> now = new HashSet<long>();
			foreach (Rigidbody rb in bodies) {
				if (!rb.Alive) continue;
				List<Collider> own = all.Where(c => c.attachedRigidbody == rb).ToList();
				foreach (Collider a in own) {
					Bounds ba = a.bounds;
					foreach (Collider b in all) {
						if (b.attachedRigidbody == rb || !a.Usable || !b.Usable) continue;
						Bounds bb = b.bounds;
						if (!ba.Intersects(bb)) continue;
						long k = Key(a, b);
						if (!now.Add(k) || overlapping.Contains(k)) continue;
						Vector3 lo = Max(ba.min, bb.min), hi = Min(ba.max, bb.max);
						Touch(a, b, (lo + hi) * 0.5f);
					}
				}
			}
			overlapping = now;
		}

		static void Touch(Collider a, Collider b, Vector3 point)
		{
			if (a.isTrigger || b.isTrigger) {
				Send(a, "OnTriggerEnter", b);
				Send(b, "OnTriggerEnter", a);
				return;
			}
			Send(a, "OnCollisionEnter", Hit(b, point));
			Send(b, "OnCollisionEnter", Hit(a, point));
		}

		static Collision Hit(Collider other, Vector3 point)
		{
			Collision c = new Collision();
			c.collider = other;
			ContactPoint p = new ContactPoint();
			p.point = point;
			c.contacts = new[] { p };
			return c;
		}

		// To the collider's object and, if it is another, to its body's object.
		static void Send(Collider to, string message, object arg)
		{
			if (!to.Alive) return;
			GameObject go = to.gameObject;
			Rigidbody rb = to.attachedRigidbody;
			go.SendMessage(message, arg);
			if (rb != null && rb.gameObject != go && rb.Alive) rb.gameObject.SendMessage(message, arg);
		}

		static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }
		static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }

		internal static void Reset() { overlapping.Clear(); }
	}
}
