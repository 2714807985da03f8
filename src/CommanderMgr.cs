/*
 * Implements the commander popup: CommanderItem draws each shop 4 row, and CommanderMgr shows the
 * selected commander's stats and handles buying, equipping, grading up and paid renaming. Each row
 * draws its portrait gray when unowned, shows a marker for the equipped commander, and takes the
 * shared _Equip highlight when it is the selected row. CommanderSelect stores the commander id and
 * price that the click handlers use. Purchases and grade-ups are charged through
 * PlayerMgr.UseResource with result callbacks that update PlayerMgr and redraw.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class CommanderItem : DynamicScrollItem { 

	[SerializeField] UISprite					_Sprite;	
	[SerializeField] public UITexture			_Texture;
	[SerializeField] public UITexture			_Grade;
    [SerializeField] public UILabel             _GradeStep;
    
	//--------------------------------------------
	//- Func Start -------------------------------

	//- 정보갱신
	public override void SetScreen()
	{
		int nCommander = SingleTon<TableMgr>.Instance.GetShopNum(4, _Num);

		bool bGrade = true;		
		// A grade of 0 or less counts as ungraded: the badge is hidden, but row 1 is still looked
		// up so kGrade has a value to read.
		int Grade = SingleTon<PlayerMgr>.Instance.GetCommanderGrade(nCommander);
        if (Grade <= 0)
		{
			bGrade = false;
			Grade = 1;
		}

		TableMgr.Grade kGrade = SingleTon<TableMgr>.Instance.GetGrade(0, Grade);		
		// Step 0 leaves the step label blank.
		if( kGrade._Step == 0 ) _GradeStep.text = string.Empty;
		else _GradeStep.text = kGrade._Step.ToString();   

		_Grade.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Grade", kGrade._Icon);
		_Texture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Commander", nCommander);

		// Unowned commanders use the gray shader; only the equipped commander shows the marker
		// sprite.
		if( SingleTon<PlayerMgr>.Instance.GetCommanderLv(nCommander) == 0 )
		{
			_Texture.shader = SingleTon<SystemMgr>.Instance._Shader[(int)eShader.GRAY];
			_Sprite.gameObject.SetActive(false);
		}
		else
		{
			if( SingleTon<PlayerMgr>.Instance.GetCommander() == nCommander )
			{
				_Texture.shader = SingleTon<SystemMgr>.Instance._Shader[(int)eShader.DEFAULT];
				_Sprite.gameObject.SetActive(true);
			}
			else
			{
				_Texture.shader = SingleTon<SystemMgr>.Instance._Shader[(int)eShader.DEFAULT];
				_Sprite.gameObject.SetActive(false);
			}
		}

		//- 캐릭터 갱신.
		if( BaseWindow<CommanderMgr>.Instance.GetSelectedCommander() == _Num )
		{			
			BaseWindow<CommanderMgr>.Instance._Equip.parent = this.transform;
			BaseWindow<CommanderMgr>.Instance._Equip.localPosition = Vector3.zero;
		}

		//- 그레이드 처리
        _GradeStep.gameObject.SetActive(bGrade);
		_Grade.gameObject.SetActive(bGrade);
	}    

	//- DB 인덱스.
	public override int	GetDBNum()
	{
		return SingleTon<TableMgr>.Instance.GetShopNum(4, _Num);
	}

	//- 클릭.
	public override void OnClick()
	{
		// Clicks on a row without a portrait texture are ignored.
		if(_Texture.mainTexture != null)
		{
			BaseWindow<CommanderMgr>.Instance.CommanderSelect(_Num);			
			SetScreen();
			base.OnClick();
		}		
	}
}

public class CommanderMgr : ScrollPopup<CommanderMgr> {

    [SerializeField] public Transform   _Equip;
	[SerializeField] public Transform	_SkillCheck;	
	[SerializeField] public UITexture	_Texture;
	[SerializeField] public UILabel[]	_LabelStatus;
	[SerializeField] public UILabel[]	_LabelBtn;
	[SerializeField] public UIButton[]	_Button;
	[SerializeField] public UITexture	_UITexture;
	[SerializeField] public UILabel     m_kGrade;

	/// <summary>
	/// -1 means nothing selected; CommanderSelect treats the value as a shop row.
	/// </summary>
	int _SelectedCommander = -1;
	int _CommanderIDX;
	int _CostType;
	int _CostValue;

	//- Function Start --------------------------------------------

	//- 보이기.
	public override void Show()
	{
		Open();
		// Seeds the selection with PlayerMgr.GetCommander's value, which CommanderSelect then uses
		// as the row.
		_SelectedCommander = SingleTon<PlayerMgr>.Instance.GetCommander();
		SetScreen();
	}

	//- 화면구성.
	public void SetScreen()
	{
		_SkillCheck.gameObject.SetActive(false);

        _LabelStatus[0].text = SingleTon<PlayerMgr>.Instance.GetName();
        _LabelBtn[0].text  = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[0], 96);
		_LabelBtn[1].text  = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[1], 46);
		_LabelBtn[2].text  = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[2], 215);	

		// The list must be built before the selection so that row 0 exists.
		_DynamicScroll[0].SetCnt(SingleTon<TableMgr>.Instance.GetShopCnt(4));
		_DynamicScroll[0].SetList();
		_DynamicScroll[0].PositionReset();

		//- 첫번째 선택.  
		if( _SelectedCommander < 0 )
		{
			_DynamicScroll[0].GetItem(0).OnClick();
		}
		else
		{
			CommanderSelect(_SelectedCommander);
		}

		_Equip.gameObject.SetActive(true);

		// Recomputed after the selection above, because _CommanderIDX is set only there.
		int nGrade = SingleTon<PlayerMgr>.Instance.GetCommanderGrade(_CommanderIDX);
		TableMgr.Grade kTable = SingleTon<TableMgr>.Instance.GetGrade(0, nGrade+1);
		if( kTable != null )
		{
			m_kGrade.text = string.Format("{0}", kTable._Cost);
		}
		else
		{
			m_kGrade.text = string.Format("Max");
		}

	}
	
	public int GetSelectedCommander()
	{
		return _SelectedCommander;
	}

	/// <summary>
	/// Same test as for characters but against grade table 0: owned, below max grade, a next row
	/// exists, and resource 2 is at least that row's cost.
	/// </summary>
	public bool IsCheckGrade()
	{
		if( SingleTon<PlayerMgr>.Instance.GetCommanderLv(_CommanderIDX) == 0 )
			return false;

		int nGrade = SingleTon<PlayerMgr>.Instance.GetCommanderGrade(_CommanderIDX);
		if( nGrade >= SingleTon<TableMgr>.Instance.GetMaxGrade(0) )
			return false;

		TableMgr.Grade kTable = SingleTon<TableMgr>.Instance.GetGrade(0, nGrade+1);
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


	//- 닫기.
	public override void Click_Close()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		Close();
	}

	//- 구매(획득)완료
	private void OnBuyName(JSONNode JsData)
	{
		// "Fail" shows a message that quits through SystemMgr.Quit; success opens the name editor.
		if( JsData["Result"].Value == "Fail" )
		{
			BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Quit, 0, 599);
		}
		else
		{
			BaseWindow<NameMgr>.Instance.Show();
		}
	}

	//- 확인버튼 
	private void OnChangefuc()
	{
		// A rename costs 90 of resource 1, and OnBuyName opens the editor once the charge
		// succeeds.
		if( SingleTon<PlayerMgr>.Instance.UseResource(1, 90, OnBuyName) )
		{
		}
	}

	public void Click_Name()
	{
		// When m_NameChanged equals CODE.VALUE.ONE, a paid rename needs confirmation (message
		// 628); otherwise the name editor opens for free.
		if( SingleTon<PlayerMgr>.Instance.m_NameChanged == (int)CODE.VALUE.ONE )
		{
			BaseWindow<TwoButtonMgr>.Instance.Show(OnChangefuc, null, 0, 1, 628);
			return;
		}

		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		BaseWindow<NameMgr>.Instance.Show();
	}


	//- 구매(획득)완료
	private void OnBuy(JSONNode JsData)
	{
		if( JsData["Result"].Value == "Fail" )
		{
			BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Quit, 0, 599);
		}
		else
		{
			// Level 0 to 1 marks ownership; SetScreen then redraws the list and button states.
			SingleTon<PlayerMgr>.Instance.AddCommanderLv(_CommanderIDX, 1);

			SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.COMMANDER, SingleTon<TableMgr>.Instance.GetCommanderName(_CommanderIDX), _CommanderIDX, null);

			SetScreen();
		}
	}

	//- 구매버튼. 
	public void Click_Commander()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

		//- 미구매
		if( SingleTon<PlayerMgr>.Instance.GetCommanderLv(_CommanderIDX) == 0 )
		{
			if( SingleTon<PlayerMgr>.Instance.UseResource(_CostType, _CostValue, OnBuy) )
            {
            }
		}
		else
		{
			//- 장착중이 아님.
			if(SingleTon<PlayerMgr>.Instance.GetCommander() != _CommanderIDX)
			{
				SingleTon<PlayerMgr>.Instance.UpdateCommander(_SelectedCommander);
				SetScreen();

				// The game UI and stage UI refresh their skill and gold state after the equipped
				// commander changes.
				BaseWindow<GameUIMgr>.Instance.SetScreen();

				BaseWindow<StageUIMgr>.Instance.SkillCheck();
				BaseWindow<StageUIMgr>.Instance.GoldCheck();
			}
		}
	}

	//- 커멘더 선택.
	public void CommanderSelect(int _Num)
	{
		_SelectedCommander = _Num;

		_CommanderIDX = SingleTon<TableMgr>.Instance.GetShopNum(4, _SelectedCommander);
		_CostType = SingleTon<TableMgr>.Instance.GetShopCostType(4, _SelectedCommander);
		// Caches the price for Click_Commander and for the icon and label below.
		_CostValue = SingleTon<TableMgr>.Instance.GetShopCostValue(4, _SelectedCommander, _CostType);

		//- 기본스탯
		_LabelStatus[1].text = SingleTon<TableMgr>.Instance.GetCommanderName(_CommanderIDX);
		_LabelStatus[2].text = string.Format("{0} : {1}", SingleTon<TableMgr>.Instance.GetLanguage(_LabelStatus[2], 26),
		                     SingleTon<TableMgr>.Instance.GetCommanderFerver(_CommanderIDX));
		_LabelStatus[3].text = string.Format("{0} : {1}", SingleTon<TableMgr>.Instance.GetLanguage(_LabelStatus[3], 27),
		                     SingleTon<TableMgr>.Instance.GetCommanderGold(_CommanderIDX));
		_LabelStatus[4].text = string.Format("{0} : {1}", SingleTon<TableMgr>.Instance.GetLanguage(_LabelStatus[4], 28),
		                     SingleTon<TableMgr>.Instance.GetCommanderRebirth(_CommanderIDX));
		//- 텍스처 갱신
		_UITexture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("P_Commander", _CommanderIDX);

		//- 구매정보
 		int nGrade = SingleTon<PlayerMgr>.Instance.GetCommanderGrade(_CommanderIDX);
		TableMgr.Grade kTable = SingleTon<TableMgr>.Instance.GetGrade(0, nGrade+1);
		if( kTable != null )
		{
			m_kGrade.text = string.Format("{0}", kTable._Cost);
		}
		else
		{
			m_kGrade.text = string.Format("Max");
		}

		// Button sprites encode the state: unowned gets buy-style and an inactive grade button;
		// equipped gets an inactive equip button; owned but unequipped gets an active equip
		// button.
		if( SingleTon<PlayerMgr>.Instance.GetCommanderLv(_CommanderIDX) == 0 )
		{
			_Button[1].normalSprite = "PopupBtn02";
			_Button[2].normalSprite = "PopupBtn00";

			_Texture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", _CostType);
			_LabelBtn[1].text = _CostValue.ToString();
		}
		else
		{
			//- 장착중임.
			if(SingleTon<PlayerMgr>.Instance.GetCommander() == _CommanderIDX)
			{
				_Button[1].normalSprite = "PopupBtn00";
				_Button[2].normalSprite = "Grade1";

				_Texture.mainTexture = null;
				_LabelBtn[1].text  = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[1], 46); // 착용중

			}
			else
			{
				_Button[1].normalSprite = "PopupBtn02";
				_Button[2].normalSprite = "Grade1";

				_Texture.mainTexture = null;
				_LabelBtn[1].text  = SingleTon<TableMgr>.Instance.GetLanguage(_LabelBtn[1], 46);
			}
		}

		// The skill list size comes from the row index, not the commander id.
		_DynamicScroll[1].SetCnt(SingleTon<TableMgr>.Instance.GetCommanderSkillCnt(_SelectedCommander));
		_DynamicScroll[1].SetList();
		_DynamicScroll[1].PositionReset();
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
			// On success only the grade is raised and the screen redrawn; the animation was
			// already started in Click_Grade.
			SingleTon<PlayerMgr>.Instance.AddCommanderGrade(_CommanderIDX);
			SetScreen();
		}
	}

	//- 구매버튼
	public void Click_Grade()
	{
		// Checks run in order: unowned gives message 596, max grade gives 235, and a missing
		// next-grade row returns silently.
		if( SingleTon<PlayerMgr>.Instance.GetCommanderLv(_CommanderIDX) == 0 )
		{
			BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 596);
		}
		else
		{
			int nGrade = SingleTon<PlayerMgr>.Instance.GetCommanderGrade(_CommanderIDX);
			TableMgr.Grade kTable;
			if( nGrade >= SingleTon<TableMgr>.Instance.GetMaxGrade(0) )
			{
				BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 235);  							
				return;
			}
			else
			{
				kTable = SingleTon<TableMgr>.Instance.GetGrade(0, nGrade+1);
				if( kTable != null )
				{
					m_kGrade.text = string.Format("{0}", kTable._Cost);
				}
				else
				{
					return;
				}
			}

		// When UseResource returns true, the animation plays at once with the next-grade row
		// fetched before the charge, ahead of OnBuy2.
		if( SingleTon<PlayerMgr>.Instance.UseResource(2, kTable._Cost, OnBuy2) )
		{			
            string Text = string.Format("Level : {0}", kTable._Step);    
			SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.GRADE, Text, kTable._Icon, null);
		}
		}
	}



	//- Func End ---------------------------------------------
}
