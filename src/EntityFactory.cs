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
		GameObject go = new GameObject(entityClass.entityClassName);
		if (typeof(Entity2).IsAssignableFrom(entityClass.classname))
		{
			// As a creature's prefab has them: its tag and a box collider of its class's size.
			go.tag = typeof(EntityPlayer).IsAssignableFrom(entityClass.classname) ? Tags.Player : (typeof(EntityZombie).IsAssignableFrom(entityClass.classname) ? Tags.Enemy : Tags.Animal);
			float width = 0.6f, height = 1.8f;
			Entity2.readProperty(entityClass.Properties, "Width", ref width);
			Entity2.readProperty(entityClass.Properties, "Height", ref height);
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, height / 2f, 0f);
			box.size = new Vector3(width, height, width);
		}
		Entity entity = (Entity)go.AddComponent(entityClass.classname);
		entity.entityClass = _data.entityClass;
		entity.entityId = (_data.id != Entity.InvalidEntityId) ? _data.id : nextEntityID++;
		entity.transform.eulerAngles = _data.rot;
		entity.SetPosition(_data.pos);
		return entity;
	}
}
