// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security): the
// CrossPlatformValidator and the per-project key classes (GooglePlayTangle, AppleTangle,
// UnityChannelTangle) that Unity's obfuscation tool would generate. The stand-in store signs its
// Google Play receipts with HMAC-SHA256 under GooglePlayTangle's key; Validate checks the store,
// the signature and the app id, and throws IAPSecurityException when any of them is wrong.
using System;
using System.Text;
using SimpleJSON;

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
		string transactionID { get; }
	}

	public enum GooglePurchaseState
	{
		Purchased,
		Cancelled,
		Refunded
	}

	public class GooglePlayReceipt : IPurchaseReceipt
	{
		public string productID { get; internal set; }
		public DateTime purchaseDate { get; internal set; }
		public string transactionID { get; internal set; }
		public string packageName { get; internal set; }
		public string purchaseToken { get; internal set; }
		public GooglePurchaseState purchaseState { get; internal set; }
	}

	public class UnityChannelReceipt : IPurchaseReceipt
	{
		public string productID { get; internal set; }
		public DateTime purchaseDate { get; internal set; }
		public string transactionID { get; internal set; }
	}

	public class AppleInAppPurchaseReceipt : IPurchaseReceipt
	{
		public string productID { get; internal set; }
		public DateTime purchaseDate { get; internal set; }
		public string transactionID { get; internal set; }
		public string originalTransactionIdentifier { get; internal set; }
		public DateTime subscriptionExpirationDate { get; internal set; }
		public DateTime cancellationDate { get; internal set; }
		public int quantity { get; internal set; }
	}

	public class GooglePlayTangle
	{
		public static byte[] Data() { return Encoding.UTF8.GetBytes("stand-in store key: GooglePlay"); }
	}

	public class AppleTangle
	{
		public static byte[] Data() { return Encoding.UTF8.GetBytes("stand-in store key: AppleAppStore"); }
	}

	public class UnityChannelTangle
	{
		public static byte[] Data() { return Encoding.UTF8.GetBytes("stand-in store key: UnityChannel"); }
	}

	public class CrossPlatformValidator
	{
		readonly byte[] m_GoogleKey;
		readonly string m_AppId;

		/// <summary>
		/// The Apple root certificate and the UnityChannel key are ignored here, unlike Unity IAP,
		/// whose validator uses them to check App Store and UnityChannel receipts; only the Google
		/// key and the app id are kept.
		/// </summary>
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, byte[] unityChannelPublicKey, string appBundleId)
		{
			m_GoogleKey = googlePublicKey;
			m_AppId = appBundleId;
		}

		/// <summary>
		/// Checks a receipt ({"Store","TransactionID","Payload"}) and returns what it proves. Only the
		/// Google Play receipts of the stand-in store can be valid here.
		/// </summary>
		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			JSONNode receipt;
			try
			{
				receipt = JSON.Parse(unityIAPReceipt);
			}
			catch (FormatException)
			{
				throw new IAPSecurityException("Receipt is not JSON");
			}
			if (receipt == null)
				throw new IAPSecurityException("Empty receipt");

			string store = receipt["Store"];
			if (store != "GooglePlay")
				throw new IAPSecurityException("Cannot validate receipts of store '" + store + "'");

			JSONNode details;
			try
			{
				details = JSON.Parse(receipt["Payload"]);
			}
			catch (FormatException)
			{
				throw new IAPSecurityException("Payload is not JSON");
			}
			if (details == null)
				throw new IAPSecurityException("Missing payload");

			string json = details["json"];
			string signature = details["signature"];
			if (m_GoogleKey == null || json.Length == 0 || signature != StoreStandIn.Sign(m_GoogleKey, json))
				throw new IAPSecurityException("Invalid signature");

			JSONNode purchase = JSON.Parse(json);
			if (purchase["packageName"].Value != (m_AppId ?? ""))
				throw new IAPSecurityException("Receipt is for another app: " + purchase["packageName"].Value);

			return new IPurchaseReceipt[]
			{
				new GooglePlayReceipt
				{
					productID = purchase["productId"],
					transactionID = purchase["orderId"],
					packageName = purchase["packageName"],
					purchaseToken = purchase["purchaseToken"],
					purchaseState = (GooglePurchaseState)purchase["purchaseState"].AsInt,
					purchaseDate = DateTimeOffset.FromUnixTimeMilliseconds(purchase["purchaseTime"].AsLong).UtcDateTime
				}
			};
		}
	}
}
