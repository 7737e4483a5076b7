using UnityEngine;

/// <summary>
/// What a ray into the world hit: a block ("WorldMesh") or the collider of an object, with the
/// point, the block and the face it entered through.
/// </summary>
public class WorldRayHitInfo
{
	public bool hit;

	public string tag = string.Empty;

	public Transform transform;

	public Vector3 point;

	public float distanceSq;

	public Vector3i blockPos;

	public BlockValue blockValue;

	public BlockFace blockFace = BlockFace.None;

	public WorldRayHitInfo()
	{
	}

	public virtual void Clear()
	{
		hit = false;
		tag = string.Empty;
		transform = null;
		point = Vector3.zero;
		distanceSq = 0f;
		blockPos = Vector3i.zero;
		blockValue = BlockValue.Air;
		blockFace = BlockFace.None;
	}

	public virtual void CopyFrom(WorldRayHitInfo _other)
	{
		hit = _other.hit;
		tag = _other.tag;
		transform = _other.transform;
		point = _other.point;
		distanceSq = _other.distanceSq;
		blockPos = _other.blockPos;
		blockValue = _other.blockValue;
		blockFace = _other.blockFace;
	}
}
