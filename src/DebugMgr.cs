/*
 * Writes debug text only when both the config debug flag and _Debug are on. In the editor it
 * prints to the console, while on a device it appends a line to _Label, or replaces its text when
 * _Reset is set.
 */
using UnityEngine;
using CyraLio;

public class DebugMgr : SingleTon<DebugMgr>
{

    public bool _Debug = false;
    public UILabel _Label;


    public void SetText(string Text, bool _Reset = false)
    {
        if (SingleTon<ConfigMgr>.Instance.GetDebug() == false)
        {
            return;
        }
        if (_Debug)
        {
            if (Application.isEditor)
            {
                print(Text);
            }
            else if (_Reset)
            {
                _Label.text = Text;
            }
            else
            {
                _Label.text += "\n";
                _Label.text += Text;
            }
        }
    }

}
