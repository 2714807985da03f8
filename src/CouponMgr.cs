/*
 * Coupon entry popup that fills its labels from language entries and sends a non-empty code to the
 * server.
 */
using UnityEngine;
using SimpleJSON;

public class CouponMgr : NormalPopup<CouponMgr>
{
    public UIInput _CouponInput;
    public UILabel[] _Label;

    public override void Show()
    {
        Open();
        SetScreen();
    }

    public void SetScreen()
    {
        // _Label needs at least three entries.
        _Label[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[0], 273);
        _Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[1], 1);
        _Label[2].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[2], 274);
    }

    public void Click_Enter()
    {
        if(_CouponInput.value != string.Empty)
        {
            SingleTon<NetworkMgr>.Instance.SendCoupon(_CouponInput.value);
            // Closes right after sending, without waiting for the server's answer.
            Close();
        }
    }

    public override void Click_Close()
    {
        Close();
    }
}
