using System.Runtime.CompilerServices;
using UnityEngine;

public class EntityMovement : Entity2
{
	public EntityMovement()
	{
	}

	public override void Travel(float _mStrafe, float _mForward)
	{
		// Free fall: gravity 0.08 per tick, 2% vertical drag and 9% horizontal drag.
		if (ᝆᙃ)
		{
			moveEntity(ᝎᙃ);
			ᝎᙃ.y -= 0.08f;
			ᝎᙃ.y *= 0.98f;
			ᝎᙃ.x *= 0.91f;
			ᝎᙃ.z *= 0.91f;
			return;
		}
		// The kd and kg branches push with factor 0.02 and keep 80% and 50% of velocity each tick.
		if (kd())
		{
			MoveWithFactor(_mStrafe, _mForward, 0.02f);
			moveEntity(ᝎᙃ);
			ᝎᙃ *= 0.8f;
			return;
		}
		if (kg())
		{
			MoveWithFactor(_mStrafe, _mForward, 0.02f);
			moveEntity(ᝎᙃ);
			ᝎᙃ *= 0.5f;
			return;
		}
		float num = 0.91f;
		if (ᝏᙃ)
		{
			num = 0.55f;
			int block = jm.GetBlock(GameUtils.fz(ᣧᙂ.x), GameUtils.fz(ᙧᙃ.min.y) - 1, GameUtils.fz(ᣧᙂ.z)).ᣆᙂ;
			if (block > 0)
			{
				num = Block.Blocks[block].DefaultStepHeight * 0.91f;
			}
		}
		// Push scales inversely with friction cubed. 0.546 cubed is about 0.163, so on plain
		// ground the factor is about 0.1.
		float num2 = 0.163f / (num * num * num);
		MoveWithFactor(_mStrafe, _mForward, (!ᝏᙃ) ? 0.02f : (0.1f * num2));
		// Friction is read again after the move input, just before the move.
		num = 0.91f;
		if (ᝏᙃ)
		{
			num = 0.5460001f;
			int block = jm.GetBlock(GameUtils.fz(ᣧᙂ.x), GameUtils.fz(ᙧᙃ.min.y) - 1, GameUtils.fz(ᣧᙂ.z)).ᣆᙂ;
			if (block > 0)
			{
				num = Block.Blocks[block].DefaultStepHeight * 0.91f;
			}
		}
		moveEntity(ᝎᙃ);
		ᝎᙃ *= num;
	}
}
