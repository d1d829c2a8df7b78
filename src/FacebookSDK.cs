using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.Purchasing;

/// <summary>
/// The game's link to Facebook's app events.
/// </summary>
public class FacebookSDK : SingletonMono<FacebookSDK>
{
	public void FBEventPurchase(float price, string currency, Product product)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["fb_currency"] = currency;
		parameters["fb_order_id"] = product.transactionID;
		FB.LogAppEvent("fb_mobile_purchase", price, parameters);
	}
}
