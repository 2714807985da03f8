/*
 * Help popup that only opens itself when shown.
 */
using UnityEngine;

public class HelpMgr : NormalPopup<HelpMgr>
{
    public override void Show()
    {
        Open();
    }
}
