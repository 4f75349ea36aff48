// Stand-in for Unity IAP (UnityEngine.Purchasing), the platform store's billing: it sets up with the product ids it is given and answers every purchase unpaid.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }

	public enum PurchaseFailureReason { PaymentDeclined }

	public class Product
	{
		public string id;
	}

	public interface IStoreController
	{
		Product[] products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance() => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new Product { id = id });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>The store answers on a later frame with a controller over the builder's products.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store { listener = listener, products = builder.products.ToArray() };
			Engine.NextFrame(() => listener.OnInitialized(store));
		}

		class Store : IStoreController
		{
			internal IStoreListener listener;
			public Product[] products { get; internal set; }

			// No payment is ever taken here: every purchase fails on a later frame.
			public void InitiatePurchase(string productId)
			{
				Product product = System.Array.Find(products, p => p.id == productId);
				Engine.NextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
			}
		}
	}
}
