/*
 * Shows daily, weekly and achievement missions in one scroll and lets the player claim rewards.
 * MissionMgr holds the selected tab in _Selected (0, 1 or 2), and each tab click rebuilds the
 * scroll with that category's mission count. Every MissionItem reads the selected category back
 * through GetSelected to find its mission, level, progress and reward. A row whose progress
 * reaches the goal below max level gets the PopupBtn05 sprite, which Click_Reward uses as its
 * claim check.
 */
using UnityEngine;

public class MissionItem : DynamicScrollItem 
{
    public UISprite				_Sprite;
    public UISlider			    _Slider;
    public UIButton				_Button;
    public UITexture			_Texture;
    public UILabel[]			_Label;

    public UISprite _Sprite_complate;

    int		    _OrderNum;
    int		    _Mission;
    int		    _Lv;
    float	    _Value;
    int			_Max;

    int		    _RewardType;
    int		    _RewardValue;
    long	    _Goal;

    public GameObject Notice_mission;

    public override int GetGroup()
    {
        return MissionMgr.Instance.GetSelected() + 1;
    }

    public override int GetDBNum()
    {
        return SingleTon<TableMgr>.Instance.GetCategoryforUI(MissionMgr.Instance.GetSelected(), _Num);
    }

    public override void SetScreen()
    {
        _OrderNum = SingleTon<TableMgr>.Instance.GetCategoryforUI(MissionMgr.Instance.GetSelected(), _Num);

        // -1 means this row has no mission in the category, so the row is hidden.
        if (_OrderNum == -1)
        {
            gameObject.SetActive(false);
            return;
        }

        else
        {
            gameObject.SetActive(true);
        }

        _Lv = SingleTon<PlayerMgr>.Instance.GetMissionLv(MissionMgr.Instance.GetSelected(), _OrderNum);

        _Max = SingleTon<TableMgr>.Instance.GetMissionMaxCnt(MissionMgr.Instance.GetSelected(), _OrderNum);

        // Level is capped at the mission's max count so a finished mission shows as complete.
        if (_Lv >= _Max)
        {
            _Lv = _Max;
        }

        _Mission = SingleTon<PlayerMgr>.Instance.GetMission(MissionMgr.Instance.GetSelected(), _OrderNum, _Lv);

        // With no mission data the row hides only at level 0; otherwise it returns still active
        // and keeps what it last showed.
        if (_Mission == -1)
        {
            if (_Lv == 0)
            {
                gameObject.SetActive(false);
            }

            return;
        }
        else
        {
            gameObject.SetActive(true);
        }

        // At max level the clamp to _Max - 1 reads the last tier's data, so a completed mission
        // still shows its final goal and reward.
        TableMgr.MissionData data = SingleTon<TableMgr>.Instance.GetMissionData(MissionMgr.Instance.GetSelected(), _OrderNum, Mathf.Clamp(_Lv, 0, _Max - 1));


        _RewardType = data._RewardType;
        _RewardValue = data._RewardValue;
        _Goal = data._Goal;

        _Sprite.spriteName = "Mission";

        // Progress is clamped to 0..goal so the slider stays within 0..1: a value of 70 against a
        // goal of 50 displays 50 / 50 and a full bar.
        _Value = Mathf.Clamp((float)SingleTon<PlayerMgr>.Instance.GetMissionValue(MissionMgr.Instance.GetSelected(), _OrderNum), 0f, _Goal);
        _Slider.value = _Value / _Goal;
       
        

        // Max level shows the completed mark; a full bar below max level makes the row claimable;
        // anything else gets the plain button.
        if (_Lv == _Max)
        {
            _Sprite_complate.gameObject.SetActive(true);
            _Button.normalSprite = "PopupBtn04";
            Notice_mission.SetActive(false);
        }
        else if (_Slider.value >= 1.0f && _Lv < _Max)
        {
            _Button.normalSprite = "PopupBtn05";
            Notice_mission.SetActive(true);
            _Sprite_complate.gameObject.SetActive(false);
        }
        else
        {
            _Button.normalSprite = "PopupBtn04";
            Notice_mission.SetActive(false);
            _Sprite_complate.gameObject.SetActive(false);
        }

        _Texture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", _RewardType);

        _Label[0].text = string.Format(SingleTon<TableMgr>.Instance.GetMissionInfo(_Label[0], _Mission), _Goal);
        _Label[1].text = string.Format("{0} / {1}", _Value, _Goal);
        _Label[2].text = string.Format("X{0}", _RewardValue);
		
    }

    void HandelProgressReporte(bool bsuccess)
    {

    }

    public void Click_Reward()
    {
        if (_Button.normalSprite == "PopupBtn05")
        {
            // Level goes up and the reward is paid before SetScreen redraws the row from the new
            // level.
            SingleTon<PlayerMgr>.Instance.AddMissionLv(MissionMgr.Instance.GetSelected(), _OrderNum);

			SingleTon<PlayerMgr>.Instance.AddResource(_RewardType, _RewardValue, false);

            SetScreen();

            // On the achievement tab the matching platform achievement is reported at 100. This
            // happens only outside the editor and when its ID string is longer than two
            // characters.
            if (MissionMgr.Instance.GetSelected() == 2)
            {
                string SId = SingleTon<TableMgr>.Instance.GetMissionAchieveGlString(_OrderNum);

                if (SId != null && SId.Length > 2 && !Application.isEditor)
                {
                    Social.ReportProgress(SId, 100, HandelProgressReporte);
                }
            }
        }
    }
}

public class MissionMgr : ScrollPopup<MissionMgr> 
{
    public UIButton[]			_Button;
    public UILabel[]			_Label;

    public GameObject[]         m_MissionNotice;

    int							_Selected;

	public override void Show()
    {
		Open();
        SetScreen();
    }

    public void SetScreen()
    {
        _Label[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[0], 29);
        _Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[1], 30);
        _Label[2].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[2], 31);

        _Label[3].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[3], 215);

        // Re-running the current tab's click rebuilds the scroll for that tab, and it also plays
        // the tap sound.
        switch (_Selected)
        {
            case 0:
                Click_Daily();
                break;
            case 1:
                Click_Weekly();
                break;
            case 2:
                Click_Achieve();
                break;
        }
    }

	public override void Click_Close()
    {
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		Close();
    }
    
	public void Click_Daily()
    {
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        // The old tab's button is reset before _Selected changes; done afterwards, it would reset
        // the new tab's button instead.
        _Button[_Selected].normalSprite = "PopupBtn07";

        _Selected = 0;

        _Button[_Selected].normalSprite = "PopupBtn08";
        _DynamicScroll[0].SetCnt(SingleTon<TableMgr>.Instance.GetMissionCnt(_Selected));
        _DynamicScroll[0].SetList();
        _DynamicScroll[0].PositionReset();
    }
	public void Click_Weekly()
    {
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

        _Button[_Selected].normalSprite = "PopupBtn07";

        _Selected = 1;

        _Button[_Selected].normalSprite = "PopupBtn08";
        _DynamicScroll[0].SetCnt(SingleTon<TableMgr>.Instance.GetMissionCnt(_Selected));
        _DynamicScroll[0].SetList();
        _DynamicScroll[0].PositionReset();
    }

    public void Click_Achieve()
    {
        SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
        
        _Button[_Selected].normalSprite = "PopupBtn07";

        _Selected = 2;

        _Button[_Selected].normalSprite = "PopupBtn08";
        _DynamicScroll[0].SetCnt(SingleTon<TableMgr>.Instance.GetMissionCnt(_Selected));
        _DynamicScroll[0].SetList();
        _DynamicScroll[0].PositionReset();
    }

    public int GetSelected()
    {
        return _Selected;
    }
}
