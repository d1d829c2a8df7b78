using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace PelriTor.IAP
{
	/// <summary>
	/// The in-app purchase front: its products are the billing shop's rows, and no store takes
	/// payments, so every BuyProduct fails unpaid. Only completePurchase, which a test calls in the
	/// store's place, reports a paid purchase.
	/// </summary>
	public class vg_IAPManagers
	{
		public class IAPProduct
		{
			public string productID;
			public float price;

			public IAPProduct(string productID, float price)
			{
				this.productID = productID;
				this.price = price;
			}
		}

		[Serializable]
		public class InitializeFailEvent : UnityEvent<string> { }
		[Serializable]
		public class PurchaseEvent : UnityEvent<IAPProduct> { }
		[Serializable]
		public class PurchaseFailEvent : UnityEvent<IAPProduct, string> { }

		public const string PURCHASE_UNPAID = "unpaid";

		private static vg_IAPManagers _instance;

		public static vg_IAPManagers Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new vg_IAPManagers();
				}
				return _instance;
			}
		}

		public UnityEvent onInitializeSuccess = new UnityEvent();
		public InitializeFailEvent onInitializeFail = new InitializeFailEvent();
		public PurchaseEvent onPurchaseSuccess = new PurchaseEvent();
		public PurchaseFailEvent onPurchaseFail = new PurchaseFailEvent();

		private List<IAPProduct> _products;
		private PurchaseEventArgs _lastPurchaseEventArgs;

		public void Init()
		{
			if (_products == null)
			{
				_products = new List<IAPProduct>();
				foreach (BillingShopModel data in BillingShopModel.getAllExcelRows())
				{
					_products.Add(new IAPProduct(data.Name, Convert.ToSingle(data.USD, CultureInfo.InvariantCulture)));
				}
			}
			onInitializeSuccess.Invoke();
		}

		public IAPProduct getProductByID(string productID)
		{
			if (_products == null)
			{
				return null;
			}
			return _products.Find(product => product.productID == productID);
		}

		public void BuyProduct(string productID)
		{
			onPurchaseFail.Invoke(getProductByID(productID), PURCHASE_UNPAID);
		}

		/// <summary>
		/// The store's report of a paid purchase, with the store's record of it.
		/// </summary>
		public void completePurchase(IAPProduct product, Product storeProduct)
		{
			_lastPurchaseEventArgs = new PurchaseEventArgs(storeProduct);
			onPurchaseSuccess.Invoke(product);
		}

		public PurchaseEventArgs getLastPurchaseEventArgs()
		{
			return _lastPurchaseEventArgs;
		}
	}
}
