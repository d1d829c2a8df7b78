using System.Collections.Generic;

/// <summary>
/// Picks the sprite state of tiled environment entities (water) from their neighbours: a piece
/// with another piece of the same kind right below it is a middle piece, the lowest one is the
/// bottom piece.
/// </summary>
public class EntityProcessor
{
	public enum EntityState
	{
		Bottom,
		Middle
	}

	public static void processEntities(TID tid)
	{
		BattleMap battleMap = SingletonMono<BattleMap>.Instance;
		IList<EnvironmentEntity> entities = battleMap.getEnvEntities();
		List<EnvironmentEntity> pieces = new List<EnvironmentEntity>();
		for (int i = 0; i < entities.Count; i++)
		{
			if (entities[i].envModel.TID == tid)
			{
				pieces.Add(entities[i]);
			}
		}
		for (int i = 0; i < pieces.Count; i++)
		{
			Point below = pieces[i].cell - new Point(0, pieces[i].envModel.Height);
			EntityState state = EntityState.Bottom;
			for (int j = 0; j < pieces.Count; j++)
			{
				if (pieces[j].cell == below)
				{
					state = EntityState.Middle;
					break;
				}
			}
			battleMap.changeEntityState(state, pieces[i]);
		}
	}
}
