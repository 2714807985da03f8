/*
 * Fills one row of the scrolling dungeon list and starts a dungeon from it. SetScreen takes the
 * row's entry from DungeonMgr's per-group list, then swaps it for the table row matching the
 * group's saved level, so the title, energy cost and rewards shown are for that level. Check and
 * MakeString both read the three Active day fields: the first decides whether the row is open
 * today, and the second lists the allowed days when it is not. Enter checks the player's energy,
 * then hands the dungeon to DungeonMgr and opens CharMgr.
 */
using UnityEngine;
using System;

public class DungeonItem : DynamicScrollItem {
    /// <summary>
    /// Set by SetScreen. Enter and the day helpers read it, so SetScreen must run before them.
    /// </summary>
    private TableMgr.Dungeon m_kDungeon;
    public GameObject Sprite_Disable;
    public UILabel Label_Title;
    public UILabel Label_Level;
    public UISprite Sprite_Dungeon;
    public UITexture Texture_Reward1;
    public UITexture Texture_Reward2;
    public UILabel Label_Time;
    public UILabel Label_CostEnergyCount;
    public UILabel[] _Label;
    /// <summary>
    /// Returns true if any Active field is 8, or if any equals today's day number. DayOfWeek gives
    /// Sunday as 0, so it is remapped to 7 and the days run 1 to 7. For example, on a Sunday with
    /// Active1 = 7 the row is open. Zero and other values never match.
    /// </summary>
    private bool Check()
    {
        if (m_kDungeon.Active1 == 8)
        {
            return true;
        }
        if (m_kDungeon.Active2 == 8)
        {
            return true;
        }
        if (m_kDungeon.Active3 == 8)
        {
            return true;
        }

        int nDayOfWeek = (int)DateTime.Now.DayOfWeek;
        if (nDayOfWeek == 0)
        {
            nDayOfWeek = 7;
        }
        if (m_kDungeon.Active1 == nDayOfWeek)
        {
            return true;
        }
        if (m_kDungeon.Active2 == nDayOfWeek)
        {
            return true;
        }
        if (m_kDungeon.Active3 == nDayOfWeek)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the same 297 offset that MakeString applies to day values 1 to 7.
    /// </summary>
    string MakeWeekString(int num)
    {
        return SingleTon<TableMgr>.Instance.GetLanguage(num + 297);
    }

    /// <summary>
    /// Builds a comma-separated list of the allowed days from Active1 to Active3, in that order. A
    /// value from 1 to 7 becomes language entry value + 297, and 8 becomes entry 271. Any other
    /// value is skipped. Example: Active1 = 2, Active2 = 5, Active3 = 0 gives text(299) + "," +
    /// text(302). A comma is added only after some text already exists, so skipped slots leave no
    /// stray separators.
    /// </summary>
    string MakeString()
    {
        string dayString = string.Empty;
        
        if (m_kDungeon.Active1 > 0 && m_kDungeon.Active1 < 8)
        {
            dayString += SingleTon<TableMgr>.Instance.GetLanguage(m_kDungeon.Active1 + 297);
        }

        if (m_kDungeon.Active1 == 8)
        {
            dayString += SingleTon<TableMgr>.Instance.GetLanguage(271);
        }

        if (m_kDungeon.Active2 > 0 && m_kDungeon.Active2 < 8)
        {
            if( dayString.Length >= 1 )
            {
                dayString += ",";
            }
            dayString += SingleTon<TableMgr>.Instance.GetLanguage(m_kDungeon.Active2 + 297); 
        }

        if (m_kDungeon.Active2 == 8)
        {
            if (dayString.Length >= 1)
            {
                dayString += ",";
            }
            dayString += SingleTon<TableMgr>.Instance.GetLanguage(271);
        }

        if (m_kDungeon.Active3 > 0 && m_kDungeon.Active3 < 8)
        {
            if (dayString.Length >= 1)
            {
                dayString += ",";
            }
            dayString += SingleTon<TableMgr>.Instance.GetLanguage(m_kDungeon.Active3 + 297); 
        }

        if (m_kDungeon.Active3 == 8)
        {
            if (dayString.Length >= 1)
            {
                dayString += ",";
            }
            dayString += SingleTon<TableMgr>.Instance.GetLanguage(271);
        }

        return dayString;
    }

    public override int GetDBNum()
    {
        return m_kDungeon.IDX;
    }

    /// <summary>
    /// _Label[0] to _Label[2] must all be assigned in the scene, because they are indexed directly.
    /// </summary>
    public override void SetScreen()
    {
        _Label[0].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[0], 353);        
        _Label[1].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[1], 354);
        _Label[2].text = SingleTon<TableMgr>.Instance.GetLanguage(_Label[2], 355);
        
        // _Num is this row's index in DungeonMgr's list, which holds the first table row of each
        // group. The next two lines replace it with the row for the level saved for that group;
        // the level defaults to 1.
        m_kDungeon = DungeonMgr.Instance.GetDungeon(_Num);
        int nLevel = DungeonMgr.Instance.GetDungeonlevel(m_kDungeon.Group);
        m_kDungeon = SingleTon<TableMgr>.Instance.GetDungeon(m_kDungeon.Group, nLevel);
        // Only the second lookup is null-checked. A missing group/level row leaves the row partly
        // filled.
        if (m_kDungeon == null)
            return;

        Label_CostEnergyCount.text = m_kDungeon.NeedEnergy.ToString();

        // A negative reward type hides the icon, and zero or more loads the matching item texture.
        // The two ifs together cover every value, so scrolled and reused rows are always reset.
        if (m_kDungeon.RewardType1 >= 0)
        {
            Texture_Reward1.gameObject.SetActive(true);
            Texture_Reward1.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", m_kDungeon.RewardType1);
        }
        if( m_kDungeon.RewardType1 < 0 )
        {
            Texture_Reward1.gameObject.SetActive(false);
        }

        if (m_kDungeon.RewardType2 >= 0)
        {
            Texture_Reward2.gameObject.SetActive(true);
            Texture_Reward2.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", m_kDungeon.RewardType2);
        }
        if( m_kDungeon.RewardType2 < 0 )
        {
            Texture_Reward2.gameObject.SetActive(false);
        }

        Label_Title.text = SingleTon<TableMgr>.Instance.GetLanguage(m_kDungeon.namenumber) ;
        // When the dungeon is open today, the disable overlay is hidden and the level is shown.
        // Otherwise Label_Time lists the days it opens.
        if (Check())
        {
            Sprite_Disable.SetActive(false);
            Sprite_Dungeon.spriteName = m_kDungeon.DungeonImg;
            
            Label_Level.text = string.Format("Level {0}", DungeonMgr.Instance.GetDungeonlevel(m_kDungeon.Group));
        }
        else
        {
            Label_Time.text = MakeString();
            Sprite_Disable.SetActive(true);
        }
        
    }

    public override void OnClick()
    {
        DungeonMgr.Instance.SelectItem(_Num, transform);
        base.OnClick();
    }

    /// <summary>
    /// The energy check only blocks entry here; nothing is spent yet. DungeonMgr.CheckDungeon
    /// deducts NeedEnergy later, once the flag set by SetDungeon is consumed.
    /// </summary>
    public void Enter()
    {
        if (SingleTon<PlayerMgr>.Instance.GetResource(PlayerMgr.RESOURCE.ENERGY) < m_kDungeon.NeedEnergy)
        {
            OneButtonMgr.Instance.Show(null, 126, 341);
            return;
        }
        // SetDungeon re-fetches the row for the group's saved level, sets the check flag and
        // closes the dungeon popup before the character screen opens.
        DungeonMgr.Instance.SetDungeon(m_kDungeon);
        CharMgr.Instance.Show();
    }
}
