// Stand-in for Unity's Rigidbody: velocity and gravity integrated each frame (Host.FixedStep) for awake, non-kinematic bodies; no contacts.
namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, useGravity = true, detectCollisions = true;
		public float mass = 1, drag, angularDrag = 0.05f;
		public RigidbodyConstraints constraints;
		[System.NonSerialized] Vector3 accel, angAccel;
		[System.NonSerialized] bool sleeping;
		public Rigidbody() { Physics.Hook(); }

		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
		/// <summary>
		/// Unity moves the body during the next physics step, but here the transform is set at
		/// once.
		/// </summary>
		public void MovePosition(Vector3 position) => transform.position = position;
		public void MoveRotation(Quaternion rot) => transform.rotation = rot;
		public void Sleep() { sleeping = true; velocity = angularVelocity = Vector3.zero; }
		public void WakeUp() => sleeping = false;
		public bool IsSleeping() => sleeping;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			WakeUp();
			if (mode == ForceMode.Force) accel += force / mass;
			else if (mode == ForceMode.Acceleration) accel += force;
			else if (mode == ForceMode.Impulse) velocity += force / mass;
			else velocity += force;
		}
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			WakeUp();
			// Torque in Force or Impulse mode is divided by mass here, whereas Unity uses the
			// body's inertia tensor.
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) angAccel += mode == ForceMode.Force ? torque / mass : torque;
			else angularVelocity += mode == ForceMode.Impulse ? torque / mass : torque;
		}
		// force falls off linearly to 0 at explosionRadius (0: no falloff); upwardsModifier lowers the apparent centre
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0, ForceMode mode = ForceMode.Force)
		{
			var p = transform.position; float dist = (p - explosionPosition).magnitude;
			if (explosionRadius > 0 && dist > explosionRadius) return;
			float k = explosionRadius > 0 ? 1 - dist / explosionRadius : 1;
			AddForce((p - (explosionPosition - Vector3.up * upwardsModifier)).normalized * (explosionForce * k), mode);
		}

		internal void Integrate(float dt)
		{
			if (isKinematic || sleeping || !gameObject.activeInHierarchy) { accel = angAccel = Vector3.zero; return; }
			velocity = (velocity + (accel + (useGravity ? Physics.gravity : Vector3.zero)) * dt) * Mathf.Clamp01(1 - drag * dt);
			angularVelocity = (angularVelocity + angAccel * dt) * Mathf.Clamp01(1 - angularDrag * dt);
			accel = angAccel = Vector3.zero;
			int c = (int)constraints;
			for (int i = 0; i < 3; i++)
			{
				if ((c & (2 << i)) != 0) { var v = velocity; v[i] = 0; velocity = v; }
				if ((c & (16 << i)) != 0) { var w = angularVelocity; w[i] = 0; angularVelocity = w; }
			}
			transform.position += velocity * dt;
			if (angularVelocity != Vector3.zero) transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
		}
	}
}
