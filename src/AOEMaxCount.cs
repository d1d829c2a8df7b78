/// <summary>
/// An AOE that sends its message to at most maxCount entities: the first ones its trigger reaches
/// around centerCell.
/// </summary>
public class AOEMaxCount : AOE
{
	private int maxCount;
	private int count;

	public AOEMaxCount(BattleMapGameEntity entity, GameTrigger.TriggerProfile profile, MessageType msg, object extraInfo, Point centerCell, int maxCount)
		: base(entity, profile, msg, extraInfo)
	{
		this.maxCount = maxCount;
		count = 0;
	}

	protected override void onTriggerHandler(BattleMapGameEntity entity)
	{
		if (count >= maxCount)
		{
			return;
		}
		count++;
		base.onTriggerHandler(entity);
		if (count >= maxCount)
		{
			gameTrigger.setToBeRemovedFromGame();
		}
	}
}
