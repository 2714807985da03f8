/*
 * Popup where the player buys characters listed in shop category 5, views the selected one's
 * stats, raises its grade, and adds it to or removes it from the party. Show copies the party from
 * PlayerMgr into _CharIDXList. SetScreen rebuilds the list and selects a row. CharSelect stores
 * _CharIDX, _CostType and _CostValue, which the click handlers then read. Purchases go through
 * PlayerMgr.UseResource, with OnBuy or OnBuy2 as the result callback that updates PlayerMgr and
 * redraws. Close commits the edited party, respawns the stage characters and picks a camera
 * target.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

public class CharMgr : ScrollPopup<CharMgr> {

	[SerializeField] public Transform	_Equip;
	[SerializeField] public Transform	_SkillCheck;
	[SerializeField] public UITexture	_Texture;
	[SerializeField] public UILabel[]	_LabelStatus;
	[SerializeField] public UILabel[]	_LabelBtn;
	public UIButton	Button_CombatEquip;
	public UILabel	m_kGrade;

	/// <summary>
	/// Row position in the shop 5 list, not a character id; CharSelect maps it to _CharIDX through
	/// GetShopNum.
	/// </summary>
	int _SelectedChar;
	int _CharIDX;
	/// <summary>
	/// Price of the selected character as read from the shop table; Click_Char charges it and
	/// CharSelect shows it while the character is unowned.
	/// </summary>
	int _CostType;
	int _CostValue;
	/// <summary>
	/// Working copy of the party's character ids; Click_Char edits it, and PlayerMgr only receives
	/// it when Close runs.
	/// </summary>
	List<int>    _CharIDXList = new List<int>();

	public UIButton m_kGradeBtt;
	/// <summary>
	/// One-shot flag set by OnBuy2 when a grade animation starts; ShowGradeSkill consumes it so its
	/// effect plays once per grade-up.
	/// </summary>
	bool m_bCheckGrade = false;



	//- Function Start -------------------------------------
	//- 보이기.
	public override void Show()
	{
		// SetCharIDXList must run before SetScreen, because CharSelect reads _CharIDXList to
		// choose between the in-party and not-in-party button text.
		Open();
		SetCharIDXList();
		SetScreen();
		_DynamicScroll[1].PositionReset();
        _Equip.gameObject.SetActive(true);
	}

	/// <summary>
	/// True only when the character is owned (level above 0), is below the table's max grade, has a
	/// next-grade row, and resource 2 covers that row's cost. Example: grade 2, next cost 300,
	/// resource 2 holding 250 gives false.
	/// </summary>
	public bool IsCheckGrade()
	{
		if( SingleTon<PlayerMgr>.Instance.GetCharLv(_CharIDX) == 0 )
			return false;

		int nGrade = SingleTon<PlayerMgr>.Instance.GetCharGrade(_CharIDX);
		if( nGrade >= SingleTon<TableMgr>.Instance.GetMaxGrade((int)eWindowType.CHAR) )
			return false;

		TableMgr.Grade kTable = SingleTon<TableMgr>.Instance.GetGrade((int)eWindowType.CHAR, nGrade+1);
		if( kTable != null )
		{
			int Amount = (int)SingleTon<PlayerMgr>.Instance.GetResource(2);
			if( Amount < kTable._Cost )
				return false;
		}
		else
		{
			return false;
		}
	
		return true;
	}
	


	//- Function Start -------------------------------------
	//- 화면구성.
	public void SetScreen()
	{
		_LabelBtn[0].text  = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[0], 23);
		_LabelBtn[1].text  = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[1], 0);
		_LabelBtn[3].text  = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[3], 215);

		//- 스크롤 리스트 전체 개수 설정.
		_DynamicScroll[0].SetCnt(SingleTon<TableMgr>.Instance.GetShopCnt(5));
		_DynamicScroll[0].SetList();
		_DynamicScroll[0].PositionReset();

		if( _SelectedChar < 0 )
		{
			_DynamicScroll[0].GetItem(0).OnClick();
		}
		else
		{
			CharSelect(_SelectedChar);
		}


		// Runs after the selection so that IsCheckGrade reads the _CharIDX that CharSelect just
		// set.
		if( IsCheckGrade() == false )
		{
			m_kGradeBtt.normalSprite = "PopupBtn07";
		}
		else
		{
			m_kGradeBtt.normalSprite = "Grade1";
		}
	}


	public int GetSelectedChar()
	{
		return _SelectedChar;
	}



	//- Function Start -------------------------------------
	//- 닫기.
	public override void Click_Close()
	{
		Close();
	}


	/// <summary>
	/// Must follow PlayerMgr.UpdateChar, since the party it spawns comes from PlayerMgr, not from
	/// _CharIDXList.
	/// </summary>
	private void ChangeChar()
	{
		for(int i=0; i<4; i++)
			BaseWindow<GameUIMgr>.Instance._CharBtn[i].gameObject.SetActive(false);

		SingleTon<NPCMgr>.Instance.ClearChar();

		// Spawns one StageNPC prefab per party member and passes {0, character id} as its
		// parameters.
		for(int i=0; i<SingleTon<PlayerMgr>.Instance.GetCharCnt(); i++)
		{
			SingleTon<StageMgr>.Instance.LoadPrefab("StageNPC", "StageNPC", new int[]{0,SingleTon<PlayerMgr>.Instance.GetChar(i)});            
        }

		// ReStart runs only after every prefab has loaded, and each NPCMgr entry is cast to
		// StageNPC0.
		for(int i=0; i<SingleTon<NPCMgr>.Instance.GetCharListCnt(); i++)
		{
			StageNPC0 pCharacter = (StageNPC0)SingleTon<NPCMgr>.Instance.GetCharList(i);
			pCharacter.ReStart();
		}			
	}


	protected override void Close()
	{
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
        // Sorting hands PlayerMgr the ids in ascending order; for example [7,2,5] becomes [2,5,7].
        _CharIDXList.Sort();
		SingleTon<PlayerMgr>.Instance.UpdateChar(_CharIDXList);


		ChangeChar();

	    // If the party shrank and the camera's previous slot no longer holds a character, the
	    // camera falls back to slot 0.
	    if(SingleTon<NPCMgr>.Instance.GetCharList(CameraMgr.m_Select) != null )
	        SingleTon<CameraMgr>.Instance.SetCamera(CameraMgr.m_Select);
	    else
	        SingleTon<CameraMgr>.Instance.SetCamera(0);

		base.Close();
	}    

	//- 참가버튼
	public void Click_OK()
	{
		Close();

		//- 던전이라면.
		if( BaseWindow<DungeonMgr>.Instance.CheckDungeon() )
		{
			BaseWindow<GameUIMgr>.Instance._TweenBlind.PlayReverse();
		}
	}

    //-- 무기구매
    public void Click_Weapon()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
        Close();
        BaseWindow<WeaponMgr>.Instance.Show();
    }
    
	//- 장비
	public void Click_Equip()
	{
		// Unowned characters get message 499 instead of the equipment screen.
		if( SingleTon<PlayerMgr>.Instance.GetCharLv(_CharIDX) == 0 )
		{
			BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 499);
		}
		else
		{
			SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
			Close();
			BaseWindow<EquipMgr>.Instance.Show();
		}
	}




	//- 구매(획득)완료
	private void OnBuy(JSONNode JsData)
	{
		// A "Fail" result shows a one-button message whose callback is SystemMgr.Quit.
		if( JsData["Result"].Value == "Fail" )
		{
			BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Quit, 0, 599);
		}
		else
		{
			// Raising the level from 0 to 1 is what marks the character as owned for every later
			// GetCharLv check.
			SingleTon<PlayerMgr>.Instance.AddCharLv(_CharIDX, 1);

			if( SingleTon<ShowProductionMgr>.Instance )
				SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.CHAR, SingleTon<TableMgr>.Instance.GetCharName(_CharIDX), _CharIDX, null); 

			SetScreen();
		}
	}

	public void Click_Char()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

		//- 미구매
		if( SingleTon<PlayerMgr>.Instance.GetCharLv(_CharIDX) == 0 )
		{
			if( SingleTon<PlayerMgr>.Instance.UseResource(_CostType, _CostValue, OnBuy) )
            {
            }
		}
		else
		//- 구매완료.
		{
			//- 장착신청.
			if( _CharIDXList.Contains(_CharIDX) )
			{
                // Removing keeps at least one member, so with [8] selecting 8 does nothing, while
                // [3,8] becomes [3].
                if( _CharIDXList.Count  > 1 )
                {
                    _CharIDXList.Remove(_CharIDX);
                    SetScreen();
                }
			}

			else

			{
                // The party holds at most four ids, matching the four character buttons hidden in
                // ChangeChar; a fifth gets message 627.
                if( _CharIDXList.Count < 4 )
                {
                    _CharIDXList.Add(_CharIDX);
                    SetScreen();
                }
                else
                {
                    BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 627);
                }
			}
		}
	}   
    

    public void ShowGradeSkill(int _SelectChar, int _Num, int _Lv)
    {
		// Runs only once after OnBuy2 sets the flag. Text shows the level as "X{lv}"; for example,
		// _Lv 3 gives "X3".
		if( m_bCheckGrade == false )	return;		
		m_bCheckGrade = false;

		int Num = SingleTon<TableMgr>.Instance.GetCharSkill(_SelectChar,_Num);
		TableMgr.Skill kSkill = SingleTon<TableMgr>.Instance.GetSkill(Num);

		string Text = string.Format("X{0}", _Lv);
		SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.GRADE, Text, Num, null);
    }

	//- 구매(획득)완료
	private void OnBuy2(JSONNode JsData)
	{
		if( JsData["Result"].Value == "Fail" )
		{
			BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Quit, 0, 599);
		}
		else
		{
			// After the grade rises, the new grade's row supplies the step and icon shown in the
			// "Level: step" animation.
			SingleTon<PlayerMgr>.Instance.UpdateCharGrade(_CharIDX);

			int Grade = SingleTon<PlayerMgr>.Instance.GetCharGrade(_CharIDX);

			TableMgr.Grade kTable = SingleTon<TableMgr>.Instance.GetGrade((int)eWindowType.CHAR, Grade);
			string Text = string.Format("Level: {0}", kTable._Step);
			if( kTable != null )
			{
				m_bCheckGrade = true;

				SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.GRADE, Text, kTable._Icon, null);
			}

			SetScreen();
		}
	}

	//- 구매버튼
	public void Click_Grade()
	{
		// Checks run in order: unowned gives message 499, max grade gives 235, and a missing
		// next-grade row returns silently.
		if( SingleTon<PlayerMgr>.Instance.GetCharLv(_CharIDX) == 0 )
		{
			BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 499);
		}
		else
		{
			int nGrade = SingleTon<PlayerMgr>.Instance.GetCharGrade(_CharIDX);
			TableMgr.Grade kTable;
			if( nGrade >= SingleTon<TableMgr>.Instance.GetMaxGrade((int)eWindowType.CHAR) )
			{
				BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 235);  							
				return;
			}
			else
			{
				kTable = SingleTon<TableMgr>.Instance.GetGrade((int)eWindowType.CHAR, nGrade+1);
				if( kTable != null )
				{
					m_kGrade.text = string.Format("{0}", kTable._Cost);
				}
				else
				{
					return;
				}
			}

		// Grades cost resource 2, the same currency IsCheckGrade compares against; when
		// UseResource returns true, the details panel refreshes right away.
		if( SingleTon<PlayerMgr>.Instance.UseResource(2, kTable._Cost, OnBuy2) )
		{
            CharSelect(_SelectedChar);
        }
		}
	}


	int GetWeapon(int nChar)
	{
		int Euip = SingleTon<PlayerMgr>.Instance.GetNowEuipWeapon(nChar);
		// A negative equip value is treated as weapon 0 for the bullet lookup; for example, -1
		// gives 0.
		if( Euip < 0 )	return 0;		
		return Euip;		
	}


    //- 캐릭터 선택
	public void CharSelect(int _Num)
	{
		_SelectedChar = _Num;

		//- 상세 스킬들 표시 유무.
		if( SingleTon<PlayerMgr>.Instance.GetCharSelected(_SelectedChar) < 0 )
		{
			_SkillCheck.gameObject.SetActive(false);
		}
		else
		{
			_SkillCheck.gameObject.SetActive(true);
		}

		//- 기초정보.
		_CharIDX  	 = SingleTon<TableMgr>.Instance.GetShopNum(5, _SelectedChar);
		_CostType 	 = SingleTon<TableMgr>.Instance.GetShopCostType(5, _SelectedChar);
		_CostValue	 = SingleTon<TableMgr>.Instance.GetShopCostValue(5, _SelectedChar, _CostType);

		//- 그리드 가격
		int nGrade = SingleTon<PlayerMgr>.Instance.GetCharGrade(_CharIDX);		
		// Reads the next grade's cost; when no row exists, the label reads "Max".
		TableMgr.Grade kTable = SingleTon<TableMgr>.Instance.GetGrade((int)eWindowType.CHAR, nGrade+1);
		if( kTable != null )
		{
			m_kGrade.text = string.Format("{0}", kTable._Cost);
		}
		else
		{
			m_kGrade.text = "Max";
		}

		_DynamicScroll[1].SetCnt(SingleTon<TableMgr>.Instance.GetCharSkillCnt(_CharIDX));
		_DynamicScroll[1].SetList();

		//- 체력 설정
		_LabelStatus[0].text = string.Format("[FFFFFF]{0} : {1} [FF7E00](+ {2})", SingleTon<TableMgr>.Instance.GetLanguage(null, 44)
				     , SingleTon<TableMgr>.Instance.GetCharHP(_CharIDX), (SingleTon<PlayerMgr>.Instance.GetCharLv(_CharIDX)  * SingleTon<TableMgr>.Instance.GetCharHPup(_CharIDX)+ SingleTon<PlayerMgr>.Instance.GetEquipValueFromChar(_CharIDX, TableMgr.EQUIPVALUETYPE.MaxHp) + SingleTon<PlayerMgr>.Instance.GetSkillValueFromChar(_CharIDX, TableMgr.EQUIPVALUETYPE.MaxHp)));
		_LabelStatus[1].text = string.Format("[FFFFFF]{0} : {1} [FF7E00](+ {2})", SingleTon<TableMgr>.Instance.GetLanguage(null, 45)
				     , SingleTon<TableMgr>.Instance.GetCharDamage(_CharIDX), (SingleTon<PlayerMgr>.Instance.GetCharLv(_CharIDX) * SingleTon<TableMgr>.Instance.GetCharDamageup(_CharIDX)+SingleTon<PlayerMgr>.Instance.GetEquipValueFromChar(_CharIDX, TableMgr.EQUIPVALUETYPE.damage) + SingleTon<PlayerMgr>.Instance.GetSkillValueFromChar(_CharIDX, TableMgr.EQUIPVALUETYPE.damage) + (SingleTon<PlayerMgr>.Instance.GetWeaponDamage(SingleTon<PlayerMgr>.Instance.GetCharWeapon(_CharIDX)))));		
		_LabelStatus[2].text = string.Format("[FFFFFF]{0} : {1} [FF7E00](+ {2})", SingleTon<TableMgr>.Instance.GetLanguage(null, 51)
				     , SingleTon<TableMgr>.Instance.GetCharDef(_CharIDX), (SingleTon<PlayerMgr>.Instance.GetCharLv(_CharIDX) * SingleTon<TableMgr>.Instance.GetCharDefup(_CharIDX) +SingleTon<PlayerMgr>.Instance.GetEquipValueFromChar(_CharIDX, TableMgr.EQUIPVALUETYPE.defense) + SingleTon<PlayerMgr>.Instance.GetSkillValueFromChar(_CharIDX, TableMgr.EQUIPVALUETYPE.defense)));
         // Critical, hit and evasion bonuses use only equipment and skill values, with no level
         // growth.
         _LabelStatus[3].text = string.Format("{0} : {1}% [FF7E00](+ {2}%)"  , SingleTon<TableMgr>.Instance.GetLanguage(null, 54)
                 , SingleTon<TableMgr>.Instance.GetCharCriticalRate(_CharIDX), (SingleTon<PlayerMgr>.Instance.GetEquipValueFromChar(_CharIDX, TableMgr.EQUIPVALUETYPE.CriRate) + SingleTon<PlayerMgr>.Instance.GetSkillValueFromChar(_CharIDX, TableMgr.EQUIPVALUETYPE.CriRate)));
         _LabelStatus[4].text = string.Format("{0} : {1}% [FF7E00](+ {2}%)"  , SingleTon<TableMgr>.Instance.GetLanguage(null, 55)
                 , SingleTon<TableMgr>.Instance.GetCharCriticalDamage(_CharIDX), SingleTon<PlayerMgr>.Instance.GetEquipValueFromChar(_CharIDX, TableMgr.EQUIPVALUETYPE.CriDamage) + SingleTon<PlayerMgr>.Instance.GetSkillValueFromChar(_CharIDX, TableMgr.EQUIPVALUETYPE.CriDamage));
         _LabelStatus[5].text = string.Format("{0} : {1:0.00}% [FF7E00](+ {2}%)", SingleTon<TableMgr>.Instance.GetLanguage(null, 52)
                 , SingleTon<TableMgr>.Instance.GetCharHitRate(_CharIDX),         SingleTon<PlayerMgr>.Instance.GetEquipValueFromChar(_CharIDX, TableMgr.EQUIPVALUETYPE.hitrate) + SingleTon<PlayerMgr>.Instance.GetSkillValueFromChar(_CharIDX, TableMgr.EQUIPVALUETYPE.hitrate));

         _LabelStatus[6].text = string.Format("{0} : {1:0.00}% [FF7E00](+ {2}%)", SingleTon<TableMgr>.Instance.GetLanguage(null, 53)
                 , SingleTon<TableMgr>.Instance.GetCharEvasionRate(_CharIDX), SingleTon<PlayerMgr>.Instance.GetEquipValueFromChar(_CharIDX, TableMgr.EQUIPVALUETYPE.evasiontrate) + SingleTon<PlayerMgr>.Instance.GetSkillValueFromChar(_CharIDX, TableMgr.EQUIPVALUETYPE.evasiontrate));

		_LabelStatus[7].text = SingleTon<TableMgr>.Instance.GetCharName(_LabelStatus[7], _CharIDX);

		//- 탄창.
		_LabelStatus[8].text = string.Format("[FFFFFF]{0} : {1} [FF7E00](+ {2})", SingleTon<TableMgr>.Instance.GetLanguage(null, 49)
				     , SingleTon<TableMgr>.Instance.GetWeaponBullet(GetWeapon(_CharIDX)), (SingleTon<PlayerMgr>.Instance.GetEquipValueFromChar(_CharIDX, TableMgr.EQUIPVALUETYPE.Bullet) + SingleTon<PlayerMgr>.Instance.GetSkillValueFromChar(_CharIDX, TableMgr.EQUIPVALUETYPE.Bullet)));
		
		// Unowned characters show the cost item's icon and price. Owned ones show text 47 when in
		// the working party and 46 otherwise.
		if( SingleTon<PlayerMgr>.Instance.GetCharLv(_CharIDX) == 0 )
		{
			_Texture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", _CostType);
			_LabelBtn[2].text = _CostValue.ToString();
		}
		else
		{
			//- 설치됨.
			if( _CharIDXList.Contains(_CharIDX) )
			{
				_Texture.mainTexture = null;
				_LabelBtn[2].text  = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[1], 47);
			}
			else
			{
                _Texture.mainTexture = null;
				_LabelBtn[2].text  = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[1], 46);
			}
		}

		if( IsCheckGrade() == false )
		{
			m_kGradeBtt.normalSprite = "PopupBtn07";
		}
		else
		{
			m_kGradeBtt.normalSprite = "Grade1";
		}

		// The equip button looks inactive while the character is unowned, matching Click_Equip's
		// refusal.
		if(SingleTon<PlayerMgr>.Instance.GetCharLv(_CharIDX) == 0)
		{
			Button_CombatEquip.normalSprite = "PopupBtn07";
		}
		else
		{
			Button_CombatEquip.normalSprite = "PopupBtn11";
		}

	}

	/// <summary>
	/// Returns the id's position in the working party, or -1; for example, 5 in [2,5,7] gives 1.
	/// </summary>
	public int GetCharIDXList(int _CharIDX)
	{
		for ( int i = 0; i<_CharIDXList.Count; i++ )
		{
			if (_CharIDXList[i] == _CharIDX)
				return i;
		}

		return -1;
	}

	public void SetCharIDXList()
	{
		// Reloads from PlayerMgr, which discards any edits not yet committed by Close.
		_CharIDXList.Clear();

		for(int i=0; i<SingleTon<PlayerMgr>.Instance.GetCharCnt(); i++)
		{
			_CharIDXList.Add(SingleTon<PlayerMgr>.Instance.GetChar(i));
		}
	}

	public bool CheckCharIDXList(int _CharIDX)
	{
		// Tests the working list, so it includes unsaved toggles.
		return _CharIDXList.Contains(_CharIDX);
	}
}
