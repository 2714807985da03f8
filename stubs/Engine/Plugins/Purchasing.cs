// Stand-in for Unity IAP (UnityEngine.Purchasing, .Extension): the store on this machine has no
// payment service. UnityPurchasing.Initialize hands the listener a controller with the products the
// ConfigurationBuilder was given (or OnInitializeFailed(NoProductsAvailable) when there are none),
// and every InitiatePurchase answers unpaid: OnPurchaseFailed(product, UserCancelled).
// Only tests may switch it to paid (StoreStandIn.PayForTests); a paid purchase then gets a receipt
// signed with the GooglePlayTangle key, which CrossPlatformValidator (PurchasingSecurity.cs) checks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule
	{
	}
}

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// Test-only switch of the billing stand-in. Game code never sets it; only code among the tests
	/// sets PayForTests = true, to make purchases succeed (ProcessPurchase) instead of answering unpaid.
	/// It governs the OneStore stand-in as well.
	/// </summary>
	public static class StoreStandIn
	{
		public static bool PayForTests = false;

		internal static string NewTransactionId()
		{
			return "GPA." + Guid.NewGuid().ToString("N");
		}

		/// <summary>Base64 HMAC-SHA256 of payload under key: the stand-in store's receipt signature.</summary>
		internal static string Sign(byte[] key, string payload)
		{
			using (var h = new HMACSHA256(key))
				return Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(payload)));
		}
	}

	public enum AppStore
	{
		NotSpecified,
		GooglePlay,
		AppleAppStore,
		XiaomiMiPay
	}

	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() { return s_Instance; }

		/// <summary>The stand-in plays the Google Play store (the game's store type 0).</summary>
		public AppStore appStore { get { return AppStore.GooglePlay; } }
	}

	public interface IStoreConfiguration
	{
	}

	public interface IUnityChannelConfiguration : IStoreConfiguration
	{
		bool fetchReceiptPayloadOnPurchase { get; set; }
	}

	public interface IStoreExtension
	{
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RegisterPurchaseDeferredListener(Action<Product> callback);
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IUnityChannelExtensions : IStoreExtension
	{
		string GetLastPurchaseError();
		void ValidateReceipt(string transactionId, Action<bool, string, string> callback);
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
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class IDs
	{
		// store name -> the product's id in that store
		internal readonly Dictionary<string, string> m_StoreIds = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (var store in stores)
				m_StoreIds[store] = id;
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		internal ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}
	}

	/// <summary>Store listing of a product. The stand-in store has no price list: title is the id, price 0.</summary>
	public class ProductMetadata
	{
		public string localizedTitle { get; internal set; }
		public string localizedDescription { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
		public decimal localizedPrice { get; internal set; }
		public string localizedPriceString { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get { return true; } }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			metadata = new ProductMetadata
			{
				localizedTitle = definition.id,
				localizedDescription = "",
				isoCurrencyCode = "",
				localizedPrice = 0m,
				localizedPriceString = ""
			};
		}
	}

	public class ProductCollection
	{
		readonly Product[] m_All;

		internal ProductCollection(Product[] all) { m_All = all; }

		public Product[] all { get { return m_All; } }

		/// <summary>The product with that id (or store-specific id), or null.</summary>
		public Product WithID(string id)
		{
			foreach (var p in m_All)
				if (p.definition.id == id)
					return p;
			foreach (var p in m_All)
				if (p.definition.storeSpecificId == id)
					return p;
			return null;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public class StoreID
	{
		public string store;
		public string id;
	}

	public class ProductCatalogItem
	{
		public string id;
		public ProductType type;
		internal readonly List<StoreID> m_StoreIds = new List<StoreID>();

		public ICollection<StoreID> allStoreIDs { get { return m_StoreIds; } }
	}

	/// <summary>The IAP catalog edited in Unity's catalog window. The project ships none, so it is empty.</summary>
	public class ProductCatalog
	{
		readonly List<ProductCatalogItem> m_Products = new List<ProductCatalogItem>();

		public ICollection<ProductCatalogItem> allProducts { get { return m_Products; } }

		public static ProductCatalog LoadDefaultCatalog() { return new ProductCatalog(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();
		internal readonly StandInStoreConfiguration m_Config = new StandInStoreConfiguration();

		ConfigurationBuilder() { }

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public T Configure<T>() where T : IStoreConfiguration
		{
			if (m_Config is T config)
				return config;
			throw new ArgumentException("No store configuration of type " + typeof(T).Name);
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			return AddProduct(id, type, null);
		}

		/// <summary>Adds a product once; a second AddProduct of the same id replaces the first.</summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string storeId = id;
			if (storeIDs != null && storeIDs.m_StoreIds.TryGetValue("GooglePlay", out var sid))
				storeId = sid;
			m_Products.RemoveAll(p => p.id == id);
			m_Products.Add(new ProductDefinition(id, storeId, type));
			return this;
		}
	}

	internal class StandInStoreConfiguration : IUnityChannelConfiguration
	{
		public bool fetchReceiptPayloadOnPurchase { get; set; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.m_Products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			var products = new List<Product>();
			foreach (var def in builder.m_Products)
				products.Add(new Product(def));
			var store = new StandInStore(listener, new ProductCollection(products.ToArray()));
			listener.OnInitialized(store, store);
		}
	}

	/// <summary>The store on this machine: controller and extensions in one.</summary>
	internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions, IUnityChannelExtensions
	{
		readonly IStoreListener m_Listener;
		readonly ProductCollection m_Products;
		readonly Dictionary<string, string> m_Receipts = new Dictionary<string, string>();	// txid -> receipt
		string m_LastError = "";

		internal StandInStore(IStoreListener listener, ProductCollection products)
		{
			m_Listener = listener;
			m_Products = products;
		}

		public ProductCollection products { get { return m_Products; } }

		public void InitiatePurchase(Product product)
		{
			if (product == null || m_Products.WithID(product.definition.id) != product)
			{
				Fail(product, PurchaseFailureReason.ProductUnavailable, "Product unavailable");
				return;
			}
			if (!StoreStandIn.PayForTests)
			{
				Fail(product, PurchaseFailureReason.UserCancelled, "Payment Cancel");
				return;
			}

			// Paid (tests only): a Google Play style receipt signed with the GooglePlayTangle key.
			string txid = StoreStandIn.NewTransactionId();
			string payload = MiniJSON.jsonEncode(new System.Collections.Hashtable
			{
				["orderId"] = txid,
				["packageName"] = Application.identifier,
				["productId"] = product.definition.storeSpecificId,
				["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				["purchaseState"] = 0,
				["purchaseToken"] = Guid.NewGuid().ToString("N")
			});
			string details = MiniJSON.jsonEncode(new System.Collections.Hashtable
			{
				["json"] = payload,
				["signature"] = StoreStandIn.Sign(GooglePlayTangle.Data(), payload)
			});
			string receipt = MiniJSON.jsonEncode(new System.Collections.Hashtable
			{
				["Store"] = "GooglePlay",
				["TransactionID"] = txid,
				["Payload"] = details
			});
			product.transactionID = txid;
			product.receipt = receipt;
			m_Receipts[txid] = receipt;
			m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		void Fail(Product product, PurchaseFailureReason reason, string description)
		{
			string id = product == null ? "" : product.definition.id;
			m_LastError = MiniJSON.jsonEncode(new System.Collections.Hashtable
			{
				["error"] = MiniJSON.jsonEncode(new System.Collections.Hashtable { ["code"] = (int)reason, ["description"] = description }),
				["purchaseInfo"] = new System.Collections.Hashtable { ["productCode"] = id, ["gameOrderId"] = "", ["orderQueryToken"] = "" }
			});
			m_Listener.OnPurchaseFailed(product, reason);
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			return this is T ext ? ext : default(T);
		}

		// No purchase is ever deferred here.
		public void RegisterPurchaseDeferredListener(Action<Product> callback) { }

		// Nothing is kept to restore; the restore itself succeeds.
		public void RestoreTransactions(Action<bool> callback)
		{
			if (callback != null)
				callback(true);
		}

		public string GetLastPurchaseError() { return m_LastError; }

		/// <summary>Succeeds only for a transaction this store completed; passes its receipt and signature.</summary>
		public void ValidateReceipt(string transactionId, Action<bool, string, string> callback)
		{
			string receipt;
			if (transactionId != null && m_Receipts.TryGetValue(transactionId, out receipt))
				callback(true, receipt, StoreStandIn.Sign(GooglePlayTangle.Data(), receipt));
			else
				callback(false, "", "");
		}
	}
}
