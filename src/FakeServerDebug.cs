/*
 * Reports whether a player can be attacked: it returns false and logs the remaining time while
 * that player's shield completion time has not been reached. The logged name is the battle-map
 * player's, not the argument's.
 */
using SimpleJSON;
using UnityEngine;

public static class FakeServerDebug {
	
	public static bool canAttack(Player player) {
		
		bool canAttack = true;
		
		string name = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerName();
		if(!SingletonMono<GlobalTimePlanner>.Instance.isComplete(player.getPlayerInfo().getShieldCT())) {
			canAttack = false;
			Debug.Log("Cannot Attack player: " + name + ". Remaining ShieldTime: " + 
				SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(player.getPlayerInfo().getShieldCT()));
		}
		
		return canAttack;
	}
}
