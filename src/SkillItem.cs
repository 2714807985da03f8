/*
 * Renders and upgrades one skill row in a scroll list used by both the commander window and the
 * character window. Each method checks whether CommanderMgr's first visible panel is active to
 * decide whether the row belongs to the selected commander or the selected character. _Num is the
 * skill slot on that owner. SetScreen loads the skill id and level, computes the level cap as the
 * skill's maxupgrade_grade times the owner's grade step, and fills the labels and icon.
 * Click_SkillUp checks the owner, the grade and the cap, then spends resource 2 through
 * PlayerMgr.UseResource with OnBuy as the callback that applies the new level.
 */
using UnityEngine;

public class SkillItem : DynamicScrollItem
{
	public UISprite[] _Sprite;

	public UILabel[] _Label;

	public UIButton _Button;

	/// <summary>
	/// Skill id from the table for this slot; GetDBNum returns it, and it keeps the value from the
	/// last SetScreen.
	/// </summary>
	private int _SkillNum;

	/// <summary>
	/// The owner's current level in this skill. SetScreen resets it to 0 and reloads it;
	/// Click_SkillUp and OnBuy read it.
	/// </summary>
	private int _SkillLv;

	public override int GetDBNum()
	{
		return _SkillNum;
	}

	public override void SetScreen()
	{
		_SkillLv = 0;
		// The button gets the skill1 sprite when the owner's grade unlocks this slot, and
		// PopupBtn07 otherwise.
		if (CheckGrade())
		{
			_Button.normalSprite = "skill1";
		}
		else
		{
			_Button.normalSprite = "PopupBtn07";
			_Label[2].text = string.Empty;
		}
		if (BaseWindow<CommanderMgr>.Instance._Visible[0].activeSelf)
		{
			int selectedCommander = BaseWindow<CommanderMgr>.Instance.GetSelectedCommander();
			_SkillNum = SingleTon<TableMgr>.Instance.GetCommanderSkill(selectedCommander, _Num);
			_SkillLv = SingleTon<PlayerMgr>.Instance.GetCommanderSkill(selectedCommander, _Num);
			int commanderGrade = SingleTon<PlayerMgr>.Instance.GetCommanderGrade(selectedCommander);
			// A grade of 0 or below is treated as grade 1 for the grade lookup; OnBuy and
			// Click_SkillUp apply the same clamp.
			if (commanderGrade <= 0)
			{
				commanderGrade = 1;
			}
			TableMgr.Grade grade = SingleTon<TableMgr>.Instance.GetGrade(0, commanderGrade);
			TableMgr.Skill skill = SingleTon<TableMgr>.Instance.GetSkill(_SkillNum);
			// The level cap is maxupgrade_grade times _Grade_Step. For example, a factor of 3 and
			// a step of 2 give a cap of 6, so level 6 or higher shows Max.
			if (skill.maxupgrade_grade * grade._Grade_Step <= _SkillLv)
			{
				_Label[3].text = "Max";
			}
			else
			{
				_Label[3].text = string.Empty;
			}
			_Label[2].text = string.Format("Lv.{0}", _SkillLv.ToString());
		}
		else
		{
			int selectedChar = BaseWindow<CharMgr>.Instance.GetSelectedChar();
			// When no character is selected (-1), character 0 is used.
			if (selectedChar == -1)
			{
				selectedChar = 0;
			}
			_SkillNum = SingleTon<TableMgr>.Instance.GetCharSkill(selectedChar, _Num);
			_SkillLv = SingleTon<PlayerMgr>.Instance.GetCharSkill(selectedChar, _Num);
			int charGrade = SingleTon<PlayerMgr>.Instance.GetCharGrade(selectedChar);
			if (charGrade <= 0)
			{
				charGrade = 1;
			}
			// Character grades are looked up with the CHAR window type; commander grades are
			// looked up with 0.
			TableMgr.Grade grade = SingleTon<TableMgr>.Instance.GetGrade((int)eWindowType.CHAR, charGrade);
			TableMgr.Skill skill = SingleTon<TableMgr>.Instance.GetSkill(_SkillNum);
			if (skill.maxupgrade_grade * grade._Grade_Step <= _SkillLv)
			{
				_Label[3].text = "Max";
			}
			else
			{
				_Label[3].text = string.Empty;
			}
			_Label[2].text = string.Format("Lv.{0}", _SkillLv.ToString());
		}
		// A negative skill id leaves the name, the description and the icon as they were.
		if (_SkillNum >= 0)
		{
			_Label[0].text = SingleTon<TableMgr>.Instance.GetSkillName(_Label[0], _SkillNum);
			// The skill description is a format string filled with the cooldown and with power
			// times the current level. For example, power 5 at level 3 shows 15.
			_Label[1].text = string.Format(SingleTon<TableMgr>.Instance.GetSkillInfo(_SkillNum), SingleTon<TableMgr>.Instance.GetSkillCoolTime(_SkillNum), SingleTon<TableMgr>.Instance.GetSkillPower(_SkillNum) * _SkillLv);
			// Below the cap, the upgrade cost at the current level replaces the empty text in this
			// label.
			if (_Label[3].text != "Max")
			{
				_Label[3].text = SingleTon<TableMgr>.Instance.GetSkillCost(_SkillNum, _SkillLv).ToString();
			}
			TableMgr.Skill skill = SingleTon<TableMgr>.Instance.GetSkill(_SkillNum);
			if (skill != null)
			{
				GameObject skillIcon = CyraLio.CWLib.FindChild(base.gameObject, "Sprite_SkillIcon");
				UISprite iconSprite = skillIcon.GetComponent<UISprite>();
				iconSprite.spriteName = skill.icon;
			}
		}
	}

	/// <summary>
	/// True when the owner has been acquired (its level is not 0) and its grade is at least the
	/// grade the table requires for this slot.
	/// </summary>
	private bool CheckGrade()
	{
		if (BaseWindow<CommanderMgr>.Instance._Visible[0].activeSelf)
		{
			int selectedCommander = BaseWindow<CommanderMgr>.Instance.GetSelectedCommander();
			if (SingleTon<PlayerMgr>.Instance.GetCommanderLv(selectedCommander) == 0)
			{
				return false;
			}
			int commanderGrade = SingleTon<PlayerMgr>.Instance.GetCommanderGrade(selectedCommander);
			int commanderSkillGrade = SingleTon<TableMgr>.Instance.GetCommanderGrade(selectedCommander, _Num);
			if (commanderGrade < commanderSkillGrade)
			{
				return false;
			}
			return true;
		}
		int selectedChar = BaseWindow<CharMgr>.Instance.GetSelectedChar();
		if (SingleTon<PlayerMgr>.Instance.GetCharLv(selectedChar) == 0)
		{
			return false;
		}
		int charGrade = SingleTon<PlayerMgr>.Instance.GetCharGrade(selectedChar);
		int charSkillGrade = SingleTon<TableMgr>.Instance.GetCharGrade(selectedChar, _Num);
		if (charGrade < charSkillGrade)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Runs the same acquisition test as CheckGrade without the grade check. When the owner's level
	/// is 0, it shows a message popup.
	/// </summary>
	private bool CheckChar()
	{
		if (BaseWindow<CommanderMgr>.Instance._Visible[0].activeSelf)
		{
			int selectedCommander = BaseWindow<CommanderMgr>.Instance.GetSelectedCommander();
			if (SingleTon<PlayerMgr>.Instance.GetCommanderLv(selectedCommander) == 0)
			{
				BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 596);
				return false;
			}
			return true;
		}
		int selectedChar = BaseWindow<CharMgr>.Instance.GetSelectedChar();
		if (SingleTon<PlayerMgr>.Instance.GetCharLv(selectedChar) == 0)
		{
			BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 499);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Callback for the resource spend. A Fail result shows a popup whose button calls
	/// SystemMgr.Quit. Otherwise the slot level goes up by 1, capped by the same grade-based
	/// maximum that SetScreen uses; the level-up production plays, and the row and the owner view
	/// are redrawn.
	/// </summary>
	private void OnBuy(SimpleJSON.JSONNode JsData)
	{
		if (JsData["Result"].Value == "Fail")
		{
			BaseWindow<OneButtonMgr>.Instance.Show(SingleTon<SystemMgr>.Instance.Quit, 0, 599);
			return;
		}
		int selectedChar = BaseWindow<CharMgr>.Instance.GetSelectedChar();
		if (BaseWindow<CommanderMgr>.Instance._Visible[0].activeSelf)
		{
			int selectedCommander = BaseWindow<CommanderMgr>.Instance.GetSelectedCommander();
			TableMgr.Skill skill = SingleTon<TableMgr>.Instance.GetSkill(_SkillNum);
			int commanderGrade = SingleTon<PlayerMgr>.Instance.GetCommanderGrade(selectedCommander);
			if (commanderGrade <= 0)
			{
				commanderGrade = 1;
			}
			TableMgr.Grade grade = SingleTon<TableMgr>.Instance.GetGrade(0, commanderGrade);
			// The cap is passed as the last argument, and the returned value is shown as the new
			// level.
			int skillLv = SingleTon<PlayerMgr>.Instance.AddCommanderSkill(selectedCommander, _Num, 1, skill.maxupgrade_grade * grade._Grade_Step);
			string msg = string.Format("Level: {0}", skillLv);
			SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.SKILLGET, msg, _SkillNum, null);
			SetScreen();
			BaseWindow<StageUIMgr>.Instance.SkillCheck();
			BaseWindow<CommanderMgr>.Instance.CommanderSelect(BaseWindow<CommanderMgr>.Instance.GetSelectedCommander());
		}
		else
		{
			TableMgr.Skill skill = SingleTon<TableMgr>.Instance.GetSkill(_SkillNum);
			int charGrade = SingleTon<PlayerMgr>.Instance.GetCharGrade(selectedChar);
			if (charGrade <= 0)
			{
				charGrade = 1;
			}
			TableMgr.Grade grade = SingleTon<TableMgr>.Instance.GetGrade((int)eWindowType.CHAR, charGrade);
			int skillLv = SingleTon<PlayerMgr>.Instance.AddCharSkill(selectedChar, _Num, 1, skill.maxupgrade_grade * grade._Grade_Step);
			string msg = string.Format("Level: {0}", skillLv);
			SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.SKILLGET, msg, _SkillNum, null);
			SetScreen();
			// SetScreen has just reloaded _SkillLv, so level 1 here means the skill was first
			// learned by this purchase, and it is selected automatically.
			if (_SkillLv == 1)
			{
				Click_SkillSelect();
			}
			BaseWindow<CharMgr>.Instance.CharSelect(BaseWindow<CharMgr>.Instance.GetSelectedChar());
		}
	}

	public void Click_SkillUp()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		// Checks run in order: owner acquired, slot unlocked by grade, level below the cap. Each
		// failure shows its own popup and spends nothing.
		if (!CheckChar())
		{
			return;
		}
		if (!CheckGrade())
		{
			BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 600);
			return;
		}
		if (BaseWindow<CommanderMgr>.Instance._Visible[0].activeSelf)
		{
			int selectedCommander = BaseWindow<CommanderMgr>.Instance.GetSelectedCommander();
			int commanderGrade = SingleTon<PlayerMgr>.Instance.GetCommanderGrade(selectedCommander);
			if (commanderGrade <= 0)
			{
				commanderGrade = 1;
			}
			TableMgr.Grade grade = SingleTon<TableMgr>.Instance.GetGrade(0, commanderGrade);
			TableMgr.Skill skill = SingleTon<TableMgr>.Instance.GetSkill(_SkillNum);
			if (skill.maxupgrade_grade * grade._Grade_Step <= _SkillLv)
			{
				Debug.Log("업그레이드가 안된다!!");
				BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 651);
				return;
			}
		}
		else
		{
			int selectedChar = BaseWindow<CharMgr>.Instance.GetSelectedChar();
			int charGrade = SingleTon<PlayerMgr>.Instance.GetCharGrade(selectedChar);
			if (charGrade <= 0)
			{
				charGrade = 1;
			}
			TableMgr.Grade grade = SingleTon<TableMgr>.Instance.GetGrade((int)eWindowType.CHAR, charGrade);
			TableMgr.Skill skill = SingleTon<TableMgr>.Instance.GetSkill(_SkillNum);
			if (skill.maxupgrade_grade * grade._Grade_Step <= _SkillLv)
			{
				Debug.Log("업그레이드가 안된다!!");
				BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 651);
				return;
			}
		}
		// The cost is priced at the level before the upgrade; OnBuy receives the result of the
		// request.
		SingleTon<PlayerMgr>.Instance.UseResource(2, SingleTon<TableMgr>.Instance.GetSkillCost(_SkillNum, _SkillLv), OnBuy);
	}

	/// <summary>
	/// Selects the skill only for a character with a nonzero level, when the skill is learned and
	/// of type 1 and the character window's first panel is visible. The slot is recorded as
	/// selected under the character's UI index.
	/// </summary>
	public void Click_SkillSelect()
	{
		int selectedChar = BaseWindow<CharMgr>.Instance.GetSelectedChar();
		if (SingleTon<PlayerMgr>.Instance.GetCharLv(selectedChar) == 0)
		{
			return;
		}
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		if (_SkillLv > 0 && SingleTon<TableMgr>.Instance.GetSkillType(_SkillNum) == 1 && BaseWindow<CharMgr>.Instance._Visible[0].activeSelf)
		{
			int uiNum = BaseWindow<CharMgr>.Instance.GetCharIDXList(selectedChar);
			SingleTon<PlayerMgr>.Instance.UpdateCharSelected(selectedChar, uiNum, _Num);
			SetScreen();
		}
	}
}
