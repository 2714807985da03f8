/*
 * A window that pops up over the game, kept across scene loads. While open it is on PopupMgr's
 * list, so Escape closes the topmost one through its Click_Close.
 */
using UnityEngine;

public class NormalPopup<T> : BaseWindow<T> where T : MonoBehaviour
{
    protected override void Awake()
    {
        base.Awake();

        DontDestroyOnLoad(gameObject);
        Gather();
    }

    // The scene held a popup's widgets under its shown objects: those made for its fields, or
    // found by name later, move under the first one, so they hide while the popup is closed.
    void Gather()
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
            if (System.Array.IndexOf(_Visible, transform.GetChild(i).gameObject) < 0)
                transform.GetChild(i).parent = _Visible[0].transform;
    }

    protected override void Open()
    {
        base.Open();

        SingleTon<PopupMgr>.Instance.AddPopup(gameObject);
    }

    protected override void Close()
    {
        Gather();
        base.Close();

        SingleTon<PopupMgr>.Instance.RemovePopup(gameObject);
    }
}
