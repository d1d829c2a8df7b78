using UnityEngine;

/// <summary>
/// Runs one battle: the preparation countdown, the battle countdown from the first deploy (or the
/// end of preparation), the score kept in BattleInfo as buildings fall and loot is stolen, and the
/// end when time runs out, the base is razed or the attacker has nothing left to fight with.
/// </summary>
public class BattleController
{
	public static bool BATTLE_STARTED;

	public delegate void BattleEvent();
	public delegate void StarsChanged(int curStars, int incremented);
	public delegate void PercentageChanged(float percentageDestroyed);
	public delegate void TimeChanged(int secondsLeft);
	public delegate void ResourceChanged(EResource res, int amount);
	public delegate void TreasuresChanged(ChestModel chestModel, int count);

	public event BattleEvent OnStartBattle;
	public event BattleEvent OnEndBattle;
	public event BattleEvent OnPostEndBattle;
	public event StarsChanged OnCurStarsChanged;
	public event PercentageChanged OnCurPercentageDestroyedChanged;
	public event TimeChanged OnTimeChanged;
	public event ResourceChanged OnCurResourceChanged;
	public event ResourceChanged OnTotResourceChanged;
	public event TreasuresChanged OnCurNumTreasuresChanged;
	public event TreasuresChanged OnTotalNumTreasuresChanged;

	private readonly BattleInfo battleInfo;
	private readonly IStarsBehaviour starsBehaviour;
	private AttackItems attackItems;
	private bool started;
	private bool ended;
	private int manaStolen;
	private int lastSecShown = -1;

	public BattleController(BattleInfo battleInfo, IStarsBehaviour starsBehaviour)
	{
		this.battleInfo = battleInfo;
		this.starsBehaviour = starsBehaviour;
		BATTLE_STARTED = false;
		BattleMapGameEntity.BuildingDestroyedEvent += onBuildingDestroyed;
		BattleMapGameEntity.ResourceStolenEvent += onResourceStolen;
		// Scouting shows the loot at stake too, and a scout gets no attack items.
		SingletonMono<JSONManager>.Instance.OnBuildingsWereLoaded += countRewardsOnLoad;
	}

	public BattleInfo getBattleInfo()
	{
		return battleInfo;
	}

	public AttackItems getAttackItems()
	{
		return attackItems;
	}

	public void setAttackItems(AttackItems attackItems)
	{
		this.attackItems = attackItems;
	}

	/// <summary>
	/// The defender's buildings are there: the loot and chests at stake are counted now, and again when the
	/// scene has loaded, after the storages (listening since their creation) have worked out what can be
	/// stolen from them.
	/// </summary>
	private void countRewardsOnLoad()
	{
		SingletonMono<JSONManager>.Instance.OnBuildingsWereLoaded -= countRewardsOnLoad;
		countRewardsAtStake();
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += recountRewardsAtStake;
	}

	private void recountRewardsAtStake()
	{
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= recountRewardsAtStake;
		countRewardsAtStake();
	}

	public bool isBattleStarted()
	{
		return started;
	}

	public bool isBattleEnded()
	{
		return ended;
	}

	public int getManaStolenOnBattle()
	{
		return manaStolen;
	}

	/// <summary>
	/// Mana taken during the battle goes straight to the attacker's mana meter.
	/// </summary>
	public void gainMana(int mana)
	{
		manaStolen += mana;
		attackItems.addMana(mana);
	}

	public void update(float dt)
	{
		if (ended)
		{
			return;
		}
		if (!started)
		{
			if (battleInfo.getCurSec() > 0f)
			{
				countDown(dt);
				if (battleInfo.getCurSec() <= 0f && SingletonMono<SceneManager>.Instance.isAttackOrReplay())
				{
					startTheBattle();
				}
			}
			return;
		}
		countDown(dt);
		if (battleInfo.getCurSec() <= 0f || attackerIsOutOfTroops())
		{
			endTheBattle();
		}
	}

	private void countDown(float dt)
	{
		battleInfo.setCurSec(Mathf.Max(0f, battleInfo.getCurSec() - dt));
		int sec = Mathf.CeilToInt(battleInfo.getCurSec());
		if (sec != lastSecShown)
		{
			lastSecShown = sec;
			if (OnTimeChanged != null) OnTimeChanged(sec);
		}
	}

	private bool attackerIsOutOfTroops()
	{
		if (attackItems == null || attackItems.areUnitsLeft())
		{
			return false;
		}
		var units = SingletonMono<BattleMap>.Instance.getAttackerTeam().getUnits();
		for (int i = 0; i < units.Count; i++)
		{
			if (!units[i].isDead() && !units[i].isDisabled())
			{
				return false;
			}
		}
		return true;
	}

	public void startTheBattle()
	{
		if (started || ended)
		{
			return;
		}
		started = true;
		BATTLE_STARTED = true;
		battleInfo.setCurSec(battleInfo.getTotalSec());
		lastSecShown = -1;
		if (OnStartBattle != null) OnStartBattle();
	}

	public void endTheBattle()
	{
		if (ended)
		{
			return;
		}
		ended = true;
		if (OnEndBattle != null) OnEndBattle();
		if (OnPostEndBattle != null) OnPostEndBattle();
	}

	private void onBuildingDestroyed(Building building)
	{
		int destroyed = Building.getDestroyedButWalls();
		int total = destroyed + Building.getRemainingButWalls();
		float fraction = total > 0 ? (float)destroyed / total : 1f;
		battleInfo.setCurPercentageDestroyed(fraction);
		if (OnCurPercentageDestroyedChanged != null) OnCurPercentageDestroyedChanged(fraction);

		int oldStars = battleInfo.getCurStars();
		int stars = Mathf.Min(starsBehaviour.calculateStars(), battleInfo.getMaxStars());
		if (stars != oldStars)
		{
			battleInfo.setCurStars(stars);
			if (oldStars == 0)
			{
				awardTreasures();
			}
			if (OnCurStarsChanged != null) OnCurStarsChanged(stars, stars - oldStars);
		}
		if (fraction >= 1f)
		{
			endTheBattle();
		}
	}

	private void onResourceStolen(BuildingResource building, int stolen)
	{
		EResource res = building.getResource();
		battleInfo.addCurResourceReward(res, stolen);
		if (OnCurResourceChanged != null) OnCurResourceChanged(res, battleInfo.getCurResourceReward(res));
	}

	/// <summary>
	/// The loot at stake is what every storage and collector of the base lets be stolen; a PVE
	/// chest node also holds one chest of its level.
	/// </summary>
	private void countRewardsAtStake()
	{
		EResource[] resources = new EResource[] { EResource.GOLD, EResource.FOOD, EResource.STONES };
		for (int r = 0; r < resources.Length; r++)
		{
			battleInfo.setTotalResourceReward(resources[r], 0);
		}
		var buildings = SingletonMono<BattleMap>.Instance.getDefenderTeam().getBuildings();
		for (int i = 0; i < buildings.Count; i++)
		{
			BuildingResource br = buildings[i] as BuildingResource;
			if (br != null)
			{
				EResource res = br.getResource();
				battleInfo.setTotalResourceReward(res, battleInfo.getTotalResourceReward(res) + br.getLootyCanBeStolen());
			}
		}
		for (int r = 0; r < resources.Length; r++)
		{
			if (OnTotResourceChanged != null) OnTotResourceChanged(resources[r], battleInfo.getTotalResourceReward(resources[r]));
		}

		battleInfo.getTotalTreasures().Clear();
		BigMapNodeInfo node = SingletonMono<BigMap>.Instance.getLastVisitedNodeInfo();
		if (node != null && node.model.TID == TID.TID_BIG_MAP_NODE_PVE_CHEST_A)
		{
			ChestModel chest = BaseModel<ChestModel>.getByTID(TID.TID_CHEST_BUILDINGS, node.model.Level);
			battleInfo.getTotalTreasures()[chest] = 1;
			if (OnTotalNumTreasuresChanged != null) OnTotalNumTreasuresChanged(chest, 1);
		}
	}

	/// <summary>
	/// The chests at stake are won with the first star.
	/// </summary>
	private void awardTreasures()
	{
		foreach (var pair in battleInfo.getTotalTreasures())
		{
			battleInfo.getCurTreasures()[pair.Key] = pair.Value;
			if (OnCurNumTreasuresChanged != null) OnCurNumTreasuresChanged(pair.Key, pair.Value);
		}
	}

	public void clear()
	{
		BattleMapGameEntity.BuildingDestroyedEvent -= onBuildingDestroyed;
		BattleMapGameEntity.ResourceStolenEvent -= onResourceStolen;
		SingletonMono<JSONManager>.Instance.OnBuildingsWereLoaded -= countRewardsOnLoad;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= recountRewardsAtStake;
		BATTLE_STARTED = false;
	}

	public void dispose()
	{
		if (attackItems != null)
		{
			attackItems.dispose();
		}
		OnStartBattle = null;
		OnEndBattle = null;
		OnPostEndBattle = null;
		OnCurStarsChanged = null;
		OnCurPercentageDestroyedChanged = null;
		OnTimeChanged = null;
		OnCurResourceChanged = null;
		OnTotResourceChanged = null;
		OnCurNumTreasuresChanged = null;
		OnTotalNumTreasuresChanged = null;
	}
}
