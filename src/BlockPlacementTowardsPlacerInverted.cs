/*
 * Maps the dominant horizontal direction from hit point to entity to +X 1, −X 3, +Z 0, −Z 2; each
 * value is two more, modulo 4, than in BlockPlacementTowardsPlacer.
 */
using UnityEngine;

public class BlockPlacementTowardsPlacerInverted : BlockPlacement {
    public BlockPlacementTowardsPlacerInverted() {}

    public override BlockValue ComputeBlockValue(
        BlockValue _blockValue,
        Vector3 _entityPos,
        Vector3 _focusedHitPoint,
        BlockFace _focusedBlockFace)
    {
        // Default
        _blockValue.rotation = 0;

        // Get XZ direction to entity
        float dirX = _entityPos.x - _focusedHitPoint.x;
        float dirZ = _entityPos.z - _focusedHitPoint.z;

        // Go sideways
        if (Mathf.Abs(dirX) > Mathf.Abs(dirZ) &&  dirX > 0) {
            _blockValue.rotation = 1;
        }
        else if (Mathf.Abs(dirX) > Mathf.Abs(dirZ) && dirX <= 0) {
            _blockValue.rotation = 3;
        }
        else if (Mathf.Abs(dirZ) > Mathf.Abs(dirX) && dirZ > 0) {
            // Equals the default, so +Z and an exact magnitude tie such as dirX 1.5, dirZ 1.5 both
            // give 0.
            _blockValue.rotation = 0;
        }
        else if (Mathf.Abs(dirZ) > Mathf.Abs(dirX) && dirZ <= 0) {
            _blockValue.rotation = 2;
        }

        // Go upwards
        else {
            // keep at default
        }

        return _blockValue;
    }
}
