// Stand-in for Unity's Collider, BoxCollider, SphereCollider, CapsuleCollider and MeshCollider (UnityEngine):
// each shape is tested by its world bounds (an axis-aligned box) for raycasts, triggers and collisions.
// Written from the game's callers.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		internal bool m_enabled = true;

		public bool isTrigger { get; set; }

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		internal override bool IsEnabledForMessages { get { return m_enabled; } }

		/// <summary>The rigidbody on this object or on its nearest parent that has one.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_parent)
				{
					Rigidbody rb = t.m_gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		public Bounds bounds
		{
			get
			{
				Bounds b;
				return WorldBounds(out b) ? b : new Bounds(transform.position, Vector3.zero);
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!Physics.Live(this)) return false;
			return RaycastBounds(ray, distance, out hitInfo);
		}

		internal bool RaycastBounds(Ray ray, float distance, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			Bounds b;
			float d;
			Vector3 n;
			if (!WorldBounds(out b) || !Physics.IntersectBox(b, ray, distance, out d, out n)) return false;
			hitInfo.m_Point = ray.GetPoint(d);
			hitInfo.m_Normal = n;
			hitInfo.m_Distance = d;
			hitInfo.m_Collider = this;
			return true;
		}

		// The shape's box in local space; false when there is no shape (a MeshCollider without a mesh).
		internal virtual bool LocalBox(out Vector3 center, out Vector3 size)
		{
			center = Vector3.zero;
			size = Vector3.zero;
			return false;
		}

		// The world axis-aligned box around the transformed local box.
		internal virtual bool WorldBounds(out Bounds result)
		{
			result = new Bounds();
			Vector3 c, s;
			if (!LocalBox(out c, out s)) return false;
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 e = s * 0.5f;
			Vector3 first = m.MultiplyPoint3x4(c - e);
			result = new Bounds(first, Vector3.zero);
			for (int i = 1; i < 8; i++)
				result.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
			return true;
		}

		internal override void EngineAwake() { Physics.Register(this); }
		internal override void EngineDestroy() { Physics.Unregister(this); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool LocalBox(out Vector3 c, out Vector3 s)
		{
			c = center;
			s = size;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override bool LocalBox(out Vector3 c, out Vector3 s)
		{
			c = center;
			s = Vector3.one * (2f * radius);
			return true;
		}

		// A sphere stays a sphere: its world radius is scaled by the largest axis of the scale.
		internal override bool WorldBounds(out Bounds result)
		{
			Vector3 ls = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(ls.x), Math.Max(Math.Abs(ls.y), Math.Abs(ls.z)));
			result = new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		internal override bool LocalBox(out Vector3 c, out Vector3 s)
		{
			c = center;
			s = Vector3.one * (2f * radius);
			if (direction >= 0 && direction < 3) s[direction] = Math.Max(height, 2f * radius);
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		internal override bool LocalBox(out Vector3 c, out Vector3 s)
		{
			c = Vector3.zero;
			s = Vector3.zero;
			if (sharedMesh == null) return false;
			Bounds b = sharedMesh.bounds;
			c = b.center;
			s = b.size;
			return true;
		}
	}
}
