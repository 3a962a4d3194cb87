// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that lists the configured products, none owned,
// and fails every purchase (PurchasingUnavailable): the game stays unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider { T GetExtension<T>(); }
	public interface IAppleExtensions { void RegisterPurchaseDeferredListener(Action<Product> callback); }
	public interface IMicrosoftConfiguration { bool useMockBillingSystem { get; set; } }
	public interface IGooglePlayConfiguration { void SetPublicKey(string key); }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PurchasingUnavailable }
	public enum FakeStoreUIMode { StandardUser }
	public enum ProductType { NonConsumable }

	public class ProductDefinition
	{
		public string id { get; private set; }
		internal ProductDefinition(string id) { this.id = id; }
	}

	public class ProductMetadata
	{
		/// <summary>
		/// Every product gets the same fixed price, currency and amount, where Unity reports the
		/// store's localized values; its title is simply the product id.
		/// </summary>
		public string localizedPriceString { get { return "$1.99"; } }
		public string localizedTitle { get; private set; }
		public string localizedDescription { get; private set; }
		public string isoCurrencyCode { get { return "USD"; } }
		public decimal localizedPrice { get { return 1.99m; } }
		internal ProductMetadata(string id) { localizedTitle = id; localizedDescription = id + " (test store)"; }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get { return true; } }
		public bool hasReceipt { get { return false; } }
		public string receipt { get { return null; } }
		internal Product(string id) { definition = new ProductDefinition(id); metadata = new ProductMetadata(id); }
	}

	public class ProductCollection
	{
		internal readonly List<Product> list = new List<Product>();
		public Product[] all { get { return list.ToArray(); } }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		PurchaseEventArgs() { }
	}

	public class StandardPurchasingModule
	{
		static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();
		public FakeStoreUIMode useFakeStoreUIMode { get; set; }
		public static StandardPurchasingModule Instance() { return s_Instance; }
	}

	public class ConfigurationBuilder
	{
		internal readonly Store store = new Store();
		ConfigurationBuilder() { }
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
		public T Configure<T>() { return (T)(object)store; }
		public ConfigurationBuilder AddProduct(string id, ProductType type) { store.products.list.Add(new Product(id)); return this; }
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// The listener is called before Initialize returns, whereas Unity's initialization is
		/// asynchronous and reports back later.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			builder.store.listener = listener;
			if (builder.store.products.list.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
			else listener.OnInitialized(builder.store, builder.store);
		}
	}

	class Store : IStoreController, IExtensionProvider, IAppleExtensions, IMicrosoftConfiguration, IGooglePlayConfiguration
	{
		internal IStoreListener listener;
		public ProductCollection products { get; } = new ProductCollection();
		public bool useMockBillingSystem { get; set; }
		public void SetPublicKey(string key) { }
		public T GetExtension<T>() { return (T)(object)this; }
		/// <summary>
		/// The callback is dropped, so no deferred purchase is ever reported here.
		/// </summary>
		public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
		public void InitiatePurchase(Product product) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable); }
	}
}
