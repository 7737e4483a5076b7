/*
 * Sets the placed block's rotation from the horizontal offset of the placing entity from the hit
 * point, ignoring height and hit face. The larger axis decides: +X gives 5, −X 7, +Z 4, −Z 6, and
 * equal magnitudes keep 0.
 */
using UnityEngine;

public class BlockPlacementPlate : BlockPlacement {
    public BlockPlacementPlate() {}

    public override BlockValue ComputeBlockValue(
        BlockValue _blockValue,
        Vector3 _entityPos,
        Vector3 _focusedHitPoint,
        BlockFace _focusedBlockFace)
    {
        // Default
        _blockValue.rotation = 0;

        // To where entity is, e.g. EntityPlayerLocal position
        float dirX = _entityPos.x - _focusedHitPoint.x;
        float dirZ = _entityPos.z - _focusedHitPoint.z;

        // Go sideways
        if (Mathf.Abs(dirX) > Mathf.Abs(dirZ) &&  dirX > 0) {
            // e.g. dirX 2, dirZ −1 gives 5.
            _blockValue.rotation = 5;
        }
        else if (Mathf.Abs(dirX) > Mathf.Abs(dirZ) && dirX <= 0) {
            _blockValue.rotation = 7;
        }
        else if (Mathf.Abs(dirZ) > Mathf.Abs(dirX) && dirZ > 0) {
            _blockValue.rotation = 4;
        }
        else if (Mathf.Abs(dirZ) > Mathf.Abs(dirX) && dirZ <= 0) {
            _blockValue.rotation = 6;
        }

        // Go upwards
        else {
        }

        return _blockValue;
    }
}
