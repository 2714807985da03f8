/*
 * An empty popup that only opens when shown.
 */
using UnityEngine;

public class SQLTest : ScrollPopup<SQLTest>
{
    public override void Show()
    {
        Open();
    }
}
