// Stand-in for the Unity engine's physics (rigidbodies, colliders): a body not kinematic falls under gravity; no spin or collisions.
namespace UnityEngine
{
	public enum ForceMode { Impulse = 1 }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public float mass { get; set; } = 1f;

		// An impulse changes the velocity at once; torque ignores the inertia tensor.
		public void AddForce(Vector3 force, ForceMode mode) => velocity += force / mass;
		public void AddTorque(Vector3 torque, ForceMode mode) => angularVelocity += torque / mass;

		// A physics step of the frame loop: an active body moves by its velocity, which gravity pulls down.
		internal void Step(float dt)
		{
			if (isKinematic || !gameObject.activeInHierarchy) return;
			velocity += new Vector3(0f, -9.81f, 0f) * dt;
			transform.position += velocity * dt;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		// World-space box around the collider.
		public virtual Bounds bounds => WorldBounds.Of(transform, default(Bounds));
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds => WorldBounds.Of(transform, center, size);
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }
		public override Bounds bounds => WorldBounds.Of(transform, sharedMesh != null ? sharedMesh.bounds : default(Bounds));
	}

	public class Collider2D : Behaviour
	{
		// World-space box around the collider (z size 0).
		public virtual Bounds bounds => WorldBounds.Of(transform, default(Bounds));
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 offset { get; set; }
		public Vector2 size { get; set; } = Vector2.one;
		public override Bounds bounds => WorldBounds.Of(transform, offset, size);
	}
}
