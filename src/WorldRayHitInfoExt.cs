/*
 * Extends ray hit info with outside and inside block positions and a block tag, and keeps the
 * positions in step with the base data when cleared or copied.
 */
using UnityEngine;

public class WorldRayHitInfoExt : WorldRayHitInfo
{
	public Vector3i blockPosOutside;

	public Vector3i blockPosInside;

	public BlockTags blockTag;

	public WorldRayHitInfoExt()
	{
	}

	public override void Clear()
	{
		base.Clear();
		this.blockPosOutside = Vector3i.zero;
		this.blockPosInside = Vector3i.zero;
	}

	/// <summary>
	/// A source that is only a base WorldRayHitInfo carries no block positions, so both are reset
	/// to zero rather than left stale.
	/// </summary>
	public override void CopyFrom(WorldRayHitInfo _other)
	{
		base.CopyFrom(_other);
		if (_other is WorldRayHitInfoExt)
		{
			WorldRayHitInfoExt worldRayHitInfoExt = (WorldRayHitInfoExt)_other;
			this.blockPosOutside = worldRayHitInfoExt.blockPosOutside;
			this.blockPosInside = worldRayHitInfoExt.blockPosInside;
			return;
		}

		this.blockPosOutside = Vector3i.zero;
		this.blockPosInside = Vector3i.zero;
	}
}
