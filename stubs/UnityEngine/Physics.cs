// Stand-in for Unity's Physics, RaycastHit, Collision and ForceMode (UnityEngine): raycasts against the
// colliders' world bounds, and a fixed step that moves rigidbodies, pushes them out of the colliders they
// hit and sends the trigger and collision messages. Written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;

		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public Collider collider { get { return m_Collider; } }
		/// <summary>
		/// This stub always gives the collider's own transform, whereas Unity gives the attached
		/// rigidbody's transform when there is one, which differs for a collider on a child of the
		/// rigidbody's object.
		/// </summary>
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
	}

	/// <summary>What OnCollisionEnter/Stay/Exit receive: the other collider of the contact.</summary>
	public class Collision
	{
		internal Collider m_collider;
		internal Vector3 m_relativeVelocity;

		public Collider collider { get { return m_collider; } }
		public Rigidbody rigidbody { get { return m_collider != null ? m_collider.attachedRigidbody : null; } }
		/// <summary>
		/// This stub gives the other collider's own transform and object, whereas Unity's Collision
		/// gives the rigidbody's transform and object when the other collider has a rigidbody.
		/// </summary>
		public Transform transform { get { return m_collider != null ? m_collider.transform : null; } }
		public GameObject gameObject { get { return m_collider != null ? m_collider.gameObject : null; } }
		public Vector3 relativeVelocity { get { return m_relativeVelocity; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		private sealed class Contact
		{
			public Collider m_a, m_b;
			public bool m_trigger;
			public int m_step;
			public Vector3 m_relativeVelocity;   // a's velocity less b's, before the contact was resolved
		}

		private struct Message
		{
			public GameObject m_target;
			public string m_name;
			public object m_arg;
		}

		private static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);
		private static Vector3 s_gravity = DefaultGravity;
		private static readonly List<Collider> s_colliders = new List<Collider>();
		private static readonly List<Rigidbody> s_bodies = new List<Rigidbody>();
		private static readonly Dictionary<long, Contact> s_contacts = new Dictionary<long, Contact>();
		private static int s_step;

		public static Vector3 gravity { get { return s_gravity; } set { s_gravity = value; } }

		// ---- raycasts ----

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = Cast(ray, distance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		/// <summary>Every hit along the ray, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray, distance, layerMask).ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(new Ray(origin, direction), distance, layerMask).ToArray();
		}

		// Enabled colliders on active objects whose layer is in the mask, nearest first. A ray that starts
		// inside a collider's bounds does not hit it.
		internal static List<RaycastHit> Cast(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in s_colliders.ToArray())
			{
				if (!Live(c) || (layerMask & (1 << c.m_gameObject.layer)) == 0) continue;
				RaycastHit hit;
				if (c.RaycastBounds(ray, distance, out hit)) hits.Add(hit);
			}
			hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
			return hits;
		}

		// Slab test of a ray against a box: the distance to where it enters and the normal of that face.
		internal static bool IntersectBox(Bounds b, Ray ray, float maxDistance, out float distance, out Vector3 normal)
		{
			// Only an axis-aligned box is tested, so the distance and normal are those of the
			// box's faces, whereas Unity hits the collider's actual shape, such as a sphere,
			// capsule or mesh.
			distance = 0f;
			normal = Vector3.zero;
			Vector3 o = ray.origin, d = ray.direction, lo = b.min, hi = b.max;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity, sign = 0f;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i], s = -1f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				if (t2 < tmax) tmax = t2;
			}
			if (axis < 0 || tmin > tmax || tmin < 0f || tmin > maxDistance) return false;
			distance = tmin;
			normal[axis] = sign;
			return true;
		}

		// ---- registries ----

		internal static void Register(Collider c) { if (!s_colliders.Contains(c)) s_colliders.Add(c); }
		internal static void Unregister(Collider c) { s_colliders.Remove(c); }
		internal static void Register(Rigidbody rb) { if (!s_bodies.Contains(rb)) s_bodies.Add(rb); }
		internal static void Unregister(Rigidbody rb) { s_bodies.Remove(rb); }

		internal static bool Live(Collider c)
		{
			return !c.m_destroyed && c.m_enabled && c.m_gameObject != null && c.m_gameObject.activeInHierarchy && !c.m_gameObject.m_isAsset;
		}

		internal static void ResetState()
		{
			s_gravity = DefaultGravity;
			s_colliders.Clear();
			s_bodies.Clear();
			s_contacts.Clear();
			s_step = 0;
		}

		// ---- the fixed step ----

		internal static void Simulate(float dt)
		{
			s_step++;
			foreach (Rigidbody rb in s_bodies.ToArray())
				if (!rb.m_destroyed && rb.m_gameObject.activeInHierarchy) rb.Integrate(dt, s_gravity);

			List<Collider> cols = new List<Collider>();
			List<Bounds> boxes = new List<Bounds>();
			List<Rigidbody> owners = new List<Rigidbody>();
			foreach (Collider c in s_colliders.ToArray())
			{
				Bounds b;
				if (!Live(c) || !c.WorldBounds(out b)) continue;
				cols.Add(c);
				boxes.Add(b);
				owners.Add(c.attachedRigidbody);
			}

			List<Message> messages = new List<Message>();
			for (int i = 0; i < cols.Count; i++)
			{
				for (int j = i + 1; j < cols.Count; j++)
				{
					Rigidbody ra = owners[i], rb = owners[j];
					if ((ra == null && rb == null) || ra == rb) continue;
					if (!boxes[i].Intersects(boxes[j])) continue;
					bool trigger = cols[i].isTrigger || cols[j].isTrigger;
					bool dynA = ra != null && !ra.isKinematic, dynB = rb != null && !rb.isKinematic;
					if (!trigger && !dynA && !dynB) continue;
					Vector3 relative = (ra != null ? ra.m_velocity : Vector3.zero) - (rb != null ? rb.m_velocity : Vector3.zero);
					if (!trigger) Resolve(i, j, boxes, owners, dynA, dynB);

					Collider a = cols[i], b = cols[j];
					if (a.GetInstanceID() > b.GetInstanceID()) { Collider t = a; a = b; b = t; relative = -relative; }
					long key = ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID();
					Contact contact;
					if (s_contacts.TryGetValue(key, out contact) && contact.m_trigger != trigger)
					{
						Notify(messages, contact, "Exit");
						contact = null;
					}
					string phase = contact == null ? "Enter" : "Stay";
					if (contact == null) s_contacts[key] = contact = new Contact { m_a = a, m_b = b, m_trigger = trigger };
					contact.m_step = s_step;
					contact.m_relativeVelocity = relative;
					Notify(messages, contact, phase);
				}
			}

			foreach (KeyValuePair<long, Contact> pair in new List<KeyValuePair<long, Contact>>(s_contacts))
			{
				if (pair.Value.m_step == s_step) continue;
				s_contacts.Remove(pair.Key);
				// As in Unity, a collider deactivated, disabled or destroyed while touching sends no Exit.
				if (Live(pair.Value.m_a) && Live(pair.Value.m_b)) Notify(messages, pair.Value, "Exit");
			}

			foreach (Message m in messages) Host.Deliver(m.m_target, m.m_name, m.m_arg);
		}

		// Pushes the moving side(s) out along the axis of least penetration and takes away the velocity
		// with which they approach each other (an inelastic contact).
		private static void Resolve(int i, int j, List<Bounds> boxes, List<Rigidbody> owners, bool dynA, bool dynB)
		{
			// Contacts are settled as axis-aligned boxes, with no friction, bounce or turning,
			// whereas Unity uses the colliders' real shapes and their physic materials.
			Bounds a = boxes[i], b = boxes[j];
			int axis = 0;
			float depth = float.MaxValue;
			for (int k = 0; k < 3; k++)
			{
				float overlap = Math.Min(a.max[k] - b.min[k], b.max[k] - a.min[k]);
				if (overlap < depth) { depth = overlap; axis = k; }
			}
			Vector3 n = Vector3.zero;
			n[axis] = a.center[axis] >= b.center[axis] ? 1f : -1f;   // from b towards a
			Rigidbody ra = owners[i], rb = owners[j];
			float wa = dynA ? ra.InverseMass : 0f, wb = dynB ? rb.InverseMass : 0f, total = wa + wb;
			if (dynA) Push(ra, n * (depth * wa / total), boxes, owners);
			if (dynB) Push(rb, n * (-depth * wb / total), boxes, owners);
			Vector3 va = dynA ? ra.m_velocity : Vector3.zero, vb = dynB ? rb.m_velocity : Vector3.zero;
			float approach = Vector3.Dot(va - vb, n);
			if (approach >= 0f) return;
			float impulse = -approach / total;
			if (dynA) ra.m_velocity += n * (impulse * wa);
			if (dynB) rb.m_velocity -= n * (impulse * wb);
		}

		private static void Push(Rigidbody body, Vector3 delta, List<Bounds> boxes, List<Rigidbody> owners)
		{
			body.transform.position += delta;
			for (int k = 0; k < owners.Count; k++)
			{
				if (owners[k] != body) continue;
				Bounds moved = boxes[k];
				moved.center += delta;
				boxes[k] = moved;
			}
		}

		// OnTrigger<phase>(Collider other) or OnCollision<phase>(Collision) to each collider's object and,
		// when it is another object, to its rigidbody's object.
		private static void Notify(List<Message> messages, Contact contact, string phase)
		{
			string name = (contact.m_trigger ? "OnTrigger" : "OnCollision") + phase;
			Add(messages, contact.m_a, contact.m_b, contact.m_trigger ? null : new Collision { m_collider = contact.m_b, m_relativeVelocity = contact.m_relativeVelocity }, name);
			Add(messages, contact.m_b, contact.m_a, contact.m_trigger ? null : new Collision { m_collider = contact.m_a, m_relativeVelocity = -contact.m_relativeVelocity }, name);
		}

		private static void Add(List<Message> messages, Collider self, Collider other, Collision collision, string name)
		{
			object arg = collision != null ? (object)collision : other;
			messages.Add(new Message { m_target = self.m_gameObject, m_name = name, m_arg = arg });
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.m_gameObject != self.m_gameObject)
				messages.Add(new Message { m_target = body.m_gameObject, m_name = name, m_arg = arg });
		}
	}
}
