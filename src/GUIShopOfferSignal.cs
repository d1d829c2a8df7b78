/*
 * Pulses a notification badge for the builder offer until the offer has been seen. After each
 * battle map load in the village or big map, it subscribes to the main player's level-ups and
 * rechecks; in other scenes it only stops the pulse. The object itself is shown and animated while
 * the offer should show and the local OFFERS_BUILDER_SEEN value is empty. In every other case it
 * is hidden and its animation removed.
 */
using Cocos2D;
using UnityEngine;
using UnityEngine.UI;

public class GUIShopOfferSignal : MonoBehaviour
{

	GameObject _offersNotification;
	public Transform _notificationBadge;

	public void Start()
	{
		this._offersNotification = this.gameObject;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += this.onBattleMapLoaded;
	}

	private void onBattleMapLoaded()
	{
		if (SingletonMono<SceneManager>.Instance.isVillage() || SingletonMono<SceneManager>.Instance.isBigMapScene())
		{
			// Removing and then adding keeps one level-up handler across repeated loads.
			Singleton<DataPersistent>.Instance.getMainPlayer().OnPlayerLevelUp -= this.onPlayerLevelUp;
			Singleton<DataPersistent>.Instance.getMainPlayer().OnPlayerLevelUp += this.onPlayerLevelUp;
			this.checkOffers();
		}
		else {
			finishAnim();
		}
	}

	public void checkOffers()
	{
		if (BillingShopModel.checkIfShowOffer("Builder", TID.TID_NONE) )
		{
			string seen = Singleton<SaveSys>.Instance.getString("OFFERS_BUILDER_SEEN", string.Empty, SaveSys.Mode.Local);
			if (string.IsNullOrEmpty(seen))
			{
				if (!this._offersNotification.activeSelf) {
					this.gameObject.SetActive(true);
				}
				// If no anim initialize them
				if (SingletonMono<CCActionManager>.Instance.NumberOfRunningActionsInTarget(this._notificationBadge.transform) <= 0) {
					initAnim();
				}
				return;
			}
			else
			{
				if (this._offersNotification.activeSelf)
				{
					this.gameObject.SetActive(false);
					if (SingletonMono<CCActionManager>.Instance.NumberOfRunningActionsInTarget(this._notificationBadge.transform) > 0) {
						finishAnim();
					}
				}
			}
		}
		// This is reached when the offer should not show, or after the seen case has already
		// hidden the object.
		if (this._offersNotification.activeSelf) {
			this.gameObject.SetActive(false);
			if (SingletonMono<CCActionManager>.Instance.NumberOfRunningActionsInTarget(this._notificationBadge.transform) > 0) {
				finishAnim();
			}
		}
	}

	private void onPlayerLevelUp(int level)
	{
		checkOffers();
	}

	private void initAnim()
	{
		// One cycle grows the badge to 1.5 times its size over 0.5 seconds and shrinks it back to
		// 1 over the next 0.5 seconds, repeating without end.
		float time = 0.5f;
		float scale = 1.5f;
		CCFiniteTimeAction scaleUp = new CCScaleTo(time, scale);
		CCFiniteTimeAction scaleDown = new CCScaleTo(time, 1);
			
		CCSequence middleSequence = new CCSequence(scaleUp, scaleDown);
		var sequence = new CCRepeatForever(middleSequence);
		SingletonMono<CCActionManager>.Instance.AddAction(sequence, this._notificationBadge.transform,false);
	}

	private void finishAnim()
	{
		SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(this._notificationBadge.transform);
	}

	public void onDestroy()
	{
		if (SingletonMono<SceneManager>.Instance != null)
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.onBattleMapLoaded;

		if (Singleton<DataPersistent>.Instance != null)
			Singleton<DataPersistent>.Instance.getMainPlayer().OnPlayerLevelUp -= this.onPlayerLevelUp;
	}
}
