/*
 * Base of the game's windows. Open shows the _Visible objects and Close hides them, with m_bShow
 * telling whether the window is open. Show and Hide are what callers use; subclasses override
 * them to fill the window before opening it. Click_Close is the close button: a tap sound, then
 * Close. A window starts closed.
 */
using UnityEngine;

public class BaseWindow<T> : SingleTon<T> where T : MonoBehaviour
{
    public GameObject[] _Visible;

    protected bool m_bShow = false;

    protected override void Awake()
    {
        base.Awake();

        SetVisible(false);
    }

    public virtual void Show()
    {
        Open();
    }

    public virtual void Hide()
    {
        Close();
    }

    protected virtual void Open()
    {
        if (m_bShow == true)
            return;
        m_bShow = true;

        SetVisible(true);
    }

    protected virtual void Close()
    {
        m_bShow = false;

        SetVisible(false);
    }

    public virtual void Click_Close()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        Close();
    }

    public bool IsShow()
    {
        return m_bShow;
    }

    private void SetVisible(bool bShow)
    {
        for (int i = 0; i < _Visible.Length; i++)
            _Visible[i].SetActive(bShow);
    }
}
