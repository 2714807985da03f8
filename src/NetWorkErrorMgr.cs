/*
 * Shows a network error popup with a localized message and optional button text, and remembers a
 * callback. Tapping close plays a sound, closes the popup and then runs the callback. Hide acts
 * only after Show has armed it, and it restarts the system before closing.
 */
using UnityEngine;

public class NetWorkErrorMgr : NormalPopup<NetWorkErrorMgr>
{
    private System.Action _OnFinished;

    /// <summary>
    /// Show sets this and Hide clears it. Click_Close leaves it set, so a later Hide still restarts
    /// the system.
    /// </summary>
    private bool m_bflag = false;
 
    public void Hide()
    {
        if(m_bflag)
        {
            m_bflag = false;
            SingleTon<SystemMgr>.Instance.Restart();
            base.Close();
        }
    }
    protected override void Open()
    {
        if (m_bShow == true)
            return;
        m_bShow = true;

        for (int I = 0; I < _Visible.Length; I++)
            _Visible[I].SetActive(true);
    }
    public void Show(System.Action _OnFinished, int _Button, int _Info)
    {
        Open();
        m_bflag = true;
        this._OnFinished = _OnFinished;
        _Label[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[0], _Info);
        // A button id of zero or less keeps the second label's current text and leaves the Trans
        // component enabled.
        if (_Button > 0)
        {
            _Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[1], _Button);

            var c = GetComponent<Trans>();
            if (c != null)
                c.enabled = false;
        }
    }
    public UILabel[]    _Label;
    public override void Click_Close()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        Close();

        if (_OnFinished != null)
            _OnFinished();
    }
}
