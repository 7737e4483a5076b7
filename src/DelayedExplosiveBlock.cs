/*
 * Makes a block that removes itself and has the server detonate an explosion, with its size and
 * particle effect read into ExplosionData by Init. A hit sets it off at random or when heavy. A
 * nearby explosion always sets it off, after a random delay of 0.3 to 0.8.
 */
using UnityEngine;

public class DelayedExplosiveBlock : Block
{
	private ExplosionData explosion;

	public override void Init()
	{
		base.Init();
		explosion = new ExplosionData(Properties);
	}

	public override int DamageBlock(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue, float _damagePoints, int _entityId)
	{
		// Any hit above 29 points fires it; lighter hits fire it about two times in three, when
		// Random.value exceeds 0.33.
		if (_damagePoints > 29f || UnityEngine.Random.value > 0.33f)
		{
			Explode(_world, _blockPos, _entityId, 0.1f);
		}
		// Returns the block's existing Damage, so a hit adds no damage.
		return _blockValue.Damage;
	}

	public override void OnExploded(WorldAccess _world, Vector3i _pos, int _playerIdx)
	{
		Explode(_world, _pos, _playerIdx, UnityEngine.Random.Range(0.3f, 0.8f));
	}

	private void Explode(WorldAccess world, Vector3i pos, int entityId, float delay)
	{
		world.SetBlockRPC(pos, BlockValue.Air);
		// The +0.5 on each axis moves the blast from the block's corner to its centre.
		world.GetGameManager().ExplosionServer(pos.ToVector3() + new Vector3(0.5f, 0.5f, 0.5f), Quaternion.identity, explosion.ParticleIndex, explosion.BlockRadius, explosion.EntityRadius, entityId, delay);
	}
}
