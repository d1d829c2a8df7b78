/*
 * The prefab is loaded once in the constructor and cloned for every entity. createEnvEntity
 * parents the clone to the container, makes sure the controller and entity components exist,
 * initialises both, then sets the sprite and a depth sorting order from the cell.
 * changeEntityState only sets the field, and free destroys the whole GameObject.
 */
using UnityEngine;

/// <summary>
/// Makes environment entities from the "items/environment/Environment" prefab (a child "Sprite"
/// with a SpriteRenderer) under the environment container.
/// </summary>
public class EnvironmentFactory
{
	private Transform container;
	private GameObject envRef;

	public EnvironmentFactory(Transform container)
	{
		this.container = container;
		envRef = Resources.Load<GameObject>("items/environment/Environment");
	}

	public EnvironmentEntity createEnvEntity(EnvironmentModel envModel, Point cell, BattleMap world, int id, EntityProcessor.EntityState entityState)
	{
		GameObject go = Object.Instantiate(envRef);
		go.name = envModel.Name;
		go.transform.SetParent(container);
		BattleMapEntityController controller = go.GetComponent<BattleMapEntityController>() ?? go.AddComponent<BattleMapEntityController>();
		EnvironmentEntity envEntity = go.GetComponent<EnvironmentEntity>() ?? go.AddComponent<EnvironmentEntity>();
		// The controller is tied to the entity before the entity is initialised.
		controller.init(envEntity);
		envEntity.init(envModel, cell, world, id, entityState);

		// The prefab must have a child named "Sprite" with a SpriteRenderer, or this line throws.
		SpriteRenderer spriteR = go.transform.Find("Sprite").GetComponent<SpriteRenderer>();
		spriteR.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(envModel.ExportName, envModel.ExportNameBase);
		// Sorting comes from the cell and the battle map's column count, so the object layers by
		// position with the other map objects.
		spriteR.sortingOrder = TileUtils.calculateLayerSortingOrder(cell, Constants.BATTLE_MAP_GRID_SPACE.numCols);
		return envEntity;
	}

	public void changeEntityState(EnvironmentEntity envEntity, EntityProcessor.EntityState newState)
	{
		// Only the field changes; the sprite and components stay as they are.
		envEntity.entityState = newState;
	}

	public void free(EnvironmentEntity envEntity)
	{
		Object.Destroy(envEntity.gameObject);
	}
}
