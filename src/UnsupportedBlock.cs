/*
 * Block that turns into air when the block directly below changes to one whose shape is not solid;
 * changes anywhere else are ignored.
 */
using System;
using UnityEngine;

public class UnsupportedBlock : Block
{
    public UnsupportedBlock() { }
    public override void OnNeighborBlockChanged(World world, Vector3i _myBlockPos, BlockValue _newNeighborBlockValue, BlockValue _oldNeighborBlockValue, Vector3i _blockPosThatChanged)
    {
        if (_blockPosThatChanged.x == _myBlockPos.x && _blockPosThatChanged.z == _myBlockPos.z && _blockPosThatChanged.y == _myBlockPos.y - 1 && !Blocks[_newNeighborBlockValue.Type].Shape.IsSolid)
        {
            world.SetBlockRPC(_myBlockPos, BlockValue.Air);
        }
    }
}
