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
    bool               m_bBattled;
    public static bool m_bStoped;
	public bool			m_StageReady;
	int					m_nCount		= 0;
	GameObject[]		m_SkillBtt;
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

	public void StartGOLD10()	// ·¹º§¾÷¿¡ ´ëÇÑ Ã¼Å©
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

    public void Start10Stage()	// 10½ºÅ×ÀÌÁö¿¡ ´ëÇÑ Ã¼Å©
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
			m_SkillBtt = GameObject.FindGameObjectsWithTag("SkillBtt");
			if(m_SkillBtt.Length > 0)
			{
				if(m_nCount >= m_SkillBtt.Length)
					m_nCount = 0;
				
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
        StartAutoSkill();
    }

    IEnumerator AutoRunLevel()
    {
        if(Time.time - fautolevel > 1.0f)
		{
			fautolevel = Time.time;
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

    void FixedUpdate()
    {
        switch(_GameState)
        {
            case GameState.Move:        MoveCheck();    break;
            case GameState.Battle:      BattleCheck();  break;
        }
    }

    // ÆÐÅ¬À¸·Î ÀúÀå½ÃÅ°´Â ÇÁ¸®ÆÕ »ý¼ºÇÏ¸é¼­ ¾ÆÄ«¶óÀÌ±â ±âº»°ªÀ» ÀÚµ¿ Setting
    // szType == Stage or szType == Path or szType == StageNPC
    public void LoadPrefab(string szType, string _PrefabType, params int[] _PrefabNum)
    {
        GameObject gt	    = SingleTon<ResourceMgr>.Instance.GetPrefab(_PrefabType, _PrefabNum[0]); // ¸Ê »Ì¾Æ¿À±â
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

            //¾Æ±º Ä³¸¯ÅÍ
            switch (_PrefabNum[0])
            {  
                case 0: // »ç¿ëÀÚ º¸À¯ Ä³¸¯ÅÍ
					gt.transform.localPosition  = SingleTon<PathMgr>.Instance.GetCharStart();
					StageNPC0	pNpc0			= gt.GetComponent<StageNPC0>();

					nIndex				        = SingleTon<NPCMgr>.Instance.SetCharList(pNpc0);

					pNpc0.SetNPC(_PrefabNum[1], nIndex);
					break;

                //¸÷ Ä³¸¯ÅÍ ( ÀÏ¹Ý )
                case 1: 
					gt.transform.localPosition  = SingleTon<PathMgr>.Instance.GetMobStart();
					StageNPC1	pNpc1			= gt.GetComponent<StageNPC1>();
					nIndex				        = SingleTon<NPCMgr>.Instance.SetMobList(pNpc1);

					pNpc1.SetNPC(_PrefabNum[1],nIndex);
					break;

                //¸÷ Ä³¸¯ÅÍ ( PVP )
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
        //Enumerator ÄÚ·çÆ¾¿¡¼­ yield return nullÀÌ µé¾î°¡¾ßÇÔ
        //GamePlay ÁØºñ ½ÇÇàÇÏ±â ÀüÀÇ ·Îµù
        {
			Debug.Log("Ready");
			m_StageReady = false;
            // Stage Á¤¸®
            if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON || SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.TUTO_DUNGEON)
            {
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
                   
            
            yield return null;
            
            //MOB
            {
				// PVP
				if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.PVP)
				{
					int nCharCount		= SingleTon<PvpMgr>.Instance.GetCharCnt();
					for(int i=0; i<nCharCount; i++)
					{
                   		LoadPrefab("StageNPC", "StageNPC", 2, SingleTon<PvpMgr>.Instance.GetChar(i));
					}
				}
				else
				{
		            for(int i = 0; i < 20; i++)
		            {
		                if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.NORMAL)   //NPC ¸ðµå
		                {
		                    int nMobIndex = SingleTon<TableMgr>.Instance.GetWaveMob(m_Wave, i);
		                    if(nMobIndex >= 0)
		                    	LoadPrefab("StageNPC", "StageNPC", 1, nMobIndex);//¸÷ Ä³¸¯ÅÍ
		                }
                
		                else if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON || SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.TUTO_DUNGEON)   //´øÀü ¸ðµå
		                {
		                    int nSTage  = DungeonMgr.Instance.m_kSelectDungeon.Stage;
		                    int nMobIndex = SingleTon<TableMgr>.Instance.GetWaveMob_Dungeon(nSTage, m_Wave, i);
		                    if(nMobIndex >= 0)
		                    	LoadPrefab("StageNPC", "StageNPC", 1, nMobIndex);//¸÷ Ä³¸¯ÅÍ
		                }
		            }
				}
                          
				// PVP ¿ä±¸¾øÀ½
				if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.NORMAL)
				{
	                //NPC Boss Ãß°¡.
	                int nSTage      = SingleTon<PlayerMgr>.Instance.GetStage()+1;
	                TableMgr.Bossmob bossrow = SingleTon<TableMgr>.Instance.FindBossmob(nSTage);
	                if(bossrow != null)
	                    LoadPrefab("StageNPC", "StageNPC", 1, bossrow.Boss);        
				}
            }    
            //MOB ³¡        

            string szEvent  = SingleTon<TableMgr>.Instance.GetEventNPC(m_Wave);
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
                SingleTon<PathMgr>.Instance.ResetData();
                SingleTon<NPCMgr>.Instance.ClearChar();
            }
               
            //Table
            for(int i = 0; i < SingleTon<PlayerMgr>.Instance.GetCharCnt(); i++)
            {
                LoadPrefab("StageNPC", "StageNPC", 0, SingleTon<PlayerMgr>.Instance.GetChar(i) );
            }

            //Ä«¸Þ¶ó ¿öÅ©·Î »ý¼º
            SingleTon<CameraMgr>.Instance.SetCamera(CameraMgr.m_Select);  
            
            //»ý¼º¿Ï·áÇÏ¸é ·Îµù½ºÅ©¸° ²ô±â
            LoadingMgr.Instance.Hide();
            //¿©±â¼­ ´Ù ¿òÁ÷¿©¾ß ÇÔ
            GameUIMgr.Instance._TweenBlind.PlayForward();
            MoveStart(0);
       		Debug.Log("Ready End");
			m_StageReady = true;
        }
    }
    
    /// Battle Start ------------------------------------------------------------------------------

    /*
     Ä³¸¯ÅÍ°¡ ÁøÇàÇÑ°÷±Ô¸ÔÀ¸¸é
     ¹è±î
     ÀüÅõ½ÃÀÛÇÔ
     
     0 ±×³É ¿òÁ÷ÀÌ±â
     1 Ä³¸¯ÅÍ¸¸
     2 ¸÷¸¸
 
        // Àåºñ¸¦ ÅõÀÔÇÏ´Â¹æ½ÄÀÌÇö»ó ´Ù¸¨ + ¸Ìµµ ÇÒ¸¸ÇÔ
     */  
    void MoveStart(int _Type)
    {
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
        //Ä³¸¯ÅÍ, ¸÷ ÀüºÎ ¿òÁ÷ÀÓ ³¡³¯¶§
        //¸¸¾à ¸Ó¸®·¯¸¦ µðÇ÷Æí¿¡¼­ ´ÜÀÏÀ¸·Î ÇÇ²¨¸¸µç´Ù¸é
        //ÇÇ²¨µµ µÇÁö¾Ê°í ´øÁ®Áö±âµµÇÔ

        //true ±¸³î
        bool bComplete = true;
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
        //ÃÖÁ¾ Á¶°Ç
        if(bComplete == true)
        {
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
     ÀüÅõ½ÃÀ±ÀüºÎ !!!!
     Ä³¸¯ÅÍ ¸÷ ÀüºÎ ÀüÅõ ¿òÁ÷ÀÓ ³¡³¯¶§
     À¯ÀúÀÇ ÀþÀº »óÅÂ°¡ ÀüÅõ½ÃÀÛ°ú Á¶ÀÎÀÌµÇ¾î¼­ ¸÷ÀÇ °ø°Ý ¸¬Ãß´Â»óÅÂ¶ó¸é
     À¯ÀúÀÇ ÀüÅõ¿¡ ¹æÇØ°¡ µÈ´Ù°í ¾î»äÇÑ Å×½ºÆ®´Ù¿î
     ¾öÂ¡
     ¾î»äÇÑ°ÁÀÌ ½ÅÇüÇÒ±³¼ö´ÔÇÏÇÏ
     */
    void BattleStart()
    {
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
        //Ä³¸¯ÅÍ, ¸÷ ÀüºÎ ÀüÅõ ³¡³¯¶§
        //¸¸¾à ¸Ó¸®·¯¸¦ µðÇ÷Æí¿¡¼­ ´ÜÀÏÀ¸·Î ÇÇ²¨¸¸µç´Ù¸é
        //ÇÇ²¨µµ µÇÁö¾Ê°í ´øÁ®Áö±âµµÇÔ
        bool bComplete  = true;
        
		if(SingleTon<SystemMgr>.Instance == null)				return;
        if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.PVP)	return;	// PVP PVPUI Ã³¸®.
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
        if(bComplete == true || SingleTon<NPCMgr>.Instance.GetCharNPCCnt() == 0 || SingleTon<NPCMgr>.Instance.GetMobNPCCnt() == 0)
        {
            BattleEnd();
            m_bBattled  = false;

            ShowBattObject(true);
        }
    }

    void BattleEnd()
    {
        SetState(GameState.Ready);
        if(SingleTon<NPCMgr>.Instance.GetCharNPCCnt() == 0)//Ä³¸¯ÅÍ ´öºÐ¿¡
        {
            if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON)   //´øÀü ¸ðµå
            {
                DungeonUI.Instance.Sprite_GameEventFail.SetActive(true);
                return;
            }
            Defeat();
        }
           
        else if(SingleTon<NPCMgr>.Instance.GetMobNPCCnt() == 0)//¸÷ Ä³¸¯ÅÍ ´öºÐ¿¡
            Victory();
    }

    // Next Stage
    void Victory()
    {
		int nDrop       = SingleTon<PlayerMgr>.Instance.GetStageGold();
        int nDrop2      = SingleTon<PlayerMgr>.Instance.GetSkillGold(true);
		int nTotal		= nDrop + nDrop2; 
		if(SingleTon<PlayerMgr>.Instance.IsGOLD10())		nTotal *= 2;

		nTotal			= SingleTon<PlayerMgr>.Instance.GetNationGold(nTotal);

        SingleTon<PlayerMgr>.Instance.AddResource(0, nTotal, false);
        m_Wave++;
            
        int nChk        = 0;    //°¢ °ÔÀÓ ¸ðµåº° ºí¶ô´ÜÀ§ÀÇ histroyÁ¡°Ë
        // °úÁ¦ ´øÀü ¸ðµå
        if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON || SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.TUTO_DUNGEON)
		{
			int nSTage	= DungeonMgr.Instance.m_kSelectDungeon.Stage;
            nChk        = SingleTon<TableMgr>.Instance.GetWaveCnt_Dungeon(nSTage);
		}
        if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.NORMAL)
        	nChk        = SingleTon<TableMgr>.Instance.GetWaveCnt();

        if(m_Wave < nChk)
        {
            StopCoroutine("NextWave");
            StartCoroutine("NextWave");
        }
        else
        {
            // ½ÂÁ¤½Ã
            ShowBattObject(false);
            // ÅõÀÚ¸ðµå
            if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON)
                DungeonUI.Instance.Sprite_GameEventSuccess.SetActive(true);
            // ÀÏ¹ÝÀû ½ºÅ×ÀÌÁö ·¹º§ ÇÏ³ª¾ ¿Ã¸®´ÂÁ¾·á
            if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.NORMAL)
            {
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

    //Â±¸â Ä£±¸µé¾Æ
    void Defeat()
    {
        //°ÔÀÓ ³¡³ª±â
        GameUIMgr.Instance._TweenBlind.PlayReverse();      
    }

    public void Play(bool flag)
    {
        if(flag == true)
            m_bStoped = false;
        else
            m_bStoped = true;
    }

    IEnumerator NextWave()
    {
        //°úÁ¦´øÀü ¸ðµå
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
                LoadPrefab("StageNPC", "StageNPC", 1, nIndex);//¸÷ Ä³¸¯ÅÍ
        }

        yield return null;
        //ÃæÀüÇØÁØ´Ù ·ÎµùµÈÄ³¸¯ÅÍ¡¯¿¡ ´ëÇÑ Ã³¸®Ã³·³ ¸÷µµ ¿òÁ÷ÀÌ°Ô ÇØ¾ßÇÔ
        MoveStart(2);
    }

    GameState    _GameState;
}
