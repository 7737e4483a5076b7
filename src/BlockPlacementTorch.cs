/*
 * Sets the torch's rotation only from the face of the block that was hit, ignoring entity and hit
 * positions: East gives 1, West 3, North 0, South 2, and any other face 4.
 */
using UnityEngine;

public class BlockPlacementTorch : BlockPlacement {
    public BlockPlacementTorch() {}

    public override BlockValue ComputeBlockValue(
        BlockValue _blockValue,
        Vector3 _entityPos,
        Vector3 _focusedHitPoint,
        BlockFace _focusedBlockFace)
    {
        // Writes the hit face to the Unity log on every placement.
        Debug.Log("BlockFace: " + _focusedBlockFace);
        switch (_focusedBlockFace) {
            case BlockFace.East:
                _blockValue.rotation = 1;
                break;
            case BlockFace.West:
                _blockValue.rotation = 3;
                break;
            case BlockFace.North:
                _blockValue.rotation = 0;
                break;
            case BlockFace.South:
                _blockValue.rotation = 2;
                break;
            default:
                _blockValue.rotation = 4;
                break;
        }


        return _blockValue;
    }
}
