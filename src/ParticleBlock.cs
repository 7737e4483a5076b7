/*
 * Shows a configurable particle effect at a block while the block exists. Init reads ParticleName
 * and an optional ParticleOffset. The effect is spawned when the block is added to a chunk or
 * loaded, and removed when it leaves the chunk.
 */
using UnityEngine;

public class ParticleBlock : Block
{
	private string particleName;

	/// <summary>
	/// Added to the block's corner position; it stays zero when ParticleOffset is missing.
	/// </summary>
	private Vector3 particleOffset;

	public override void Init()
	{
		base.Init();
		if (Properties.Values.ContainsKey("ParticleName"))
		{
			particleName = Properties.Values["ParticleName"];
		}
		if (Properties.Values.ContainsKey("ParticleOffset"))
		{
			particleOffset = GameUtils.ParseVector3(Properties.Values["ParticleOffset"]);
		}
	}

	public override void OnChunkBlockRemoved(WorldAccess _world, Chunk _chunk, int _x, int _y, int _z, BlockValue _blockValue)
	{
		_world.GetGameManager().RemoveBlockParticleEffect(new Vector3i(_x, _y, _z));
	}

	public override void OnChunkBlockAdded(WorldAccess _world, Chunk _chunk, int _x, int _y, int _z, BlockValue _blockValue)
	{
		SpawnParticles(_world, _x, _y, _z);
	}

	public override void OnBlockLoaded(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue)
	{
		SpawnParticles(_world, _x, _y, _z);
	}

	private void SpawnParticles(WorldAccess world, int x, int y, int z)
	{
		Vector3i blockPos = new Vector3i(x, y, z);
		// No effect is spawned without a ParticleName, or where one is already registered, so
		// running both the add and load hooks does not stack effects.
		if (particleName != null && !world.GetGameManager().HasBlockParticleEffect(blockPos))
		{
			world.GetGameManager().SpawnBlockParticleEffect(blockPos, new ParticleEffect(particleName, new Vector3(x, y, z) + particleOffset, 1f, Color.white));
		}
	}
}
