using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Makes buildings: the prefab "items/buildings/&lt;EntityClass&gt;" (or the plain
/// "items/buildings/Building", which holds the "Sprite", "Cells", "ConstructingPosts" and
/// "EntityGUI" children) gets the component named by the model's EntityClass, its controller,
/// and the complements of the scene: the village GUI and cells, or the HP bar in battles.
/// </summary>
public class BuildingFactory
{
	private readonly ComplementFactory complementFactory;
	private readonly Transform container;
	private readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	public BuildingFactory(ComplementFactory complementFactory, Transform container)
	{
		this.complementFactory = complementFactory;
		this.container = container;
	}

	public Building createBuilding(BattleMap world, BuildingModel model, Team team, Point cell, int level, int id)
	{
		// The clone wakes only once it is set up for its scene: a battle's building has no construction posts and
		// no village GUI (attachAttackEntityGUI gives it its own), which would never be set up.
		GameObject prefab = getPrefab(model.EntityClass);
		prefab.SetActive(false);
		GameObject go = Object.Instantiate(prefab);
		prefab.SetActive(true);
		if (!SingletonMono<SceneManager>.Instance.isVillage())
		{
			Object.DestroyImmediate(go.transform.Find("ConstructingPosts").gameObject);
			Object.DestroyImmediate(go.transform.Find("EntityGUI").gameObject);
		}
		go.name = model.Name;
		go.transform.SetParent(container);
		go.SetActive(true);

		Type buildingType = string.IsNullOrEmpty(model.EntityClass) ? typeof(Building) : Type.GetType(model.EntityClass);
		BattleMapEntityController controller = go.GetComponent<BattleMapEntityController>() ?? go.AddComponent<BattleMapEntityController>();
		Building building = go.GetComponent<Building>() ?? (Building)go.AddComponent(buildingType);
		controller.init(building);
		building.init(world, model, team, cell, level, id);
		building.setHitPoints(model.Hitpoints);

		BuildingGraphic graphic = go.GetComponentInChildren<BuildingGraphic>();
		if (graphic != null)
		{
			graphic.init(building);
		}
		if (model.AttackRange > 0)
		{
			ComplementFactory.addRange(go, building, model);
		}
		if (SingletonMono<SceneManager>.Instance.isVillage())
		{
			CellsFactory.createCellController(building);
			complementFactory.initConstructionPost(building);
			ComplementFactory.attachVillageEntityGUI(go, building);
		}
		else
		{
			ComplementFactory.attachAttackEntityGUI(go, building);
			GameObject hpBarObj = complementFactory.createHPBar();
			complementFactory.setHPBarPosition(go.transform, building, hpBarObj);
			HPBar hpBar = hpBarObj.transform.Search<HPBar>("HPBar");
			building.setHPBar(hpBar);
			hpBar.reset(building);
		}
		BattleMapGameEntity.onBuildingSpawn(building);
		return building;
	}

	private GameObject getPrefab(string buildingClass)
	{
		string key = string.IsNullOrEmpty(buildingClass) ? "Building" : buildingClass;
		GameObject prefab;
		if (!prefabs.TryGetValue(key, out prefab))
		{
			prefab = Resources.Load<GameObject>("items/buildings/" + key) ?? Resources.Load<GameObject>("items/buildings/Building");
			prefabs.Add(key, prefab);
		}
		return prefab;
	}

	/// <summary>
	/// Forgets the loaded prefabs, so the next village or battle loads them again.
	/// </summary>
	public void clear()
	{
		prefabs.Clear();
	}
}
