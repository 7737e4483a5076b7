using UnityEngine;

/// <summary>
/// Warns once below 40% health, then explodes 100 ticks later, or sooner when a visible target
/// comes within 3 units.
/// </summary>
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
		// Nothing below runs while ᝇᙃ is set.
		if (ᝇᙃ)
		{
			return;
		}
		// Health > 0 keeps a dead cop from warning.
		if (!explosionWarned && Health > 0 && Health < GetMaxHealth() * 0.4f)
		{
			gameManager.PlaySoundAtEntity(jn, "Enemies/Acid_Puking_Hulk/hulkexplodewarning", false);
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
		// explosionCountdown -1 marks it as armed. A ParticleIndex of 0 disables exploding for
		// this class.
		if (!ᝆᙃ && explosionCountdown != -1 && EntityClass.list[ᙬᙃ].explosionData.ParticleIndex > 0)
		{
			Entity2 target = mw();
			// 9 is 3 squared.
			if ((explosionWarned && explosionCountdown == 0) || (target != null && target.ke(this) < 9f && CanSee(target)))
			{
				explosionCountdown = -1;
				SpecialAttack2 = true;
				// 30 ticks pass from arming to the blast.
				detonationTimer = 30;
			}
		}
		if (!ᝆᙃ && explosionCountdown == -1 && detonationTimer == 0)
		{
			SetModelLayer(GameConstants.BitIndexA);
			// Setting -1 makes the blast fire only once.
			detonationTimer = -1;
			gameManager.ExplosionServer(GetPosition(), base.transform.rotation, EntityClass.list[ᙬᙃ].explosionData.ParticleIndex, EntityClass.list[ᙬᙃ].explosionData.BlockRadius, EntityClass.list[ᙬᙃ].explosionData.EntityRadius, jn, 0f);
			timeStayAfterDeath = 0;
			kh();
		}
		if (explosionCountdown == -1 && detonationTimer == -1)
		{
			// After the blast, horizontal velocity loses 30% per update.
			ᝎᙃ.x *= 0.7f;
			ᝎᙃ.z *= 0.7f;
		}
	}

	public override float GetWanderSpeed()
	{
		// Stands still from arming onward, since the timer is non-zero both while counting and at
		// -1.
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
