/*
 * A ranking popup. It asks the network manager for one page of the ranking, or for the player's
 * attack list, and shows the chosen rows in the second dynamic scroll. The first scroll lists one
 * row per ranking reward table entry. Rows come in through the public SetRanking and SetMyAttack
 * methods, which append to m_AllRanklist and m_MyAttacklist. SetScroll copies the list picked by
 * BPVPFlag into m_Ranklist, which backs the scroll, and then places the cursor. The click handlers
 * change the page, the my-list toggle and the mode, ask again for data, then call SetScroll.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingMgr : ScrollPopup<RankingMgr>
{
	public UILabel Label_Rank;
	public UILabel Label_NickName;
	public UILabel Label_Point;
	public UILabel Label_SeasonTime;
	public UILabel[] _LabelLanguage;
	public UIButton[] m_Button;
	public UITexture Texture_Tier;
	public UILabel Label_DefenseTime;
	public UILabel Label_money2Count;
	public UILabel Label_money3Count;
	public UILabel Label_HistoryCount;
	public UILabel Label_Count;
	public GameObject Sprite_page;

	private int tier;
	private int resource2;
	private int resource3;

	public int m_nMyID;
	bool m_bMyFlag = false;
	/// <summary>
	/// Set from outside through LastPage; while it is true, Click_Next asks again for the current
	/// page instead of moving forward.
	/// </summary>
	bool lastPage = false;
	int myRank = 0;
	int myPoint = 0;
	public int m_nOldRank;
	/// <summary>
	/// The linenum of the player's own row in the last SetRanking batch; SetScroll puts the cursor
	/// there in PVP my-list mode.
	/// </summary>
	int m_nMyCursor = 0;
	int m_nMyStageCursor = 0;
	int m_nLoss = 0;
	int m_Win = 0;
	int m_nPage = 0;

	/// <summary>
	/// One row of either list; SetRanking fills nIndex, while SetMyAttack leaves it at 0 and fills
	/// bResult instead.
	/// </summary>
	public class Rank
	{
		public int nIndex;
		public int _IDX;
		public int nRanking;
		public int _Point;
		public int nFlag;
		public string szname;

		public int nChar1;
		public int nChar2;
		public int nChar3;
		public int nChar4;

		public int nRes2;
		public int nRes3;

		public int nW1;
		public int nW2;
		public int nW3;
		public int nW4;

		public string szDetecttime;

		public bool bResult;
	}

	/// <summary>
	/// The list the second scroll shows; SetScroll clears it and refills it in full from one of the
	/// two source lists.
	/// </summary>
	public List<Rank> m_Ranklist = new List<Rank>();
	public List<Rank> m_MyRanklist = new List<Rank>();

	public List<Rank> m_AllRanklist = new List<Rank>();
	public List<Rank> m_MyAttacklist = new List<Rank>();

	bool bPVPFlag = true;

	public bool BPVPFlag
	{
		get { return bPVPFlag; }
		set { bPVPFlag = value; }
	}

	public int m_nLimitAttack = 30;
	string m_MyDetecttime = string.Empty;

	public int Tier
	{
		get { return this.tier; }
		set { this.tier = value; }
	}

	public int Resource2 {
		get { return this.resource2; }
		set { this.resource2 = value; }
	}

	public int Resource3 {
		get { return this.resource3; }
		set { this.resource3 = value; }
	}

	public int MyRank
	{
		get { return this.myRank; }
		set { this.myRank = value; }
	}

	public int MyPoint
	{
		get { return this.myPoint; }
		set { this.myPoint = value; }
	}

	public bool LastPage
	{
		get { return this.lastPage; }
		set { this.lastPage = value; }
	}

	/// <summary>
	/// Resets paging, the toggles and the player's own rank and point, so the next Show starts at
	/// page 0 in PVP mode; Click_Close calls this, Hide does not.
	/// </summary>
	public void Clear()
	{
		BPVPFlag = true;
		m_nPage = 0;
		m_bMyFlag = false;
		MyRank = 0;
		MyPoint = 0;
		m_nMyCursor = 0;
		m_nMyStageCursor = 0;
		m_Ranklist.Clear();
		_DynamicScroll[1].SetCnt(0);	// the rows go with the list, or Show draws rows of an empty list
	}

	public bool IsMyList()
	{
		return m_bMyFlag;
	}

	public override void Show()
	{
		_LabelLanguage[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_LabelLanguage[0], 358);

		BPVPFlag = true;

		// Scroll 0 gets its count from the reward table; scroll 1 keeps whatever count it had
		// until SetScroll runs.
		for (int i = 0; i < _DynamicScroll.Length; i++)
		{
			_DynamicScroll[i].gameObject.SetActive(true);

			if( i == 0 ) _DynamicScroll[i].SetCnt(SingleTon<TableMgr>.Instance.RankingRewardTable.Count);

			_DynamicScroll[i].SetList();
		}

		// The request offset is the page times 30, so page 2 asks from 60.
		AskRanking(m_nPage * 30);

		string Rankday = SingleTon<SystemMgr>.Instance.m_Rankday;
		System.DateTime _revisionDayTime2 = System.DateTime.Parse(Rankday);
		System.DateTime now2 = System.DateTime.Now;
		// Remaining season time; for example, 2 days and 5 hours left shows Hours 5 padded as "05"
		// and Days 2.
		System.TimeSpan rankingDay = _revisionDayTime2 - now2;

		int nSecond = rankingDay.Seconds;

		if (Label_SeasonTime)
		{
			Label_SeasonTime.text = string.Format("[ffffff]{0,10:D2}[f9be5c] hours , [ffffff]{1}[f9be5c] days", rankingDay.Hours, rankingDay.Days);
		}

		GameObject Label_Sort = CyraLio.CWLib.FindChild(gameObject, "Label_Sort");
		UILabel labelSort = Label_Sort.GetComponent<UILabel>();
		
		labelSort.text = SingleTon<TableMgr>.Instance.GetLanguage(137);

		m_Button[0].normalSprite = "PopupBtn10";
		m_Button[1].normalSprite = "PopupBtn09";

		// The tier texture is loaded only for a tier of 0 or more; with a negative tier the
		// texture keeps what it last showed.
		if (Texture_Tier && Tier > -1) {
			Texture_Tier.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("ranking", string.Format("RankingGrade{0}", Tier));
		}
		if (Label_money2Count) {
			Label_money2Count.text = string.Format("{0}", Resource2);
		}
		if (Label_money3Count) {
			Label_money3Count.text = string.Format("{0}", Resource3);
		}

		if (Label_HistoryCount)
		{
			Label_HistoryCount.text = string.Format("[ffffff]{0} [f9be5c]Win [ffffff]{1} [f9be5c]Lose", m_Win, m_nLoss);
		}

		// The defence end time is parsed only when the string is longer than 8 characters; an
		// empty string, a short string or a time already past all show language entry 591.
		if (m_MyDetecttime != null && m_MyDetecttime.Length > 8)
		{
			System.DateTime _revisionDayTime = System.DateTime.Parse(m_MyDetecttime);
			System.DateTime now = System.DateTime.Now;
			System.TimeSpan result = _revisionDayTime - now;
			if (result.TotalSeconds > 0) {
				if (Label_DefenseTime)
				{
					// Minutes is the remainder and TotalHours is truncated; for example, 90
					// minutes left gives "30 min, 1 hours".
					Label_DefenseTime.text = string.Format("[ffffff]{0,10:D2}[f9be5c] min , [ffffff]{1}[f9be5c] hours", result.Minutes, (int)result.TotalHours);
				}

			} else {
				if (Label_DefenseTime)
				{
					Label_DefenseTime.text = SingleTon<TableMgr>.Instance.GetLanguage(591);
				}
			}
		} else {
			if (Label_DefenseTime)
			{
				Label_DefenseTime.text = SingleTon<TableMgr>.Instance.GetLanguage(591);
			}
		}
			

		if (Label_Count) {
			Label_Count.text = m_nPage.ToString();
		}

		Open();
	}

	void AskMyAttack()
	{

		m_AllRanklist.Clear();
		m_MyAttacklist.Clear();

		SingleTon<NetworkMgr>.Instance.MyAttackList();

	}

	/// <summary>
	/// Both lists are cleared before every request, so rows from an earlier reply never mix with
	/// the new ones.
	/// </summary>
	void AskRanking(int nPage)
	{
		m_AllRanklist.Clear();
		m_MyAttacklist.Clear();

		SingleTon<NetworkMgr>.Instance.SelectRanking(nPage);
	}

	public void SetMyAttack(int num, int rank, int npoint, string szname, int nRes2, int nRes3, int char1, int char2, int char3, int char4, int w1, int w2, int w3, int w4, string ldetect, int nResult, int nFlag)
	{
		
		Rank rk = new Rank();
		rk._IDX = num;
		rk.nRanking = rank;
		rk._Point = npoint;
		// A flag of zero or less is replaced by 110 here, as it is in SetRanking.
		if (nFlag <= 0) {
			nFlag = 110;
		}
		rk.nFlag = nFlag;
		rk.szname = szname;


		rk.nChar1 = char1;
		rk.nChar2 = char2;
		rk.nChar3 = char3;
		rk.nChar4 = char4;

		rk.nW1 = w1;
		rk.nW2 = w2;
		rk.nW3 = w3;
		rk.nW4 = w4;

		rk.nRes2 = nRes2;
		rk.nRes3 = nRes3;


		rk.szDetecttime = ldetect;

		// Only a result of exactly 1 counts as true; every other value is false.
		if (nResult == 1)
		{
			rk.bResult = true;
		}
		else
		{
			rk.bResult = false;
		}

		m_MyAttacklist.Add(rk);
	}

	public void SetMyData(int nOldRank, int rank, int npoint, string ldetect, int nWin, int nLoss)
	{
		m_nOldRank = nOldRank;
		MyRank = rank;
		MyPoint = npoint;

		m_MyDetecttime = ldetect;

		m_Win = nWin;
		m_nLoss = nLoss;
	}

	public void SetRanking(int linenum, int nIndex, int nIDX, int rank, int npoint, string szname, int nRes2, int nRes3, int char1, int char2, int char3, int char4, int w1, int w2, int w3, int w4, string ldetect, int nFlag)
	{

		Rank rk = new Rank();
		rk.nIndex = nIndex;
		rk._IDX = nIDX;
		rk.nRanking = rank;
		rk._Point = npoint;
		if (nFlag <= 0) {
			nFlag = 110;
		}
		rk.nFlag = nFlag;
		rk.szname = szname;

		rk.nChar1 = char1;
		rk.nChar2 = char2;
		rk.nChar3 = char3;
		rk.nChar4 = char4;

		rk.nW1 = w1;
		rk.nW2 = w2;
		rk.nW3 = w3;
		rk.nW4 = w4;

		rk.nRes2 = nRes2;
		rk.nRes3 = nRes3;

		rk.szDetecttime = ldetect;

		m_AllRanklist.Add(rk);

		// When this row belongs to the logged-in player, its linenum is kept as the cursor target
		// for the my-list view.
		if (rk._IDX == SingleTon<PlayerMgr>.Instance.GetIDX())
		{
			m_nMyCursor = linenum;
		}
	}

	public void SetScroll()
	{
		// BPVPFlag picks the source: the ranking page when true, the attack list when false.
		if (BPVPFlag)
		{

			m_Ranklist.Clear();

			m_Ranklist.AddRange(m_AllRanklist);
			GameObject Label_Sort = CyraLio.CWLib.FindChild(gameObject, "Label_Sort");
			Label_Sort.SetActive(true);
			UILabel labelSort = Label_Sort.GetComponent<UILabel>();

			labelSort.text = SingleTon<TableMgr>.Instance.GetLanguage(137);

		}
		else
		{

			m_Ranklist.Clear();

			m_Ranklist.AddRange(m_MyAttacklist);
			GameObject Label_Sort = CyraLio.CWLib.FindChild(gameObject, "Label_Sort");

			UILabel labelSort = Label_Sort.GetComponent<UILabel>();

			labelSort.text = SingleTon<TableMgr>.Instance.GetLanguage(137);

		}

		// My-list mode shows sort text 138 and hides the page indicator, because Click_Prev and
		// Click_Next do nothing in that mode.
		if (m_bMyFlag)
		{
			GameObject Label_Sort = CyraLio.CWLib.FindChild(gameObject, "Label_Sort");

			UILabel labelSort = Label_Sort.GetComponent<UILabel>();

			labelSort.text = SingleTon<TableMgr>.Instance.GetLanguage(138);

			Sprite_page.SetActive(false);
		}
		else
		{
			Sprite_page.SetActive(true);
		}

		if (Label_Rank)
		{
			Label_Rank.text = MyRank.ToString();
		}

		if (Label_NickName)
		{
			Label_NickName.text = SingleTon<PlayerMgr>.Instance.GetName();
		}

		if (Label_Point)
		{
			Label_Point.text = MyPoint.ToString();
		}

		// The scroll is rebuilt only while the first visible panel is active; otherwise only
		// m_Ranklist and the labels change.
		if (_Visible[0].activeSelf)
		{
			_DynamicScroll[1].SetCnt(m_Ranklist.Count);
			_DynamicScroll[1].SetList();
			_DynamicScroll[1].PositionReset();
		}

		// The cursor goes to the top outside my-list mode, to the player's own line in PVP my-list
		// mode, and to m_nMyStageCursor otherwise.
		if (!m_bMyFlag)
		{
			_DynamicScroll[1].SetCursor(0);
		}
		else if (BPVPFlag)
		{
			_DynamicScroll[1].SetCursor(m_nMyCursor);
		}
		else
		{
			_DynamicScroll[1].SetCursor(m_nMyStageCursor);
		}

	}

	public override void Hide()
	{
		Close();
	}

	public override void Click_Close()
	{
		Clear();

		Close();
	}

	/// <summary>
	/// Toggles between the ranking around the player and the paged ranking; leaving my-list mode
	/// always goes back to page 0.
	/// </summary>
	public void Click_Sort()
	{
		m_bMyFlag = !m_bMyFlag;
		if (m_bMyFlag)
		{
			// Asks with m_nMyID minus 10 where paging passes m_nPage times 30; for m_nMyID 57 that
			// is 47. The page label is blanked.
			AskRanking(m_nMyID - 10);
			Label_Count.text = string.Empty;
		}
		else
		{
			m_nPage = 0;
			AskRanking(m_nPage * 30);
			Label_Count.text = m_nPage.ToString();
		}

		SetScroll();
	}

	public void Click_Pvp()
	{
		m_Button[0].normalSprite = "PopupBtn10";
		m_Button[1].normalSprite = "PopupBtn09";

		BPVPFlag = true;
		AskRanking(m_nPage * 30);
		SetScroll();
	}

	/// <summary>
	/// Asks for the attack list and switches the tab sprites; it also clears my-list mode, so
	/// SetScroll puts the cursor at 0 and shows the page indicator.
	/// </summary>
	public void Click_MyAttack()
	{
		AskMyAttack();

		m_Button[0].normalSprite = "PopupBtn09";
		m_Button[1].normalSprite = "PopupBtn10";

		BPVPFlag = false;
		m_bMyFlag = false;
		SetScroll();
	}

	/// <summary>
	/// Paging works only in PVP mode with my-list off.
	/// </summary>
	public void Click_Prev()
	{
		if (!BPVPFlag)
		{
			return;
		}

		if (m_bMyFlag)
		{
			return;
		}

		// The page is clamped at 0; pressing on page 0 asks again for page 0.
		m_nPage--;
		if (m_nPage <= 0) {
			m_nPage = 0;
		}
		AskRanking(m_nPage * 30);
		Label_Count.text = m_nPage.ToString();
	}

	public void Click_Next()
	{
		if (!BPVPFlag)
		{
			return;
		}

		if (m_bMyFlag)
		{
			return;
		}

		// On the last page the current page is asked for again, and neither the page number nor
		// its label changes.
		if (LastPage) {
			AskRanking(m_nPage * 30);
			return;
		}
		m_nPage++;
		AskRanking(m_nPage * 30);
		Label_Count.text = m_nPage.ToString();
	}
}
