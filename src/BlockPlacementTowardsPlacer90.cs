/*
 * Maps the dominant horizontal direction from hit point to entity to +X 0, −X 2, +Z 3, −Z 1; each
 * value is one more, modulo 4, than in BlockPlacementTowardsPlacer.
 */
using UnityEngine;

public class BlockPlacementTowardsPlacer90 : BlockPlacement {
    public BlockPlacementTowardsPlacer90() {}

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
            // Equal |dirX| and |dirZ| skip every branch and also keep the default 0, e.g. dirX −2,
            // dirZ 2.
            _blockValue.rotation = 0;
        }
        else if (Mathf.Abs(dirX) > Mathf.Abs(dirZ) && dirX <= 0) {
            _blockValue.rotation = 2;
        }
        else if (Mathf.Abs(dirZ) > Mathf.Abs(dirX) && dirZ > 0) {
            _blockValue.rotation = 3;
        }
        else if (Mathf.Abs(dirZ) > Mathf.Abs(dirX) && dirZ <= 0) {
            _blockValue.rotation = 1;
        }

        // Go upwards
        else {
        }

        return _blockValue;
    }
}
