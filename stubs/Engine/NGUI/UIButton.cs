// Stand-in for NGUI's UIButton. NGUI's UICamera sends the message "OnClick" to the object that was
// clicked; here the same message (from SendMessage, or the player's "send OBJECT OnClick") runs the
// button's onClick delegates while the button is enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    bool mIsEnabled = true;

    public bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set { mIsEnabled = value; }
    }

    string mNormalSprite;

    // Name of the sprite shown while the button is in its normal state; until set, the sprite name
    // of the button's own sprite, its target.
    public string normalSprite
    {
        get { return mNormalSprite ?? GetComponent<UISprite>()?.spriteName; }
        set { mNormalSprite = value; }
    }

    void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}
