/*
 * Turns the placed block by the dominant horizontal direction from the hit point to the placing
 * entity: +X gives 3, −X 1, +Z 2, −Z 0. Height and the hit face are not read.
 */
using UnityEngine;

public class BlockPlacementTowardsPlacer : BlockPlacement {
    public BlockPlacementTowardsPlacer() {}
    
    public override BlockValue ComputeBlockValue(
        BlockValue _blockValue,
        Vector3 _entityPos,
        Vector3 _focusedHitPoint,
        BlockFace _focusedBlockFace)
    {
        // Default snap to top
        _blockValue.rotation = 0;

        // Get XZ direction to entity
        float dirX = _entityPos.x - _focusedHitPoint.x;
        float dirZ = _entityPos.z - _focusedHitPoint.z;

        // Go sideways
        if (Mathf.Abs(dirX) > Mathf.Abs(dirZ) &&  dirX > 0) {
            _blockValue.rotation = 3;
        }
        else if (Mathf.Abs(dirX) > Mathf.Abs(dirZ) && dirX <= 0) {
            _blockValue.rotation = 1;
        }
        else if (Mathf.Abs(dirZ) > Mathf.Abs(dirX) && dirZ > 0) {
            _blockValue.rotation = 2;
        }
        else if (Mathf.Abs(dirZ) > Mathf.Abs(dirX) && dirZ <= 0) {
            // Same value as the default, so −Z and an exact tie such as dirX 1, dirZ −1 both end
            // at 0.
            _blockValue.rotation = 0;
        }

        // Go upwards
        else {
            // keep at default
        }

        return _blockValue;
    }
}
