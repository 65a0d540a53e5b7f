// Stand-in for Unity's Rigidbody (UnityEngine): Physics.Simulate integrates it each fixed step (gravity,
// forces, drag, angular velocity turning the transform). Written from the game's callers.
using System;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		/// <summary>
		/// The angular speed cap is fixed at 7 rad/s here; Unity lets scripts change it through
		/// maxAngularVelocity, which this stub lacks.
		/// </summary>
		private const float MaxAngularVelocity = 7f;

		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }

		[NonSerialized] internal Vector3 m_velocity;
		[NonSerialized] private Vector3 m_angularVelocity;
		[NonSerialized] private Vector3 m_acceleration;     // from Force and Acceleration, applied over the next step
		[NonSerialized] private Vector3 m_velocityChange;   // from Impulse and VelocityChange
		[NonSerialized] private Vector3 m_angularAcceleration;
		[NonSerialized] private Vector3 m_angularVelocityChange;

		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
		public Vector3 angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = value; } }

		internal float InverseMass { get { return mass > 0f ? 1f / mass : 1f; } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: m_acceleration += force * InverseMass; break;
				case ForceMode.Acceleration: m_acceleration += force; break;
				case ForceMode.Impulse: m_velocityChange += force * InverseMass; break;
				default: m_velocityChange += force; break;
			}
		}

		public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force), ForceMode.Force); }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }

		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			float inverseInertia = 1f / Inertia();
			switch (mode)
			{
				case ForceMode.Force: m_angularAcceleration += torque * inverseInertia; break;
				case ForceMode.Acceleration: m_angularAcceleration += torque; break;
				case ForceMode.Impulse: m_angularVelocityChange += torque * inverseInertia; break;
				default: m_angularVelocityChange += torque; break;
			}
		}

		public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z), ForceMode.Force); }

		// Moment of inertia of a solid sphere as big as the body's colliders (mean half-extent of their bounds).
		private float Inertia()
		{
			// One scalar serves every axis, whereas Unity computes a per-axis inertia tensor from
			// the collider shapes and exposes it as inertiaTensor.
			Bounds all = new Bounds();
			bool any = false;
			foreach (Collider c in GetComponentsInChildren<Collider>())
			{
				Bounds b;
				if (c.attachedRigidbody != this || !c.WorldBounds(out b)) continue;
				if (any) all.Encapsulate(b); else all = b;
				any = true;
			}
			float r = any ? (all.extents.x + all.extents.y + all.extents.z) / 3f : 0.5f;
			if (r < 0.05f) r = 0.05f;
			return Math.Max(0.4f * (mass > 0f ? mass : 1f) * r * r, 1e-4f);
		}

		internal void Integrate(float dt, Vector3 gravity)
		{
			if (!isKinematic)
			{
				m_velocity += ((useGravity ? gravity : Vector3.zero) + m_acceleration) * dt + m_velocityChange;
				m_velocity *= Mathf.Clamp01(1f - drag * dt);
				m_angularVelocity += m_angularAcceleration * dt + m_angularVelocityChange;
				m_angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
				if (m_angularVelocity.magnitude > MaxAngularVelocity) m_angularVelocity = m_angularVelocity.normalized * MaxAngularVelocity;
				transform.position += m_velocity * dt;
				float w = m_angularVelocity.magnitude;
				if (w > 1e-6f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_angularVelocity / w) * transform.rotation;
			}
			m_acceleration = m_velocityChange = m_angularAcceleration = m_angularVelocityChange = Vector3.zero;
		}

		internal override void EngineAwake() { Physics.Register(this); }
		internal override void EngineDestroy() { Physics.Unregister(this); }
	}
}
