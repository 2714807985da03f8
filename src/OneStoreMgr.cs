/*
 * Runs in-app payment through a Java request adapter on Android. RequestPaymenet sends the SKU for
 * the current shop order type. PaymentResponse then reports a successful payment to Adbrix and
 * asks for receipt verification, and ReceiptVerificationResponse runs the stored callback. Outside
 * the editor, SetOneStore must run before these calls because it creates the adapter; in the
 * editor the payment is skipped and the callback runs at once.
 */
using UnityEngine;

public class OneStoreMgr : SingleTon<OneStoreMgr>
{
    private string _AppID;
    private AndroidJavaClass _UnityPlayerClass;
    private AndroidJavaObject _CurrentActivity;
    private AndroidJavaObject _IapRequestAdapter;

    private int _ProductNum;

    private System.Action _OnFinished;

    public void SetOneStore()
    {
        if (!Application.isEditor)
        {
            _AppID = SingleTon<ConfigMgr>.Instance.GetOneStore();
            _UnityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            _CurrentActivity = _UnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            // The adapter is given this class's name, the current activity and the debug flag from
            // config.
            _IapRequestAdapter = new AndroidJavaObject("com.onestore.iap.unity.RequestAdapter", "OneStoreMgr", _CurrentActivity, SingleTon<ConfigMgr>.Instance.GetDebug());
        }
    }

    public void Exit()
    {
        _IapRequestAdapter.Call("exit");
    }

    public void RequestPaymenet(System.Action _OnFinished, int _Num)
    {
        BaseWindow<WaitingMgr>.Instance.Show();
        this._OnFinished = _OnFinished;
        if (!Application.isEditor)
        {
            // Kept for PaymentResponse, which looks up the SKU, package name and cost for the same
            // product using the order type current at that later moment.
            _ProductNum = _Num;
			_IapRequestAdapter.Call("requestPayment", _AppID, SingleTon<TableMgr>.Instance.GetShopSku(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _Num), string.Empty, string.Empty, string.Empty);
        }
        else
        {
            BaseWindow<WaitingMgr>.Instance.Hide();
            _OnFinished();
        }
    }

    public void PaymentResponse(string _Response)
    {
        BaseWindow<WaitingMgr>.Instance.Hide();

        IapResponse.Response _data = JsonUtility.FromJson<IapResponse.Response>(_Response);

        // Only result code "0000" goes on to tracking and verification; any other code just leaves
        // the waiting screen hidden.
        if(_data.result.code == "0000")
        {
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.purchase(_data.result.txid, SingleTon<TableMgr>.Instance.GetShopSku(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _ProductNum), SingleTon<TableMgr>.Instance.GetShopPackageName(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _ProductNum), (double)SingleTon<TableMgr>.Instance.GetShopCostValue(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _ProductNum, 0), 1, IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.Currency.KR_KRW, SingleTon<TableMgr>.Instance.GetShopPackageName(BaseWindow<ShopMgr>.Instance.GetOrdertype(), _ProductNum));
            _IapRequestAdapter.Call("verifyReceipt", _AppID, _data.result.txid, _data.result.receipt);
        }
    }

    public void PaymentError(string _Message)
    {
        // Errors only hide the waiting screen; the stored callback is not run.
        BaseWindow<WaitingMgr>.Instance.Hide();

        IapError.Error _data = JsonUtility.FromJson<IapError.Error>(_Message);
    }

    public void ReceiptVerificationResponse(string _Result)
    {
        IapVerifyReceipt.VerifyReceipt _data = JsonUtility.FromJson<IapVerifyReceipt.VerifyReceipt>(_Result);

        // The callback runs whatever the parsed verification result holds, and it is the step that
        // hands out the purchase.
        _OnFinished();
    }

    public void ReceiptVerificationError(string _Message)
    {
        IapError.Error _data = JsonUtility.FromJson<IapError.Error>(_Message);
    }
}
