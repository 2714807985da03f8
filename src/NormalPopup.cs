/*
 * A window that pops up over the game. While open it is on PopupMgr's list, so Escape closes the
 * topmost one through its Click_Close.
 */
using UnityEngine;

public class NormalPopup<T> : BaseWindow<T> where T : MonoBehaviour
{
    protected override void Open()
    {
        base.Open();

        SingleTon<PopupMgr>.Instance.AddPopup(gameObject);
    }

    protected override void Close()
    {
        base.Close();

        SingleTon<PopupMgr>.Instance.RemovePopup(gameObject);
    }
}
