// Stand-in for NGUI's UIInput: a text field whose value the game reads and sets.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    string mValue = "";

    public string value
    {
        get { return mValue; }
        set { mValue = value ?? ""; }
    }
}
