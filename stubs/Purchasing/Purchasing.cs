// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service that cannot be reached here.
// A plain stand-in that answers unpaid: it initialises with the configured products and every purchase is declined,
// unless a test's own call has set the store to pay; then the listener gets a Google Play style receipt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined, ProductUnavailable, Unknown }
	public enum PurchaseProcessingResult { Complete, Pending }

	public interface IPurchasingModule { }
	public interface IStoreExtension { }
	public interface IStoreConfiguration { }

	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey(string key);
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder : IGooglePlayConfiguration
	{
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

		public T Configure<T>() where T : IStoreConfiguration => (T)(object)this;

		public void SetPublicKey(string key) { }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id } });
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id;
		public string storeSpecificId;
	}

	public class ProductMetadata
	{
		public string localizedPriceString;
		public string isoCurrencyCode = "USD";
		public decimal localizedPrice;
	}

	public class Product
	{
		public ProductDefinition definition;
		/// <summary>
		/// The price strings stay unset here, whereas Unity IAP fills the metadata from the store.
		/// </summary>
		public ProductMetadata metadata = new ProductMetadata();
		public bool availableToPurchase = true;
		public string receipt;
		public string transactionID;
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] all) { this.all = all; }

		public Product[] all { get; }

		public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public static class UnityPurchasing
	{
		static bool pays;
		static int transactions;

		static UnityPurchasing()
		{
			Engine.Resetting += () => pays = false;
		}

		// Only a test sets the store to pay.
		public static void SetStorePays(bool value) => pays = value;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store { listener = listener, products = new ProductCollection(builder.products.ToArray()) };
			// Initialisation always succeeds one frame later with the configured products; Unity
			// IAP contacts the store and can call OnInitializeFailed instead.
			Engine.Later(() => listener.OnInitialized(store, store));
		}

		class Store : IStoreController, IExtensionProvider
		{
			internal IStoreListener listener;

			public ProductCollection products { get; internal set; }

			public T GetExtension<T>() where T : IStoreExtension => default(T);

			public void InitiatePurchase(Product product)
			{
				Engine.Later(() =>
				{
					// Declines with PaymentDeclined unless SetStorePays(true) was called; a real
					// store charges through its own purchase flow.
					if (!pays)
					{
						listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
						return;
					}
					product.transactionID = "GPA." + ++transactions;
					string json = "{\"orderId\":\"" + product.transactionID + "\",\"productId\":\"" + product.definition.id + "\"}";
					string payload = "{\"json\":" + Quote(json) + ",\"signature\":\"unsigned\"}";
					product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":" + Quote(payload) + "}";
					// The PurchaseProcessingResult returned by the listener is ignored here; Unity
					// IAP keeps a Pending purchase open until it is confirmed.
					listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				});
			}

			static string Quote(string s) => System.Text.Json.JsonSerializer.Serialize(s);
		}
	}
}
