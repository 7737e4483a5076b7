/*
 * Drops one item of itemValueToSpawn at the block's centre, on the server only, then waits
 * spawnDuration seconds and until the dropped entity is gone before dropping again. Only the item
 * and the duration are saved; nextSpawnTime and spawnedEntityId start at 0 and -1 after loading.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// A tile entity that drops its item at the block every spawnDuration seconds of world time
/// (TicksPerSecond ticks each) while the item it dropped last is gone.
/// </summary>
public class ItemSpawnerBlock : TileEntity
{
	public ItemValue itemValueToSpawn;

	public float spawnDuration;

	private ulong nextSpawnTime;

	private int spawnedEntityId = -1;

	public ItemSpawnerBlock(Chunk _chunk, Vector3i _localChunkPos, int _entityId, ItemValue _itemValueToSpawn, float _spawnDuration) : base(_chunk, _localChunkPos, _entityId)
	{
		itemValueToSpawn = _itemValueToSpawn;
		spawnDuration = _spawnDuration;
	}

	public override void UpdateTick(World world)
	{
		if (world.IsRemote() || world.IsEditor() || itemValueToSpawn.type == 0 || world.worldTime < nextSpawnTime || world.GetEntity(spawnedEntityId) != null)
		{
			return;
		}
		// The wait is converted to ticks and truncated, counted from this tick: 2.5 seconds gives
		// 2.5 × TicksPerSecond ticks.
		nextSpawnTime = world.worldTime + (ulong)(spawnDuration * GameConstants.TicksPerSecond);
		// The id the next entity will receive is read before the drop, so later ticks can look
		// that entity up.
		int before = EntityFactory.nextEntityID;
		Vector3i pos = ToWorldPos();
		world.GetGameManager().DropEntityItemServer((int)itemValueToSpawn.rawData, 1, new Vector3(pos.x + 0.5f, pos.y + 0.5f, pos.z + 0.5f), Vector3.zero, Vector3.zero, ItemClass.list[itemValueToSpawn.type].GetLifetimeOnDrop(), entityId, -1);
		spawnedEntityId = before;
	}

	public static TileEntity read(BinaryReader _br, Chunk _chunk, Vector3i _localChunkPos, int _entityId)
	{
		// Arguments are evaluated left to right, so the raw item data is read before the duration,
		// the order write puts them in after base.write.
		return new ItemSpawnerBlock(_chunk, _localChunkPos, _entityId, new ItemValue((int)_br.ReadUInt32()), _br.ReadSingle());
	}

	public override void write(BinaryWriter _bw)
	{
		base.write(_bw);
		_bw.Write(itemValueToSpawn.rawData);
		_bw.Write(spawnDuration);
	}

	public override TileEntityType GetTileEntityType()
	{
		return TileEntityType.ItemSpawner;
	}
}
