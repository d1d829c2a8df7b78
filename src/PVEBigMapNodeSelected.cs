/*
 * Reacts to a map node being selected or deselected and runs the actions offered on the
 * selected-node panel. When the node is not selected, the constructor hides the selected, attack
 * and village panels that exist. When it is selected, it hides the attack panel and passes itself
 * to the selected-node panel. Every handler reads the stored node, which is only set when the node
 * was selected.
 */
using UnityEngine;

public class PVEBigMapNodeSelected {
    private const string PVEBigMapNodeSelectedGUI = "PVEBigMapNodeSelectedGUI";
    private const string PVEBigMapNodeAttackGUI = "PVEBigMapNodeAttackGUI";
    
    private const string PVEBigMapMyVillageNodeSelectedGUI = "PVEBigMapMyVillageNodeSelectedGUI";
    private BigMapGraphNode node;
    
    public PVEBigMapNodeSelected(BigMapGraphNode node) {
        // Each panel is looked up by name and skipped if it is not present in the scene.
        if (!node.isSelected()) {
            GameObject PVE_Node_Selected = GameObject.Find(PVEBigMapNodeSelected.PVEBigMapNodeSelectedGUI);
            if (PVE_Node_Selected != null) {
                PVEBigMapNodeSelectedGUI selectON = PVE_Node_Selected.GetComponent<PVEBigMapNodeSelectedGUI>();
                selectON.hideButtons();
            }
            
            PVE_Node_Selected = GameObject.Find(PVEBigMapNodeSelected.PVEBigMapNodeAttackGUI);
            if (PVE_Node_Selected != null) {
                PVEBigMapNodeAttackGUI attackGUI = PVE_Node_Selected.GetComponent<PVEBigMapNodeAttackGUI>();
                attackGUI.hide();
            }
            
            PVE_Node_Selected = GameObject.Find(PVEBigMapNodeSelected.PVEBigMapMyVillageNodeSelectedGUI);
            if (PVE_Node_Selected != null) {
                PVEBigMapMyVillageNodeSelectedGUI villageGUI = PVE_Node_Selected.GetComponent<PVEBigMapMyVillageNodeSelectedGUI>();
                villageGUI.hide();
            }            
            
            
        }else {
            this.node = node;
            
            GameObject PVE_Node_Selected = GameObject.Find(PVEBigMapNodeSelected.PVEBigMapNodeAttackGUI);
            if (PVE_Node_Selected != null) {
                PVEBigMapNodeAttackGUI attackGUI = PVE_Node_Selected.GetComponent<PVEBigMapNodeAttackGUI>();
                attackGUI.hide();
            }
            
            PVE_Node_Selected = GameObject.Find(PVEBigMapNodeSelected.PVEBigMapNodeSelectedGUI);
            if (PVE_Node_Selected != null) {
                PVEBigMapNodeSelectedGUI selectON = PVE_Node_Selected.GetComponent<PVEBigMapNodeSelectedGUI>();
                selectON.showInfo(this);
            }
        }
    }
    
    public void attackHandler() {
        AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
        SupportSys supportSys = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys();
        // Units are sent only when ActionConstraints allows it; the new move is then selected and
        // the camera follows it with the 0.2 setting.
        bool canSend = ActionConstraints.checkSendAttackMoveConstraints(this.node.getBigMapNodeInfo(), attackSys, supportSys);
        if (canSend) {
            MovableItem nitem = attackSys.sendUnitsTo(this.node.getNodeID());
            
            SingletonMono<TouchController>.Instance.getTouchOnBigMap().selectMoveNow(nitem);
            Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(nitem.transform, 0.2f);
        }
    }

    public void supportHandler() {
        SupportSys supportSys = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys();

        UnitProfiles profiles = new UnitProfiles();
        UnitProfiles.UnitP footman1 = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys().getUnitProfiles().getUnitPrototype(TID.TID_FOOTMAN, 1);
        // Support is sent only if the main player's attack system has at least one level-1 footman
        // prototype with a positive count; the pack itself is a fixed set of footman, archer and
        // tank entries.
        if (footman1 != null && footman1.count > 0) {
            profiles.addUnits(TID.TID_FOOTMAN, 1, 6);
            profiles.addUnits(TID.TID_ARCHER, 1, 6);
            profiles.addUnits(TID.TID_TANK, 1, 1);
            // Uses sendUnitsToAndRemoveThemFromSystem with the attack system, so the sent units
            // are taken from the player's own units.
            MovableItem nitem = supportSys.sendUnitsToAndRemoveThemFromSystem(this.node.getNodeID(),  profiles , Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys());
            SingletonMono<TouchController>.Instance.getTouchOnBigMap().selectMoveNow(nitem);
            Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(nitem.transform, 0.2f);
        }


    }

    public void scoutHandler() {

        BigMapNodeInfo info = this.node.getBigMapNodeInfo();
        // The node is recorded as last visited before any scene change.
        SingletonMono<BigMap>.Instance.setLastVisitedNodeInfo(info);

        BigMapNodeModel npcInfo = info.model;
        IScene a = null;
        // PVE and PVP nodes both open the battle map in Scout mode; quest-guy nodes open their own
        // scene.
        if (npcInfo.isPVE()) {
            a = new BattleMapScene(info.ID, EScene.Scout);
        } else if (npcInfo.isPVP()) {
            a = new BattleMapScene(info.ID, EScene.Scout);
        } else if (npcInfo.isQuestGuy()) {
            a = new QuestGuyScene(info.ID);
        }
        
        SingletonMono<SceneManager>.Instance.loadScene(a);
    }

    public void moveBaseHandler() {
        Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys().tryToMove();
    }

    public void donateTroopHandler() {
        GUIDialogContent dialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.DonateTroopDialog);
        // The dialog may not be available, in which case nothing happens; otherwise it is told
        // which player to request troops for before it opens.
        if (dialog != null) {
            dialog.GetComponent<GUIDonateTroopDialog>().setPlayerNameAndIdToRequest(this.node.getBigMapNodeInfo().playerName, this.node.getBigMapNodeInfo().ID);
            SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.DonateTroopDialog, null, null);
        }
    }
    
    public bool sendDonateTroop(UnitProfiles unitsToDonate) {
        SupportSys supportSys = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys();
        // The constraint result is returned whether or not units were sent, so callers can tell
        // whether the donation went out.
        bool canSend = ActionConstraints.checkSendSupportMoveConstraints(this.node.getBigMapNodeInfo(), supportSys);
        if (canSend) {
            MovableItem nitem = supportSys.sendUnitsToAndRemoveThemFromSystem(this.node.getNodeID(), unitsToDonate, Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys());
            SingletonMono<TouchController>.Instance.getTouchOnBigMap().selectMoveNow(nitem);
            Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(nitem.transform, 0.2f);

        }
        
        return canSend;
    }

    public BigMapGraphNode getNnode() {
        return this.node;
    }
}
