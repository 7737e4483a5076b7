/*
 * Activates the held item when the use input is released, at most once per Delay seconds.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class ItemActionActivate : ItemAction
{
    public override void ExecuteAction(ItemActionData _actionData, bool _bReleased)
    {
        if (_bReleased && ((Time.time - _actionData.lastUseTime) >= this.Delay))
        {
            // Stamped before triggering, so another release within Delay is ignored.
            _actionData.lastUseTime = Time.time;
            _actionData.invData.holdingEntity.RightArmAnimationUse = true;
            _actionData.invData.holdingEntity.inventory.holdingItem.OnHoldingItemActivated(_actionData.invData.holdingEntity.inventory.holdingItemData);
        }
    }
}
