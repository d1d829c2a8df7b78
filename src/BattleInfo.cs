using System.Collections.Generic;

/// <summary>
/// The score of one battle: time left in the current phase, stars, percentage destroyed, loot
/// taken and chests won against what the base holds. The defender is the player of the battle
/// map; the node is the big map node visited last (in a replay, the recorded defender).
/// </summary>
public class BattleInfo
{
	private readonly int maxStars;
	private readonly int preBattleSec;
	private int totalSec;
	private float curSec;
	private int curStars;
	private float curPercentageDestroyed;
	private readonly Dictionary<EResource, int> curResources = new Dictionary<EResource, int>();
	private readonly Dictionary<EResource, int> totalResources = new Dictionary<EResource, int>();
	private readonly Dictionary<ChestModel, int> curTreasures = new Dictionary<ChestModel, int>();
	private readonly Dictionary<ChestModel, int> totalTreasures = new Dictionary<ChestModel, int>();

	public BattleInfo(int maxStars, int preBattleSec, int battleSec)
	{
		this.maxStars = maxStars;
		this.preBattleSec = preBattleSec;
		this.totalSec = battleSec;
		this.curSec = preBattleSec;
	}

	public int getMaxStars() { return maxStars; }
	public int getPreBattleSec() { return preBattleSec; }
	public int getTotalSec() { return totalSec; }
	public void setTotalSec(int sec) { totalSec = sec; }

	/// <summary>
	/// Seconds left in the current phase (preparation, then the battle itself).
	/// </summary>
	public float getCurSec() { return curSec; }
	public void setCurSec(float sec) { curSec = sec; }

	public int getCurStars() { return curStars; }
	public void setCurStars(int stars) { curStars = stars; }

	/// <summary>
	/// A fraction from 0 to 1.
	/// </summary>
	public float getCurPercentageDestroyed() { return curPercentageDestroyed; }
	public void setCurPercentageDestroyed(float fraction) { curPercentageDestroyed = fraction; }

	public int getCurResourceReward(EResource res)
	{
		int amount;
		curResources.TryGetValue(res, out amount);
		return amount;
	}

	public void addCurResourceReward(EResource res, int amount)
	{
		curResources[res] = getCurResourceReward(res) + amount;
	}

	public int getTotalResourceReward(EResource res)
	{
		int amount;
		totalResources.TryGetValue(res, out amount);
		return amount;
	}

	public void setTotalResourceReward(EResource res, int amount)
	{
		totalResources[res] = amount;
	}

	/// <summary>
	/// Against a PVE node every star won adds the node level's loot per star.
	/// </summary>
	public int getCurExtraLootPerStarReward(EResource res)
	{
		BigMapNodeModel model = SingletonMono<BigMap>.Instance.getLastVisitedNodeInfo()?.model;
		if (SingletonMono<SceneManager>.Instance.isReplay())
		{
			// A replay is watched from the battle log: its node is the recorded defender.
			Player.PlayerInfo defender = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo();
			model = BaseModel<BigMapNodeModel>.getByTID(defender.getType(), defender.getPlayerLevel());
		}
		if (model == null || !model.isPVE() || curStars == 0)
		{
			return 0;
		}
		return PVEResourceLootPerStarModel.getResourceLootTotal(model.Level, res, curStars);
	}

	public IDictionary<ChestModel, int> getCurTreasures() { return curTreasures; }
	public IDictionary<ChestModel, int> getTotalTreasures() { return totalTreasures; }

	public string getName()
	{
		return Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerName();
	}

	public int getLevel()
	{
		return Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerLevel();
	}

	public int getAtkWinCrownsMax()
	{
		return BattleUtils.getAtkWinCrownsMax(attackerCrowns(), defenderCrowns());
	}

	public int getAtkLoseCrownsMax()
	{
		return BattleUtils.getAtkLoseCrownsMax(attackerCrowns(), defenderCrowns());
	}

	private static int attackerCrowns()
	{
		return Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();
	}

	private static int defenderCrowns()
	{
		return Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getCrowns();
	}
}
