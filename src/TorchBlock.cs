/*
 * Spawns a torch_wall particle effect when the block loads, positioned by its rotation, and
 * removes the effect when the block leaves its chunk.
 */
using UnityEngine;

public class TorchBlock : Block
{
	public override void OnChunkBlockRemoved(WorldAccess _world, Chunk _chunk, int _x, int _y, int _z, BlockValue _blockValue)
	{
		_world.GetGameManager().RemoveBlockParticleEffect(new Vector3i(_x, _y, _z));
	}

	public override void OnBlockLoaded(WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue)
	{
		Vector3i blockPos = new Vector3i(_x, _y, _z);
		// An effect already registered at this position is left alone, so loading again does not
		// duplicate it.
		if (_world.GetGameManager().HasBlockParticleEffect(blockPos))
		{
			return;
		}
		Vector3 vector = Vector3.zero;
		// Rotations 0 to 3 place the flame 0.1 in from one side at height 0.7, rotation 4 centres
		// it, and any other value leaves it at the block's corner.
		switch (_blockValue.Rotation)
		{
		case 0:
			vector = new Vector3(0.5f, 0.7f, 0.1f);
			break;
		case 1:
			vector = new Vector3(0.1f, 0.7f, 0.5f);
			break;
		case 2:
			vector = new Vector3(0.5f, 0.7f, 0.9f);
			break;
		case 3:
			vector = new Vector3(0.9f, 0.7f, 0.5f);
			break;
		case 4:
			vector = new Vector3(0.5f, 0.5f, 0.5f);
			break;
		}
		_world.GetGameManager().SpawnBlockParticleEffect(blockPos, new ParticleEffect("torch_wall", new Vector3(_x, _y, _z) + vector, 1f, Color.white));
	}
}
