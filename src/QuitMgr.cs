/*
 * Quit confirmation popup, opened by PopupMgr when Escape is pressed with no popup open; accepting
 * closes it and quits through SystemMgr, and cancelling only closes it.
 */
using UnityEngine;
using CyraLio;

public class QuitMgr : NormalPopup<QuitMgr>
{
    public UILabel[] _Label;

    public override void Show()
    {
        base.Open();

        _Label[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[0], 8);
        _Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[1], 0);
        _Label[2].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[2], 1);
    }

    public void Click_Accept()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        base.Close();

        SingleTon<SystemMgr>.Instance.Quit();
    }

    public override void Click_Close()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
        base.Close();
    }
}
