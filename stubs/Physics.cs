// Stand-in for the engine (UnityEngine): plain physics (rigidbody integration, box colliders, raycasts, wheels, character controller).
namespace UnityEngine
{
	[System.Flags]
	public enum RigidbodyConstraints { None = 0, FreezeRotationZ = 64 }

	[System.Flags]
	public enum CollisionFlags { None = 0, Below = 4 }

	/// <summary>Integrates velocity from forces, gravity and drag in the physics phase; no collisions.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1f, drag = 0f, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic = false;
		public RigidbodyConstraints constraints = RigidbodyConstraints.None;
		Vector3 force, torque;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 f) { force += f / mass; }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddRelativeForce(Vector3 f) { AddForce(transform.rotation * f); }
		// Plain inertia: a unit tensor scaled by mass.
		public void AddTorque(Vector3 t) { torque += t / mass; }
		public void AddRelativeTorque(Vector3 t) { AddTorque(transform.rotation * t); }
		public void AddRelativeTorque(float x, float y, float z) { AddRelativeTorque(new Vector3(x, y, z)); }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		protected internal override void EngineFixedStep(float dt)
		{
			if (isKinematic) { force = torque = Vector3.zero; return; }
			Vector3 acc = force + (useGravity ? Physics.gravity : Vector3.zero);
			velocity = (velocity + acc * dt) * Mathf.Clamp01(1f - drag * dt);
			angularVelocity = (angularVelocity + torque * dt) * Mathf.Clamp01(1f - angularDrag * dt);
			force = torque = Vector3.zero;
			if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) angularVelocity.z = 0;
			transform.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0f)
				transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public Rigidbody attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody>(); }
		}
		// Nearest hit of the ray within max along it; only shapes that can be hit override this.
		internal virtual bool Intersect(Vector3 origin, Vector3 dir, float max, out float dist, out Vector3 normal)
		{
			// Colliders that do not override this, here WheelCollider and CharacterController, are
			// never hit by a raycast; in Unity a CharacterController's capsule is hit by raycasts.
			dist = 0; normal = Vector3.zero; return false;
		}
	}

	/// <summary>An oriented box: center and size in local space, scaled by the transform's lossy scale.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;

		internal override bool Intersect(Vector3 origin, Vector3 dir, float max, out float dist, out Vector3 normal)
		{
			Quaternion rot = transform.rotation;
			Vector3 scale = transform.lossyScale;
			Vector3 c = transform.position + rot * Vector3.Scale(center, scale);
			Vector3 hv = Vector3.Scale(size, scale) * 0.5f;
			float[] half = { hv.x, hv.y, hv.z };
			Vector3[] axes = { rot * Vector3.right, rot * Vector3.up, rot * Vector3.forward };
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int hitAxis = 0; float hitSign = 1;
			dist = 0; normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float h = Mathf.Abs(half[i]);
				float o = Vector3.Dot(origin - c, axes[i]), d = Vector3.Dot(dir, axes[i]);
				if (Mathf.Abs(d) < 1e-8f) { if (o < -h || o > h) return false; continue; }
				float t1 = (-h - o) / d, t2 = (h - o) / d;
				float sign = -1;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1; }
				if (t1 > tMin) { tMin = t1; hitAxis = i; hitSign = sign; }
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax) return false;
			}
			// As in the engine, a ray starting inside the box does not hit it.
			if (tMin < 0 || tMin > max) return false;
			dist = tMin; normal = axes[hitAxis] * hitSign;
			return true;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		Vector3 dir;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
		public override string ToString() { return "Origin: " + origin + ", Dir: " + dir; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public class Collision
	{
		public GameObject gameObject;
		public Collider collider;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity)
		{ RaycastHit hit; return Cast(origin, direction, out hit, maxDistance, null); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
		{ return Cast(origin, direction, out hitInfo, maxDistance, null); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
		{ return Cast(ray.origin, ray.direction, out hitInfo, maxDistance, null); }

		// The nearest active, enabled collider on the ray, leaving out those under `ignore`.
		internal static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, Transform ignore)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
				if (ignore != null && Under(c.transform, ignore)) continue;
				float d; Vector3 n;
				if (c.Intersect(origin, dir, maxDistance, out d, out n) && (!found || d < hitInfo.distance))
				{
					found = true;
					hitInfo.distance = d; hitInfo.normal = n; hitInfo.point = origin + dir * d; hitInfo.collider = c;
				}
			}
			return found;
		}

		static bool Under(Transform t, Transform root)
		{
			for (; t != null; t = t.parent) if (t == root) return true;
			return false;
		}
	}

	public struct WheelFrictionCurve
	{
		public float extremumSlip, asymptoteSlip, asymptoteValue, stiffness;
	}

	public struct JointSpring
	{
		public float spring, damper;
	}

	public struct WheelHit
	{
		public Vector3 point;
	}

	/// <summary>Its settings as plain state; rpm is set by the host; the ground is found by a ray down.</summary>
	public class WheelCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, suspensionDistance = 0.3f, mass = 20f;
		/// <summary>
		/// These are only stored: nothing here turns torque, braking or steering into forces on the
		/// attached Rigidbody or into rpm, unlike Unity, where the WheelCollider drives, brakes and
		/// steers its body.
		/// </summary>
		public float motorTorque, brakeTorque, steerAngle;
		public float rpm { get; set; }
		public JointSpring suspensionSpring = new JointSpring { spring = 35000, damper = 4500 };
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { extremumSlip = 0.4f, asymptoteSlip = 0.8f, asymptoteValue = 0.5f, stiffness = 1 };
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { extremumSlip = 0.2f, asymptoteSlip = 0.5f, asymptoteValue = 0.75f, stiffness = 1 };

		// A ray down (the wheel's -up) from its center, suspension plus radius long, ignoring its own vehicle.
		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit();
			if (!enabled) return false;
			Rigidbody body = attachedRigidbody;
			Vector3 from = transform.position + transform.rotation * center;
			RaycastHit r;
			if (!Physics.Cast(from, transform.rotation * Vector3.down, out r, suspensionDistance + radius, body ? body.transform : transform))
				return false;
			hit.point = r.point;
			return true;
		}
	}

	/// <summary>Move shifts the transform; a short ray down keeps it on box colliders and sets isGrounded.</summary>
	public class CharacterController : Collider
	{
		public Vector3 center;
		public float height = 2f, skinWidth = 0.08f;
		public bool isGrounded;

		/// <summary>
		/// Only the downward snap onto the ground is done: motion sideways or upward passes through
		/// colliders and the result is only Below or None, unlike Unity, where Move stops or slides
		/// the controller against any collider it meets.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 from = transform.position + center;
			Vector3 p = transform.position + motion;
			float half = height * 0.5f;
			isGrounded = false;
			RaycastHit hit;
			if (motion.y <= 0f && Physics.Cast(from, Vector3.down, out hit, half + skinWidth - motion.y, transform))
			{
				float footY = hit.point.y + half - center.y;
				if (p.y <= footY + skinWidth) { p.y = footY; isGrounded = true; }
			}
			transform.position = p;
			return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
		}
	}
}
