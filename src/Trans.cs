/*
 * Translates the labels under its object: each label's own text is a key of the Language table and
 * is replaced by that entry in the chosen language when the object is enabled. A window that sets
 * a label by hand disables it. Clear translates every enabled one again, after the language changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Trans : MonoBehaviour
{
    private static List<Trans> s_List = new List<Trans>();

    private Dictionary<UILabel, string> m_kKey = new Dictionary<UILabel, string>();

    void Awake()
    {
        s_List.Add(this);
    }

    void OnDestroy()
    {
        s_List.Remove(this);
    }

    void OnEnable()
    {
        SetText();
    }

    private void SetText()
    {
        foreach (UILabel kLabel in GetComponentsInChildren<UILabel>(true))
        {
            if (!m_kKey.ContainsKey(kLabel))
                m_kKey[kLabel] = kLabel.text;

            kLabel.text = SingleTon<TableMgr>.Instance.GetLanguage(m_kKey[kLabel]);
        }
    }

    public static void Clear()
    {
        foreach (Trans kTrans in s_List)
        {
            if (kTrans.enabled)
                kTrans.SetText();
        }
    }
}
