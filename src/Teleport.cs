/*
 * Manages the main player's teleport trigger on the big map. It builds the trigger from the sector
 * rules of the player's current cell. It rebuilds and fires the trigger when a main-player base
 * move arrives in a sector with a different rule model. teleport sends the Teleport command; the
 * reply moves the player, reopens the map at the new cell and fires the trigger again. When the
 * map scene next loads, the current quest is cancelled. The active flag is published through
 * OnStateChanged.
 */
using UnityEngine;
using PelriTor.Framework.TriggerSys;

public class Teleport
{
    Player p;
    private bool active;
    Trigger trigger;
    public delegate void StateChanged(bool active);
    public event StateChanged OnStateChanged;

    public Teleport(Player p)
    {
        this.active = false;
        // This subscription is removed in dispose.
        SingletonMono<BigMap>.Instance.getMoveController().OnMoveAdded += this.handleOnMoveAdded;
        checkAndRegisterTeleportTrigger(p);
    }

    private void handleOnMoveAdded(MovableItem move)
    {
        // Only moves of the main player's base are tracked, and only when the origin and
        // destination sector rule models differ by reference.
        if (move.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_BASE && move.moveInfo.isMainPlayer())
        {
            Point originSector = move.moveInfo.origin;
            BigMapSectorRulesModel originSectorModel = BigMapSectorRulesModel.getSectorRuleModel(originSector);
            Point destSector = move.moveInfo.dest;
            BigMapSectorRulesModel destSectorModel = BigMapSectorRulesModel.getSectorRuleModel(destSector);
            if(originSectorModel != destSectorModel)
            {
                // The arrival handler removes itself, so it runs once for each move.
                move.OnBigMapMoveArrivedAtDest += handleOnBigMapMoveArrivedAtDest;
            }
        }
    }

    private void handleOnBigMapMoveArrivedAtDest(MovableItem move)
    {
        // Removes the handler from OnBigMapMoveArrivedAtDest, where handleOnMoveAdded added it.
        move.OnBigMapMoveArrivedAtDest -= handleOnBigMapMoveArrivedAtDest;
        // Reads the main player again because its cell has changed.
        Player p = Singleton<DataPersistent>.Instance.getMainPlayer();
        checkAndRegisterTeleportTrigger(p);
        triggerTeleport();
    }

    public void setActive(bool active)
    {
        this.active = active;
        if (OnStateChanged != null)
        {
            OnStateChanged(this.active);
        }
    }

    public bool isActive()
    {
        return this.active;
    }

    public void teleport()
    {
        // Subscribes before the command is sent, so the scene load that follows the reply is
        // caught. The handler then unsubscribes itself.
        SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded += onBigMapSceneWasLoaded;
        Warlanders.Networking.Client.sendCmd(Warlanders.Networking.CMD.Teleport, onCmdComplete);
    }

    private void onCmdComplete(Warlanders.Networking.ClientAction clientAction)
    {
        Point pointToSetSectorIn = new Point();
        // If the reply gives no cell, the position stays unchanged, but the chapter checks still
        // run.
        if(BigMapExtensions.getCellFromRequest(ref pointToSetSectorIn, clientAction))
        {
            setupNewPosition(pointToSetSectorIn);
        }

        ChapterPerArea chapterPerArea = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea();
        //if we moved out and were doing an quest previously - stop.
        chapterPerArea.checkIfDoingChapterQuest();
        chapterPerArea.sendCmd();
    }

    private void setupNewPosition(Point p)
    {
        Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        mainPlayer.getPlayerInfo().setMapCell(p);
        BigMapExtensions.openBigMapAtCell(p);
        checkAndRegisterTeleportTrigger(mainPlayer);
        triggerTeleport();
    }

    private void onBigMapSceneWasLoaded()
    {
        ChapterPerArea chapterPerArea = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea();
        QuestSys myQuestSys = chapterPerArea.getQuestSys();
        if (myQuestSys.isDoingAQuest() || myQuestSys.isThereAnyQuestToClaim())
        {
            myQuestSys.cancelCurQuest();
        }
        chapterPerArea.checkIfDoingChapterQuest();
        SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded -= this.onBigMapSceneWasLoaded;
    }

    private void checkAndRegisterTeleportTrigger(Player p)
    {
        GarnoVikTriggerSys triggerSys = p.getTriggerSys();
        // The previous trigger is removed first, so this instance has at most one registered
        // trigger. A sector with an empty Action gets no new trigger, which leaves none
        // registered.
        if(this.trigger != null)
        {
            triggerSys.removeTrigger(this.trigger);
        }
        int playerLevel = p.getPlayerInfo().getPlayerLevel();
        Point cell = p.getPlayerInfo().getMapCell();
        BigMapSectorRulesModel sectorRuleModel = BigMapSectorRulesModel.getSectorRuleModel(cell);
        if (!string.IsNullOrEmpty(sectorRuleModel.Action))
        {
            TriggerCondition cond = new TriggerCondition(sectorRuleModel.FireTeleportMinPlayerLevel, sectorRuleModel.Action, string.Empty, -1, -1, playerLevel);
            this.trigger = new PelriTor.Framework.TriggerSys.Trigger(Connector.AND, new TeleportToNextAreaTR(), cond, true);
            triggerSys.addTrigger(this.trigger);
        }
    }

    private void triggerTeleport()
    {
        // Marks the teleport inactive before firing, so listeners see the inactive state before
        // the trigger system runs.
        setActive(false);
        Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().trigger(1073741824, string.Empty);
    }

    public void dispose()
    {
        SingletonMono<BigMap>.Instance.getMoveController().OnMoveAdded -= this.handleOnMoveAdded;

        // Drops every OnStateChanged listener.
        if (OnStateChanged != null)
        {
             OnStateChanged = null;
        }
    }
}
