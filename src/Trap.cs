using UnityEngine;

/// <summary>
/// A hidden trap of the defender. In a battle it springs the first time an attacking unit comes
/// next to it, letting out its unit (trapModel.Unit) for the defender; a sprung trap stays
/// disabled until it is rearmed in the village. In the village it only runs its builder timer.
/// </summary>
public class Trap : BattleMapGameEntity
{
	public TrapModel trapModel;
	private GameTrigger springTrigger;

	public bool init(BattleMap world, TrapModel trapModel, Team team, Point cell, int id, bool triggered)
	{
		init(id, world);
		this.trapModel = trapModel;
		this.team = team;
		setBounds(trapModel.Width, trapModel.Height, trapModel.Width, trapModel.Height);
		initTriggers(team.action == TeamAction.defender, false);
		setCell(cell);
		updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
		updateCenter();
		SpriteRenderer renderer = GetComponentInChildren<SpriteRenderer>();
		renderer.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(trapModel.ExportName, trapModel.ExportNameBase);
		renderer.sortingOrder = TileUtils.calculateLayerSortingOrder(cell, Constants.BATTLE_MAP_GRID_SPACE.numCols);
		state = triggered ? Status.disabled : Status.alive;
		if (!triggered && SingletonMono<SceneManager>.Instance.isAttackOrReplay() && !string.IsNullOrEmpty(trapModel.Unit))
		{
			armForBattle();
		}
		return true;
	}

	/// <summary>
	/// The trap waits, for the whole battle, for an attacking unit one cell away.
	/// </summary>
	private void armForBattle()
	{
		springTrigger = battleMap.map.getTriggerFactory().createGameTrigger(AffectToTeam.Defender, AffectToEntities.Unit, false, trapModel.TID,
			0f, 0f, float.MaxValue, 1, cell, width, height, GameTriggerRegion.Shape.Rect);
		springTrigger.OnTrigger += spring;
		battleMap.map.registerGameTrigger(springTrigger);
	}

	private void spring(BattleMapGameEntity intruder)
	{
		if (!isAlive())
		{
			return;
		}
		setDisabled();
		springTrigger.setToBeRemovedFromGame();
		UnitModel unitModel = BaseModel<UnitModel>.FindByName(trapModel.Unit, 1);
		battleMap.createAndAddUnitToTeam(unitModel, cell, battleMap.getDefenderTeam(), AdminID.getNextValidID());
		gameObject.SetActive(false);
	}

	public override void update(float dt)
	{
		battleMapEntityController.update(dt);
	}

	public override void entityLevelUp()
	{
		trapModel = trapModel.getBMNextLevel(trapModel.TID);
	}

	public override ICommonModel getCommonModel()
	{
		return trapModel;
	}

	public override ICommonEffectModel getCommonEffectModel()
	{
		return trapModel;
	}

	public override Vector2 getCenter()
	{
		return center;
	}

	public override void destroy()
	{
		base.destroy();
		if (springTrigger != null)
		{
			springTrigger.setToBeRemovedFromGame();
			springTrigger = null;
		}
	}
}
