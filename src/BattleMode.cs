/*
 * Base for the battle modes. Its constructor resets unit production, clears big-map moves that do
 * not involve the main player, mutes move notifications, and creates the controller with endBattle
 * hooked to its post-end event. onGameClose undoes the hook, re-enables notifications and requests
 * all moves.
 */
using System.Collections.Generic;
using Warlanders;
using GarnoVik;
using UnityEngine;

public abstract class BattleMode
{

	protected BattleManager attackM;
	protected BattleController battleCtrl;
		
	/// <summary>
	/// This runs before any subclass constructor, so battleCtrl already exists when subclasses
	/// subscribe to it.
	/// </summary>
	public BattleMode(BattleManager attackM, int preBattleSec, int battleSec) {
		this.attackM = attackM;
		SingletonMono<UnitProductionManager>.Instance.reset();
		SingletonMono<BigMap>.Instance.getMoveController().clearMovesButInvolvesMainPlayer();
		Warlanders.Networking.Client.turnBigMapMovesNotificationsOn(false);
		BattleInfo battleInfo = new BattleInfo(3, preBattleSec, battleSec);
		IStarsBehaviour starsBeh = new PVEStarsBehaviour(battleInfo);
		this.battleCtrl = new BattleController(battleInfo, starsBeh);
		this.battleCtrl.OnPostEndBattle += endBattle;
	}
	
	public virtual void onGameClose()
	{
		this.battleCtrl.OnPostEndBattle -= endBattle;
		Warlanders.Networking.Client.turnBigMapMovesNotificationsOn(true);
		Warlanders.Networking.Client.emitCmd(Warlanders.Networking.CMD.AllMoves);
	}
	
	public virtual void update(float dt)
	{
		
	}
	
	public BattleController getBattleCntrl()
	{
		return this.battleCtrl;
	}
	
	/// <summary>
	/// Subclasses call this on buildings loaded: the map is initialized first, then the attack
	/// items are built from it and handed to the controller.
	/// </summary>
	protected void prepareForBattle()
	{
		attackM.getBattleMap().initTPS();
		PrepareForBattle prepareForBattle = new PrepareForBattle(attackM.getBattleMap());
		this.battleCtrl.setAttackItems(prepareForBattle.getAttackItems());
	}

	protected virtual void endBattle()
	{
		
	}

	/// <summary>
	/// Adds up the start counts of unit and squad items into a local total.
	/// </summary>
	protected void loadUnitInBattleCount() {
		int unitsLoad = 0;
		IList<AttackItem> items = attackM.getAttackItems().getItems();
		for(int k = 0; k<items.Count; k++){
			TID tid = items[k].getAttackItemTID();
			if(tid == TID.TID_ATTACK_ITEM_UNIT || tid == TID.TID_ATTACK_ITEM_SQUAD){
				unitsLoad += items[k].getStartCount();
			}
		}
	}

}
