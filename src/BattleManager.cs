/*
 * Chooses the battle mode from the scene manager's flags and takes that mode's controller. It
 * forwards each frame update to the controller. On close it lets the mode unsubscribe first, then
 * clears and disposes the controller.
 */
using UnityEngine;
using GarnoVik;

public class BattleManager
{
	
	private BattleController battleCtrl;
	private BattleMap battleMap;
	private BattleMode battleMode;

	public BattleManager(BattleMap battleMap)
	{
		this.battleMap = battleMap;
		initBattleMode();
	}

	public void initBattleMode()
	{
		bool isAttack = SingletonMono<SceneManager>.Instance.isAttack();
		bool isScout = SingletonMono<SceneManager>.Instance.isScout();
		bool isReplay = SingletonMono<SceneManager>.Instance.isReplay();

		// The flags are checked in sequence, and later matches overwrite earlier ones, so replay
		// beats scout, which beats attack. If no flag is set, battleMode stays null and the call
		// below throws.
		if (isAttack)
		{
			battleMode = new BattleAttackMode(this);
		}
		if (isScout)
		{
			battleMode = new BattleScoutMode(this);
		}
		if (isReplay)
		{
			battleMode = new BattleReplayMode(this);
		}

		this.battleCtrl = battleMode.getBattleCntrl();
	}

	#region IScene impl
	
	public BattleController getBattleController()
	{
		return battleCtrl;
	}
	
	public void update(float dt)
	{
		battleCtrl.update(dt);
	}

	public void onGameClose()
	{
		battleMode.onGameClose();
		this.battleCtrl.clear();
		this.battleCtrl.dispose();
	}

	#endregion

	public AttackItems getAttackItems(){
		
		return battleCtrl.getAttackItems();
	}

	public BattleMode getBattleMode(){
		
		return battleMode;
	}

	public BattleMap getBattleMap(){
		return battleMap;
	}

}
