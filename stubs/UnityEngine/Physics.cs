// Stand-in for the engine's physics: colliders and rigidbodies hold their settings; no simulation, but Raycast and OverlapSphere meet the enabled box, sphere and capsule colliders of the scene's active objects, each taken as an upright box at its object's position and scale.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public Vector3 velocity { get; set; } = Vector3.zero;

		// A force changes the velocity as the mode says (no simulation moves the body).
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force, mode); }
		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force, ForceMode.Force); }
	}

	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		// The nearest collider on the mask that the ray meets within the distance; as in the engine, one the ray starts inside is not met.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = float.PositiveInfinity;
			foreach (Collider c in colliders(layerMask))
			{
				Bounds b = worldBounds(c);
				float d;
				if (b.Contains(ray.origin) || !b.IntersectRay(ray, out d) || d > distance || d >= best) continue;
				best = d;
				Vector3 p = ray.GetPoint(d), n = Vector3.zero;
				// The normal is that of the face the point lies on.
				float gap = float.PositiveInfinity;
				for (int i = 0; i < 3; i++)
				{
					float toMin = Mathf.Abs(p[i] - b.min[i]), toMax = Mathf.Abs(p[i] - b.max[i]);
					if (Mathf.Min(toMin, toMax) < gap) { gap = Mathf.Min(toMin, toMax); n = Vector3.zero; n[i] = toMin < toMax ? -1f : 1f; }
				}
				hitInfo = new RaycastHit { point = p, normal = n, distance = d, collider = c };
			}
			return hitInfo.collider != null;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }

		// The colliders on the mask whose bounds come within the radius of the position.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in colliders(layerMask))
			{
				Bounds b = worldBounds(c);
				if ((Vector3.Max(b.min, Vector3.Min(position, b.max)) - position).sqrMagnitude <= radius * radius) found.Add(c);
			}
			return found.ToArray();
		}
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }

		const int AllLayers = -1;

		static IEnumerable<Collider> colliders(int layerMask)
		{
			foreach (GameObject g in Player.LiveObjects())
			{
				if (!g.activeInHierarchy || (layerMask & (1 << g.layer)) == 0) continue;
				foreach (Collider c in g.GetComponents<Collider>())
					if (c.enabled && (c is BoxCollider || c is SphereCollider || c is CapsuleCollider)) yield return c;
			}
		}

		// The collider's shape as an upright box at its object's position and scale (an entity turning or looking up keeps its box).
		static Bounds worldBounds(Collider c)
		{
			Vector3 center, size;
			if (c is BoxCollider box) { center = box.center; size = box.size; }
			else if (c is SphereCollider sphere) { center = sphere.center; size = Vector3.one * (2f * sphere.radius); }
			else
			{
				CapsuleCollider capsule = (CapsuleCollider)c;
				center = capsule.center;
				size = Vector3.one * (2f * capsule.radius);
				size[capsule.direction] = Mathf.Max(capsule.height, 2f * capsule.radius);
			}
			Vector3 scale = c.transform.lossyScale;
			scale = new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
			return new Bounds(c.transform.position + Vector3.Scale(scale, center), Vector3.Scale(scale, size));
		}
	}
}
