using UnityEngine;

/// <summary>
/// A block's placement rule: turns the placed value by where the placer stands or which face was
/// clicked. The base rule keeps the value as it is.
/// </summary>
public class BlockPlacement
{
	public BlockPlacement()
	{
	}

	public BlockValue OnBlockPlaced(BlockValue _blockValue, Vector3 _entityPos, Vector3 _focusedHitPoint, BlockFace _focusedBlockFace)
	{
		return ComputeBlockValue(_blockValue, _entityPos, _focusedHitPoint, _focusedBlockFace);
	}

	public virtual BlockValue ComputeBlockValue(BlockValue _blockValue, Vector3 _entityPos, Vector3 _focusedHitPoint, BlockFace _focusedBlockFace)
	{
		return _blockValue;
	}
}
