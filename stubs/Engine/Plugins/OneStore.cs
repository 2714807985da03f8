// Stand-in for the OneStore in-app payment plug-in: its JSON reply types (IapResponse, IapError,
// IapVerifyReceipt, read with JsonUtility) and its Java RequestAdapter, reached through the Android
// bridge. Like the real adapter it answers by sending a message to the game object named in its
// constructor. Every payment answers unpaid (PaymentError, "user canceled"); only tests may set
// UnityEngine.Purchasing.StoreStandIn.PayForTests to get PaymentResponse (code "0000") instead, and
// then verifyReceipt accepts only a receipt this adapter issued for that transaction.
using System;
using System.Collections;
using System.Collections.Generic;

public class IapResponse
{
	[Serializable]
	public class Response
	{
		public Result result;
	}

	[Serializable]
	public class Result
	{
		public string code;
		public string txid;
		public string receipt;
	}
}

public class IapError
{
	[Serializable]
	public class Error
	{
		public string code;
		public string message;
	}
}

public class IapVerifyReceipt
{
	[Serializable]
	public class VerifyReceipt
	{
		public string code;
		public string message;
	}
}

namespace UnityEngine
{
	/// <summary>Plays com.onestore.iap.unity.RequestAdapter: (receiver object name, activity, debug).</summary>
	internal class OneStoreAdapter
	{
		internal const string ClassName = "com.onestore.iap.unity.RequestAdapter";

		readonly string m_Receiver;
		readonly Dictionary<string, string> m_Issued = new Dictionary<string, string>();	// txid -> receipt

		internal OneStoreAdapter(object[] args)
		{
			m_Receiver = args != null && args.Length > 0 ? args[0] as string : null;
		}

		internal void Call(string method, object[] args)
		{
			if (method == "requestPayment")
				RequestPayment();
			else if (method == "verifyReceipt")
				VerifyReceipt(Arg(args, 1), Arg(args, 2));
		}

		static string Arg(object[] args, int i)
		{
			return args != null && args.Length > i ? args[i] as string : null;
		}

		void RequestPayment()
		{
			if (!Purchasing.StoreStandIn.PayForTests)
			{
				Send("PaymentError", Error("9100", "user canceled"));
				return;
			}
			string txid = "TSTORE" + Guid.NewGuid().ToString("N");
			string receipt = Guid.NewGuid().ToString("N");
			m_Issued[txid] = receipt;
			Send("PaymentResponse", MiniJSON.jsonEncode(new Hashtable
			{
				["result"] = new Hashtable { ["code"] = "0000", ["txid"] = txid, ["receipt"] = receipt }
			}));
		}

		void VerifyReceipt(string txid, string receipt)
		{
			string issued;
			if (txid != null && m_Issued.TryGetValue(txid, out issued) && issued == receipt)
			{
				m_Issued.Remove(txid);
				Send("ReceiptVerificationResponse", MiniJSON.jsonEncode(new Hashtable { ["code"] = "0000", ["message"] = "" }));
			}
			else
			{
				Send("ReceiptVerificationError", Error("9101", "invalid receipt"));
			}
		}

		static string Error(string code, string message)
		{
			return MiniJSON.jsonEncode(new Hashtable { ["code"] = code, ["message"] = message });
		}

		void Send(string method, string json)
		{
			GameObject receiver = m_Receiver == null ? null : GameObject.Find(m_Receiver);
			if (receiver != null)
				receiver.SendMessage(method, json);
		}
	}
}
