using UnityEngine;

/// <summary>
/// Pools the square sprites (prefab "items/complements/spawn_protection/SPASquare") that draw the
/// cells where troops cannot be deployed.
/// </summary>
public class SquareSpawnProtectionAreaFactory
{
	private const string POOL_NAME = "SPASquaresPool";

	public SquareSpawnProtectionAreaFactory(Transform container)
	{
		PoolSystem.initPrefabPool(POOL_NAME, Resources.Load<GameObject>("items/complements/spawn_protection/SPASquare"), container, 0, 2000);
	}

	public SpriteRenderer create(Point hrchyCell)
	{
		GameObject square = PoolSystem.newObject(POOL_NAME);
		square.transform.setPosition(GridExtensions.gridSpaceToWorldSpace(hrchyCell, Constants.BATTLE_MAP_HRCHY_GRID_SPACE));
		return square.GetComponent<SpriteRenderer>();
	}

	public void free(SpriteRenderer square)
	{
		PoolSystem.free(POOL_NAME, square.gameObject);
	}
}
