/*
 * Runs one stage scene as a singleton. Start shows the HUD for the current game mode, starts the
 * Ready coroutine and starts the timed bonus loops. Ready loads the map and path prefabs and the
 * mob and player NPCs through LoadPrefab, then MoveStart sets the Move state. FixedUpdate polls
 * that state: MoveCheck starts battle once every NPC has finished moving. BattleCheck ends the
 * battle once every NPC is done or one side is empty. BattleEnd picks Defeat or Victory. Victory
 * pays gold, advances m_Wave, and either spawns the next wave through NextWave or finishes the
 * stage. Ready, Victory and NextWave all read m_Wave to choose which wave's mobs to load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageMgr : SingleTon<StageMgr>
{
    #region   Stage
    public enum GameState
    {
        Ready,
        Move,
        Battle,
    }
    /// <summary>
    /// Hidden when a battle starts and shown again when it ends through ShowBattObject. They are
    /// also hidden once the last wave is cleared.
    /// </summary>
    public GameObject[] m_gBattleObjects;
    int                 m_Wave;
    #endregion
    #region   AutoSkill
    public GameObject   m_gAutoskill;
    public GameObject   m_gAutoLevel;
	public GameObject	m_gGOLD10;
    public GameObject   m_g10Stage;
    public CharBtn[]    m_gCharBtns;
    #endregion
    /// <summary>
    /// True from the moment MoveCheck starts a battle until BattleCheck ends it; IsBattle reports
    /// it.
    /// </summary>
    bool               m_bBattled;
    /// <summary>
    /// Static, and changed only through Play. PVPUI sets it on showing the result and clears it on
    /// leaving.
    /// </summary>
    public static bool m_bStoped;
	/// <summary>
	/// False while Ready is loading, true once every NPC is placed and moving.
	/// </summary>
	public bool			m_StageReady;
	/// <summary>
	/// Index of the next skill button AutoRun clicks; it wraps to 0 when it passes the end of the
	/// list.
	/// </summary>
	int					m_nCount		= 0;
	GameObject[]		m_SkillBtt;
	/// <summary>
	/// Time.time of the last auto level-up pass. AutoRunLevel acts at most once per second.
	/// </summary>
	float				fautolevel;

    public bool IsBattle()
    {
        return m_bBattled;
    }

    public int GetWave()
    {
        return m_Wave;
    }

    void Start()
    {
        SystemMgr.Instance.ShowNotice();

        //UIˆÊ’u’²®
        if(SystemMgr.Instance.m_Mode ==  SystemMgr.GAMEMODE.NORMAL || SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.TUTO_DUNGEON)
        {
            StageUIMgr.Instance.Show();
            FeverMgr.Instance.Show();
            DungeonUI.Instance.Hide();
            PVPUI.Instance.Hide();
        }
        else if (SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON)
        {
            DungeonUI.Instance.Show();
            StageUIMgr.Instance.Hide();
            PVPUI.Instance.Hide();
        }
        else
        {
            PVPUI.Instance.Show();
            DungeonUI.Instance.Hide();
            StageUIMgr.Instance.Hide();
        }      

		SingleTon<CWVariableMgr>.Instance.UpdateString("GAMEMODE", ((int)SystemMgr.Instance.m_Mode).ToString());

		StopCoroutine("Ready");
        StartCoroutine("Ready");

        GameUIMgr.Instance.SetNextScene("Stage");
        // The scene wires the HUD's character slots here too: slot numbers, tagged for the auto-skill.
        for (int i = 0; i < m_gCharBtns.Length; i++) { m_gCharBtns[i] = GameUIMgr.Instance._CharBtn[i]; m_gCharBtns[i]._Num = i; m_gCharBtns[i].gameObject.tag = "SkillBtt"; }
		
		SingleTon<CWVariableMgr>.Instance.StartRun();

		StartAutoSkill();
        StartAutoLevel();
		Start10Stage();
		StartGOLD10();
    }

	/// <summary>
	/// Shows the GOLD10 badge while PlayerMgr reports time left. The remaining span is shown as
	/// minutes:seconds:milliseconds, so 75.25 s becomes "01:15:250". fucGOLD10 waits one frame and
	/// calls this again, which refreshes the badge every frame and hides it once nothing remains.
	/// </summary>
	public void StartGOLD10()	// 레벨업에 대한 체크
	{
		if(SingleTon<PlayerMgr>.Instance.GetRestGOLD10() > 0)
		{
			m_gGOLD10.SetActive(true);
			UILabel pLabel    = m_gGOLD10.GetComponentInChildren<UILabel>();
			if(pLabel != null)
			{
				System.TimeSpan pSpan    = SingleTon<PlayerMgr>.Instance.GetRestSpanGOLD10();
				pLabel.text = string.Format("{0:D2}:{1:D2}:{2:D3}", (int)pSpan.TotalMinutes, pSpan.Seconds, pSpan.Milliseconds);
			}
			                       
			StartCoroutine("fucGOLD10");
		}
		else
		{
			m_gGOLD10.SetActive(false);
		}
	}

    /// <summary>
    /// Same refresh loop as StartGOLD10, driven by fuc10Stage for the 10-stage badge.
    /// </summary>
    public void Start10Stage()	// 10스테이지에 대한 체크
    {
        if(SingleTon<PlayerMgr>.Instance.GetRest10Stage() > 0)
        {
            m_g10Stage.SetActive(true);
            UILabel pLabel    = m_g10Stage.GetComponentInChildren<UILabel>();
            if(pLabel != null)
            {
                System.TimeSpan pSpan    = SingleTon<PlayerMgr>.Instance.GetRestSpan10Stage();
                pLabel.text = string.Format("{0:D2}:{1:D2}:{2:D3}", (int)pSpan.TotalMinutes, pSpan.Seconds, pSpan.Milliseconds);
            }
                                   
            StartCoroutine("fuc10Stage");
        }
        else
        {
            m_g10Stage.SetActive(false);
        }
    }

    /// <summary>
    /// Same refresh loop, but AutoRun drives it, so each pass also clicks one skill button.
    /// </summary>
    public void StartAutoSkill()
    {
        if(SingleTon<PlayerMgr>.Instance.GetRestAutoSkill() > 0)
        {
            m_gAutoskill.SetActive(true);
            UILabel pLabel    = m_gAutoskill.GetComponentInChildren<UILabel>();
            if(pLabel != null)
            {
                System.TimeSpan pSpan    = SingleTon<PlayerMgr>.Instance.GetRestSpan();
                pLabel.text = string.Format("{0:D2}:{1:D2}:{2:D3}", (int)pSpan.TotalMinutes, pSpan.Seconds, pSpan.Milliseconds);
            }
                       
            StartCoroutine("AutoRun");
        }
        else
        {
            m_gAutoskill.SetActive(false);
        }
    }

    /// <summary>
    /// Same refresh loop, driven by AutoRunLevel, which levels the characters up at most once per
    /// second.
    /// </summary>
    public void StartAutoLevel()
    {
        if(SingleTon<PlayerMgr>.Instance.GetRestAutoLevel() > 0)
        {
            m_gAutoLevel.SetActive(true);
            UILabel pLabel    = m_gAutoLevel.GetComponentInChildren<UILabel>();
            if(pLabel != null)
            {
                System.TimeSpan pSpan    = SingleTon<PlayerMgr>.Instance.GetRestSpanAutoLevel();
                pLabel.text = string.Format("{0:D2}:{1:D2}:{2:D3}", (int)pSpan.TotalMinutes, pSpan.Seconds, pSpan.Milliseconds);
            }
                
            StartCoroutine("AutoRunLevel");
        }
        else
        {
            m_gAutoLevel.SetActive(false);
        }
    }
    IEnumerator AutoRun()
    {
			// Finds the buttons tagged "SkillBtt" (Start tags the HUD character buttons) and
			// clicks one per frame in turn through SendMessage. The clicks cycle through the
			// buttons.
			m_SkillBtt = GameObject.FindGameObjectsWithTag("SkillBtt");
			if(m_SkillBtt.Length > 0)
			{
				// Wraps the index if the list shrank since the last pass.
				if(m_nCount >= m_SkillBtt.Length)
					m_nCount = 0;
				
				// A destroyed button compares equal to null in Unity. The loop then waits a
				// second, searches again and restarts from the first button.
				if(m_SkillBtt[m_nCount] == null)
				{
					yield return new WaitForSeconds(1.0f);
					m_SkillBtt = GameObject.FindGameObjectsWithTag("SkillBtt");
					m_nCount = 0;
				}
					
				
				m_SkillBtt[m_nCount].SendMessage("OnClick");
				m_nCount ++;
			}
			yield return null;
        // Restarts AutoRun only while auto-skill time remains; otherwise it hides the badge and
        // the loop stops.
        StartAutoSkill();
    }

    IEnumerator AutoRunLevel()
    {
        // fautolevel starts at 0, so the first pass happens once Time.time passes 1 s.
        if(Time.time - fautolevel > 1.0f)
		{
			fautolevel = Time.time;
	        // Levels up the first four character buttons by one, one per frame, so m_gCharBtns
	        // needs at least four entries.
	        for(int i = 0; i < 4; i++)
	        {
	            m_gCharBtns[i].Click_LVUP(1);
	            yield return null;
	        }
		}
        yield return null;
        StartAutoLevel();
    }

	IEnumerator fucGOLD10()
	{
		yield return null;
		StartGOLD10();
    }

    IEnumerator fuc10Stage()
    {
        yield return null;
        Start10Stage();
    }

    /// <summary>
    /// The Ready state does no polling. Move and Battle each check for their end condition once per
    /// physics step.
    /// </summary>
    void FixedUpdate()
    {
        switch(_GameState)
        {
            case GameState.Move:        MoveCheck();    break;
            case GameState.Battle:      BattleCheck();  break;
        }
    }

    // 패클으로 저장시키는 프리팹 생성하면서 아카라이기 기본값을 자동 Setting
    // szType == Stage or szType == Path or szType == StageNPC
    public void LoadPrefab(string szType, string _PrefabType, params int[] _PrefabNum)
    {
        // _PrefabNum[0] picks the prefab. For "StageNPC" the same number also picks the side in
        // the inner switch, and _PrefabNum[1] is the table index handed to SetNPC, so StageNPC
        // calls need two numbers. Types other than "Path" and "StageNPC", such as "Stage", fall to
        // the default case and go under this manager.
        GameObject gt	    = SingleTon<ResourceMgr>.Instance.GetPrefab(_PrefabType, _PrefabNum[0]); // 맵 뽑아오기
        switch(szType)
        {
		default:
            gt.transform.parent         = transform;
			gt.transform.localScale     = Vector3.one;
            gt.transform.localPosition  = Vector3.zero;
            break;
        case "Path":
            gt.transform.parent         = SingleTon<PathMgr>.Instance.transform;
            gt.transform.localScale     = Vector3.one;
			gt.transform.localPosition  = Vector3.zero;
			break;
		case "StageNPC":		
            gt.transform.parent         = SingleTon<NPCMgr>.Instance.transform;
            gt.transform.localScale     = Vector3.one;
            int nIndex				    = 0;			// gt 	Instantiate

            //아군 캐릭터
            switch (_PrefabNum[0])
            {  
                case 0: // 사용자 보유 캐릭터
					gt.transform.localPosition  = SingleTon<PathMgr>.Instance.GetCharStart();
					StageNPC0	pNpc0			= gt.GetComponent<StageNPC0>();

					// The NPC is registered first so its list index can be passed to SetNPC.
					nIndex				        = SingleTon<NPCMgr>.Instance.SetCharList(pNpc0);

					pNpc0.SetNPC(_PrefabNum[1], nIndex);
					break;

                //몹 캐릭터 ( 일반 )
                case 1: 
					gt.transform.localPosition  = SingleTon<PathMgr>.Instance.GetMobStart();
					StageNPC1	pNpc1			= gt.GetComponent<StageNPC1>();
					nIndex				        = SingleTon<NPCMgr>.Instance.SetMobList(pNpc1);

					pNpc1.SetNPC(_PrefabNum[1],nIndex);
					break;

                //몹 캐릭터 ( PVP )
                case 2: 
					gt.transform.localPosition  = SingleTon<PathMgr>.Instance.GetMobStart();
					StageNPC2	pNpc2			= gt.GetComponent<StageNPC2>();
					nIndex				        = SingleTon<NPCMgr>.Instance.SetMobList(pNpc2);

					pNpc2.SetNPC(_PrefabNum[1],nIndex);
					break;
            }
			break;
        }
    }

    public GameState GetState()
    {
        return _GameState;
    }
    public void SetState(GameState _State)
    {
        _GameState = _State;
    }

    IEnumerator Ready()
    {
        //Enumerator 코루틴에서 yield return null이 들어가야함
        //GamePlay 준비 실행하기 전의 로딩
        {
			Debug.Log("Ready");
			// m_StageReady stays false until every step below has run.
			m_StageReady = false;
            // Stage 정리
            if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON || SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.TUTO_DUNGEON)
            {
                // Dungeon modes load the selected dungeon's stage for both map and path. PVP uses
                // the match stage, and other modes map the player's stage through the table.
                int nSTage  = DungeonMgr.Instance.m_kSelectDungeon.Stage;
                LoadPrefab("Stage", "DungeonStage", nSTage);
                LoadPrefab("Path",  "DungeonPath", nSTage);
            }
			else if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.PVP)
			{
				LoadPrefab("Stage", "PVPStage", SingleTon<PvpMgr>.Instance.m_kPVP.Stage);
				LoadPrefab("Path",  "PVPPath", SingleTon<PvpMgr>.Instance.m_kPVP.Stage);
			}
			else
			{
	            int nSTageTableIndex    = SingleTon<TableMgr>.Instance.GetStagePrefab(SingleTon<PlayerMgr>.Instance.GetStage());
				LoadPrefab("Stage", "Stage", nSTageTableIndex);
	            LoadPrefab("Path",  "Path",  nSTageTableIndex);
			}
                   
            
            // Waits one frame between placing the map and path and spawning NPCs on it.
            yield return null;
            
            //MOB
            {
				// PVP
				if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.PVP)
				{
					// In PVP, one PVP mob is spawned per character PvpMgr lists, in that order.
					// AutoRun in PVPUI relies on this order when it pairs mob i with character i.
					int nCharCount		= SingleTon<PvpMgr>.Instance.GetCharCnt();
					for(int i=0; i<nCharCount; i++)
					{
                   		LoadPrefab("StageNPC", "StageNPC", 2, SingleTon<PvpMgr>.Instance.GetChar(i));
					}
				}
				else
				{
		            // A wave has up to 20 mob slots; a negative table index marks an empty slot.
		            for(int i = 0; i < 20; i++)
		            {
		                if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.NORMAL)   //NPC 모드
		                {
		                    int nMobIndex = SingleTon<TableMgr>.Instance.GetWaveMob(m_Wave, i);
		                    if(nMobIndex >= 0)
		                    	LoadPrefab("StageNPC", "StageNPC", 1, nMobIndex);//몹 캐릭터
		                }
                
		                else if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON || SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.TUTO_DUNGEON)   //던전 모드
		                {
		                    int nSTage  = DungeonMgr.Instance.m_kSelectDungeon.Stage;
		                    int nMobIndex = SingleTon<TableMgr>.Instance.GetWaveMob_Dungeon(nSTage, m_Wave, i);
		                    if(nMobIndex >= 0)
		                    	LoadPrefab("StageNPC", "StageNPC", 1, nMobIndex);//몹 캐릭터
		                }
		            }
				}
                          
				// PVP 요구없음
				if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.NORMAL)
				{
	                //NPC Boss 추가.
	                int nSTage      = SingleTon<PlayerMgr>.Instance.GetStage()+1;
	                // The boss is looked up by the next stage number, GetStage() + 1, and added
	                // only if the table has a row for it.
	                TableMgr.Bossmob bossrow = SingleTon<TableMgr>.Instance.FindBossmob(nSTage);
	                if(bossrow != null)
	                    LoadPrefab("StageNPC", "StageNPC", 1, bossrow.Boss);        
				}
            }    
            //MOB 끝        

            string szEvent  = SingleTon<TableMgr>.Instance.GetEventNPC(m_Wave);
            // An event NPC is placed at the position of mob 0, so at least one mob must exist when
            // the table names an event.
            if(szEvent != null && szEvent.Length > 0)
            {
                GameObject gt               = SingleTon<ResourceMgr>.Instance.GetPrefab( "NPC", szEvent);
                gt.transform.parent         = SingleTon<NPCMgr>.Instance.transform;
                gt.transform.localScale     = Vector3.one;
                StageNPC1 pNPC              = (StageNPC1)SingleTon<NPCMgr>.Instance.GetMobNPC(0);
                gt.transform.position       = pNPC.transform.position;
            }
            yield return null;
            
            {
                // Path data is reset and the character list is cleared before the player's
                // characters are registered below.
                SingleTon<PathMgr>.Instance.ResetData();
                SingleTon<NPCMgr>.Instance.ClearChar();
            }
               
            //Table
            for(int i = 0; i < SingleTon<PlayerMgr>.Instance.GetCharCnt(); i++)
            {
                // Side 0 places each owned character at the path's character start.
                LoadPrefab("StageNPC", "StageNPC", 0, SingleTon<PlayerMgr>.Instance.GetChar(i) );
            }

            //카메라 워크로 생성
            SingleTon<CameraMgr>.Instance.SetCamera(CameraMgr.m_Select);  
            
            //생성완료하면 로딩스크린 끄기
            LoadingMgr.Instance.Hide();
            //여기서 다 움직여야 함
            GameUIMgr.Instance._TweenBlind.PlayForward();
            // The loading screen and blind are handled first. MoveStart(0) then sets both sides
            // moving, which starts FixedUpdate's polling.
            MoveStart(0);
       		Debug.Log("Ready End");
			m_StageReady = true;
        }
    }
    
    /// Battle Start ------------------------------------------------------------------------------

    /*
     캐릭터가 진행한곳규먹으면
     배까
     전투시작함
     
     0 그냥 움직이기
     1 캐릭터만
     2 몹만
 
        // 장비를 투입하는방식이현상 다릅 + 맸도 할만함
     */  
    void MoveStart(int _Type)
    {
        // The state is set first, so the next physics step polls with MoveCheck. Type 0 moves both
        // sides, 1 only characters, 2 only mobs.
        SetState(GameState.Move);
        if(_Type == 0 || _Type == 1)
        {
            for(int i = 0; i < SingleTon<NPCMgr>.Instance.GetCharNPCCnt(); i++)
                SingleTon<NPCMgr>.Instance.GetCharNPC(i).MoveStart();    
        }
        if(_Type == 0 || _Type == 2)
        {
            for(int i = 0; i < SingleTon<NPCMgr>.Instance.GetMobNPCCnt(); i++)
                SingleTon<NPCMgr>.Instance.GetMobNPC(i).MoveStart();
        }
    }
            
    void MoveCheck()
    {
        //캐릭터, 몹 전부 움직임 끝날때
        //만약 머리러를 디혈편에서 단일으로 피꺼만든다면
        //피꺼도 되지않고 던져지기도함

        //true 구놀
        bool bComplete = true;
        // Every NPC is checked with no early exit; battle starts only when all of them report the
        // end of their move.
        for(int i = 0; i < SingleTon<NPCMgr>.Instance.GetCharNPCCnt(); i++)
        {
            if(SingleTon<NPCMgr>.Instance.GetCharNPC(i).IsMoveEnd() == false)
                bComplete = false;
        }
        for(int i = 0; i < SingleTon<NPCMgr>.Instance.GetMobNPCCnt(); i++)
        {
            if(SingleTon<NPCMgr>.Instance.GetMobNPC(i).IsMoveEnd() == false)
                bComplete = false;
        }
        //최종 조건
        if(bComplete == true)
        {
            // BattleStart switches the state to Battle, so FixedUpdate moves on to BattleCheck.
            BattleStart();
            m_bBattled  = true;
            ShowBattObject(false);
        }
    }

    void ShowBattObject(bool flag)
    {
        foreach(GameObject Game in m_gBattleObjects)
        {
            Game.SetActive(flag);
        }
    }
            
    //Battle Start ------------------------------------------------------------------------------
    /*
     전투시윤전부 !!!!
     캐릭터 몹 전부 전투 움직임 끝날때
     유저의 젊은 상태가 전투시작과 조인이되어서 몹의 공격 릍추는상태라면
     유저의 전투에 방해가 된다고 어삡한 테스트다운
     엄징
     어삡한걍이 신형할교수님하하
     */
    void BattleStart()
    {
        // Mobs enter battle before the player's characters.
        SetState(GameState.Battle);
        StageUIMgr.Instance.BombCheck();
        for(int i = 0; i < SingleTon<NPCMgr>.Instance.GetMobNPCCnt(); i++)
        {
            SingleTon<NPCMgr>.Instance.GetMobNPC(i).BattleStart();
        }
                
        for(int i = 0; i < SingleTon<NPCMgr>.Instance.GetCharNPCCnt(); i++)
        {
            SingleTon<NPCMgr>.Instance.GetCharNPC(i).BattleStart();
        }
    }

    void BattleCheck()
    {
        //캐릭터, 몹 전부 전투 끝날때
        //만약 머리러를 디혈편에서 단일으로 피꺼만든다면
        //피꺼도 되지않고 던져지기도함
        bool bComplete  = true;
        
		if(SingleTon<SystemMgr>.Instance == null)				return;
        // In PVP the battle end is never decided here; PVPUI's Run decides it.
        if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.PVP)	return;	// PVP PVPUI 처리.
		if(CommentUrl.g_bComment)				return;

        for(int i = 0; i < SingleTon<NPCMgr>.Instance.GetCharNPCCnt(); i++)
        {
            if(SingleTon<NPCMgr>.Instance.GetCharNPC(i).IsBattleEnd() == false)
                bComplete = false;
        }
        for(int i = 0; i < SingleTon<NPCMgr>.Instance.GetMobNPCCnt(); i++)
        {
            if(SingleTon<NPCMgr>.Instance.GetMobNPC(i).IsBattleEnd() == false)
                bComplete = false;
        }
        // One empty side ends the battle even if the other side is still busy. For example, the
        // last mob gone makes the mob count 0.
        if(bComplete == true || SingleTon<NPCMgr>.Instance.GetCharNPCCnt() == 0 || SingleTon<NPCMgr>.Instance.GetMobNPCCnt() == 0)
        {
            BattleEnd();
            m_bBattled  = false;

            ShowBattObject(true);
        }
    }

    void BattleEnd()
    {
        // Back to Ready, so FixedUpdate stops polling. If both sides are empty, the character
        // check comes first and the result is a defeat. If both sides still have NPCs, neither
        // outcome runs.
        SetState(GameState.Ready);
        if(SingleTon<NPCMgr>.Instance.GetCharNPCCnt() == 0)//캐릭터 덕분에
        {
            if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON)   //던전 모드
            {
                DungeonUI.Instance.Sprite_GameEventFail.SetActive(true);
                return;
            }
            Defeat();
        }
           
        else if(SingleTon<NPCMgr>.Instance.GetMobNPCCnt() == 0)//몹 캐릭터 덕분에
            Victory();
    }

    // Next Stage
    void Victory()
    {
		// Example: stage gold 100 plus skill gold 20 gives 120, doubled to 240 while GOLD10 is
		// active. GetNationGold then adjusts the total before it is added as resource 0.
		int nDrop       = SingleTon<PlayerMgr>.Instance.GetStageGold();
        int nDrop2      = SingleTon<PlayerMgr>.Instance.GetSkillGold(true);
		int nTotal		= nDrop + nDrop2; 
		if(SingleTon<PlayerMgr>.Instance.IsGOLD10())		nTotal *= 2;

		nTotal			= SingleTon<PlayerMgr>.Instance.GetNationGold(nTotal);

        SingleTon<PlayerMgr>.Instance.AddResource(0, nTotal, false);
        m_Wave++;
            
        // Modes other than the dungeons and normal leave nChk at 0, so they always take the
        // stage-finished branch.
        int nChk        = 0;    //각 게임 모드별 블락단위의 histroy점검
        // 과제 던전 모드
        if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON || SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.TUTO_DUNGEON)
		{
			int nSTage	= DungeonMgr.Instance.m_kSelectDungeon.Stage;
            nChk        = SingleTon<TableMgr>.Instance.GetWaveCnt_Dungeon(nSTage);
		}
        if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.NORMAL)
        	nChk        = SingleTon<TableMgr>.Instance.GetWaveCnt();

        // With 3 waves, clearing wave 1 makes m_Wave 2, which is below 3, so the next wave spawns.
        // Clearing wave 2 makes it 3, and the stage is finished.
        if(m_Wave < nChk)
        {
            // The stop before the start keeps only one NextWave running.
            StopCoroutine("NextWave");
            StartCoroutine("NextWave");
        }
        else
        {
            // 승정시
            ShowBattObject(false);
            // 투자모드
            if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON)
                DungeonUI.Instance.Sprite_GameEventSuccess.SetActive(true);
            // ÀÏ¹ÝÀû ½ºÅ×ÀÌÁö ·¹º§ ÇÏ³ª¾ ¿Ã¸®´ÂÁ¾·á
            if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.NORMAL)
            {
				// Normal mode closes the blind through Defeat. It then adds one stage, unless a
				// tutorial production root is active.
				Defeat();	
				if(CWProductionRoot.m_gProductionRoot && CWProductionRoot.m_gProductionRoot.m_Tutorial)
					return;
				SingleTon<PlayerMgr>.Instance.AddStage(1, true);
            }
            // the tutorial dungeon cleared: the tutorial ends
            if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.TUTO_DUNGEON)
                DungeonUI.Instance.Click_Exit();
        }
    }

    //짹멤 친구들아
    void Defeat()
    {
        //게임 끝나기
        GameUIMgr.Instance._TweenBlind.PlayReverse();      
    }

    /// <summary>
    /// The only writer of m_bStoped: true clears it and false sets it.
    /// </summary>
    public void Play(bool flag)
    {
        if(flag == true)
            m_bStoped = false;
        else
            m_bStoped = true;
    }

    /// <summary>
    /// Spawns the wave m_Wave now points to, using the same 20-slot lookup as Ready. After one
    /// frame it moves only the mobs (type 2); the player's characters stay where they are.
    /// </summary>
    IEnumerator NextWave()
    {
        //과제던전 모드
        for(int i = 0; i < 20; i++)
        {
            int nIndex  = 0;
            if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON || SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.TUTO_DUNGEON)
            {
				int nSTage2			= DungeonMgr.Instance.m_kSelectDungeon.Stage;
                nIndex	  = SingleTon<TableMgr>.Instance.GetWaveMob_Dungeon(nSTage2, m_Wave, i);
            }
            if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.NORMAL)
                nIndex    = SingleTon<TableMgr>.Instance.GetWaveMob(m_Wave, i);
           
            if(nIndex >= 0)
                LoadPrefab("StageNPC", "StageNPC", 1, nIndex);//몹 캐릭터
        }

        yield return null;
        //충전해준다 로딩된캐릭터’에 대한 처리처럼 몹도 움직이게 해야함
        MoveStart(2);
    }

    /// <summary>
    /// Defaults to Ready, the first enum value, so FixedUpdate does nothing until MoveStart runs.
    /// </summary>
    GameState    _GameState;
}
