/*
 * A scroll list. SetCnt sets how many rows it holds; SetList makes one row per count (reusing rows
 * made before) from the row prefab "Prefabs/UI/<row class>", numbers it and draws it. Rows sit one
 * under another, _ItemSize apart; PositionReset and SetCursor move the list so that the first or
 * the given row is at the top.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicScroll : MonoBehaviour
{
    public float _ItemSize = 100.0f;

    // Row class, a DynamicScrollItem on the row prefab; given by the ScrollPopup that holds the list.
    [System.NonSerialized] public System.Type _ItemType;

    private int m_nCnt = 0;
    private List<DynamicScrollItem> m_kItem = new List<DynamicScrollItem>();

    public void SetCnt(int nCnt)
    {
        m_nCnt = Mathf.Max(nCnt, 0);
    }

    public void SetList()
    {
        for (int i = m_kItem.Count; i < m_nCnt && _ItemType != null; i++)
        {
            GameObject gItem = SingleTon<ResourceMgr>.Instance.GetPrefab("UI", _ItemType.Name);
            gItem.name = _ItemType.Name + i;
            gItem.transform.parent = transform;
            gItem.transform.localPosition = new Vector3(0.0f, -i * _ItemSize, 0.0f);
            m_kItem.Add((DynamicScrollItem)gItem.GetComponent(_ItemType));
        }

        for (int i = 0; i < m_kItem.Count; i++)
        {
            m_kItem[i].gameObject.SetActive(i < m_nCnt);
            if (i < m_nCnt)
            {
                m_kItem[i]._Num = i;
                m_kItem[i].SetScreen();
            }
        }
    }

    public void PositionReset()
    {
        SetCursor(0);
    }

    public void SetCursor(int nIndex)
    {
        nIndex = Mathf.Clamp(nIndex, 0, Mathf.Max(m_nCnt - 1, 0));
        transform.localPosition = new Vector3(transform.localPosition.x, nIndex * _ItemSize, transform.localPosition.z);
    }

    public DynamicScrollItem GetItem(int nIndex)
    {
        if (nIndex < 0 || nIndex >= m_nCnt || nIndex >= m_kItem.Count)
            return null;

        return m_kItem[nIndex];
    }
}
