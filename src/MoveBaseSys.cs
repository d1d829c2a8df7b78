/*
 * Handles the main player's base relocation on the big map. A selection node with the fixed ID
 * "-1000" marks the chosen cell. tryToMove checks ActionConstraints and then shows one of two
 * dialogs: a pay-gems dialog if the cooldown is unfinished, or a move confirmation. Accepting
 * cancels moves involving the player, sends a one-donkey move to the selection node, replaces that
 * node with a flag node "-1001" on the same cell, and restarts the cooldown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MoveBaseSys : UnitsSys {

	/// <summary>
	/// Absolute time in seconds at which the cooldown ends; set to 0 after paying gems or when the
	/// base move is being cancelled away from base.
	/// </summary>
	int coldDownCompleteTime;

    /// <summary>
    /// True when isThereAnyNeighbourNodeAt for the player's current cell returned false on the last
    /// selection.
    /// </summary>
    bool validCellToMove = false;

	public MoveBaseSys(int coldDownTime): base (TID.TID_BIG_MAP_MOVABLE_BASE){
		this.coldDownCompleteTime = coldDownTime;
	}

    public MoveBaseSys() : base(TID.TID_BIG_MAP_MOVABLE_BASE) {
        this.coldDownCompleteTime = 0;
    }

    public BigMapGraphNode createMoveBaseSelectionNode(Vector2 worldPos) {
        Point cell = worldPos.worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE);
        validCellToMove = !cell.isThereAnyNeighbourNodeAt(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell());
		// Removing the old node first keeps at most one "-1000" selection node on the graph.
		removeMoveBaseNode();
		BigMapNodeInfo nodeInfo = createNodeInfo((-1000).ToString(),TID.TID_BIG_MAP_NODE_MOVE_BASE,cell);
		BigMapGraphNode newNode = SingletonMono<BigMap>.Instance.createAndAddBigMapNode(nodeInfo);
		newNode.setSelected(true);
		return newNode;
	}

	BigMapGraphNode createNodeFlag(Point destCell) {
		BigMapNodeInfo nodeInfo = createNodeInfo((-1001).ToString(),TID.TID_BIG_MAP_NODE_FLAG,destCell);
		BigMapGraphNode newNode = SingletonMono<BigMap>.Instance.createAndAddBigMapNode(nodeInfo);
		return newNode;
	}

    public void removeMoveBaseNode() {
        BigMapNodeInfo oldNodeInfo = SingletonMono<BigMap>.Instance.getGraph().getNodeInfo((-1000).ToString());
        if (oldNodeInfo != null) {
            SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(oldNodeInfo.ID);
        }
    }

	/// <summary>
	/// Removes whatever node occupies the cell, flag or not.
	/// </summary>
	public void removeAnyFlagNode(Point cell) {
		BigMapNodeInfo oldNodeInfo = SingletonMono<BigMap>.Instance.getGraph().getNodeInfo(cell);
		if(oldNodeInfo != null){
			SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(oldNodeInfo.ID);
		}
	}

	/// <summary>
	/// The gem price is derived from the remaining cooldown seconds, so it drops as time passes.
	/// </summary>
	public int gemsForColdDownSec() {
		return GlobalsModel.getGemsForTime(getRemainingColdDownSec());
	}

	public float getRemainingColdDownSec() {
		return SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(coldDownCompleteTime);
	}

	void payGemsForMove() {

        // Only a successful spend notifies the server, clears the cooldown and re-runs tryToMove.
        if (SingletonMono<GUIManager>.Instance.spendGems(gemsForColdDownSec())){
            Warlanders.Networking.Client.sendCmd(Warlanders.Networking.CMD.FinishNowMoveBaseColdDownTime);
            coldDownCompleteTime = 0;
            tryToMove();
        }
	}

	public void tryToMove() {
        
		Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        BigMapNodeInfo nodeInfo = SingletonMono<BigMap>.Instance.getGraph().getNodeInfo((-1000).ToString());
        bool canCreateMove = ActionConstraints.checkCanSendMoveBaseInfo(nodeInfo,this,mainPlayer.getScoutSys(),mainPlayer.getAttackSys(),mainPlayer.getSupportSys());
		if(canCreateMove) {
            
            bool completedColdDown = SingletonMono<GlobalTimePlanner>.Instance.isComplete(coldDownCompleteTime);
            if(!completedColdDown){
            	// TEXT_BIG_MAP_BASE_MOVE_CONFIRMATION_COLDDOWN_NOT_FINISH
				GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
				info.headerText = TID.TID_TEXT_BIG_MAP_BASE_MOVE_CONFIRMATION_COLDDOWN_NOT_FINISH_HEADER;
				info.mainText = TID.TID_TEXT_BIG_MAP_BASE_MOVE_CONFIRMATION_COLDDOWN_NOT_FINISH;
				info.mainTextParameters.Add(new KeyValuePair<string, string>("<count>",gemsForColdDownSec().ToString()));
                // Passing the method rather than a value lets the open dialog recompute the price
                // text and button amount.
                info.methodUpdateText = gemsForColdDownSec;
                info.acceptMethod = payGemsForMove;
                info.updateText = true;
                info.buttonAmountMethod = gemsForColdDownSec;
				SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
			}else{
                Point to = nodeInfo.cell;
                // The quest-cancel wording is chosen when needToCancelQuest reports that moving
                // from the current cell to the target cell cancels a quest.
                bool cancelQuest = mainPlayer.getChapterPerArea().needToCancelQuest(mainPlayer.getPlayerInfo().getMapCell(), to);

                TID text;
                if (cancelQuest)
                {
                    text = TID.TID_TEXT_BIG_MAP_COMFIRMATION_BASE_MOVE_QUEST_CANCEL;
                }
                else
                {
                    text = TID.TID_TEXT_BIG_MAP_COMFIRMATION_BASE_MOVE;
                }

                GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
                info.oneButton = false;
                info.headerText = TID.TID_TEXT_BIG_MAP_COMFIRMATION_BASE_MOVE_HEADER;
                info.mainText = text;
                info.mainTextParameters.Add(new KeyValuePair<string, string>("<x>", to.x.ToString()));
                info.mainTextParameters.Add(new KeyValuePair<string, string>("<y>", to.y.ToString()));
				info.acceptMethod = onAcceptCreateMove;
				info.cancelMethod = onConfirmationCancel;
				SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
			}
        }
    }

    void onAcceptCreateMove() {

        // The selection node is fetched again because it may be gone by the time the dialog is
        // accepted; in that case the cell-occupied message is shown.
        BigMapNodeInfo nodeInfo = SingletonMono<BigMap>.Instance.getGraph().getNodeInfo((-1000).ToString());

        if(nodeInfo == null){
            string text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_CELL_OCCUPIED); 
			SingletonMono<BothGUIManager>.Instance.showMessage(text,Color.red);
			return;
        }

        Point to = nodeInfo.cell;
        Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        String playerId = mainPlayer.getPlayerInfo().getPlayerID();
		MoveController movesController = SingletonMono<BigMap>.Instance.getMoveController();
		// The player's ID is passed as both nodes, cancelling every move that involves the player
		// before the base move is sent.
		movesController.cancelMovesThatInvolveNodes(playerId,playerId);
        UnitProfiles units = new UnitProfiles();
        units.addUnits(TID.TID_DONKEY,1,1);
        MovableItem movableItem = sendUnitsToDest(nodeInfo.ID,units,null,BigMapMoveInfo.Action.Destroy);

        if(movableItem != null){
	        SingletonMono<TouchController>.Instance.getTouchOnBigMap().selectMoveNow(movableItem);
	        TouchCameraInertiaTest cam = Camera.main.GetComponent<TouchCameraInertiaTest>();
			cam.setFollow(movableItem.transform,0.2f);
		}
		
		// The selection node must be removed before the flag is placed on the same cell. The
		// cooldown ends at now plus BIG_MAP_MOVE_BASE_COLDDOWN_SEC.
		removeMoveBaseNode();
		createNodeFlag(to);
		coldDownCompleteTime = SingletonMono<GlobalTimePlanner>.Instance.nowSecAsInt() + BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_BASE_COLDDOWN_SEC",1).NumberValue;
    }

	void onConfirmationCancel() {

	}

	BigMapNodeInfo createNodeMoveBaseInfo(Point destCell){
		return new BigMapNodeInfo{ID=(-1000).ToString(),model = BaseModel<BigMapNodeModel>.getByTID(TID.TID_BIG_MAP_NODE_MOVE_BASE,1), cell = destCell,playerName = "("+destCell.x+" , "+destCell.y+")"};
	}

	BigMapNodeInfo createNodeInfo(String ID, TID TID, Point destCell){
		BigMapNodeInfo nodeInfo = new BigMapNodeInfo();
		nodeInfo.ID = ID;
		nodeInfo.model = BaseModel<BigMapNodeModel>.getByTID(TID,1);
		nodeInfo.cell = destCell;
		
		nodeInfo.playerName = nodeInfo.model.Name;
		if(nodeInfo.model.UsePlayerName){
			nodeInfo.playerName = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName();
		}
		
		return nodeInfo;
	}

    protected override bool cancelMove()
    {
        // A successful cancel also clears whatever node sits at the destination, such as the flag.
        bool canceled = base.cancelMove();
		if(canceled){
			removeAnyFlagNode(moveInfo.dest);
		}
		return canceled;
    }

	/// <summary>
	/// Only a pending base move with this moveId, made while away from base, resets the cooldown
	/// and shows the cell-occupied message.
	/// </summary>
	public void moveIsBeingToCancel(int moveId) {
		if(!isAtMyBase()){
			if(moveInfo.moveID == moveId){
				coldDownCompleteTime = 0;
				string text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BIG_MAP_CELL_OCCUPIED); 
				SingletonMono<BothGUIManager>.Instance.showMessage(text,Color.red);
			}
		}
	}

	public bool isNodeMovingBase(BigMapNodeInfo nodeInfoOther) {
		String otherNodeId = nodeInfoOther.ID;
		// Collects moves involving the other node, with "-1" as the second ID; a single base move
		// among them marks that node as moving.
		IList<MovableItem> movesWithOtherBaseInvolved = SingletonMono<BigMap>.Instance.getMoveController().getMovesThatInvolve(otherNodeId,"-1");
		int i=movesWithOtherBaseInvolved.Count;
		while(i-->0){
			if(movesWithOtherBaseInvolved[i].getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_BASE){
				return true;
			}
		}
		return false;
	}

    public bool isAValidCellToMove() {
        return validCellToMove;
    }
}
