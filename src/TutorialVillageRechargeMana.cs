using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tutorial stage that points the arrow at the spell house's recharge button until mana production
/// runs, then hands over to the build-tower stage.
/// </summary>
public class TutorialVillageRechargeMana : MonoBehaviour
{
	private const string RECHARGE_BUTTON = "ButtonRechargeMana";

	public Vector3 _arrowRechargeManaPosOffset;
	public Vector3 _arrowRechargeManaMovOffset;

	private TutorialDirector _tutDir;
	private List<GameObject> _objectsToEnable = new List<GameObject>();
	private bool _arrowShown;

	public void init()
	{
		_tutDir = GetComponent<TutorialDirector>();
		_arrowShown = false;
	}

	private void Update()
	{
		if (!_arrowShown && GameObject.Find(RECHARGE_BUTTON) != null)
		{
			_arrowShown = true;
			_tutDir.setArrowScreenMovement(_arrowRechargeManaMovOffset);
			_tutDir.setArrowFollow(true, RECHARGE_BUTTON, _arrowRechargeManaPosOffset);
			_tutDir.showArrow(true, 0f, false);
		}

		List<Building> spellHouses = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE);
		if (spellHouses.Count > 0 && SingletonMono<UnitProductionManager>.Instance.isProductionOn(spellHouses[0].getID()))
		{
			finishAllTutorial();
			_tutDir.onFinishRechargeMana();
		}
	}

	/// <summary>
	/// Takes the arrow off the recharge button.
	/// </summary>
	public void finishAllTutorial()
	{
		if (_arrowShown)
		{
			_arrowShown = false;
			_tutDir.setArrowFollow(false, RECHARGE_BUTTON, Vector3.zero);
			_tutDir.showArrow(false, 0f, true);
		}
	}

	public List<GameObject> getGUIObjects()
	{
		return _objectsToEnable;
	}
}
