/*
 * Base of a scroll list row. _Num is the row's number in its list, set by the list before it calls
 * SetScreen. CBDisplayFuc and CBClick are hooks (a notice badge on the row sets them) run by
 * SetScreen and OnClick.
 */
using UnityEngine;

public class DynamicScrollItem : MonoBehaviour
{
    public int _Num;

    [System.NonSerialized] public System.Action CBDisplayFuc;
    [System.NonSerialized] public System.Action CBClick;

    public int GetNum()
    {
        return _Num;
    }

    public virtual void SetScreen()
    {
        if (CBDisplayFuc != null)
            CBDisplayFuc();
    }

    public virtual void OnClick()
    {
        if (CBClick != null)
            CBClick();
    }

    // Table or DB number of the row, the key of its notice.
    public virtual int GetDBNum()
    {
        return _Num;
    }

    public virtual int GetGroup()
    {
        return 0;
    }
}
