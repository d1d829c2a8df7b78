using System.Collections.Generic;

/// <summary>
/// Registry of every entity that telegrams can reach, by id. Holds both plain Entities and scene
/// entities (BaseGameEntity); callers cast what getEntityFromID returns.
/// </summary>
public class EntityManager : Singleton<EntityManager>
{
	private readonly Dictionary<int, object> entityMap = new Dictionary<int, object>();

	public void registerEntity(Entity entity)
	{
		entityMap[entity.getID()] = entity;
	}

	public void registerEntity(BaseGameEntity entity)
	{
		entityMap[entity.getID()] = entity;
	}

	/// <summary>
	/// Removes the id only while it still belongs to this entity, so a pooled object that took a new
	/// id does not remove whoever holds its old one.
	/// </summary>
	public void removeEntity(Entity entity)
	{
		remove(entity.getID(), entity);
	}

	public void removeEntity(BaseGameEntity entity)
	{
		remove(entity.getID(), entity);
	}

	private void remove(int id, object entity)
	{
		object registered;
		if (entityMap.TryGetValue(id, out registered) && registered == entity)
		{
			entityMap.Remove(id);
		}
	}

	public object getEntityFromID(int id)
	{
		object entity;
		entityMap.TryGetValue(id, out entity);
		return entity;
	}

	public void clear()
	{
		entityMap.Clear();
	}
}
