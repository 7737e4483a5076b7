using UnityEngine;

/// <summary>
/// The collider a body bone gets for hits and ragdoll physics: a box, a capsule or a sphere, the
/// tag its hits report, and whether it belongs to the upper body, the ragdoll and the collision.
/// </summary>
public class RagdollBodyCollider
{
	private enum Shape { Box, Capsule, Sphere }

	private Shape shape;

	private Vector3 center;

	private Vector3 size;

	private float radius;

	private float height;

	private int direction;

	public string tag;

	public string hitTag;

	public bool bUpperBody;

	public bool bUseForRagdoll;

	public bool bUseForCollision;

	public RagdollBodyCollider(Vector3 _center, Vector3 _size, string _tag, string _hitTag, bool _bUpperBody, bool _bUseForRagdoll, bool _bUseForCollision) : this(Shape.Box, _center, _tag, _hitTag, _bUpperBody, _bUseForRagdoll, _bUseForCollision)
	{
		size = _size;
	}

	public RagdollBodyCollider(float _radius, float _height, Vector3 _center, int _direction, string _tag, string _hitTag, bool _bUpperBody, bool _bUseForRagdoll, bool _bUseForCollision) : this(Shape.Capsule, _center, _tag, _hitTag, _bUpperBody, _bUseForRagdoll, _bUseForCollision)
	{
		radius = _radius;
		height = _height;
		direction = _direction;
	}

	public RagdollBodyCollider(float _radius, Vector3 _center, string _tag, string _hitTag, bool _bUpperBody, bool _bUseForRagdoll, bool _bUseForCollision) : this(Shape.Sphere, _center, _tag, _hitTag, _bUpperBody, _bUseForRagdoll, _bUseForCollision)
	{
		radius = _radius;
	}

	private RagdollBodyCollider(Shape _shape, Vector3 _center, string _tag, string _hitTag, bool _bUpperBody, bool _bUseForRagdoll, bool _bUseForCollision)
	{
		shape = _shape;
		center = _center;
		tag = _tag;
		hitTag = _hitTag.Length > 0 ? _hitTag : _tag;
		bUpperBody = _bUpperBody;
		bUseForRagdoll = _bUseForRagdoll;
		bUseForCollision = _bUseForCollision;
	}

	/// <summary>
	/// Puts the collider and a kinematic rigidbody on the bone and tags it; the bone's hits are
	/// traced back to the entity at _root.
	/// </summary>
	public void AttachCollider(Transform _bone, Transform _root)
	{
		GameObject go = _bone.gameObject;
		go.tag = tag;
		switch (shape)
		{
		case Shape.Box:
			BoxCollider box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
			box.center = center;
			box.size = size;
			break;
		case Shape.Capsule:
			CapsuleCollider capsule = go.GetComponent<CapsuleCollider>() ?? go.AddComponent<CapsuleCollider>();
			capsule.center = center;
			capsule.radius = radius;
			capsule.height = height;
			capsule.direction = direction;
			break;
		default:
			SphereCollider sphere = go.GetComponent<SphereCollider>() ?? go.AddComponent<SphereCollider>();
			sphere.center = center;
			sphere.radius = radius;
			break;
		}
		Rigidbody body = go.GetComponent<Rigidbody>() ?? go.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		RootTransformReference reference = go.GetComponent<RootTransformReference>() ?? go.AddComponent<RootTransformReference>();
		reference.RootTransform = _root;
	}
}
