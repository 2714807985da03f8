/*
 * Wraps Unity IAP for the shop. Initialize registers the default catalog plus the BUBBLE and SUB
 * table SKUs, builds a receipt validator, and starts Unity Purchasing, going through the
 * UnityChannel store service first when that store is selected. Purchase records a callback and a
 * shop index, shows the waiting window and starts buying the SKU for ShopMgr's current order type.
 * The store then calls ProcessPurchase or OnPurchaseFailed, which hide the window and clear the
 * in-progress flag. On success the receipt may be validated, the callback runs and Adbrix is told
 * of the sale.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Store;
using UnityEngine.Purchasing.Security;
using System;

namespace Platform
{
	public sealed class InAppMgr : PersistSingleton<InAppMgr>, IStoreListener
	{
		/// <summary>
		/// Null until OnInitialized runs; Purchase refuses to start while it is null.
		/// </summary>
		IStoreController _storeController;          // The Unity Purchasing system.
		/// <summary>
		/// Set in OnInitialized; Restore calls it on iPhone, so Restore depends on initialization
		/// having finished.
		/// </summary>
		IAppleExtensions _appleExtension;     
		IUnityChannelExtensions _unityChannelExtensions;

		/// <summary>
		/// Both flags are computed in Initialize from the platform and the module's chosen store,
		/// so both are false off Android and before Initialize.
		/// </summary>
		bool _IsGooglePlayStoreSelected;
		bool _IsUnityChannelSelected;

		/// <summary>
		/// The transaction of the latest successful purchase, which Validate sends for remote
		/// validation.
		/// </summary>
		string _lastTransactionID;
		/// <summary>
		/// Changed only by the Login callbacks; Purchase merely warns when it is false on
		/// UnityChannel.
		/// </summary>
		bool _IsLoggedIn;
		UnityChannelLoginHandler unityChannelLoginHandler;

		/// <summary>
		/// Not set to true in this class, so UnityChannel receipts are configured without payload
		/// fetching and ProcessPurchase skips validating them.
		/// </summary>
		bool _fetchReceiptPayloadPurchase = false;

		/// <summary>
		/// Blocks a second InitiatePurchase; it is set just before initiating, and both result
		/// callbacks clear it.
		/// </summary>
		bool _purchaseInProgress = false;

		private CrossPlatformValidator validator;

		/// <summary>
		/// The callback and shop row index from the latest Purchase call, read later by
		/// ProcessPurchase for the callback and the analytics lookups.
		/// </summary>
		System.Action _OnFinished;
		int _ProductNum;

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			Debug.Log("==== Iap Init Success ====");

			this._storeController = controller;
			if (_storeController == null)
			{
				Debug.LogError("Inap controller is null");
			}

			_unityChannelExtensions = extensions.GetExtension<IUnityChannelExtensions>();
			this._appleExtension = extensions.GetExtension<IAppleExtensions>();
			if (_appleExtension != null)
			{
				// The deferred listener only logs, so an Apple deferred purchase leaves the
				// waiting window up until a result callback arrives.
				_appleExtension.RegisterPurchaseDeferredListener (OnDeferredListener);
			}

			// A diagnostic pass that only logs the metadata of purchasable products.
			foreach (var item in controller.products.all) 
			{
				if (item.availableToPurchase) 
				{
					Debug.Log(string.Join(" - ", new[] {
						item.metadata.localizedTitle,
						item.metadata.localizedDescription,
						item.metadata.isoCurrencyCode,
						item.metadata.localizedPrice.ToString(),
						item.metadata.localizedPriceString,
						item.transactionID,
						item.receipt
					}));
				}
			}
				
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.Log ("Billing failed to initialize!");
			switch (error) {
			case InitializationFailureReason.AppNotKnown:
				Debug.LogError ("Is your App correctly uploaded on the relevant publisher console?");
				break;
			case InitializationFailureReason.PurchasingUnavailable:
				Debug.Log ("Billing disabled!");
				break;
			case InitializationFailureReason.NoProductsAvailable:
				Debug.Log ("No products available for purchase!");
				break;
			}
		}

		public void OnPurchaseFailed(Product item, PurchaseFailureReason p)
		{
			// The failure path clears the waiting window and the in-progress flag but never
			// invokes _OnFinished, so the caller hears nothing.
			BaseWindow<WaitingMgr>.Instance.Hide();

			Debug.Log ("Purchase failed: " + item.definition.id);
			Debug.Log(p);

			if (_IsUnityChannelSelected) 
			{
				// Retrieve through the IAP Extension the localized error and the purchase info, if available 
				// e.g.
				// "error":"{"code":1301,"description":"Payment Cancel"}",
				// "purchaseInfo":{"productCode":"100012057720001","gameOrderId":"3424baf0af","orderQueryToken":"3424baf0af"}"
				var unityChannelPurchaseError = _unityChannelExtensions.GetLastPurchaseError();
				// JsonUtility maps the extension's JSON string onto UnityChannelPurchaseError by
				// field name; a missing purchaseInfo leaves it null, hence the check.
				var errorInfo = JsonUtility.FromJson<UnityChannelPurchaseError>(unityChannelPurchaseError);
				if (errorInfo != null && errorInfo.purchaseInfo != null) 
				{
					var purchaseInfo = errorInfo.purchaseInfo;
					Debug.LogFormat("UnityChannel purchaseInfo: productCode = {0}, gameOrderId = {1}, orderQueryToken = {2}", purchaseInfo.productCode, purchaseInfo.gameOrderId, purchaseInfo.orderQueryToken);
				}

				if (p == PurchaseFailureReason.DuplicateTransaction) 
				{
					Debug.Log("Duplicate transaction detected, unlock this item");
				}
			}

			_purchaseInProgress = false;
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			BaseWindow<WaitingMgr>.Instance.Hide();

			Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
			Debug.Log("Receipt: " + e.purchasedProduct.receipt);

			_lastTransactionID = e.purchasedProduct.transactionID;
			_purchaseInProgress = false;

			// Android with GooglePlay validates. Android with XiaomiMiPay skips validation because
			// payload fetching is off. iPhone validates, and any other store or platform grants
			// without validating.
			if (_IsGooglePlayStoreSelected ||
				(_IsUnityChannelSelected && _fetchReceiptPayloadPurchase) ||
				Application.platform == RuntimePlatform.IPhonePlayer)
			{
				try 
				{
					var result = validator.Validate(e.purchasedProduct.receipt);
					foreach (IPurchaseReceipt productReceipt in result) 
					{
						Debug.Log(productReceipt.productID);
						Debug.Log(productReceipt.purchaseDate);
						Debug.Log(productReceipt.transactionID);

						GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
						if (null != google) 
						{
							Debug.Log(google.purchaseState);
							Debug.Log(google.purchaseToken);
						}

						UnityChannelReceipt unity = productReceipt as UnityChannelReceipt;
						if (null != unity) 
						{
							Debug.Log(unity.productID);
							Debug.Log(unity.purchaseDate);
							Debug.Log(unity.transactionID);
						}

						AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
						if (null != apple)
						{
							Debug.Log(apple.originalTransactionIdentifier);
							Debug.Log(apple.subscriptionExpirationDate);
							Debug.Log(apple.cancellationDate);
							Debug.Log(apple.quantity);
						}
					}
				} 
				catch (IAPSecurityException ex) 
				{
					Debug.Log("Invalid receipt, not unlocking content. " + ex);
					// Complete still closes the transaction with the store, but the callback and
					// analytics below are skipped, so nothing is granted.
					return PurchaseProcessingResult.Complete;
				}
			}

			// Called without a null check; Purchase is what sets it.
			_OnFinished();

			// Fields are looked up with ShopMgr's order type as read now, so the shop must still
			// be on the type used in Purchase or a different row is reported. The package name
			// fills both the category and payment method slots, and the price is cost value 0.
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.purchase(
				e.purchasedProduct.transactionID, //productId
				SingleTon<TableMgr>.Instance.GetShopSku(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _ProductNum),//String productName, 
				SingleTon<TableMgr>.Instance.GetShopPackageName(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _ProductNum),//String productCategory, 
				SingleTon<TableMgr>.Instance.GetShopCostValue(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _ProductNum, 0),//double purchasePrice,
				1,//int productCount,
				IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.Currency.KR_KRW,//String currency,
				SingleTon<TableMgr>.Instance.GetShopPackageName(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _ProductNum));//String paymentMethod
			
			// Return a flag indicating whether this product has completely been received, or if the application needs 
			// to be reminded of this purchase at next app launch. Is useful when saving purchased products to the 
			// cloud, and when that save is delayed.
			return PurchaseProcessingResult.Complete;
		}
			
		void OnDeferredListener (Product item)
		{
			Debug.Log ("Purchase deferred : " + item.definition.id);
		}

		void OnTransactionRestored (bool success)
		{
			Debug.Log ("Transactions restored.");
		}


		#region Init

		public void Initialize()
		{
			var module = StandardPurchasingModule.Instance();

			var builder = ConfigurationBuilder.Instance(module);
			Debug.Log("InApp Awake - " + module.appStore);

			// Both require the Android runtime, so running the editor leaves both false and takes
			// the plain initialization path.
			_IsGooglePlayStoreSelected = Application.platform == RuntimePlatform.Android && module.appStore == AppStore.GooglePlay;
			_IsUnityChannelSelected = Application.platform == RuntimePlatform.Android && module.appStore == AppStore.XiaomiMiPay;

			// When using the Unity IAP Standard Purchasing module, call ConfigurationBuilder.Configure<T> to
			// access store-specific Extension features.
			builder.Configure<IUnityChannelConfiguration>().fetchReceiptPayloadOnPurchase = this._fetchReceiptPayloadPurchase;

			// Catalog stored in a predefined location and written in an auto-generated C# file.
			// This will construct products with appropriate payout definitions when initiating Purchasing.
			var catalog = ProductCatalog.LoadDefaultCatalog();

			// Products with store-specific IDs get an IDs map so each store uses its own
			// identifier; the others register under their catalog id alone.
			foreach (var product in catalog.allProducts)
			{
				if (product.allStoreIDs.Count > 0)
				{
					var ids = new IDs();
					foreach (var storeID in product.allStoreIDs)
					{
						ids.Add(storeID.id, storeID.store);
					}
					builder.AddProduct(product.id, product.type, ids);
				}
				else
				{
					builder.AddProduct(product.id, product.type);
				}
			}

			// BUBBLE
			for(int I = 0; I < SingleTon<TableMgr>.Instance.GetShopCnt(ShopOrdertype.BUBBLE); I++)
			{
				// Rows with an empty SKU are skipped; each other SKU becomes a consumable, and
				// Purchase later finds the product by the same SKU string.
				if (SingleTon<TableMgr>.Instance.GetShopSku(ShopOrdertype.BUBBLE, I) != string.Empty)
					builder.AddProduct(SingleTon<TableMgr>.Instance.GetShopSku(ShopOrdertype.BUBBLE, I), ProductType.Consumable);
			}

			// SUB
			for(int I = 0; I < SingleTon<TableMgr>.Instance.GetShopCnt(ShopOrdertype.SUB); I++)
			{
				if (SingleTon<TableMgr>.Instance.GetShopSku(ShopOrdertype.SUB, I) != string.Empty)
					builder.AddProduct(SingleTon<TableMgr>.Instance.GetShopSku(ShopOrdertype.SUB, I), ProductType.Consumable);
			}
				
			//For Validate
			//=========================
			string appIdentifier = Application.identifier;
			// Built once here from the tangle data and the app identifier; ProcessPurchase uses
			// it, so Initialize must run before any purchase completes.
			this.validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), UnityChannelTangle.Data(), appIdentifier);
			//=========================


			System.Action initializeUnityIap = () => {
				Debug.Log("==== Unity Iap Initailize ====");
				// Results come back asynchronously through OnInitialized or OnInitializeFailed on
				// this instance.
				UnityPurchasing.Initialize (this, builder);
			};

			// On UnityChannel, IAP initialization waits for StoreService to report success; a
			// failure only logs, so purchasing stays uninitialized.
			if (_IsUnityChannelSelected)
			{
				// The App is indexed starting from 3000000101, and the basic APP information (appId/appKey/clientId/clientKey) is allocated by UnityChannel based
				// on the App subject. Login to your UnityChannel account in your browser. Click Mobile games > Manage Apps > View Details to enter the App Details page.
				// Refer to http://developer.sdk.uc.cn/doc/en/html/nginxfree.html for how to set the AppInfo
				var appInfo = new AppInfo()
				{
					appId = "abc123appId",
					appKey = "efg456appkey",
					clientId = "hij789clientId",
					clientKey = "klm012clientkey",
					debug = false		// Set the SDK in debug mode: API responses print in the Xcode console page
				};
				// The handler is kept in a field so that Login can later attach login callbacks to
				// the same instance.
				unityChannelLoginHandler = new UnityChannelLoginHandler ();
				unityChannelLoginHandler.initializeFailedAction = (string msg) => { Debug.LogError ("Failed to initialize and login UnityChannel: " + msg); };
				unityChannelLoginHandler.initializeSucceededAction = () => { initializeUnityIap (); };
				StoreService.Initialize (appInfo, unityChannelLoginHandler);
			}
			else 
			{
				initializeUnityIap ();
			}
		}

		#endregion

		public void Purchase(System.Action callback, int num)
		{
			Debug.Log("=== Unity Iap Purchase ===");

			// These are stored before the in-progress check, so an overlapping call replaces the
			// pending purchase's callback and index even though it returns early with the waiting
			// window shown.
			this._OnFinished = callback;
			this._ProductNum = num;

			BaseWindow<WaitingMgr>.Instance.Show();

			if (_purchaseInProgress == true) 
			{
				Debug.Log("Please wait, purchase in progress");
				return;
			}

			// If Purchasing has not yet been set up ...
			if (_storeController == null)
			{
				Debug.LogError("Purchasing is not initialized");
				BaseWindow<WaitingMgr>.Instance.Hide();
				return;
			}

			// Pass in the target Product for the IAP
			if (_storeController.products.WithID(SingleTon<TableMgr>.Instance.GetShopSku(BaseWindow<ShopMgr>.Instance.GetOrdertype(), num)) == null) 
			{
				Debug.LogError("No product has Id" + SingleTon<TableMgr>.Instance.GetShopSku(BaseWindow<ShopMgr>.Instance.GetOrdertype(), num));
				BaseWindow<WaitingMgr>.Instance.Hide();
				return;
			}

			// This only warns; the purchase still proceeds without login.
			if (NeedLoginButton() && !_IsLoggedIn) 
			{
				Debug.LogWarning("Purchase notifications will not be forwarded server-to-server. Login incomplete");
			}

			_purchaseInProgress = true;
			_storeController.InitiatePurchase(_storeController.products.WithID(SingleTon<TableMgr>.Instance.GetShopSku(BaseWindow<ShopMgr>.Instance.GetOrdertype(), num)));
		}

		public void Restore()
		{
			// Only the iPhone player restores; every other platform does nothing.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				_appleExtension.RestoreTransactions(OnTransactionRestored);
			}
		}

		public void Login()
		{
			// The handler used below exists only when Initialize ran with UnityChannel selected,
			// which this check also requires.
			if (!_IsUnityChannelSelected) 
			{
				Debug.Log("Login is only required for the Xiaomi store");
				return;
			}

			unityChannelLoginHandler.loginSucceededAction = (UserInfo userInfo) => {
				_IsLoggedIn = true;
				Debug.LogFormat("Succeeded login into UnityChannel. channel {0}, userId {1}", userInfo.channel, userInfo.userId);
			};

			unityChannelLoginHandler.loginFailedAction = (string msg) => { 
				_IsLoggedIn = false;
				Debug.LogError("Failed login into UnityChannel - " + msg); 
			};

			StoreService.Login (unityChannelLoginHandler);
		}

		public void Validate()
		{
			if (!_IsUnityChannelSelected)
			{
				Debug.Log("Remote purchase validation is only supported for the Xiaomi store");
				return;
			}

			var txId = _lastTransactionID;

			// The outcome is only logged; nothing is granted or changed here.
			_unityChannelExtensions.ValidateReceipt (txId, (bool success, string signData, string signature) => 
				{
					Debug.LogFormat("ValidateReceipt transactionId {0}, success {1}, signData {2}, signature {3}", txId, success, signData, signature);
				});
		}

		private bool NeedLoginButton()	// the UnityChannel Platform requires all users to be logged in before the purchase
		{
			return _IsUnityChannelSelected;
		}

		private bool NeedValidateButton()
		{
			return _IsUnityChannelSelected;
		}

		private bool NeedRestoreButton()
		{
			return Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.OSXPlayer;
		}

		/// <summary>
		/// Invokes the latest Purchase callback directly, with no null check.
		/// </summary>
		public void OnFinish()
		{
			_OnFinished();
		}

		/// <summary>
		/// Each listener event forwards to its delegate. Initialize sets the two initialization
		/// delegates and Login sets the two login delegates.
		/// </summary>
		private class UnityChannelLoginHandler : ILoginListener 
		{ 
			internal System.Action initializeSucceededAction;
			internal System.Action<string> initializeFailedAction;
			internal System.Action<UserInfo> loginSucceededAction;
			internal System.Action<string> loginFailedAction;

			public void OnInitialized() { this.initializeSucceededAction ();  }
			public void OnInitializeFailed(string message) { this.initializeFailedAction (message);  }
			public void OnLogin(UserInfo userInfo) { this.loginSucceededAction (userInfo);  }
			public void OnLoginFailed(string message) { this.loginFailedAction (message);  }
		}

		//This is an internal class used for purchase debugging and UnityChannel payment callback testing
		[Serializable]
		public class UnityChannelPurchaseError
		{
			/// <summary>
			/// The field names must match the JSON keys returned by GetLastPurchaseError, since
			/// JsonUtility maps by name.
			/// </summary>
			public string error;
			public UnityChannelPurchaseInfo purchaseInfo;
		}

		[Serializable]
		public class UnityChannelPurchaseInfo
		{
			public string productCode;
			public string gameOrderId;
			public string orderQueryToken;
		}
	}
}
