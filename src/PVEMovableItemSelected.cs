/*
 * Backs the panel shown for a selected moving item and runs its buttons: enter battle, scout,
 * recall, cancel, finish now, boost and remove shield. The constructor hands itself to the panel,
 * then hides the buttons or shows the item's info depending on whether the item is selected. The
 * pressed flag turns enter battle, scout and recall into one-shot actions for this instance;
 * cancel, finish now and boost do not check it. BoostHandler asks for confirmation and, once
 * accepted, spends gems and sends the boost command.
 */
using System;
using Warlanders.Networking;
using UnityEngine;

public class PVEMovableItemSelected {
    public const string PVEMovableItemSelectedGUI = "PVEMovableItemSelectedGUI";
    private MovableItem _item;
    private Boolean pressed;
    
    public PVEMovableItemSelected(MovableItem item) {
        this._item = item;
        this.pressed = false;
        
        GameObject obj = GameObject.Find(PVEMovableItemSelected.PVEMovableItemSelectedGUI);
        if (obj != null) {
            PVEMovableItemSelectedGUI script = obj.GetComponent<PVEMovableItemSelectedGUI>();
            script.init(this);
            if (!item.isSelected()) {
                script.hideButtons();
            }else {
                script.showInfo(item);
            }
        }
    }
    
    public void onInfoHandler() {
        Debug.Log("onInfoHandler");
    }

    /// <summary>
    /// Clears the shield locally, tells the server to remove it, then emits a node update with the
    /// player ID, map cell coordinates as strings and a zero shield value.
    /// </summary>
    public void removeShield() {
        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setShieldCT(0);

        Client.sendCmd(CMD.RemoveShield);
        
        Point pt = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
        // Starts from an empty JSON object; the nested "m" and "n" entries are filled by indexing
        // into it.
        SimpleJSON.JSONNode obj = SimpleJSON.JSONNode.Parse("{}", false).AsObject;
        obj["i"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        obj["m"]["x"] = pt.x.ToString();
        obj["m"]["y"] = pt.y.ToString();
        obj["n"]["sct"].AsDouble = 0;
        Client.emitCmd(CMD.NodeUpdate, obj.ToString());
    }
    
    
    public void onEnterBattleHandler() {
        // A repeated press after a successful entry is ignored.
        if (pressed) {
            return;
        }
        // The target node is found from the move's destination node ID; the handler stops quietly
        // if the node no longer exists or the constraints fail.
        BigMapGraphNode node = SingletonMono<BigMap>.Instance.getGraph().getNode(this._item.getMoveInfo().nodeDestinationID);
        if (node == null) {
            return;
        }
        BigMapNodeInfo info = node.getBigMapNodeInfo();
        AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
        SupportSys supportSys = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys();
        if (!ActionConstraints.checkOnEnterBattleConstraints(info, attackSys, supportSys)) {
            return;
        }

        // The attack movement is put on standby before the battle scene is loaded.
        attackSys.setMovementToStandBy();

        SingletonMono<BigMap>.Instance.setLastVisitedNodeInfo(info);
        
        string nodeDest = info.ID;
        SingletonMono<SceneManager>.Instance.loadScene(new BattleMapScene(nodeDest, EScene.Attack));
        
        // The selection is cleared using the attack system's move ID, and pressed is set last, so
        // a failed earlier check leaves the button usable.
        SingletonMono<TouchController>.Instance.getTouchOnBigMap().removeMoveSelection(attackSys.getMoveInfo().moveID);
        this.pressed = true; // o nos regresan y no podemos atacar
    }

    public void onEnterScoutHandler() {
        if (pressed) {
            return;
        }
        // This handler looks up the node from the move's dest value, unlike onEnterBattleHandler,
        // which uses the destination node ID.
        BigMapGraphNode node = SingletonMono<BigMap>.Instance.getGraph().getNode(this._item.getMoveInfo().dest);
        if (node == null) {
            return;
        }
        BigMapNodeInfo info = node.getBigMapNodeInfo();
        
        ScoutSys scoutSys = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutSys();
        if (!ActionConstraints.checkOnEnterScoutConstraints(info, scoutSys)) {
            return;
        }

        SingletonMono<BigMap>.Instance.setLastVisitedNodeInfo(info);

        BigMapNodeModel npcInfo = info.model;
        IScene a = null;
        // PVE and PVP targets both open the battle map in Scout mode, and a quest-guy target opens
        // its own scene.
        if (npcInfo.isPVE()) {
            a = new BattleMapScene(info.ID, EScene.Scout);
        } else if (npcInfo.isPVP()) {
            a = new BattleMapScene(info.ID, EScene.Scout);
        } else if (npcInfo.isQuestGuy()) {
            a = new QuestGuyScene(info.ID);
        }
        
        // The server is told about the scout and pressed is set before the scene load starts.
        Client.sendCmd(CMD.StartScout, info.ID);
        this.pressed = true;
        SingletonMono<SceneManager>.Instance.loadScene(a);
        SingletonMono<TouchController>.Instance.getTouchOnBigMap().removeMoveSelection(scoutSys.getMoveInfo().moveID);
    }
    
    public void onCallBackHandler() {
        if (pressed) {
            return;
        }
        UnitsSys unitSys = Singleton<DataPersistent>.Instance.getMainPlayer().getUnitSys(_item.moveInfo.moveTID);
        MovableItem newMove = null;
        // newMove is filled through ref by the unit system; only a successful recall makes the
        // camera follow the returning move and locks the button, so a failed recall can be tried
        // again.
        bool sendBack = unitSys.sendUnitMoveToMyBase(ref newMove, BigMapMoveInfo.Action.ReadyToSend, BigMapMoveInfo.Action.MoveRecall);
        if (sendBack) {
            Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(newMove.transform, 0.2f);
            this.pressed = true;
        }
    }

    public void onCancelHandler() {
        // Cancel and finish-now act on the unit system chosen by the move's TID, not on the item
        // directly.
        UnitsSys unitSys = Singleton<DataPersistent>.Instance.getMainPlayer().getUnitSys(_item.moveInfo.moveTID);
        unitSys.doCancel();
    }

    public void onFinishNowHandler() {
        UnitsSys unitSys = Singleton<DataPersistent>.Instance.getMainPlayer().getUnitSys(_item.moveInfo.moveTID);
        unitSys.doFinishNow();
    }

    public void onBoostHandler() {
        // The handler object exists only to show the confirmation dialog and react to its buttons.
        new PVEMovableItemSelected.BoostHandler(_item.getMoveInfo());
    }
    
    public MovableItem getItem() {
        return _item;
    }

    internal class BoostHandler {
        private BigMapMoveInfo moveInfo;
        private int cost;

        public BoostHandler(BigMapMoveInfo moveInfo) {
            this.moveInfo = moveInfo;

            GUIConfirmationDialogInfo message = new GUIConfirmationDialogInfo();
            message.oneButton = true;
            message.headerText = TID.TID_MARCH_BOOST_CONF_DIALOG_TITLE;
            message.mainText = TID.TID_MARCH_BOOST_CONF_DIALOG_TEXT;
            message.mainTextParameters.Add(new System.Collections.Generic.KeyValuePair<string, string>("<current>", cost.ToString()));
            message.acceptMethod = this.onAcceptHandler;
            // The dialog gets the gem amount by calling getBigmapmoveinfocost, which prices the
            // move through BigMapExtensions.
            message.buttonAmountMethod = this.getBigmapmoveinfocost;

            SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(message);
        }

        public int getBigmapmoveinfocost() {
            return BigMapExtensions.getBigMapMoveInfoCost(moveInfo);
        }

        private void onAcceptHandler() {

            // The boost is applied only if spendGems succeeds: it is flagged for the next frame,
            // applied to the position group when there is one, shown as a message and sent to the
            // server with the move ID.
            bool result = SingletonMono<GUIManager>.Instance.spendGems(cost);
            if (result) {
                moveInfo.applyBoostNextFrame = true;
                if (moveInfo.posGroup != null) {
                    moveInfo.posGroup.applyBoost();
                }

                SingletonMono<BothGUIManager>.Instance.showMessage(TextModel.findByNameAndReplaceLbs(TID.TID_MARCH_BOOSTED), Color.white);

                Client.sendCmd(CMD.BoostMove, moveInfo.moveID.ToString());
            }
        }

        private int onUpdateHandler() {
            return cost;
        }
    }
}
