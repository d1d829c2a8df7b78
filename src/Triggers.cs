/*
 * Defines trigger responses that act on the main player from DataPersistent when fired. They
 * complete the area or daily quest, activate the teleport, or create and accept the default daily
 * quest.
 */
using PelriTor.Framework.TriggerSys;

public class AreaChapterQuestTR : TriggerResponse
{
    public override void fire()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys()
            .completeQuest();
    }
}

public class DailyQuestCompleteTR : TriggerResponse
{
    public override void fire()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys().completeQuest();
    }
}

public class TeleportToNextAreaTR : TriggerResponse
{
    public override void fire()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getTeleport().setActive(true);
    }
}

/// <summary>
/// Used by the level trigger that GarnoVikTriggerSys adds while the player is below the unlock
/// level.
/// </summary>
public class DailyQuestUnlockedTR : TriggerResponse
{
    public override void fire()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys()
            .createAndAcceptDefaultQuest();
    }
}
