/*
 * Advances one tick of movement with drag. Dead bodies only fall and slide, water and lava get
 * weak pushes with heavy damping, and otherwise the block under the feet sets both the push
 * strength and the friction.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class EntityMovement : Entity2
{
	public EntityMovement()
	{
	}

	public override void Travel(float _mStrafe, float _mForward)
	{
		if (IsDead)
		{
			moveEntity(motion);
			motion.y -= 0.08f;
			motion.y *= 0.98f;
			motion.x *= 0.91f;
			motion.z *= 0.91f;
			return;
		}
		// The IsInWater and IsInLava branches push with factor 0.02 and keep 80% and 50% of velocity each tick.
		if (IsInWater())
		{
			MoveWithFactor(_mStrafe, _mForward, 0.02f);
			moveEntity(motion);
			motion *= 0.8f;
			return;
		}
		if (IsInLava())
		{
			MoveWithFactor(_mStrafe, _mForward, 0.02f);
			moveEntity(motion);
			motion *= 0.5f;
			return;
		}
		float num = 0.91f;
		if (onGround)
		{
			num = 0.55f;
			int block = world.GetBlock(GameUtils.Fastfloor(position.x), GameUtils.Fastfloor(boundingBox.min.y) - 1, GameUtils.Fastfloor(position.z)).type;
			if (block > 0)
			{
				num = Block.Blocks[block].DefaultStepHeight * 0.91f;
			}
		}
		// With the default ground value 0.55, 0.163 / 0.166 ≈ 0.98, so the ground push factor is
		// about 0.098; higher block values give weaker pushes.
		float num2 = 0.163f / (num * num * num);
		MoveWithFactor(_mStrafe, _mForward, (!onGround) ? 0.02f : (0.1f * num2));
		num = 0.91f;
		if (onGround)
		{
			num = 0.5460001f;
			int block = world.GetBlock(GameUtils.Fastfloor(position.x), GameUtils.Fastfloor(boundingBox.min.y) - 1, GameUtils.Fastfloor(position.z)).type;
			if (block > 0)
			{
				num = Block.Blocks[block].DefaultStepHeight * 0.91f;
			}
		}
		moveEntity(motion);
		// This scales all three motion components, the vertical one included.
		motion *= num;
	}
}
