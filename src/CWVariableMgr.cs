/*
 * Keeps named string variables set in m_Vars, maps each name to its array index, and mirrors
 * values into the expression parser's parameters. Registered CWConditionShow objects are polled
 * every 0.2 seconds once StartRun is called, and each one is shown or hidden by its own Check
 * result. Start must run before UpdateString, because only Start registers the parser parameters
 * that UpdateString writes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CyraLio;


public class CWVariableMgr : SingleTon<CWVariableMgr> {

    public VALDATA[] m_Vars;
    /// <summary>
    /// Maps each name to its index in m_Vars. Names of one character or fewer are left out, and for
    /// a repeated name the first entry wins, so two "Gold" entries map to index 0.
    /// </summary>
    Dictionary<string, int> m_kData = new Dictionary<string, int>();


    [System.Serializable]
    public class VALDATA
    {
        public string Param;
        public string Value;
    }

    List<CWConditionShow> m_kShowList = new List<CWConditionShow>();

    public void AddData(CWConditionShow cs)
    {
        m_kShowList.Add(cs);
    }
    public void DelData(CWConditionShow cs)
    {
        m_kShowList.Remove(cs); 
    }

    // 데이터 초기화
    public void Clear()
    {
        m_kData.Clear();
        
        // Empties every kept value and rebuilds the map with the same skip rules as Start, but
        // registers no parser parameters.
        for (int i = 0; i < m_Vars.Length; ++i)
        {
            if (m_Vars[i].Param.Length <= 1)
                continue;
            if (m_kData.ContainsKey(m_Vars[i].Param))
                continue;

            m_Vars[i].Value = string.Empty;
            m_kData.Add(m_Vars[i].Param, i);
        }


        // 각 Show에 들있는 변수한테도 해제명령
        foreach (var show in m_kShowList)
        {
            show.Clear();
        }

    }
    // 값 얻어오기
    public string GetValue(string szname)
    {
        // An unknown name gives null here and 0 from the numeric getters.
        if (m_kData.ContainsKey(szname))
        {
            return m_Vars[m_kData[szname]].Value;
        }
        

        return null; 
    }

    // 값 얻어오기
    public int GetValueInt(string szname)
    {
        if (m_kData.ContainsKey(szname))
        {
            // The float is cut toward zero, so "3.7" gives 3.
            return (int)CWLib.ConvertFloat(m_Vars[m_kData[szname]].Value);
        }

        return 0;
    }
    // 값 얻어오기
    public float GetValueFloat(string szname)
    {
        if (m_kData.ContainsKey(szname))
        {
            return CWLib.ConvertFloat(m_Vars[m_kData[szname]].Value);
        }

        return 0f;
    }

    // 변수 대입
    public void UpdateString(string szname, string szvalue)
    {
        if (szname == null)
            return;
        if (szname.Length < 1)
            return;

        // Unknown names are ignored, and the parser copy gets the integer form of the value.
        if (m_kData.ContainsKey(szname))
        {
            m_Vars[m_kData[szname]].Value = szvalue;

            B83.ExpressionParser.Expression.m_Parameters[szname].Value = CWLib.ConvertInt(szvalue);
        }
    }

    void Start()
    {
        for (int i = 0; i < m_Vars.Length; ++i)
        {
            if (m_Vars[i].Param.Length <= 1)
                continue;
            if (m_kData.ContainsKey(m_Vars[i].Param))
                continue;

            m_kData.Add(m_Vars[i].Param, i);

            B83.ExpressionParser.Parameter param = new B83.ExpressionParser.Parameter(m_Vars[i].Param);
            B83.ExpressionParser.Expression.m_Parameters.Add(m_Vars[i].Param, param);
        }
    }
    public void StartRun()
    {
        // Stopping first keeps a single polling loop even if StartRun is called again.
        StopAllCoroutines();
        StartCoroutine("Run");
    }


    void Check()
    {
        foreach(var ele in m_kShowList)
        {
            if (ele == null)
                continue;
            if (ele.Check())
            {
                ele.Show(true);
            }
            else
            {
                ele.Show(false);
            }
        }
    }
    IEnumerator Run()
    {
        while (true)
        {
            Check();
            yield return new WaitForSeconds(0.2f);
        }
    }
}
