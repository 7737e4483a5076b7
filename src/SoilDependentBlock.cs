/*
 * Block that needs suitable ground below it and enough light or open sky. Placement checks only
 * the ground under the block. When the block is added or a neighbour changes, DropIfUnsupported
 * uses CanBeReplaced as the support test; on failure it drops the block as an item and sets the
 * cell to air. Subclasses override IsValidGround, which here requires ground whose material
 * LightValue is above 0.
 */
using UnityEngine;

public class SoilDependentBlock : Block
{
    public SoilDependentBlock()
    {
        this.SetRotated(true);
    }

    public override bool CanPlaceBlockAt(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue)
    {
        // Light is not checked at placement; that rule applies later through CanBeReplaced.
        return base.CanPlaceBlockAt(_world, _blockPos, _blockValue) && this.IsValidGround(_blockValue, _world.GetBlock(_blockPos.x, _blockPos.y - 1, _blockPos.z).type);
    }

    public virtual bool IsValidGround(BlockValue _blockValue, int _dirtBlockId)
    {
        return Block.Blocks[_dirtBlockId].Material.LightValue > 0;
    }

    public override void OnNeighborBlockChanged(World _world, Vector3i _myBlockPos, BlockValue _newNeighborBlockValue, BlockValue _oldNeighborBlockValue, Vector3i _blockPosThatChanged)
    {
        base.OnNeighborBlockChanged(_world, _myBlockPos, _newNeighborBlockValue, _oldNeighborBlockValue, _blockPosThatChanged);
        // Uses the block value read from the world at its own position, not either neighbour value
        // passed in.
        this.DropIfUnsupported(_world, _myBlockPos.x, _myBlockPos.y, _myBlockPos.z, _world.GetBlock(_myBlockPos));
    }

    public override void OnBlockAdded(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue)
    {
        this.DropIfUnsupported(_world, _blockPos.x, _blockPos.y, _blockPos.z, _blockValue);
    }

    public virtual void DropIfUnsupported(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue)
    {
        if (!this.CanBeReplaced(_world, _x, _y, _z, _blockValue))
        {
            // Drops one item built from the raw block data at the block's minimum corner with zero
            // velocity, then sets the cell to air by RPC.
            _world.GetGameManager().DropEntityItemServer((int)_blockValue.rawData, 1, new Vector3((float)_x, (float)_y, (float)_z), Vector3.zero, Vector3.zero, GameConstants.LoadTimeout, Entity.InvalidEntityId, -1);
            _world.SetBlockRPC(new Vector3i(_x, _y, _z), BlockValue.Air);
        }
    }

    public override bool CanBeReplaced(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue)
    {
        // Both parts must hold: block light of at least 8 or a view of the sky, and valid ground
        // one below. Example: light 5 under open sky with valid ground passes.
        return (_world.GetBlockLightValue(new Vector3i(_x, _y, _z)) >= 8 || _world.CanBlockSeeTheSky(_x, _y, _z)) && this.IsValidGround(_blockValue, _world.GetBlock(_x, _y - 1, _z).type);
    }
}
