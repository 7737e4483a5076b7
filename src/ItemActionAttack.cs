using UnityEngine;

/// <summary>
/// A swing: on the press, at most once per Delay, it hurts the living entity in reach in front of
/// the holder, else damages the first block in reach along its look, lowered by its attack pitch.
/// </summary>
public class ItemActionAttack : ItemAction
{
	public int DamageEntity = 10;

	public float DamageBlock = 5f;

	public override void ExecuteAction(ItemActionData _actionData, bool _bReleased)
	{
		if (_bReleased || Time.time - _actionData.lastUseTime < Delay && _actionData.lastUseTime > 0f)
		{
			return;
		}
		_actionData.lastUseTime = Time.time;
		Entity2 holder = _actionData.invData.holdingEntity;
		Entity2 target = holder.GetTargetIfAttackedNow();
		if (target != null)
		{
			target.DamageEntity(new DamageInfo(EnumDamageSourceType.DamageBlock, holder.entityId, holder.GetLookVector(), null, target.getHeadPosition(), Vector2.zero), DamageEntity, false);
			return;
		}
		Vector3 from = holder.getHeadPosition();
		// attackPitchOffset lowers the swing below the look (a creature hitting a low block).
		Vector3 dir = Quaternion.Euler(holder.rotationPitch - holder.attackPitchOffset, holder.rotationYaw, 0f) * Vector3.forward;
		for (float d = 0f; d <= Range; d += 0.1f)
		{
			Vector3i pos = World.WorldToBlockPos(from + dir * d);
			BlockValue bv = holder.world.GetBlock(pos.x, pos.y, pos.z);
			if (bv.type != 0 && Block.Blocks[bv.type].IsBlockedOnFace(bv, (BlockFace)Block.NoFace))
			{
				Block.Blocks[bv.type].DamageBlock(holder.world, pos, bv, DamageBlock, holder.entityId);
				return;
			}
		}
	}

	/// <summary>
	/// Damage scaled by the share of the item's uses left: full when new, half when worn out.
	/// </summary>
	public static float DegradationModifier(float _value, float _usesLeft)
	{
		return _value * (0.5f + 0.5f * Mathf.Clamp01(_usesLeft));
	}
}
