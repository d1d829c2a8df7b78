/*
 * Bridges the IAP manager's purchase events to the GUIShop on the same object. init hooks the
 * success and fail events, each handler reports the result to purchaseFinish, and OnDestroy
 * unhooks them.
 */
using UnityEngine;

namespace PelriTor.IAP
{
	/// <summary>
	/// Sits on the shop dialog and passes the outcome of each purchase to it.
	/// </summary>
	public class IAPHandler : MonoBehaviour
	{
		private GUIShop _shop;

		public void init()
		{
			_shop = GetComponent<GUIShop>();
			// Removing first keeps a repeated init from registering the handlers twice, which
			// would report every purchase to the shop twice.
			removeListeners();
			vg_IAPManagers.Instance.onPurchaseSuccess.AddListener(onPurchaseSuccess);
			vg_IAPManagers.Instance.onPurchaseFail.AddListener(onPurchaseFail);
		}

		private void onPurchaseSuccess(vg_IAPManagers.IAPProduct product)
		{
			_shop.purchaseFinish(true, product);
		}

		private void onPurchaseFail(vg_IAPManagers.IAPProduct product, string reason)
		{
			// product may be null here; the log then names an unknown product, but purchaseFinish
			// still receives the null.
			Debug.Log("Purchase failed: " + (product != null ? product.productID : "unknown product") + " (" + reason + ")");
			_shop.purchaseFinish(false, product);
		}

		private void removeListeners()
		{
			vg_IAPManagers.Instance.onPurchaseSuccess.RemoveListener(onPurchaseSuccess);
			vg_IAPManagers.Instance.onPurchaseFail.RemoveListener(onPurchaseFail);
		}

		private void OnDestroy()
		{
			// Unhooking stops the singleton's events from calling into this component after it is
			// destroyed.
			removeListeners();
		}
	}
}
