/*
 * A harvestable plant that stacks vertically, with narrow bounds, and that each Entity2 tramples
 * when it stands on ground other than air or a growable plant. Each bush stores its stack's height
 * in Meta, which is recounted whenever a block in its column changes. That height sets the harvest
 * count shown and given. A pickup then rebuilds the stack as the BabyPlant item at its base.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SugarCaneBlock : Block
{
    public SugarCaneBlock() { }
    /// <summary>
    /// Property key naming the item whose block value replaces a harvested stack; without this
    /// property, no replant happens.
    /// </summary>
    protected static string PropBabyPlant = "BabyPlant";

    public override void GetBoundsWithOffset(BlockValue _blockValue, int _x, int _y, int _z, float _distortedY, List<Bounds> _result)
    {
        // Insets x and z by 0.2 at full height, so a block at (3,5,7) yields x 3.2 to 3.8, y 5 to
        // 6 and z 7.2 to 7.8.
        float num = 0.2f;
        _result.Add(BoundsUtil.FromMinMax((float)_x + num, (float)_y, (float)_z + num, (float)(_x + 1) - num, (float)(_y + 1), (float)(_z + 1) - num));
    }

    public override IList<Bounds> GetBoundsAt(BlockValue _blockValue, Vector3 _blockPos)
    {
        // Returns the shared static list, cleared and refilled on each call, so a later call
        // overwrites it.
        Block.staticList_IntersectRayWithBlockList.Clear();
        this.GetBoundsWithOffset(_blockValue, (int)_blockPos.x, (int)_blockPos.y, (int)_blockPos.z, 0f, Block.staticList_IntersectRayWithBlockList);
        return Block.staticList_IntersectRayWithBlockList;
    }

    public override bool OnEntityInside(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue, Entity _e)
    {
        if (!(_e is Entity2))
        {
            return false;
        }

        int blockBelowType = _world.GetBlock(_x, _y - 1, _z).Type;
        // Only a non-air, non-growable block below breaks the bush into particles and air; any
        // Entity2 still gets true.
        if ((blockBelowType > 0) && (!Blocks[blockBelowType].HasTag(BlockTags.GrowablePlant)))
        {
            Vector3i vector3i = new Vector3i(_x, _y, _z);
            this.SpawnDestroyParticles(_world.GetGameManager(), _blockValue, new Vector3i(_x, _y, _z), _world.GetLightBrightness(new Vector3i(_x, _y, _z)), GetParticleColor(_blockValue, BlockFace.West), _e.EntityId);
            _world.SetBlockRPC(vector3i, BlockValue.Air);
        }
        return true;
    }

    public override void OnNeighborBlockChanged(World world, Vector3i _myBlockPos, BlockValue _newNeighborBlockValue, BlockValue _oldNeighborBlockValue, Vector3i _blockPosThatChanged)
    {
        // Only changes in the same column, at any height, recount the stack.
        if (_myBlockPos.x == _blockPosThatChanged.x && _myBlockPos.z == _blockPosThatChanged.z)
        {
            this.UpdateStackCount(world, _myBlockPos);
        }
    }

    private void UpdateStackCount(World world, Vector3i pos) //Set blockvalue state of each bush to reflect the number of bushes in the stack.
    {
        // Counts down while y stays above 1, then up below ChunkBlockYDim. For bushes at y 10 to
        // 12, a call from 11 stops at 9 and 13, gives a count of 3, and writes Meta 3 to y 10, 11
        // and 12.
        int num = 1;
        int num2 = pos.y - 1;
        while (num2 > 1 && world.GetBlock(pos.x, num2, pos.z).Type == this.BlockId)
        {
            num2--;
            num++;
        }
        int num3 = pos.y + 1;
        while (num3 < WorldAccess.ChunkBlockYDim && world.GetBlock(pos.x, num3, pos.z).Type == this.BlockId)
        {
            num3++;
            num++;
        }

        for (int i = num2 + 1; i < num3; i++)
        {
            BlockValue blockValue = world.GetBlock(pos.x, i, pos.z);
            blockValue.Meta = (byte)num;
            world.SetBlockRPC(new Vector3i(pos.x, i, pos.z), blockValue);
        }
    }

    private bool ReplantAfterHarvest(WorldAccess world, Vector3i pos)
    {
        if (Properties.Values.ContainsKey(PropBabyPlant))
        {
            BlockValue babyPlant = ItemClass.GetItem(Properties.Values[PropBabyPlant]).ToBlockValue();
            int num = pos.y - 1;
            while (num > 1 && world.GetBlock(pos.x, num, pos.z).Type == this.BlockId)
            {
                num--;
            }

            num++; //step up to the lowest bush of the stack, which becomes the new baby plant
            world.SetBlockRPC(new Vector3i(pos.x, num, pos.z), babyPlant);
            num++; //clear every bush stacked above the new baby plant

            while (num < WorldAccess.ChunkBlockYDim)
            {
                BlockValue above = world.GetBlock(pos.x, num, pos.z);
                // Stops at the first block that is neither this bush nor the baby plant, so other
                // blocks above are kept.
                if (above.Type != this.BlockId && above.Type != babyPlant.Type)
                {
                    break;
                }
                world.SetBlockRPC(new Vector3i(pos.x, num, pos.z), BlockValue.Air);
                num++;
            }
            return true;
        }
        return false;
    }

    public override string GetActivationText(BlockValue _blockValue)
    {
        List<Block.ItemDrop> list;
        int num;
        // GetDropCount uses Meta, the stack height, and the first harvest drop's MinCount; with no
        // harvest drops or a count of 0, the result is null.
        if (this.itemsToDrop.TryGetValue(EnumDropEvent.Harvest, out list) && (num = GameUtils.GetDropCount((int)_blockValue.Meta, list[0].MinCount)) > 0)
        {
            return "Press <{0}> to pick up " + num + " " + list[0].ItemName;
        }
        return null;
    }

    public override bool  OnPickedUp(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue, Entity2 _player)
    {
        List<Block.ItemDrop> list;
        int num;
        if (itemsToDrop.TryGetValue(EnumDropEvent.Harvest, out list) && (num = GameUtils.GetDropCount((int)_blockValue.Meta, list[0].MinCount)) > 0)
        {
            ItemStack itemStack = new ItemStack(ItemClass.GetItem(list[0].ItemName), num);
            // The bag is tried only when the inventory rejects the stack; if both reject it,
            // nothing is replanted and false is returned.
            if (_player.inventory.AddItem(itemStack) || _player.bag.AddItem(itemStack))
            {
                _world.GetGameManager().PlaySoundAtEntity(_player.EntityId, "item_pickup", false);
                this.ReplantAfterHarvest(_world, _blockPos);
                return true;
            }
        }
        return false;
    }
}
