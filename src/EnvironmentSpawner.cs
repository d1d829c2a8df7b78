using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scatters obstacles (the environment kinds the player can clear) on free cells of the map.
/// </summary>
public class EnvironmentSpawner
{
	private const int TRIES_PER_ENTITY = 20;

	public EnvironmentSpawner(BattleMap battleMap, int num)
	{
		List<EnvironmentModel> obstacles = new List<EnvironmentModel>();
		EnvironmentModel[] models = BaseModel<EnvironmentModel>.getAllExcelRowsFirstLevel();
		for (int i = 0; i < models.Length; i++)
		{
			if (models[i].Interactuable && !models[i].DynamicBlocking) obstacles.Add(models[i]);
		}
		if (obstacles.Count == 0) return;

		GridSpace gs = Constants.BATTLE_MAP_GRID_SPACE;
		for (int n = 0; n < num; n++)
		{
			EnvironmentModel model = obstacles[Random.Range(0, obstacles.Count)];
			for (int t = 0; t < TRIES_PER_ENTITY; t++)
			{
				Point cell = new Point(Random.Range(0, gs.numCols - model.Width), Random.Range(0, gs.numRows - model.Height));
				if (GridExtensions.footprintFits(battleMap.map.navGrid, cell.x, cell.y, model.Height, model.Width, null)
					&& !battleMap.isEnvEntityAtCell(cell, model.Width, model.Height))
				{
					battleMap.addEnvEntity(EntityProcessor.EntityState.Bottom, model, cell, AdminID.getNextValidID());
					break;
				}
			}
		}
	}
}
