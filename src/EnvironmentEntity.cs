using UnityEngine;

/// <summary>
/// A tree, rock or water piece of the village and battle maps. Dynamic blockers (forests, water)
/// block only some of their edges, depending on their state among their neighbours.
/// </summary>
public class EnvironmentEntity : BattleMapGameEntity
{
	/// <summary>
	/// The edge strips of a dynamic blocker, one hierarchy cell (4 cells) deep.
	/// </summary>
	public enum EnvEntityArea
	{
		Left,
		Right,
		Up,
		Down
	}

	private const int EDGE_CELLS = 4;

	public EnvironmentModel envModel;
	public EntityProcessor.EntityState entityState;

	public void init(EnvironmentModel envModel, Point cell, BattleMap world, int id, EntityProcessor.EntityState entityState)
	{
		init(id, world);
		this.envModel = envModel;
		this.entityState = entityState;
		setBounds(envModel.Width, envModel.Height, envModel.Width, envModel.Height);
		setCell(cell);
		updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
		setAlive();
	}

	public override ICommonModel getCommonModel()
	{
		return envModel;
	}

	public override ICommonEffectModel getCommonEffectModel()
	{
		return envModel;
	}

	/// <summary>
	/// The sides always block; the lower edge blocks only on the bottom piece of a column, so
	/// stacked pieces stay joined.
	/// </summary>
	public bool needToBlockArea(EnvEntityArea area)
	{
		switch (area)
		{
			case EnvEntityArea.Left:
			case EnvEntityArea.Right:
				return true;
			case EnvEntityArea.Down:
				return entityState == EntityProcessor.EntityState.Bottom;
			default:
				return false;
		}
	}

	public void getBlockArea(EnvEntityArea area, ref Point loc, ref Point size)
	{
		switch (area)
		{
			case EnvEntityArea.Left:
				loc.set(cell.x, cell.y);
				size.set(EDGE_CELLS, cellsCollH);
				break;
			case EnvEntityArea.Right:
				loc.set(cell.x + cellsCollW - EDGE_CELLS, cell.y);
				size.set(EDGE_CELLS, cellsCollH);
				break;
			case EnvEntityArea.Up:
				loc.set(cell.x, cell.y + cellsCollH - EDGE_CELLS);
				size.set(cellsCollW, EDGE_CELLS);
				break;
			case EnvEntityArea.Down:
				loc.set(cell.x, cell.y);
				size.set(cellsCollW, EDGE_CELLS);
				break;
		}
	}

	/// <summary>
	/// Runs the removal timer of an obstacle being cleared.
	/// </summary>
	public override void update(float dt)
	{
		getController().update(dt);
	}
}
