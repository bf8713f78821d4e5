// Stand-in of the billing service (UnityEngine.Purchasing): it lists the products it is given and
// answers every purchase unpaid (OnPurchaseFailed). Only a test's own call may set it otherwise,
// through UnityPurchasing.TestReceipt. Callbacks run at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IPurchasingModule { }

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RegisterPurchaseDeferredListener(Action<Product> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public static class GooglePlay { public const string Name = "GooglePlay"; }

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }

	/// <summary>Store-specific ids of a product, by store name.</summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		private readonly Dictionary<string, string> m_ids = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores)
				m_ids[store] = id;
		}

		internal string For(string store) { return m_ids.TryGetValue(store, out string id) ? id : null; }

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_ids.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			// The platform reported is Android, so the store is Google Play.
			products.Add(new ProductDefinition(id, storeIDs?.For(GooglePlay.Name) ?? id, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}

		public string id { get; }
		public string storeSpecificId { get; }
		public ProductType type { get; }
	}

	/// <summary>No store answered with prices: the title is the id, the price 0 and no currency.</summary>
	public class ProductMetadata
	{
		public ProductMetadata(string title)
		{
			localizedTitle = title;
		}

		public string localizedTitle { get; }
		public string localizedPriceString { get { return string.Empty; } }
		public decimal localizedPrice { get { return 0m; } }
		public string isoCurrencyCode { get { return string.Empty; } }
	}

	public class Product
	{
		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			metadata = new ProductMetadata(definition.id);
		}

		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] all) { this.all = all; }

		public Product[] all { get; }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }

		public Product purchasedProduct { get; }
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Null: every purchase fails unpaid. Only a test sets it, to the receipt that a paid
		/// purchase then hands to ProcessPurchase.
		/// </summary>
		public static string TestReceipt;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var controller = new Controller(listener, builder.products.Select(d => new Product(d)).ToArray());
			listener.OnInitialized(controller, controller);
		}

		private sealed class Controller : IStoreController, IExtensionProvider, IAppleExtensions
		{
			private readonly IStoreListener m_listener;

			public Controller(IStoreListener listener, Product[] all)
			{
				m_listener = listener;
				products = new ProductCollection(all);
			}

			public ProductCollection products { get; }

			public void InitiatePurchase(Product product)
			{
				if (TestReceipt == null)
				{
					m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.receipt = TestReceipt;
				m_listener.ProcessPurchase(new PurchaseEventArgs(product));
			}

			public void ConfirmPendingPurchase(Product product) { }

			public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

			public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
		}
	}
}
