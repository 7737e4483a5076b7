/*
 * Makes a block that the server detonates when it falls, is hit or is caught in another explosion,
 * using ExplosionData loaded from its properties in Init. Unlike the delayed variant, it never
 * clears its own cell, and it reports no face as blocked.
 */
using UnityEngine;

public class ExplosiveBlock : Block
{
	protected ExplosionData explosion;

	public override void Init()
	{
		base.Init();
		explosion = new ExplosionData(Properties);
	}

	public override void ApplyGravity(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue, Entity entity)
	{
		// The explosion is credited to entity's EntityId, which is read without a null check, so
		// entity must not be null.
		Explode(_world, new Vector3(_x, _y, _z), entity.EntityId);
	}

	public override int DamageBlock(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue, float _damagePoints, int _entityId)
	{
		// Heavy hits above 29 points always explode; others explode about two times in three.
		if (_damagePoints > 29f || UnityEngine.Random.value > 0.33f)
		{
			Explode(_world, _blockPos.ToVector3(), _entityId);
		}
		return _blockValue.Damage;
	}

	public override void OnExploded(WorldAccess _world, Vector3i _pos, int _playerIdx)
	{
		// A chained explosion sets this block off only about one time in three.
		if (UnityEngine.Random.value < 0.33f)
		{
			Explode(_world, _pos.ToVector3(), _playerIdx);
		}
	}

	private void Explode(WorldAccess world, Vector3 pos, int entityId)
	{
		// The delay is fixed at 0.1, and +0.5 on each axis centres the blast in the block.
		world.GetGameManager().ExplosionServer(pos + new Vector3(0.5f, 0.5f, 0.5f), Quaternion.identity, explosion.ParticleIndex, explosion.BlockRadius, explosion.EntityRadius, entityId, 0.1f);
	}

	public override bool IsBlockedOnFace(BlockValue blockDef, BlockFace face)
	{
		return false;
	}
}
