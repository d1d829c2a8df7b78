using UnityEngine;

/// <summary>
/// Sets up the battle map's prefab pools that the factories take from but do not create: the cell squares drawn
/// under a building being placed or moved, the construction poles, and the floating numbers and icons.
/// </summary>
public class BattleMapPools : MonoBehaviour
{
	public GameObject _buildingCellPrefab;
	public GameObject _constructionPolePrefab;
	public GameObject _floatingElementPrefab;
	public GameObject _imageFloatingElementPrefab;
	public GameObject _criticalDamageFloatingNumberPrefab;
	public Transform _buildingCellsContainer;
	public Transform _constructionPolesContainer;
	public Transform _floatingElementsContainer;

	private void Awake()
	{
		PoolSystem.initBuildingCellPrefabPool(_buildingCellPrefab, _buildingCellsContainer);
		PoolSystem.initBuildingConstructionPolesPrefabPool(_constructionPolePrefab, _constructionPolesContainer);
		PoolSystem.initFloatingElementPrefabPool(_floatingElementPrefab, _floatingElementsContainer);
		PoolSystem.initImageFloatingElementPrefabPool(_imageFloatingElementPrefab, _floatingElementsContainer);
		PoolSystem.initCriticalDamageFloatingNumberPrefabPool(_criticalDamageFloatingNumberPrefab, _floatingElementsContainer);
	}
}
