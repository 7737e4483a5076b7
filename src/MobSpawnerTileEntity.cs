/*
 * Tile entity that tracks the ids of entities it spawned. Each tick it prunes ids no longer found
 * in the world, and it stops there once the count reaches ChunkSize.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
public class MobSpawnerTileEntity : TileEntity
{
	private List<int> spawnedEntityIds = new List<int>();
	
	public MobSpawnerTileEntity(Chunk _chunk, Vector3i _pos, int _entityId) : base(_chunk, _pos, _entityId)
	{
	}
	
	public override void UpdateTick(World world)
	{
		if (world.IsEditor() || world.IsLoading)
		{
			return;
		}
		// Missing ids are collected first because removing from a list while enumerating it
		// throws.
		List<int> list = new List<int>();
		foreach (int num in this.spawnedEntityIds)
		{
			Entity entity = world.GetEntity(num);
			if (entity == null)
			{
				list.Add(num);
			}
		}
		foreach (int item in list)
		{
			this.spawnedEntityIds.Remove(item);
		}
		if (this.spawnedEntityIds.Count >= GameConstants.ChunkSize)
		{
			return;
		}
		bool flag = base.checkPlayerNearby(world, 16, 2, 5) != null;
	}
	
	public static TileEntity read(BinaryReader stream, Chunk _chunk, Vector3i _position, int _entityId)
	{
		return new MobSpawnerTileEntity(_chunk, _position, _entityId);
	}
	
	/// <summary>
	/// Adds nothing beyond the base tile entity data.
	/// </summary>
	public override void write(BinaryWriter stream)
	{
		base.write(stream);
	}
	
	public override TileEntityType GetTileEntityType()
	{
		return TileEntityType.MobSpawner;
	}
}
