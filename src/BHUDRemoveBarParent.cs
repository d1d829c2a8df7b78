using UnityEngine;

/// <summary>
/// A shared removal bar: it binds its BHUDRemoveBar to the entity being removed and frees itself when
/// the entity is deselected.
/// </summary>
public class BHUDRemoveBarParent : MonoBehaviour
{
	public BHUDRemoveBar _bHUDRemoveBar;

	private BattleMapGameEntity _battleMapEntity;

	public void init()
	{
	}

	public void setupWith(BattleMapGameEntity battleMapEntity, bool selected)
	{
		if (selected)
		{
			_battleMapEntity = battleMapEntity;
			_bHUDRemoveBar.setBuildingAndRegisterListeners(battleMapEntity);
			_bHUDRemoveBar.setPositionInMiddleTop();
		}
		else
		{
			_bHUDRemoveBar.hide();
			_bHUDRemoveBar.unRegisterAllListeners();
			_battleMapEntity = null;
		}
	}

	public BattleMapGameEntity getBattleMapEntity()
	{
		return _battleMapEntity;
	}
}
