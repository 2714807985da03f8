/*
 * Shows or hides a badge child depending on whether any upgrade enabled by the public flags is
 * available, and sets a CheckNotice under the same parent to the opposite state. Every started
 * instance joins a static list, so STRefresh can re-evaluate all active badges at once; OnDestroy
 * removes it again. Refresh calls CheckData. If a DynamicScrollItem sits under the parent, the
 * badge belongs to one list entry and CheckItem tests only that entry's index. Otherwise CheckData
 * scans every character, commander, weapon and equipment. All values come from the PlayerMgr and
 * TableMgr singletons and from whether manager windows are shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckUpgrade : MonoBehaviour {

    /// <summary>
    /// Each flag enables one category of check. When several are set, the badge shows as soon as
    /// any one of them finds an upgrade, because the checks return true on the first hit.
    /// </summary>
    public bool CHAR_SKILL = false;
    public bool COMMAND_SKILL = false;
    public bool WEAPON = false;
    public bool EQUIP = false;
    public bool CHAR_GRADE = false;
    public bool COMMAND_GRADE = false;
    public bool EQUIPBUY = false;

    /// <summary>
    /// Badge object that Refresh shows or hides. If it is not set, Start takes it from the first
    /// child.
    /// </summary>
    GameObject m_gVisiable = null;
    /// <summary>
    /// Registry of every started instance, used by STRefresh. Entries are added in Start and
    /// removed in OnDestroy, so a component that has not yet started is not refreshed.
    /// </summary>
    static List<CheckUpgrade> g_Data = new List<CheckUpgrade>();

    /// <summary>
    /// Re-evaluates every registered badge. Destroyed entries (Unity null) are skipped. Objects
    /// that are inactive themselves, or that sit under an inactive parent, are also skipped and
    /// keep their last state until refreshed again.
    /// </summary>
    public static void STRefresh()
    {
        foreach (CheckUpgrade c in g_Data )
        {
            if (c)
            {
                if (!c.gameObject.activeSelf)
                    continue;
                if (!c.gameObject.activeInHierarchy)
                    continue;
                
                c.Refresh();
            }
        }
    }

    void OnDestroy()
    {
        g_Data.Remove(this);
    }

    // Use this for initialization
	void Start () {

        // The object must have at least one child, because GetChild(0) on a childless transform
        // throws.
        if(m_gVisiable == null)
        {
            if (transform.GetChild(0))
                m_gVisiable = transform.GetChild(0).gameObject;
        }
        // Registered before the first Refresh, so later STRefresh calls include this instance.
        g_Data.Add(this);

        Refresh();
	}

    /// <summary>
    /// Returns true when the entry at _CharIDX has a level above zero, its grade is below the table
    /// maximum for nType, and resource 2 covers the next grade's cost. Example: grade 3, max 5,
    /// next cost 100 and resource 2 of 100 gives true. At grade 5 it returns false before any cost
    /// is read. A missing grade row also gives false.
    /// </summary>
    bool IsCheckGrade(int nType, int _CharIDX)
    {
        int lv = SingleTon<PlayerMgr>.Instance.GetCharLv(_CharIDX);
        if (lv == 0)
            return false;
        int grade = SingleTon<PlayerMgr>.Instance.GetCharGrade(_CharIDX);

        if (grade >= SingleTon<TableMgr>.Instance.GetMaxGrade(nType))
            return false;
        TableMgr.Grade data = SingleTon<TableMgr>.Instance.GetGrade(nType, (grade + 1));
        if (data != null)
        {
            // Uses less-than, so a balance equal to the cost counts as enough here. The skill
            // checks below require strictly more than the cost.
            if (SingleTon<PlayerMgr>.Instance.GetResource(2) < data._Cost)
                return false;
        }
        else
            return false;

        return true;
    }
    /// <summary>
    /// A DynamicScrollItem among the parent's children marks a list entry, and a SkillItem there
    /// marks a skill slot. Both cases go to CheckItem, and all the global scans below are skipped.
    /// </summary>
    bool CheckData()
	{
        DynamicScrollItem dsItem;
        dsItem = this.gameObject.transform.parent.GetComponentInChildren<DynamicScrollItem>();
        if (dsItem != null)
        {
            SkillItem skillItem;
            skillItem = this.gameObject.transform.parent.GetComponentInChildren<SkillItem>();
            if (skillItem != null)
                return  CheckItem(dsItem, true);
            else
                return CheckItem(dsItem, false);
        }
        
        // 캐릭터 스킬 체크
        if (CHAR_SKILL)
        {
            // This first loop only confirms that at least one character has a level above zero.
            // With none, the skill scan is skipped.
            bool bCheck = false;
            for(int i=0; i<SingleTon<PlayerMgr>.Instance.GetCharCnt(); ++i)
            {
                if(SingleTon<PlayerMgr>.Instance.GetCharLv(i) > 0)
                {
                    bCheck = true;
                    break;
                }
            }

            if(bCheck)
            {
                // Only skills whose required grade the character has reached are considered, and
                // skills at level 0 are skipped. The badge shows when resource 2 strictly exceeds
                // the cost of the skill's current level; for example, a cost of 50 needs at least
                // 51.
                for (int i = 0; i < SingleTon<PlayerMgr>.Instance.GetCharCnt(); ++i)
                {
                    int gGrade = SingleTon<PlayerMgr>.Instance.GetCharGrade(i);
                    for (int j = 0; j < SingleTon<TableMgr>.Instance.GetCharSkillCnt(i); ++j)
                    {
                        int _SkillGrade = SingleTon<TableMgr>.Instance.GetCharGrade(i, j);
                        if (gGrade >= _SkillGrade)
                        {
                            int SkillIDX = SingleTon<TableMgr>.Instance.GetCharSkill(i, j);
                            int SkillLv = SingleTon<PlayerMgr>.Instance.GetCharSkill(i, j);
                            if (SkillLv == 0)
                                continue;
                            if (SingleTon<PlayerMgr>.Instance.GetResource(2) > SingleTon<TableMgr>.Instance.GetSkillCost(SkillIDX, SkillLv))
                                return true;
                        }
                    }
                }
            }
        }

        // 커맨더 스킬 체크
        if (COMMAND_SKILL)
        {
            bool bCheck = false;
            for (int i = 0; i < SingleTon<PlayerMgr>.Instance.GetCommanderCnt(); ++i)
            {
                if (SingleTon<PlayerMgr>.Instance.GetCommanderLv(i) > 0)
                {
                    bCheck = true;
                    break;
                }
            }

            if(bCheck)
            {
                for (int i = 0; i < SingleTon<PlayerMgr>.Instance.GetCommanderCnt(); ++i)
                {
                    int gGrade = SingleTon<PlayerMgr>.Instance.GetCommanderGrade(i);
                    for (int j = 0; j < SingleTon<TableMgr>.Instance.GetCommanderSkillCnt(i); ++j)
                    {
                        int _SkillGrade = SingleTon<TableMgr>.Instance.GetCommanderGrade(i, j);
                        if (gGrade >= _SkillGrade)
                        {
                            int SkillIDX = SingleTon<TableMgr>.Instance.GetCommanderSkill(i, j);
                            int SkillLv = SingleTon<PlayerMgr>.Instance.GetCommanderSkill(i, j);
                            if (SkillLv == 0)
                                continue;
                            if (SingleTon<PlayerMgr>.Instance.GetResource(2) > SingleTon<TableMgr>.Instance.GetSkillCost(SkillIDX, SkillLv))
                                return true;
                        }
                    }
                }
            }            
        }
        
        // 무기 강화 체크
		if(WEAPON)
		{
			// Weapon indices 0 to 99 are scanned. A weapon counts when its count is above zero and
			// greater than its upgrade value. Count 4 with upgrade 3 shows the badge; count 3 with
			// upgrade 3 does not.
			for (int i = 0; i < 100; i ++)
			{
                if (SingleTon<PlayerMgr>.Instance.GetWeaponCnt(i) > 0 && SingleTon<PlayerMgr>.Instance.GetWeaponCnt(i) > SingleTon<PlayerMgr>.Instance.GetWeaponUpgrade(i))
                    return true;
			}
		}

        // 장비 강화 체크
        if (EQUIP)
        {
            // An index needs a table row, player data and a nonzero count. The required count
            // grows with level as Upgrade + Upgradeup * level. Example: Upgrade 2, Upgradeup 1 at
            // level 3 needs a count of at least 5.
            for (int i = 0; i < 100; i++)
            {
                TableMgr.Equip data = SingleTon<TableMgr>.Instance.GetEquip(i);
                if (data == null)
                    continue;

                PlayerMgr.Equipdata playerdata = SingleTon<PlayerMgr>.Instance.GetEquipdata(i);
                if (playerdata == null)
                    continue;

                if (playerdata.Cnt == 0)
                    continue;

                if(playerdata.Cnt >= (data.Upgrade + (data.Upgradeup)* playerdata.level) )
                    return true;
            }
        }

        if(COMMAND_GRADE)
        {
            // While the commander window is shown, its own IsCheckGrade decides. Otherwise indices
            // 0 to 5 are checked with type 0, the type this class pairs with COMMAND_GRADE.
            if(BaseWindow<CommanderMgr>.Instance.IsShow())
            {
                if (BaseWindow<CommanderMgr>.Instance.IsCheckGrade())
                    return true;
            }
            else
            {
                for (int i = 0; i < 6; ++i)
                {
                    if (IsCheckGrade(0, i))
                        return true;
                }
            }
        }

        if(EQUIPBUY)
        {
            // Shop cost value (3, 0, 0) is compared against resource 3, and the balance must be
            // strictly greater than that cost.
            int _Cost = SingleTon<TableMgr>.Instance.GetShopCostValue(3, 0, 0);
            if (SingleTon<PlayerMgr>.Instance.GetResource(3) > _Cost)
                return true;
        }
        
        if (CHAR_GRADE)
        {
            // Same pattern as the commander case, using CharMgr and type 1.
            if (BaseWindow<CharMgr>.Instance.IsShow())
            {
                if (BaseWindow<CharMgr>.Instance.IsCheckGrade())
                    return true;
            }
            else
            {
                for (int i = 0; i < 6; ++i)
                {
                    if (IsCheckGrade((int)eWindowType.CHAR, i))
                        return true;
                }
            }
        }


		return false;
	}
    /// <summary>
    /// Checks a single list entry, whose number comes from ds.GetNum(). For the grade flags, that
    /// number is the character or commander index. For the skill flags with bskillItemflag set, it
    /// is the skill slot of the character or commander selected in the shown window. Without
    /// bskillItemflag, it is the character or commander whose skills 0 to 99 are scanned. Skill
    /// checks run only while the matching window is shown.
    /// </summary>
    bool CheckItem(DynamicScrollItem ds, bool bskillItemflag)
    {        
        int nNum = ds.GetNum();

        if (CHAR_GRADE)
        {
            if (IsCheckGrade((int)eWindowType.CHAR, ds.GetNum()))
                return true;
        }
        if(COMMAND_GRADE)
        {
            if (IsCheckGrade(0, ds.GetNum()))
                return true;
        }

        if (CHAR_SKILL && BaseWindow<CharMgr>.Instance.IsShow())
        {
            if(bskillItemflag)
            {
                int rCharIDX = BaseWindow<CharMgr>.Instance.GetSelectedChar();
                // A negative selection gives no skill badge.
                if (rCharIDX >= 0)
                {
                    int CharSkillIDX = SingleTon<TableMgr>.Instance.GetCharSkill(rCharIDX, nNum);
                    int CharSkillLv = SingleTon<PlayerMgr>.Instance.GetCharSkill(rCharIDX, nNum);
                    if (CharSkillLv > 0)
                    {
                        int grade = SingleTon<PlayerMgr>.Instance.GetCharGrade(rCharIDX);
                        int skillGrade = SingleTon<TableMgr>.Instance.GetCharGrade(rCharIDX, nNum);
                        if (grade >= skillGrade)
                        {
                            if (SingleTon<PlayerMgr>.Instance.GetResource(2) > SingleTon<TableMgr>.Instance.GetSkillCost(CharSkillIDX, CharSkillLv))
                                return true;
                        }
                    }
                }
            }
            else
            {
                int rCharIDX = nNum;
                if (rCharIDX >= 0)
                {
                    for(int i=0; i<100; ++i)
                    {
                        int CharSkillIDX = SingleTon<TableMgr>.Instance.GetCharSkill(rCharIDX, i);
                        // A zero skill index is skipped without reading the player's level for
                        // that slot.
                        if (CharSkillIDX == 0)
                            continue;
                        int CharSkillLv = SingleTon<PlayerMgr>.Instance.GetCharSkill(rCharIDX, i);
                        if (CharSkillLv != 0)
                        {
                            int grade = SingleTon<PlayerMgr>.Instance.GetCharGrade(rCharIDX);
                            int skillGrade = SingleTon<TableMgr>.Instance.GetCharGrade(rCharIDX, i);
                            if (grade >= skillGrade)
                            {
                                if (SingleTon<PlayerMgr>.Instance.GetResource(2) > SingleTon<TableMgr>.Instance.GetSkillCost(CharSkillIDX, CharSkillLv))
                                    return true;
                            }
                        }
                    }                    
                }
            }
            
        }

        if (COMMAND_SKILL && BaseWindow<CommanderMgr>.Instance.IsShow())
        {
            if (bskillItemflag)
            {
                int rCharIDX = BaseWindow<CommanderMgr>.Instance.GetSelectedCommander();
                if (rCharIDX >= 0)
                {
                    int CharSkillIDX = SingleTon<TableMgr>.Instance.GetCommanderSkill(rCharIDX, nNum);
                    int CharSkillLv = SingleTon<PlayerMgr>.Instance.GetCommanderSkill(rCharIDX, nNum);
                    if (CharSkillLv > 0)
                    {
                        int grade = SingleTon<PlayerMgr>.Instance.GetCommanderGrade(rCharIDX);
                        int skillGrade = SingleTon<TableMgr>.Instance.GetCommanderGrade(rCharIDX, nNum);
                        if (grade >= skillGrade)
                        {
                            if (SingleTon<PlayerMgr>.Instance.GetResource(2) > SingleTon<TableMgr>.Instance.GetSkillCost(CharSkillIDX, CharSkillLv))
                                return true;
                        }
                    }
                }
            }
            else
            {
                int rCharIDX = nNum;
                if (rCharIDX >= 0)
                {
                    for (int i = 0; i < 100; ++i)
                    {
                        int CharSkillIDX = SingleTon<TableMgr>.Instance.GetCommanderSkill(rCharIDX, i);
                        if (CharSkillIDX == 0)
                            continue;
                        int CharSkillLv = SingleTon<PlayerMgr>.Instance.GetCommanderSkill(rCharIDX, i);
                        if (CharSkillLv != 0)
                        {
                            int grade = SingleTon<PlayerMgr>.Instance.GetCommanderGrade(rCharIDX);
                            int skillGrade = SingleTon<TableMgr>.Instance.GetCommanderGrade(rCharIDX, i);
                            if (grade >= skillGrade)
                            {
                                if (SingleTon<PlayerMgr>.Instance.GetResource(2) > SingleTon<TableMgr>.Instance.GetSkillCost(CharSkillIDX, CharSkillLv))
                                    return true;
                            }
                        }
                    }
                }
            }

        }
        // 무기 강화 체크
        if (WEAPON)
        {
            // The entry number is mapped to a weapon index through WeaponMgr, then the same
            // count-above-upgrade test as in the global scan is applied.
            int nIDX = BaseWindow<WeaponMgr>.Instance.GetWeaponIDX(nNum);
            if (SingleTon<PlayerMgr>.Instance.GetWeaponCnt(nIDX) > 0 && SingleTon<PlayerMgr>.Instance.GetWeaponCnt(nIDX) > SingleTon<PlayerMgr>.Instance.GetWeaponUpgrade(nIDX))
                return true;
            
        }
        //장비
        if (EQUIP)
        {
            int nIDX = BaseWindow<EquipMgr>.Instance.GetEquipIDX(nNum);
            TableMgr.Equip data = SingleTon<TableMgr>.Instance.GetEquip(nNum);
            if (data == null)
                return false;

            // Player data and level are read with the index mapped through EquipMgr. A level of
            // zero returns false before the count test, which uses the same formula as the global
            // scan.
            PlayerMgr.Equipdata playerdata =   SingleTon<PlayerMgr>.Instance.GetEquipdata(nIDX);

            if (playerdata == null)
                return false;

            if (SingleTon<PlayerMgr>.Instance.GetEquipLv(nIDX) == 0)
                return false;
            
            if (playerdata.Cnt >= (data.Upgrade + (data.Upgradeup) * playerdata.level))
                return true;
            
        }

        return false;
    }

    /// <summary>
    /// Recomputes the state and shows the badge child when CheckData returns true. The first
    /// CheckNotice found under the parent is set to the opposite state.
    /// </summary>
    public void Refresh()
    {
        

        bool bVisiable = CheckData();
        if (m_gVisiable)
        {
            m_gVisiable.SetActive(bVisiable);
        }

        if (bVisiable)
        {
            CheckNotice ctmp = this.gameObject.transform.parent.GetComponentInChildren<CheckNotice>();
            if (ctmp)
            {
                ctmp.gameObject.SetActive(false);
            }
        }
        else
        {
            CheckNotice ctmp = this.gameObject.transform.parent.GetComponentInChildren<CheckNotice>();
            if (ctmp)
            {
                ctmp.gameObject.SetActive(true);
            }
        }
    }

	// Update is called once per frame
	void Update () {
	
	}
}
