/*
 * Shows queued player battle results one at a time in a single popup. AddData appends entries.
 * Show takes the newest one, fills the labels and the win or lose image, removes it and opens the
 * popup, so results come out last in, first out. Closing calls Show again until the queue is
 * empty, and then the popup closes. Challenge starts a new battle against the opponent of the
 * result on screen.
 */
using System.Collections.Generic;
using CyraLio;
using UnityEngine;

public class PvpResultMgr : NormalPopup<PvpResultMgr>
{
    /// <summary>
    /// Opponent index of the result shown last; Challenge sends this value.
    /// </summary>
    private int m_nIDX;
    public UILabel Label_Disc;
    public UILabel Label_money2Count;
    public UILabel Label_money3Count;
    public GameObject Texture_Win;
    public GameObject Texture_Lose;

    private class RESULTDATA
    {
        public int m_IDX;
        public string m_szName;
        public int m_nSubRes2;
        public int m_nSubRes3;
        public int m_nResult;
    }

    private List<PvpResultMgr.RESULTDATA> m_kList = new List<PvpResultMgr.RESULTDATA>();

    public int IDX
    {
        get { return m_nIDX; }
        set { m_nIDX = value; }
    }

    public void AddData(int nIDX, string szname, int nRes2, int nRes3, int nResult)
    {
        PvpResultMgr.RESULTDATA kData = new PvpResultMgr.RESULTDATA();
        kData.m_IDX = nIDX;
        kData.m_nSubRes2 = nRes2;
        kData.m_nSubRes3 = nRes3;
        kData.m_szName = szname;
        kData.m_nResult = nResult;
        m_kList.Add(kData);
    }

    public override void Show()
    {
        if (m_kList.Count == 0)
        {
            base.Close();
            return;
        }

        int nidx = m_kList.Count - 1;
        IDX = m_kList[nidx].m_IDX;
        
        string szlanguage = SingleTon<TableMgr>.Instance.GetLanguage(506);
        Label_Disc.text = string.Format(szlanguage, m_kList[nidx].m_szName);

        // A result of 0 counts as a win. Any other value shows the amounts as losses in NGUI's red
        // color markup, so a loss of 50 reads [ff0000]-50.
        if (m_kList[nidx].m_nResult == 0)
        {
            Label_money2Count.text = string.Format("{0}", m_kList[nidx].m_nSubRes2);
            Label_money3Count.text = string.Format("{0}", m_kList[nidx].m_nSubRes3);
        }
        else
        {
            Label_money2Count.text = string.Format("[ff0000]-{0}", m_kList[nidx].m_nSubRes2);
            Label_money3Count.text = string.Format("[ff0000]-{0}", m_kList[nidx].m_nSubRes3);            
        }

        if (m_kList[nidx].m_nResult == 0)
        {
            Texture_Win.SetActive(true);
            Texture_Lose.SetActive(false);
        }
        else
        {
            Texture_Win.SetActive(false);
            Texture_Lose.SetActive(true);            
        }
        m_kList.RemoveAt(nidx);

        base.Open();
    }

    public override void Click_Close()
    {
        // Show runs before the base close handler: it loads the next result, or closes the popup
        // when none is left.
        Show();

        base.Click_Close();
    }

    public void Challenge()
    {
        // Create resets PvpMgr's army before the request is sent.
        SingleTon<PvpMgr>.Instance.Create();
        SingleTon<NetworkMgr>.Instance.SendAskPVP(IDX);
        base.Close();
    }
}
