// Stand-in for Unity IAP's Product, ProductMetadata and PurchaseEventArgs: no store exists, so a purchase
// record only ever comes from code that builds one itself (a test).
namespace UnityEngine.Purchasing
{
	public class ProductMetadata
	{
		public string isoCurrencyCode { get; private set; }

		public ProductMetadata(string isoCurrencyCode)
		{
			this.isoCurrencyCode = isoCurrencyCode;
		}
	}

	public class Product
	{
		public ProductMetadata metadata { get; private set; }
		public string transactionID { get; private set; }

		public Product(ProductMetadata metadata, string transactionID)
		{
			this.metadata = metadata;
			this.transactionID = transactionID;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		public PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}
}
