using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the entities of one spawner kind (spawning.xml) in the world: up to its MaxCount living
/// ones, drawn from its entity group by weight, each where its class finds room.
/// </summary>
public class EntitySpawner
{
	public string entitySpawnerClassName;

	public List<int> entityIds = new List<int>();

	public int totalSpawned;

	public EntitySpawner()
	{
	}

	public EntitySpawner(string _entitySpawnerClassName)
	{
		entitySpawnerClassName = _entitySpawnerClassName;
	}

	/// <summary>
	/// Forgets the dead and removed, then spawns one entity if fewer than MaxCount live; returns it
	/// (null when none was spawned).
	/// </summary>
	public Entity Spawn(World _world)
	{
		EntitySpawnerClass spawnerClass;
		if (!EntitySpawnerClass.list.TryGetValue(entitySpawnerClassName, out spawnerClass))
			return null;
		entityIds.RemoveAll(id => { Entity2 e = _world.GetEntity(id) as Entity2; return e == null || !e.IsAlive(); });
		int maxCount = 1;
		if (spawnerClass.Properties.Values.ContainsKey("MaxCount"))
			int.TryParse(spawnerClass.Properties.Values["MaxCount"], out maxCount);
		List<SEntityClassAndProb> group;
		if (entityIds.Count >= maxCount || !EntityGroups.list.TryGetValue(spawnerClass.Properties.Values["EntityGroup"], out group) || group.Count == 0)
			return null;
		int classId = pick(group, _world.GetRand());
		Entity entity = EntityFactory.CreateEntity(new EntityCreationData { entityClass = classId });
		entity.world = _world;
		Vector3 pos;
		if (entity is EntityEnemy)
			pos = ((EntityEnemy)entity).GetSpawnPosition();
		else
		{
			int x, y, z;
			pos = _world.FindRandomSpawnPointEverywhere(out x, out y, out z) ? new Vector3(x, y, z) : Vector3.zero;
		}
		if (pos == Vector3.zero)
		{
			Object.Destroy(entity.gameObject);
			return null;
		}
		entity.SetPosition(pos + new Vector3(0.5f, 0f, 0.5f));
		_world.SpawnEntityInWorld(entity, false);
		entityIds.Add(entity.entityId);
		totalSpawned++;
		return entity;
	}

	private static int pick(List<SEntityClassAndProb> _group, System.Random _rand)
	{
		float sum = 0f;
		foreach (SEntityClassAndProb e in _group)
			sum += e.prob;
		float r = (float)_rand.NextDouble() * sum;
		foreach (SEntityClassAndProb e in _group)
		{
			r -= e.prob;
			if (r < 0f)
				return e.entityClassId;
		}
		return _group[_group.Count - 1].entityClassId;
	}

	public void Read(BinaryReader _br)
	{
		entitySpawnerClassName = _br.ReadString();
		totalSpawned = _br.ReadInt32();
		entityIds.Clear();
		int count = _br.ReadInt32();
		for (int i = 0; i < count; i++)
			entityIds.Add(_br.ReadInt32());
	}

	public void Write(BinaryWriter _bw)
	{
		_bw.Write(entitySpawnerClassName);
		_bw.Write(totalSpawned);
		_bw.Write(entityIds.Count);
		foreach (int id in entityIds)
			_bw.Write(id);
	}
}
