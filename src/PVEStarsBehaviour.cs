/// <summary>
/// Stars by the fraction of the base destroyed: one and two at the Globals thresholds, all of
/// them when nothing is left.
/// </summary>
public class PVEStarsBehaviour : IStarsBehaviour
{
	private BattleInfo battleInfo;

	public PVEStarsBehaviour(BattleInfo battleInfo)
	{
		this.battleInfo = battleInfo;
	}

	public int calculateStars()
	{
		float destroyed = battleInfo.getCurPercentageDestroyed();
		if (destroyed >= 1f) return battleInfo.getMaxStars();
		if (destroyed >= BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_TWO_STAR", 1).FloatValue) return 2;
		if (destroyed >= BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_ONE_STAR", 1).FloatValue) return 1;
		return 0;
	}
}
