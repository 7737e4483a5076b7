using System;
using UnityEngine;

/// <summary>
/// Makes entities from their creation data and hands out entity ids; InitStatic and Cleanup
/// restart the count for a new game.
/// </summary>
public class EntityFactory
{
	public static int nextEntityID;

	public static void InitStatic()
	{
		nextEntityID = 1;
	}

	public static void Cleanup()
	{
		nextEntityID = 1;
	}

	/// <summary>
	/// An object with the component of the entity's class; data without an id gets a new one.
	/// </summary>
	public static Entity CreateEntity(EntityCreationData _data)
	{
		EntityClass entityClass;
		if (!EntityClass.list.TryGetValue(_data.entityClass, out entityClass) || entityClass.classname == null)
		{
			throw new Exception("Entity class " + _data.entityClass + " has no entity type to create");
		}
		Entity entity = (Entity)new GameObject(entityClass.entityClassName).AddComponent(entityClass.classname);
		entity.entityClass = _data.entityClass;
		entity.entityId = (_data.id != Entity.InvalidEntityId) ? _data.id : nextEntityID++;
		entity.transform.eulerAngles = _data.rot;
		entity.SetPosition(_data.pos);
		return entity;
	}
}
