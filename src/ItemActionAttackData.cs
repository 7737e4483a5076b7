/*
 * Action data for attacks, adding a BlockAttackInfo that each instance creates fresh in its
 * constructor.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class ItemActionAttackData : ItemActionData
{
    public BlockAttackInfo blockAttackInfo;

    public ItemActionAttackData(ItemInventoryData _inventoryData, int _indexInEntityOfAction) : base(_inventoryData, _indexInEntityOfAction)
    {
        this.blockAttackInfo = new BlockAttackInfo();
    }
}
