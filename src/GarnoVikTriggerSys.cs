/*
 * Builds the player's trigger set. While the player is below the configured level, it adds a
 * daily-quest unlock trigger. It also adds listeners that turn level changes and reach-level quest
 * starts into trigger calls carrying the level. dispose detaches those listeners from whichever
 * player is main at that time.
 */
using System;
using PelriTor.Framework.TriggerSys;

public class GarnoVikTriggerSys : TriggerSys
{
    public GarnoVikTriggerSys(Player p)
    {
        registerTriggers(p);
        handleOnPlayerWasLoaded(p, mainP: true);
    }

    private void registerTriggers(Player p)
    {
        int playerLevel = p.getPlayerInfo().getPlayerLevel();
        int numberValue = BaseModel<GlobalsModel>.FindByName("DAILY_QUEST_UNLOCK_PLAYER_LEVEL", 1).NumberValue;
        // For example, level 3 with an unlock level of 5 adds a trigger whose response is
        // DailyQuestUnlockedTR; at level 5 or above none is added.
        if (playerLevel < numberValue)
        {
            TriggerCondition condition = new TriggerCondition(numberValue, TAction.unlock_daily_quest, string.Empty, -1, -1, playerLevel);
            Trigger trigger = new Trigger(Connector.AND, new DailyQuestUnlockedTR(), condition, true);
            addTrigger(trigger);
        }
    }

    private void handleOnPlayerWasLoaded(Player p, bool mainP)
    {
        if (mainP)
        {
            p.getPlayerInfo().OnPlayerLevelChanged += onPlayerLevelChanged;
            p.getChapterPerArea().getQuestSys().OnQuestStart += handleOnQuestStart;
        }
    }

    private void handleOnQuestStart(Quest quest)
    {
        // Sends the current level at quest start so a reach-level quest can be checked without
        // waiting for a level change.
        if (quest.getQuestModel().Action == TAction.reach_level.ToString())
        {
            int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
            trigger(2, string.Empty, -1, playerLevel);
        }
    }

    private void onPlayerLevelChanged(int level)
    {
        trigger(2, string.Empty, -1, level);
        trigger(1073741824, string.Empty, -1, 1);
        trigger(int.MinValue, string.Empty, -1, 1);
    }

    public override void dispose()
    {
        base.dispose();
        Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        mainPlayer.getPlayerInfo().OnPlayerLevelChanged -= onPlayerLevelChanged;
        mainPlayer.getChapterPerArea().getQuestSys().OnQuestStart -= handleOnQuestStart;
    }
}
