/*
 * Adds XP to a player and levels up at most once per call.
 */
using UnityEngine;

public class PlayerXP
{
    Player player;

    public PlayerXP(Player p)
    {
        this.player = p;
    }

    public void incXP(int xp)
    {
        Player.PlayerInfo pi = player.getPlayerInfo();

        int level = pi.getPlayerLevel();

        int curXp = pi.getPlayerXP();
        int newXP = curXp + xp;

        int levelXp = BaseModel<PowerLevelExperienceModel>.FindByName(level.ToString(), 1).MaxExp;

        // Level 3 with MaxExp 100, holding 90 XP and gaining 30, ends at level 4 with 20 XP; any
        // larger excess stays as XP.
        if (newXP >= levelXp)
        {
            pi.setPlayerXP(newXP - levelXp);
            pi.setPlayerLevel(level + 1);

            // Goes through the main player's trigger system, which only a main Player has.
            Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().trigger(TriggerTypes.TT_ON_XP_LEVEL_UP, string.Empty, -1, pi.getPlayerLevel());
        }
        else
        {
            pi.setPlayerXP(newXP);
        }
    }
}
