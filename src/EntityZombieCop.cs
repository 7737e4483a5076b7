/*
 * Makes the zombie detonate itself. Falling below 40% health plays a warning and starts a 100-tick
 * countdown. When that runs out, or when a visible target comes within 3 units, a 30-tick fuse
 * starts, and after it the entity explodes and is killed. Once warned it cannot attack, and while
 * the fuse burns its speeds are zero.
 */
using UnityEngine;

public class EntityZombieCop : EntityZombie
{
	private bool explosionWarned;

	private int explosionCountdown;

	private int detonationTimer;

	public EntityZombieCop()
	{
	}

	public override void OnUpdateEntity()
	{
		base.OnUpdateEntity();
		// Nothing below runs while isEntityRemote is set.
		if (isEntityRemote)
		{
			return;
		}
		if (!explosionWarned && Health > 0 && Health < GetMaxHealth() * 0.4f)
		{
			gameManager.PlaySoundAtEntity(entityId, "Enemies/Acid_Puking_Hulk/hulkexplodewarning", false);
			explosionWarned = true;
			explosionCountdown = 100;
		}
		if (explosionCountdown > 0)
		{
			explosionCountdown--;
		}
		if (detonationTimer > 0)
		{
			detonationTimer--;
		}
		// A countdown of -1 marks the fuse as lit, so this trigger fires once; it also needs
		// explosion data with a positive particle index.
		if (!IsDead && explosionCountdown != -1 && EntityClass.list[entityClass].explosionData.ParticleIndex > 0)
		{
			Entity2 target = GetAttackTarget();
			if ((explosionWarned && explosionCountdown == 0) || (target != null && target.GetDistanceSq(this) < 9f && CanSee(target)))
			{
				explosionCountdown = -1;
				SpecialAttack2 = true;
				detonationTimer = 30;
			}
		}
		if (!IsDead && explosionCountdown == -1 && detonationTimer == 0)
		{
			SetModelLayer(GameConstants.BitIndexA);
			// Setting -1 here stops the explosion from repeating and, with the countdown also at
			// -1, cuts horizontal motion to 70% on each later tick.
			detonationTimer = -1;
			gameManager.ExplosionServer(GetPosition(), base.transform.rotation, EntityClass.list[entityClass].explosionData.ParticleIndex, EntityClass.list[entityClass].explosionData.BlockRadius, EntityClass.list[entityClass].explosionData.EntityRadius, entityId, 0f);
			timeStayAfterDeath = 0;
			Kill();
		}
		if (explosionCountdown == -1 && detonationTimer == -1)
		{
			motion.x *= 0.7f;
			motion.z *= 0.7f;
		}
	}

	public override float GetWanderSpeed()
	{
		if (detonationTimer != 0)
		{
			return 0f;
		}
		return base.GetWanderSpeed();
	}

	public override float GetApproachSpeed()
	{
		if (detonationTimer != 0)
		{
			return 0f;
		}
		if (explosionWarned)
		{
			return speedApproachNight;
		}
		return base.GetApproachSpeed();
	}

	public override bool IsAttackValid()
	{
		return !explosionWarned && detonationTimer == 0 && explosionCountdown == 0 && base.IsAttackValid();
	}
}
