/*
 * Runs the total-ranking popup, which has three modes chosen by TypeMode (PVP, stage and
 * sum-stage) and pages through server rankings 30 rows at a time. AskRanking empties m_AllRanklist
 * and sends the NetworkMgr request for the current mode. SetMyData records the player's own
 * standing, and SetRanking adds one Rank row per call, noting the line of the player's own row in
 * a cursor kept per mode. SetScroll copies m_AllRanklist into m_Ranklist, restyles the tab buttons
 * and labels, sizes the first dynamic scroll to the row count and places its cursor. The button
 * handlers change the mode, page or my-list flag and request again; all but the paging handlers
 * then redraw through SetScroll.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using CyraLio;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using LitJson;

using Data;
public class TotalRankingMgr : ScrollPopup<TotalRankingMgr>
{
    #region Variable
    /// <summary>
    /// Five reward-count labels that SeasonReward fills from rows 0–4 of the ranking reward table,
    /// so the array needs at least five entries.
    /// </summary>
    public UILabel[] 	RewardItemCount;
    public UILabel		Label_Rank;
    public UILabel		Label_NickName;			// 닉넴
    public UILabel		Label_Point;
	
    /// <summary>
    /// Tab buttons in the order PVP, stage, sum-stage. The active one gets sprite PopupBtn10 and
    /// the others PopupBtn09.
    /// </summary>
    public UIButton[]	m_Button;
	
    private int			ntype = 0;
	
    public UILabel		Label_Count;
    public GameObject	Sprite_page;
	
    /// <summary>
    /// Read only by Click_Sort, which requests the list starting 10 below this value; for example,
    /// 57 gives 47.
    /// </summary>
    public int m_nMyID = 0;

    /// <summary>
    /// True while the popup shows the list around the player instead of a numbered page. While set,
    /// paging is off, the page counter is blank and SetScroll moves to the player's row.
    /// </summary>
    private bool        m_bMyFlag = false;

    public class Rank
    {
        public int nIndex = 0;

        public int _IDX = 0;
        public int nRanking = 0;
        public int _Point = 0;
        public int nFlag = 0;
        public string szname = string.Empty;
        public int nChar1 = 0;
        public int nChar2 = 0;
        public int nChar3 = 0;
        public int nChar4 = 0;
        public int nRes2 = 0;
        public int nRes3 = 0;
        public int nW1 = 0;
        public int nW2 = 0;
        public int nW3 = 0;
        public int nW4 = 0;
        public string szDetecttime = string.Empty;
        public bool bResult = false;
        public int nCommander = 0;
        public int nGrade = 0;

    };

    /// <summary>
    /// Rebuilt by SetScroll as a copy of m_AllRanklist, and its count sizes _DynamicScroll[0].
    /// </summary>
    public List<Rank> m_Ranklist = new List<Rank>();			// 플레이어가 볼수있는 유저리스트..
    public List<Rank> m_MyRanklist = new List<Rank>();
    /// <summary>
    /// AskRanking empties this list before each request, and SetRanking then adds to it one row at
    /// a time.
    /// </summary>
    public List<Rank>  m_AllRanklist = new List<Rank>();		// 서버에서 받아온 랭킹리스트(전체리스트)

    /// <summary>
    /// When true, Click_Next requests the current page again instead of moving forward.
    /// </summary>
    private bool        lastPage = false;
    private int			myRank = 0;
    private int			myPoint = 0;
	
    /// <summary>
    /// SetMyData sets these from nOldRank: m_nSumRank in stage mode and m_nTotalRank in sum-stage
    /// mode.
    /// </summary>
    public int			m_nSumRank = 0;
    public int			m_nTotalRank = 0;
    #endregion
	
    #region Updata
    /// <summary>
    /// Line numbers of the player's own row for PVP, stage and sum-stage. SetRanking records them
    /// and SetScroll uses them as the scroll cursor in my-list mode; Clear resets all three to 0.
    /// </summary>
    private int			m_nMyCursor = 0;
    private int			m_nMyStageCursor = 0;
    private int			m_nMySumStageCursor = 0;
    #endregion
	
    #region Function
    #region Public
	
    public TableMgr.RankingReward m_RankingReward;
	
    public int TypeMode
    {
        get {
            return ntype;
        }
        set {
            ntype = value;
        }
    }
	
    public int MyRank
    {
        set {
            myRank = value;
        }
        get {
            return myRank;
        }
    }
	
    public int MyPoint
    {
        set {
            myPoint = value;
        }
        get {
            return myPoint;
        }
    }
	
    public int m_nLimitAttack = 30;
	

	
    public bool LastPage
    {

        set {
            lastPage = value;
        }
        get {
            return lastPage;
        }
    }
	
    private int			m_Win = 0;
    private int			m_nLoss = 0;
	
    private string		m_MyDetecttime = string.Empty;
    /// <summary>
    /// Zero-based page index; each request asks for offset m_nPage * 30. Show and the tab buttons
    /// keep it, while Clear and leaving my-list mode reset it to 0.
    /// </summary>
    private int			m_nPage = 0;
	
    /// <summary>
    /// Puts the popup back in PVP mode at page 0 with my-list off, and empties the displayed list.
    /// m_AllRanklist, m_nSumRank and m_nTotalRank are left as they are.
    /// </summary>
    public void Clear(){
        TypeMode = (int)Define.TotalRanking.TYPE_PVP;
        m_nPage = 0;
        m_bMyFlag = false;
        MyRank = 0;
        MyPoint = 0;
        m_nMyCursor = 0;
        m_nMyStageCursor = 0;
        m_nMySumStageCursor = 0;
        m_Ranklist.Clear();
    }
	

	
    #region Season Reward
    /// <summary>
    /// Writes "X" plus the reward amount from rows 0–4 of RankingRewardTable. PVP mode reads the
    /// Dungeon column, stage mode totalstage and sum-stage mode sumstage, and any other TypeMode
    /// leaves the labels unchanged. For example, a Dungeon value of 5 in row 0 shows X5.
    /// </summary>
    public void SeasonReward()
    {
        if (TypeMode == (int)Define.TotalRanking.TYPE_PVP) {
            RewardItemCount[0].text = string.Format("X{0}",SingleTon<TableMgr>.Instance.RankingRewardTable[0].Dungeon);
            RewardItemCount[1].text = string.Format("X{0}",SingleTon<TableMgr>.Instance.RankingRewardTable[1].Dungeon);
            RewardItemCount[2].text = string.Format("X{0}",SingleTon<TableMgr>.Instance.RankingRewardTable[2].Dungeon);
            RewardItemCount[3].text = string.Format("X{0}",SingleTon<TableMgr>.Instance.RankingRewardTable[3].Dungeon);
            RewardItemCount[4].text = string.Format("X{0}",SingleTon<TableMgr>.Instance.RankingRewardTable[4].Dungeon);
        }
				
        if (TypeMode == (int)Define.TotalRanking.TYPE_STATGE) {
            RewardItemCount[0].text = string.Format("X{0}",SingleTon<TableMgr>.Instance.RankingRewardTable[0].totalstage);
            RewardItemCount[1].text = string.Format("X{0}",SingleTon<TableMgr>.Instance.RankingRewardTable[1].totalstage);
            RewardItemCount[2].text = string.Format("X{0}",SingleTon<TableMgr>.Instance.RankingRewardTable[2].totalstage);
            RewardItemCount[3].text = string.Format("X{0}",SingleTon<TableMgr>.Instance.RankingRewardTable[3].totalstage);
            RewardItemCount[4].text = string.Format("X{0}",SingleTon<TableMgr>.Instance.RankingRewardTable[4].totalstage);
        }
		
        if (TypeMode == (int)Define.TotalRanking.TYPE_SUMSTAGE) {
            RewardItemCount[0].text = string.Format("X{0}",SingleTon<TableMgr>.Instance.RankingRewardTable[0].sumstage);
            RewardItemCount[1].text = string.Format("X{0}",SingleTon<TableMgr>.Instance.RankingRewardTable[1].sumstage);
            RewardItemCount[2].text = string.Format("X{0}",SingleTon<TableMgr>.Instance.RankingRewardTable[2].sumstage);
            RewardItemCount[3].text = string.Format("X{0}",SingleTon<TableMgr>.Instance.RankingRewardTable[3].sumstage);
            RewardItemCount[4].text = string.Format("X{0}",SingleTon<TableMgr>.Instance.RankingRewardTable[4].sumstage);
        }
				
    }
    #endregion

    public bool IsMyList()
    {
        return m_bMyFlag;
    }
    //Open
    public override void Show()
    {
        // Opening always starts in PVP mode but keeps m_nPage from an earlier Hide, so the first
        // request is not always page 0.
        TypeMode = (int)Define.TotalRanking.TYPE_PVP;
        // Every scroll is activated and emptied before data is requested.
        for (int i = 0; i < _DynamicScroll.Length; i++){ 
            _DynamicScroll[i].gameObject.SetActive(true);
            _DynamicScroll[i].SetCnt(0); 
            _DynamicScroll[i].SetList();
				
        }

        // The argument is a row offset: page 0 asks for offset 0 and page 3 for offset 90.
        AskRanking(m_nPage * 30);
			
        GameObject obj = CWLib.FindChild (gameObject, "Label_Sort");
        UILabel label = obj.GetComponent<UILabel>();
        label.text = SingleTon<TableMgr>.Instance.GetLanguage (137);
        SeasonReward();

        if (Label_Count) {
            Label_Count.text = m_nPage.ToString();
        }

        base.Open();
    }
	
    //ask Ranking list at server
    private void AskRanking(int nPage)
    {
        // Dropping the collected rows before each request keeps rows from the previous mode or
        // page out of the next SetScroll.
        m_AllRanklist.Clear();
        // The mode picks the request, and any value other than PVP or stage goes to the sum-stage
        // request. The nPage argument carries a row offset, not a page number.
        if (TypeMode == (int)Define.TotalRanking.TYPE_PVP) {
            SingleTon<NetworkMgr>.Instance.SelectDungeonRanking_Total(nPage);
        }
        else if (TypeMode == (int)Define.TotalRanking.TYPE_STATGE) {
            SingleTon<NetworkMgr>.Instance.SelectStageRanking_Total(nPage);		
        }
        else {
            SingleTon<NetworkMgr>.Instance.SelectSumStageRanking_Total(nPage);
        }
    }
	
    /// <summary>
    /// Stores the player's own rank and point, which SetScroll shows in the header labels. The
    /// ntype parameter hides the field of the same name, so the caller's value, not TypeMode,
    /// decides where nOldRank goes. With the default PVP value, nOldRank is not stored.
    /// </summary>
    public void SetMyData(
					int nOldRank, 
					int rank, 
					int npoint, 
					string ldetect,
                    int nWin,
                    int nLoss,
                    int ntype = (int)Define.TotalRanking.TYPE_PVP
                )
    {
        if (ntype == (int)Define.TotalRanking.TYPE_STATGE) {
            m_nSumRank = nOldRank;
        }
        if (ntype == (int)Define.TotalRanking.TYPE_SUMSTAGE) {
            m_nTotalRank = nOldRank;
        }
				
        MyRank = rank;
        MyPoint = npoint;
        m_MyDetecttime = ldetect;
        m_Win = nWin;
        m_nLoss = nLoss;
    }
	
    //ranking list 
    public void SetRanking(
				int linenum,
				int nIndex, 
				int nIDX, 
				int rank, 
				int npoint,				
				string szname, 
				
				int nRes2,
				int nRes3,
                int char1,
                int char2,
                int char3,
                int char4,
                int w1,
                int w2,
                int w3,
                int w4,

				string ldetect,
				int nFlag,
                int nCommander,
                int nGrade
                )
    {
        // Builds one row from the server fields and adds it to m_AllRanklist in call order.
        Rank mr = new Rank();
				
        mr.nIndex = nIndex;
        mr._IDX = nIDX;
				
				
        mr.nRanking = rank;
				
        mr._Point = npoint;
        // A flag of zero or less is replaced with 110, so both -1 and 0 become 110.
        if (nFlag <= 0) {
            nFlag = 110;
        }
        mr.nFlag = nFlag;
        mr.szname = szname;
        mr.nChar1 = char1;
        mr.nChar2 = char2;
        mr.nChar3 = char3;
        mr.nChar4 = char4;
        mr.nW1 = w1;
        mr.nW2 = w2;
        mr.nW3 = w3;
        mr.nW4 = w4;
        mr.nRes2 = nRes2;
        mr.nRes3 = nRes3;
        mr.szDetecttime = ldetect;
        mr.nCommander = nCommander;
        mr.nGrade = nGrade;

        m_AllRanklist.Add(mr);
        // When the row's IDX matches PlayerMgr's IDX, its linenum becomes the cursor for the
        // current mode so SetScroll can scroll to it in my-list mode. If several rows match, the
        // last one wins.
        if (mr._IDX == SingleTon<PlayerMgr>.Instance.GetIDX()){
            if (TypeMode == (int)Define.TotalRanking.TYPE_STATGE) m_nMyStageCursor = linenum;
            else if (TypeMode == (int)Define.TotalRanking.TYPE_SUMSTAGE) m_nMySumStageCursor = linenum;
            else m_nMyCursor = linenum;
        }
    }
	
	
    /// <summary>
    /// Refreshes the reward labels, then in every mode replaces m_Ranklist with a copy of
    /// m_AllRanklist, sets Label_Sort to language 137 and highlights that mode's tab. Only the PVP
    /// branch also reactivates Label_Sort.
    /// </summary>
    public void SetScroll()
    {
        SeasonReward();
        if (TypeMode == (int)Define.TotalRanking.TYPE_PVP) {
            m_Ranklist.Clear();

            m_Ranklist.AddRange (m_AllRanklist.ToArray());
            GameObject obj = CWLib.FindChild (gameObject, "Label_Sort");
            obj.SetActive(true);
            UILabel label = obj.GetComponent<UILabel>();
            label.text = SingleTon<TableMgr>.Instance.GetLanguage (137);
            m_Button[0].normalSprite = "PopupBtn10";
            m_Button[1].normalSprite = "PopupBtn09";
            m_Button[2].normalSprite = "PopupBtn09";
        }
        else if (TypeMode == (int)Define.TotalRanking.TYPE_STATGE) {
            m_Ranklist.Clear();

            m_Ranklist.AddRange (m_AllRanklist.ToArray());
            GameObject obj = CWLib.FindChild (gameObject, "Label_Sort");
            UILabel label = obj.GetComponent<UILabel>();
            label.text = SingleTon<TableMgr>.Instance.GetLanguage (137);
            m_Button[0].normalSprite = "PopupBtn09";
            m_Button[1].normalSprite = "PopupBtn10";
            m_Button[2].normalSprite = "PopupBtn09";
        }
        else {
            m_Ranklist.Clear();
            m_Ranklist.AddRange (m_AllRanklist.ToArray());
            GameObject obj = CWLib.FindChild (gameObject, "Label_Sort");
            UILabel label = obj.GetComponent<UILabel>();
            label.text = SingleTon<TableMgr>.Instance.GetLanguage (137);
            m_Button[0].normalSprite = "PopupBtn09";
            m_Button[1].normalSprite = "PopupBtn09";
            m_Button[2].normalSprite = "PopupBtn10";
        }
				
        // My-list mode replaces the label text with language 138 and hides the page indicator.
        if (m_bMyFlag) {
            GameObject obj = CWLib.FindChild (gameObject, "Label_Sort");
            UILabel label = obj.GetComponent<UILabel>();
            label.text = SingleTon<TableMgr>.Instance.GetLanguage (138);
            Sprite_page.SetActive (false);
        } else {
            Sprite_page.SetActive (true);
        }
			
        // Each header label is skipped if unassigned. They show MyRank and MyPoint from SetMyData,
        // and the name from PlayerMgr.
        if (Label_Rank) {
            Label_Rank.text = MyRank.ToString();
        }
		
        if (Label_NickName) {
            Label_NickName.text = SingleTon<PlayerMgr>.Instance.GetName();
        }
		
        if (Label_Point) {
            Label_Point.text = MyPoint.ToString();

        }

        // Only the first scroll receives the list. Its item count is set and its position reset
        // before the cursor is placed.
        _DynamicScroll[0].SetCnt(m_Ranklist.Count);
        _DynamicScroll[0].SetList();

        _DynamicScroll[0].PositionReset();
		
        if (!m_bMyFlag) {
            _DynamicScroll[0].SetCursor(0);
        } 
        else if (TypeMode == (int)Define.TotalRanking.TYPE_PVP) {
            _DynamicScroll[0].SetCursor(m_nMyCursor);
        } 
        else if (TypeMode == (int)Define.TotalRanking.TYPE_STATGE) {
            _DynamicScroll[0].SetCursor(m_nMyStageCursor);
        }
        else if (TypeMode == (int)Define.TotalRanking.TYPE_SUMSTAGE) {
            _DynamicScroll[0].SetCursor(m_nMySumStageCursor);
        }
    }
    #endregion
	
    #region Button Evenet
    /// <summary>
    /// Closes without calling Clear, so the page and the lists survive until the next Show.
    /// </summary>
    public override void Hide()
    {
        base.Close();
    }
	
    /// <summary>
    /// Calls Clear before closing, so the next Show starts from page 0.
    /// </summary>
    public override void Click_Close()
    {
        Clear();
        base.Close();
    }
	
    /// <summary>
    /// Switches between the numbered page and the list around the player.
    /// </summary>
    public void Click_Sort()
    {
        m_bMyFlag = !m_bMyFlag;
		
        if (m_bMyFlag)
        {
            // Requests from 10 rows before m_nMyID and blanks the page counter, since paging is
            // off in this mode.
            AskRanking(m_nMyID - 10);
			Label_Count.text = string.Empty;
        }  
        else
        {
            // Leaving my-list mode always returns to page 0.
            m_nPage = 0;
            AskRanking(m_nPage * 30);
			Label_Count.text = m_nPage.ToString();
        }		
        // SetScroll runs straight after the request, on whatever m_AllRanklist holds at that
        // moment.
        SetScroll();  
    }
	
    /// <summary>
    /// Switches to PVP and leaves my-list mode, then requests the current page. Changing tabs does
    /// not reset m_nPage.
    /// </summary>
    public void Click_Pvp()
    {
        m_Button[0].normalSprite = "PopupBtn10";
        m_Button[1].normalSprite = "PopupBtn09";
        m_Button[2].normalSprite = "PopupBtn09";
        TypeMode = (int)Define.TotalRanking.TYPE_PVP;
			
        m_bMyFlag = false;		
        AskRanking(m_nPage * 30);
			
        SetScroll();
    }
	
    /// <summary>
    /// Switches to stage mode at the current page and leaves my-list mode.
    /// </summary>
    public void Click_MyAttack()
    {
        m_Button[0].normalSprite = "PopupBtn09";
        m_Button[1].normalSprite = "PopupBtn10";
        m_Button[2].normalSprite = "PopupBtn09";
        TypeMode = (int)Define.TotalRanking.TYPE_STATGE;
			
        m_bMyFlag = false;

        AskRanking(m_nPage * 30);
        SetScroll();		
    }
	
    /// <summary>
    /// Switches to sum-stage mode at the current page. SetScroll, which runs last, sets the tab
    /// sprites for this mode again.
    /// </summary>
    public void Click_SumStage()
    {
        m_Button[0].normalSprite = "PopupBtn09";
        m_Button[1].normalSprite = "PopupBtn10";
        m_Button[2].normalSprite = "PopupBtn09";
        TypeMode = (int)Define.TotalRanking.TYPE_SUMSTAGE;
			
        m_bMyFlag = false;
			
        AskRanking(m_nPage * 30);
			
        SetScroll();
    }
	
    /// <summary>
    /// Ignored in my-list mode. Otherwise it steps back one page, clamped at 0 so page 0 stays 0,
    /// and requests again without calling SetScroll.
    /// </summary>
    public void Click_Prev()
    {
        if (m_bMyFlag)
            return;
		
        m_nPage--;
        if (m_nPage <= 0) {
            m_nPage = 0;
        }
        AskRanking(m_nPage * 30);
        Label_Count.text = m_nPage.ToString();
    }
	
    public void Click_Next()
    {
        if (m_bMyFlag)
            return;
	
        // On the last page the current offset is requested again and the page counter is not
        // changed.
        if (LastPage)
        {      
            AskRanking(m_nPage * 30);
            return;
        }
		
        // Nothing here limits how far the page can go; only LastPage stops it.
        m_nPage++;
			
        AskRanking(m_nPage * 30);
        Label_Count.text = m_nPage.ToString();
    }
    #endregion
    #endregion
}
