/*
 * Sends the player back after an invalid battle map. It clears the pending battle map request,
 * queues the big map cell to open at, and loads home and then the big map. When that transition
 * completes, a red error message is shown.
 */
using System;

public class InvalidBattleMapHandler {

	private SceneManager sm;

	public InvalidBattleMapHandler(SceneManager sceneManager) {
		sm = sceneManager;
        if(sceneManager.isAttack()) {
            Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys().setMovementToWaitAtDest();
        }
		SingletonMono<BattleMap>.Instance.getBattleMapRefresh().clearRequest();
		Point dest = SingletonMono<BigMap>.Instance.getNodeCellToGoTo();
		SingletonMono<BigMap>.Instance.gotoCellWhenBigMapOpens(dest);
		sm.loadHomeThenBigMapScene();
		sm.OnTransitionComplete += handleOnTransitionComplete;
	}

	private void handleOnTransitionComplete(object sender, EventArgs e) {
		string messageError = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_INVALID_BATTLEMAP_RECEIVED);
		SingletonMono<BothGUIManager>.Instance.showMessage(messageError, UnityEngine.Color.red);
		// Unsubscribing means the message appears for this one transition only.
		sm.OnTransitionComplete -= handleOnTransitionComplete;
	}

}
