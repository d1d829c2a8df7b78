/*
 * Builds each trap by cloning one prefab, placing it under the traps container and binding its
 * entity controller and Trap component. It then adds the trap's cell controller and, in the
 * village only, its GUI.
 */
using UnityEngine;

/// <summary>
/// Makes traps from the "items/traps/Trap" prefab (a child "Sprite" with a SpriteRenderer,
/// optionally "Cells" and "EntityGUI"), under the traps container.
/// </summary>
public class TrapFactory
{
	private readonly BattleMap world;
	private readonly Transform container;
	private readonly GameObject trapRef;

	public TrapFactory(BattleMap world, Transform container)
	{
		this.world = world;
		this.container = container;
		// Loaded once per factory, so every createTrap clones the same prefab.
		trapRef = Resources.Load<GameObject>("items/traps/Trap");
	}

	public Trap createTrap(TrapModel model, Team team, Point cell, int id, bool triggered)
	{
		GameObject go = Object.Instantiate(trapRef);
		go.name = model.Name;
		go.transform.SetParent(container);
		BattleMapEntityController controller = go.GetComponent<BattleMapEntityController>() ?? go.AddComponent<BattleMapEntityController>();
		Trap trap = go.GetComponent<Trap>() ?? go.AddComponent<Trap>();
		controller.init(trap);
		trap.init(world, model, team, cell, id, triggered);
		CellsFactory.createCellController(trap);
		// Both conditions are needed: only village scenes get the GUI, and only if the prefab has
		// an "EntityGUI" child.
		if (SingletonMono<SceneManager>.Instance.isVillage() && go.transform.Find("EntityGUI") != null)
		{
			ComplementFactory.attachVillageEntityGUI(go, trap);
		}
		return trap;
	}
}
