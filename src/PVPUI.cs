/*
 * Runs the PVP match screen. Show resets the two kill counters, starts the music and calls
 * StartGame. StartGame fills the board labels, starts the Run coroutine and, if auto-skill time
 * remains in PvpMgr, the AutoRun coroutine. Run counts the time limit down every frame and stops
 * when time runs out or either counter reaches the goal. ShowResult then compares the counters,
 * shows win, lose or draw, reports the points through SocketMgr and calls StageMgr Play(false).
 * The result tweens wired in Start lead to ResultEnd and RewordFinish; RewordFinish returns the
 * game to normal mode.
 */
using UnityEngine;
using System.Collections;

public class PVPUI : BaseWindow<PVPUI>
{
	public UILabel 		Label_Time;
	public UILabel 		Label_AllyKillCount;
	public UILabel 		Label_EnymyKillCount;
	public UILabel 		Label_Ally;
	public UILabel 		Label_AllyName;
	public UILabel 		Label_EnemyName;
	public GameObject 	Sprite_Board;
	public GameObject 	Sprite_GameEventStart;
	public GameObject 	Texture_Win;
	public GameObject 	Texture_Lose;
	public GameObject 	Texture_Draw;
	public GameObject 	Sprite_PVPResult;
	public GameObject 	Texture_Win2;
	public GameObject 	Texture_Lose2;
	public GameObject 	Texture_Draw2;
	public UILabel 		Label_PVPPointCount;
	float 				m_fStarttime;
	int					m_nAllyKill;
	int					m_nEnemyKill;
	/// <summary>
	/// Start time and length of each cooldown slot, four slots, indexed by the mob NPC position
	/// used in AutoRun. A length of zero marks a slot that has never been used.
	/// </summary>
	float[] m_CoolTimeStart	= new float[4];
	float[] m_CoolTime		= new float[4] {0.0f,0.0f,0.0f,0.0f};
	
    public override void Hide()
	{
        Close();
    }

    public override void Show()
	{
		// Run subtracts this from Time.time, so it is set before StartGame starts the countdown at
		// the full limit.
		m_fStarttime		= Time.time;
        Sprite_GameEventStart.SetActive(true);
        m_nAllyKill = 0;
        m_nEnemyKill = 0;
        Label_AllyKillCount.text	= "0";
        Label_EnymyKillCount.text	= "0";

		SingleTon<BgmMgr>.Instance.Play(2);
		Open();
		StartGame();
	}

	public void StartGame()
	{
		Sprite_Board.SetActive(true);
		Label_Ally.text		= SingleTon<PvpMgr>.Instance.m_kPVP.GoalKillCount.ToString();
		Label_AllyName.text		= SingleTon<PlayerMgr>.Instance.GetName();
		Label_EnemyName.text	= SingleTon<PvpMgr>.Instance.GetName();

		StartCoroutine("Run");

		if(SingleTon<PvpMgr>.Instance.GetRestAutoSkill() > 0)
		{
			StartCoroutine("AutoRun");
		}
	}
	/// <summary>
	/// Returns how far a slot's cooldown has run, from 0 to 1. With a 10 s cooldown started at time
	/// 100, time 104 gives 0.4, and from time 110 on the result is clamped to 1. An unused slot
	/// gives 0. num is not range-checked here, so it must be 0 to 3.
	/// </summary>
	public float GetCooltimeRate(int num)
	{
		if(m_CoolTime[num] == 0)	return 0;
		float fPasstime		= Time.time - m_CoolTimeStart[num];
		float fRate			= fPasstime / m_CoolTime[num];
		return Mathf.Clamp(fRate, 0,1);
	}
	public void SetCooltimeRate(int num, float fCooltime)
	{
		// Slot -1 and slots past either array are ignored rather than indexed.
		if(num == -1)	return;
		if(num >= m_CoolTimeStart.Length)	return;
		if(num >= m_CoolTime.Length)		return;
		m_CoolTimeStart[num]	= Time.time;
		m_CoolTime[num]			= fCooltime;
	}
	/// <summary>
	/// For each mob NPC i, tries both skill slots of the character PvpMgr lists at i. A slot is
	/// skipped if the table has no skill, the skill level is 0 or less, or NPC i's cooldown is
	/// still running.
	/// </summary>
	IEnumerator AutoRun()
	{
		int tcnt	= SingleTon<NPCMgr>.Instance.GetMobNPCCnt();
		for(int i=0; i<tcnt; i++)
		{
			int nIDX	= SingleTon<PvpMgr>.Instance.GetChar(i);
			for(int j=0; j<2;j++)
			{
				int nSkillIDX	= SingleTon<TableMgr>.Instance.GetCharSkill(nIDX, j);
				if (nSkillIDX == -1)			continue;	// 스킬 데이터 없음
				if(SingleTon<PvpMgr>.Instance.GetCharSkill(nIDX, j) <= 0)	continue;	// 스킬 레벨 0

				// A rate of exactly 0 also counts as ready. So in the frame one skill fires and
				// sets the cooldown, the NPC's second skill is not held back by it.
				float rate = GetCooltimeRate(i) ;
				if(rate > 0 && rate < 1)				// 스킬 사용 불가 
					continue;

				//NPC
				var pNPC	= SingleTon<NPCMgr>.Instance.GetMobNPC(i) as StageNPC2; 
				if(pNPC)
				{
					if(!pNPC.IsSkillEnable())					continue;
					SingleTon<SkillMgr>.Instance.Begin(0, pNPC, -1,nSkillIDX, false);  
					TableMgr.Skill pSkill	= SingleTon<TableMgr>.Instance.GetSkill(nSkillIDX);
					// The cooldown is stored per NPC position i, not per skill, so one firing
					// blocks both of that NPC's skills until it runs out.
					SetCooltimeRate(i, pSkill._CoolTime);
				} 
			}
		}

		// Waits one frame and starts a fresh AutoRun, so the scan repeats once per frame.
		yield return null;
		StartCoroutine("AutoRun");

	}

	/// <summary>
	/// Raises m_nEnemyKill and its label. Run and ShowResult read this counter as the enemy side's
	/// score.
	/// </summary>
	public void AddAllyKill()
    {
        m_nEnemyKill++;
        Label_EnymyKillCount.text	= string.Format("{0}",m_nEnemyKill);
    }

    public void AddEnemyKill()
    {
        m_nAllyKill++;
        Label_AllyKillCount.text	= string.Format("{0}",m_nAllyKill);
    }

    public void ResultEnd()
    {
        Sprite_PVPResult.SetActive(true);
    }

    /// <summary>
    /// Exactly one of the three branches runs. For example, 3 kills to 1 takes the win branch with
    /// WinPVPPoint. The second PVPResult argument is 0 for a win, 1 for a loss and 2 for a draw.
    /// nBooster is 1 only when RankingMgr's BPVPFlag is false.
    /// </summary>
    void ShowResult()
    {
        SingleTon<NetworkMgr>.Instance.UpdatePlayerStage();
        int nBooster   =0;
        if (!RankingMgr.Instance.BPVPFlag)
        {
            nBooster    =1;
        }
        if (m_nAllyKill > m_nEnemyKill)
        {
            Texture_Win.SetActive(true);
            Label_PVPPointCount.text    = string.Format("PVP POINT : {0}", SingleTon<PvpMgr>.Instance.m_kPVP.WinPVPPoint);
            SingleTon<SocketMgr>.Instance.PVPResult(SingleTon<PvpMgr>.Instance.m_kPVP.WinPVPPoint,0, SingleTon<PvpMgr>.Instance.IDX, 0, 0, nBooster);
        }
        if (m_nAllyKill<m_nEnemyKill)
        {
            Texture_Lose.SetActive(true);
            Label_PVPPointCount.text    = string.Format("PVP POINT : {0}", SingleTon<PvpMgr>.Instance.m_kPVP.LosePVPPoint);
            SingleTon<SocketMgr>.Instance.PVPResult(SingleTon<PvpMgr>.Instance.m_kPVP.LosePVPPoint,1, SingleTon<PvpMgr>.Instance.IDX, 0, 0, nBooster);
        }
        if (m_nAllyKill==m_nEnemyKill)
        {
            Texture_Draw.SetActive(true);
            Label_PVPPointCount.text    = string.Format("PVP POINT : {0}", SingleTon<PvpMgr>.Instance.m_kPVP.DrawPVPPoint);
            SingleTon<SocketMgr>.Instance.PVPResult(SingleTon<PvpMgr>.Instance.m_kPVP.DrawPVPPoint,2, SingleTon<PvpMgr>.Instance.IDX, 0, 0, nBooster);
        }
        // Sets StageMgr's static m_bStoped to true; onfinished1 clears it again.
        StageMgr.Instance.Play(false);
    }

    public void RewordFinish()
    {
        onfinished1();
    }

	/// <summary>
	/// Ends the match view: returns to normal mode, reverses the blind tween and sets m_bStoped
	/// back to false.
	/// </summary>
	void onfinished1()
	{
        SystemMgr.Instance.m_Mode		= SystemMgr.GAMEMODE.NORMAL;
        GameUIMgr.Instance._TweenBlind.PlayReverse();
        StageMgr.Instance.Play(true);
    }
	void onfinished2()
    {
    }
	
	public void Click_PVPPause()
	{
		// The pause button asks for confirmation. The first callback leaves the match, and the
		// second does nothing.
		TwoButtonMgr.Instance.Show(onfinished1,onfinished2, 0, 1, 248);
	}


	void Start () 
	{
		// What the scene wired: each result picture starts hidden with its tween, which plays when it
		// is shown; a result's tween ends in ResultEnd, the result board's in RewordFinish.
		foreach (GameObject gResult in new GameObject[] { Texture_Win, Texture_Lose, Texture_Draw, Sprite_PVPResult })
		{
			gResult.SetActive(false);
			gResult.GetComponent<TweenAlpha>().PlayForward();
			EventDelegate.Add(gResult.GetComponent<TweenAlpha>().onFinished, new EventDelegate(this, gResult == Sprite_PVPResult ? "RewordFinish" : "ResultEnd"));
		}
	}
	
	/// <summary>
	/// The remaining seconds are LimitTime minus the whole seconds passed. For example, LimitTime
	/// 180 with 65.7 s passed leaves 115, shown as "1:55".
	/// </summary>
	IEnumerator Run()
	{
		while(true)
		{
			float fPasstime	= Time.time - m_fStarttime;
			int nRest  = SingleTon<PvpMgr>.Instance.m_kPVP.LimitTime - (int)fPasstime;
			// Time running out leaves the loop before the label update, so ShowResult runs in that
			// frame.
			if(nRest <= 0)	break;
			int nMin = nRest / 60;
			int nSec = nRest % 60;
			Label_Time.text = string.Format("{0}:{1}" , nMin , nSec);

			// Either side reaching the goal count also ends the loop. ShowResult is reached once
			// per Run.
			if(SingleTon<PvpMgr>.Instance.m_kPVP.GoalKillCount <= m_nAllyKill)		break;
			if(SingleTon<PvpMgr>.Instance.m_kPVP.GoalKillCount <= m_nEnemyKill)		break;
			yield return null;
		}	

		ShowResult();
		yield return null;
	}


	void Update ()
	{
	}
	

	
}
