/*
 * Drives one character's button in the battle HUD. SetTexture binds the button to a slot number, a
 * table index and an NPC, then loads the portrait, grade icon and name, and sets up both skill
 * slots. Click_Skill and Click_Skill2 start a skill through SkillMgr. Update then drives the
 * cooldown bars from PlayerMgr, drops finished skill handles, tints the level-up button by whether
 * the player can pay, and eases the HP bar. SetCharLv computes _Cost, which Click_LVUP and Update
 * both read, so it should run before they rely on it.
 */
using UnityEngine;

public class CharBtn : MonoBehaviour
{
    /// <summary>
    /// Index 0 shows the level (or "MAX") and index 1 shows the upgrade cost, both written by
    /// SetCharLv.
    /// </summary>
    public UILabel[] _Label;
    public UITexture _Texture;
    public UISprite _Sprite;
    public UISprite _SpriteLVUP;

    /// <summary>
    /// Slot number. It goes to NPCMgr.GetCharList, SkillMgr.Begin, GetCooltimeRate and
    /// CameraMgr.SetCamera.
    /// </summary>
    public int _Num;
    /// <summary>
    /// Character table index. It keys textures, grade, name, skills and level in TableMgr and
    /// PlayerMgr.
    /// </summary>
    public int _IDX;

    /// <summary>
    /// Set only in SetCharLv, so it stays 0 until that runs. A zero cost makes Update always show
    /// the affordable sprite.
    /// </summary>
    int _Cost;
	
	public UILabel Label_Damage;
	public UILabel Label_Defense;
    public UITexture _Grade;
    public UILabel _GradeStep;

    /// <summary>
    /// Handle of the running slot-0 skill. Click_Skill sets it, and Update nulls it once IsClosed
    /// reports true.
    /// </summary>
    SkillMgr.Skilldata m_SkillPlay;
    SkillMgr.Skilldata m_SkillPlay2;

    public TweenPosition m_kWeen;
    public GameObject m_gLock;

    public UILabel m_kName;
    
    UISprite m_SpriteBar;
    UISprite m_SpriteBar2;
    int m_nSkillNumber;

    /// <summary>
    /// Update dereferences this without a null check. SetTexture binds it in the same call that
    /// resolves the bars Update waits for.
    /// </summary>
    NPC m_kNPC;

    public void SetTexture(int _Num, int _IDX, NPC npc)
    {
        // These early returns leave the bars unresolved, so Update stays idle for this button.
        if (SingleTon<ResourceMgr>.Instance == null) return;
        if (_Texture == null) return;

        m_gLock.SetActive(false);
        this._Num = _Num;
        this._IDX = _IDX;
        m_kNPC = npc;

        _Texture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Char", _IDX);

        // Both calls read _IDX, so they must run after it is assigned above.
        SetSelectSkill();
        SetSelectSkill2();		

		var _Grade = PlayerMgr.Instance.GetCharGrade(_IDX);
		// A grade of 0 or below is shown as grade 1. For example, grade 0 loads the grade-1 table
		// row and icon.
		if (_Grade <= 0) _Grade = 1;
		TableMgr.Grade kTableGrade = TableMgr.Instance.GetGrade((int)eWindowType.CHAR, _Grade);
		if (kTableGrade != null)
		{
            // A step of 0 leaves the step label blank instead of printing "0".
            if (kTableGrade._Step == 0)
            {
                _GradeStep.text = string.Empty;
            }
            else
            {
                _GradeStep.text = kTableGrade._Step.ToString();
            }

            this._Grade.mainTexture = ResourceMgr.Instance.GetTexture("Grade", kTableGrade._Icon);
		}

        m_kName.text = string.Format("{0}", TableMgr.Instance.GetCharName(_IDX));
    }

    public void SetSelectSkill()
    {
        // The icon and bar are looked up by child name, and the method stops quietly if either is
        // missing.
        GameObject SelectSkill = CyraLio.CWLib.FindChild(gameObject, "Sprite_SelectSkill");
        if (SelectSkill == null) return;
        UISprite SelectSkillSprite = SelectSkill.GetComponent<UISprite>();

        GameObject SpriteBar = CyraLio.CWLib.FindChild(gameObject, "Sprite_Bar_1");
        if (SpriteBar == null) return;
        m_SpriteBar = SpriteBar.GetComponent<UISprite>();

        // The bar is shown only while a skill handle from an earlier click is still held.
        if (m_SkillPlay == null)
            SpriteBar.SetActive(false);
        else
            SpriteBar.SetActive(true);

        int _Skill = TableMgr.Instance.GetCharSkill(_IDX, 0);
        // -1 means slot 0 has no skill, so the whole slot's parent is hidden. m_SpriteBar is
        // already set, so Update still runs.
        if (_Skill == -1)
        {
            SelectSkill.transform.parent.gameObject.SetActive(false);
            return;
        }
        SelectSkill.transform.parent.gameObject.SetActive(true);
        m_nSkillNumber = _Skill;

        TableMgr.Skill kTableSkill = TableMgr.Instance.GetSkill(_Skill);
        if (kTableSkill != null)
        {
            SelectSkillSprite.spriteName = kTableSkill.icon;
        }
    }

    public void Click_Skill()
    {
        if (m_SpriteBar == null) return;
        
        // A fill strictly between 0 and 1 means the skill is cooling down. For example, 0.4 is
        // rejected, while 0 (ready) and 1 pass.
        if (m_SpriteBar.fillAmount > 0 && m_SpriteBar.fillAmount < 1) return;

        if (!StageMgr.Instance.IsBattle()) return;
        // Clicks are ignored while the button's position tween is playing.
        if (m_kWeen)
            if (m_kWeen.enabled) return;

        int _Skill = TableMgr.Instance.GetCharSkill(_IDX, 0);
        if (_Skill == -1)
        {
            return;
        }

        GameObject SelectSkill = CyraLio.CWLib.FindChild(gameObject, "Sprite_SelectSkill");
        if (SelectSkill == null) return;

        StageNPC0 _NPC0 = (StageNPC0)NPCMgr.Instance.GetCharList(_Num);
        // Unity's bool conversion treats a missing or destroyed NPC as false, which reaches the
        // else branch and aborts.
        if (_NPC0)
        {
			if(!_NPC0.IsSkillEnable())
				return;			
		}
		else
		{
			return;
		}
         
        // Effect number 3 plays at the skill icon.
        EffectMgr.Instance.CreateEffect(SelectSkill.transform, 3);

        // The first argument 0 matches the slot index used in GetCharSkill and GetCooltimeRate for
        // this skill.
        m_SkillPlay = SkillMgr.Instance.Begin(0, _NPC0, _Num, _Skill, false, null);
        // The bar is set full at once. Update overwrites it every frame from the cooldown rate.
        m_SpriteBar.fillAmount = 1;
        m_SpriteBar.gameObject.SetActive(true);
    }

    /// <summary>
    /// Mirrors SetSelectSkill for skill slot 1, using the children Sprite_SelectSkill2 and
    /// Sprite_Bar_2.
    /// </summary>
    public void SetSelectSkill2()
    {
        GameObject SelectSkill = CyraLio.CWLib.FindChild(gameObject, "Sprite_SelectSkill2");
        if (SelectSkill == null) return;
        UISprite SelectSkillSprite = SelectSkill.GetComponent<UISprite>();

        GameObject SpriteBar = CyraLio.CWLib.FindChild(gameObject, "Sprite_Bar_2");
        if (SpriteBar == null) return;
        m_SpriteBar2 = SpriteBar.GetComponent<UISprite>();

        if (m_SkillPlay2 == null)
            SpriteBar.SetActive(false);
        else
            SpriteBar.SetActive(true);

        int _Skill = TableMgr.Instance.GetCharSkill(_IDX, 1);
        if (_Skill == -1)
        {
            SelectSkill.transform.parent.gameObject.SetActive(false);
            return;
        }
        SelectSkill.transform.parent.gameObject.SetActive(true);
        m_nSkillNumber = _Skill;        

        TableMgr.Skill kTableSkill = TableMgr.Instance.GetSkill(_Skill);
        if (kTableSkill != null)
        {
            SelectSkillSprite.spriteName = kTableSkill.icon;
        }
    }

    /// <summary>
    /// Mirrors Click_Skill for slot 1, with the same cooldown, battle, tween and NPC checks.
    /// </summary>
    public void Click_Skill2()
    {
        if (m_SpriteBar2 == null) return;

        if (m_SpriteBar2.fillAmount > 0 && m_SpriteBar2.fillAmount < 1) return;

        if (!StageMgr.Instance.IsBattle()) return;
        if (m_kWeen)
            if (m_kWeen.enabled) return;

        int Level = PlayerMgr.Instance.GetCharSelected(_IDX);

        int _Skill = TableMgr.Instance.GetCharSkill(_IDX, 1);
        if (_Skill == -1)
        {
            return;
        }
        
        GameObject SelectSkill2 = CyraLio.CWLib.FindChild(gameObject, "Sprite_SelectSkill2");
        if (SelectSkill2 == null) return;

        StageNPC0 _NPC0 = (StageNPC0)NPCMgr.Instance.GetCharList(_Num);
        if (_NPC0)
        {
			if(!_NPC0.IsSkillEnable())
				return;			
		}
		else
		{
			return;
		}
         
        EffectMgr.Instance.CreateEffect(SelectSkill2.transform, 3);

        // Slot 1 is passed to Begin, and Update later reads GetCooltimeRate(1, _Num) for this bar.
        m_SkillPlay2 = SkillMgr.Instance.Begin(1, _NPC0, _Num, _Skill, false, null);
        m_SpriteBar2.fillAmount = 1;
        m_SpriteBar2.gameObject.SetActive(true);
    }


    public void SetCharLv()
    {
        // A level at or above the configured maximum shows "MAX" instead of a number.
        if (PlayerMgr.Instance.GetCharLv(_IDX) >= PlayerMgr.Instance.GetMaxCharLv())
        {
            _Label[0].text = "MAX";
        }
        else
        {
            _Label[0].text = string.Format("{0}", PlayerMgr.Instance.GetCharLv(_IDX));
        }
        // Integer math makes level/100 truncate, so the multiplier is 1 below level 100. At level
        // 5 the cost is 50 + 4*180*1 = 770. At level 150 it is 50 + 149*180*(1+1*1) = 53690. Level
        // 1 costs 50.
        _Cost = 50 + (PlayerMgr.Instance.GetCharLv(_IDX) - 1) * 180 * (1 + PlayerMgr.Instance.GetCharLv(_IDX) / 100 * (PlayerMgr.Instance.GetCharLv(_IDX) / 100));
        // The cost is kept within 0 and the configured upgrade maximum.
        _Cost = Mathf.Clamp(_Cost, 0, TableMgr.Instance.GetConfigUpgradeMax());
        _Label[1].text = string.Format("{0}", _Cost);
        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        Click_Skill();
    }

    public void Click_Texture()
    {
        SystemMgr.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();	
		CameraMgr.Instance.SetCamera(_Num);
    }
    public void OnButtonON()
    {
        Debug.Log("Press!!");
    }
    
    public void OnButtonOFF()
    {
        Debug.Log("Press OFF!!");
    }

    /// <summary>
    /// Works only in NORMAL mode with an NPC in this slot. It returns true only when the level
    /// rose.
    /// </summary>
    public bool Click_LVUP(int lv = 1)
    {
        if (SystemMgr.Instance.m_Mode != SystemMgr.GAMEMODE.NORMAL) return false;
        if (NPCMgr.Instance.GetCharList(_Num) == null) return false;

        SystemMgr.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();

		int MAX_LEVEL = PlayerMgr.Instance.GetMaxCharLv();

        if (PlayerMgr.Instance.GetCharLv(_IDX) >= MAX_LEVEL)
            return false;

        // It charges the current per-level cost times lv from resource 0. For example, _Cost 770
        // with lv 3 costs 2310. If payment fails, nothing changes.
        if (PlayerMgr.Instance.UseResource(0, (double)_Cost * lv, null))
        {
            SystemMgr.Instance._FX[1].Play();
            PlayerMgr.Instance.AddCharLv(_IDX, lv);
            // Recomputes the cost and labels for the new level, so the next click and Update use
            // the new price.
            SetCharLv();
            // Effect 2 plays on the character and effect 3 on this button.
            EffectMgr.Instance.CreateEffect(NPCMgr.Instance.GetCharList(_Num).transform, 2);
            EffectMgr.Instance.CreateEffect(this.transform, 3);

            return true;
        }

        return false;
    }

    void Update()
    {
        // Both bars must be resolved, which happens only after SetTexture has bound the NPC.
        if (m_SpriteBar == null) return;
        if (m_SpriteBar2 == null) return;

		if (PlayerMgr.Instance == null) return;			
		
        if (m_SpriteBar)
        {
            // In battle with the NPC alive, fill is 1 minus the cooldown rate. A rate of 0.25
            // gives 0.75 and shows the bar, and a rate of 0 hides it. Otherwise the bar is shown
            // full.
            if (StageMgr.Instance.IsBattle() && m_kNPC.GetNowHP() > 0)
            {
				float _CoolTime = PlayerMgr.Instance.GetCooltimeRate(0, _Num);
                if (_CoolTime > 0)
                {
                    m_SpriteBar.fillAmount = 1 - _CoolTime;
                    m_SpriteBar.gameObject.SetActive(true);
                }
                else
                {
                    m_SpriteBar.fillAmount = 0;
                    m_SpriteBar.gameObject.SetActive(false);
                }

                // Once the skill finishes, the handle is cleared and the rest of this frame is
                // skipped. That includes slot 1, the button tint and the HP bar.
                if (m_SkillPlay != null && m_SkillPlay.IsClosed())
                {
                    m_SkillPlay = null;
                    return;
                }
            }
            else
            {
                m_SpriteBar.fillAmount = 1;
                m_SpriteBar.gameObject.SetActive(true);
            }
        }

        if (m_SpriteBar2)
        {
            if (StageMgr.Instance.IsBattle() && m_kNPC.GetNowHP() > 0)
            {
                float _CoolTime = PlayerMgr.Instance.GetCooltimeRate(1, _Num);
                if (_CoolTime > 0)
                {
                    m_SpriteBar2.fillAmount = 1 - _CoolTime;
                    m_SpriteBar2.gameObject.SetActive(true);
                }
                else
                {
                    m_SpriteBar2.fillAmount = 0;
                    m_SpriteBar2.gameObject.SetActive(false);
                }

                if (m_SkillPlay2 != null && m_SkillPlay2.IsClosed())
                {
                    m_SkillPlay2 = null;
                    return;
                }
            }
            else
            {
                m_SpriteBar2.fillAmount = 1;
                m_SpriteBar2.gameObject.SetActive(true);
            }
        }

        // The level-up button turns to PopupBtn07 when resource 0 cannot cover _Cost, and to
        // PopupBtn11 otherwise.
        if (_Cost > PlayerMgr.Instance.GetResource(0))
        {
            _SpriteLVUP.spriteName = "PopupBtn07";
        }
        else
        {
            _SpriteLVUP.spriteName = "PopupBtn11";
        }
        
        // Eases the HP bar toward the NPC's value by deltaTime*7 per frame, which is about 0.117
        // of the gap at 60 fps.
        _Sprite.fillAmount = Mathf.Lerp(_Sprite.fillAmount, m_kNPC.UpdateHP(), Time.deltaTime * 7);
		
		Label_Damage.text = string.Format("{0}",(int)m_kNPC.GetDamage());
		Label_Defense.text = string.Format("{0}",(int)m_kNPC.GetDef());
    }

    void Start()
    {

    }
}
