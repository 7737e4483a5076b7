/*
 * Sets the placed block's rotation from where the placing entity stands relative to the aimed hit
 * point, ignoring the hit face. An entity more than one unit above keeps 5, near-diagonal
 * approaches get 6 to 9 by the signs of the X and Z offsets, and the rest get 1 to 4 by the larger
 * axis.
 */
using UnityEngine;

public class BlockPlacementPineLeaves : BlockPlacement {
    public BlockPlacementPineLeaves() {}

    public override BlockValue ComputeBlockValue(
        BlockValue _blockValue,
        Vector3 _entityPos,
        Vector3 _focusedHitPoint,
        BlockFace _focusedBlockFace)
    {
        // Default
        _blockValue.rotation = 5;

        // To where entity is, e.g. EntityPlayerLocal position
        float dirX = _entityPos.x - _focusedHitPoint.x;
        float dirY = _entityPos.y - _focusedHitPoint.y;
        float dirZ = _entityPos.z - _focusedHitPoint.z;

        // Placed above
        if (dirY > 1f) {
        }
        // Placed close diagonally
        else if (Mathf.Abs((Mathf.Abs(dirX)-Mathf.Abs(dirZ)))<1.2f) {
            // Select diagonal direction
            if (dirX < 0 && dirZ < 0) _blockValue.rotation = 8;
            else if (dirX < 0 && dirZ > 0) _blockValue.rotation = 7;
            else if (dirX >= 0 && dirZ < 0) _blockValue.rotation = 9;
            else if (dirX >= 0 && dirZ > 0) _blockValue.rotation = 6;
        }
        // Placed below
        else {

            // Go sideways
            if (Mathf.Abs(dirX) > Mathf.Abs(dirZ) &&  dirX > 0) {
                // Reached when the X and Z offsets differ in size by 1.2 or more, e.g. dirX 3,
                // dirZ 0.5 gives 2; in the diagonal branch above, a dirZ of exactly 0 matches no
                // sign pair and keeps 5.
                _blockValue.rotation = 2;
            }
            else if (Mathf.Abs(dirX) > Mathf.Abs(dirZ) && dirX <= 0) {
                _blockValue.rotation = 1;
            }
            else if (Mathf.Abs(dirZ) > Mathf.Abs(dirX) && dirZ > 0) {
                _blockValue.rotation = 4;
            }
            else if (Mathf.Abs(dirZ) > Mathf.Abs(dirX) && dirZ <= 0) {
                _blockValue.rotation = 3;
            }

            // Go upwards
            else {
            }
        }

        return _blockValue;
    }
}
