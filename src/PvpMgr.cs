/*
 * Holds the opponent's army for a player battle: the commander's name and flag, each character's
 * level, weapon, grade, skill levels and selection, the big weapons, and the equipment. Create
 * must run first, because it sizes every per-character and per-weapon list from the table counts
 * and refills the equipment array; the setters then fill those slots by index. The stat getters
 * combine table base values with a level that depends on SystemMgr's current game mode. Many
 * accessors catch an index out of range (IndexOutOfRangeException from an array,
 * ArgumentOutOfRangeException from a list), log it through DebugMgr and return a default instead.
 */
using System;
using System.Collections.Generic;
using CyraLio;
using UnityEngine;

public class PvpMgr : SingleTon<PvpMgr>
{
    /// <summary>
    /// Table row read in Create; in PVP mode GetCharLv takes its character level from here.
    /// </summary>
    public TableMgr.PVP m_kPVP;
    /// <summary>
    /// Expiry time of the auto skill. Until SetAutoSkill gets a nonzero value it holds DateTime's
    /// default, which IsAutoSkill treats as expired.
    /// </summary>
    private DateTime m_AutoSkillDatatime;
    private int m_nIDX;

    // Commander
    private string m_Name;
    private int m_nFlag;

    // Char
    private List<int> _Char = new List<int>();
    /// <summary>
    /// _Char starts empty and holds only the character IDs added by SetChar, while these lists are
    /// indexed by character number and sized in Create.
    /// </summary>
    private List<int> _CharLv = new List<int>();
    private List<int> _CharWeapon = new List<int>();
    private List<int> _CharGrade = new List<int>();
    private List<int[]> _CharSkill = new List<int[]>();
    /// <summary>
    /// Create fills every entry with -1.
    /// </summary>
    private List<int> _CharSelected = new List<int>();

    // BigWeapon
    private List<int> _WeaponLv = new List<int>();
    /// <summary>
    /// Create fills weapon owners with -1; levels and counts start at 0.
    /// </summary>
    private List<int> _WeaponChar = new List<int>();
    private List<int> _WeaponCnt = new List<int>();

    // Equip
    private PlayerMgr.Equipdata[] _Equipdata = new PlayerMgr.Equipdata[100];

    /// <summary>
    /// Clears every list, then gives each per-character list GetCharCnt entries and each per-weapon
    /// list GetWeaponCnt entries, and replaces all 100 equipment slots with new objects. Each
    /// character gets a 40-entry skill array. _Char is only cleared, so IDs must be added again
    /// through SetChar. Example: with 12 characters in the table, SetCharLv accepts indexes 0 to
    /// 11.
    /// </summary>
    public void Create()
    {
        m_kPVP = SingleTon<TableMgr>.Instance.GetPVP();

        // Char
        _Char.Clear();
        _CharLv.Clear();
        _CharWeapon.Clear();
        _CharGrade.Clear();
        _CharSkill.Clear();
        _CharSelected.Clear();

        for (int i = 0; i < SingleTon<TableMgr>.Instance.GetCharCnt(); i++)
        {
            _CharLv.Add(0);
            _CharWeapon.Add(0);
            _CharGrade.Add(0);
            _CharSkill.Add(new int[40]);
            _CharSelected.Add(-1);
        }

        // BigWeapon
        _WeaponLv.Clear();
        _WeaponChar.Clear();
        _WeaponCnt.Clear();

        for (int i = 0; i < SingleTon<TableMgr>.Instance.GetWeaponCnt(); i++)
        {
            _WeaponLv.Add(0);
            _WeaponChar.Add(-1);
            _WeaponCnt.Add(0);
        }

        for (int i = 0; i < _Equipdata.Length; i++)
        {
            _Equipdata[i] = new PlayerMgr.Equipdata();
        }
    }
    public void SetFlag(int nID)
    {
        // A zero ID becomes 38, so after this call GetFlag never returns 0.
        m_nFlag = nID;

        if (m_nFlag == 0)
        {
            m_nFlag = 38;
        }
    }

    public int GetFlag()
    {
        return m_nFlag;
    }

    public double GetAutoSkillTime()
    {
        // The expiry's raw ticks, converted to double.
        return m_AutoSkillDatatime.Ticks;
    }

    public bool IsAutoSkill()
    {
        // True only while the expiry lies in the future; an expiry of exactly now counts as
        // expired.
        if ((m_AutoSkillDatatime - DateTime.Now).TotalSeconds <= 0)
        {
            return false;
        }

        return true;
    }

    public TimeSpan GetRestSpan()
    {
        return m_AutoSkillDatatime - DateTime.Now;
    }

    public int GetRestAutoSkill()
    {
        // Truncates toward zero and goes negative after expiry. Example: 90.7 seconds left gives
        // 90, and 2.5 seconds past gives -2.
        return (int)(m_AutoSkillDatatime - DateTime.Now).TotalSeconds;
    }

    public void SetAutoSkill(long ltime)
    {
        // ltime is read as DateTime ticks; a zero leaves the previous expiry unchanged.
        if (ltime == 0)
        {
            return;
        }

        m_AutoSkillDatatime = new DateTime(ltime);
    }
    // get/// commaner
    public string GetName()
    {
        return m_Name;
    }

    public void SetName(string _Data)
    {
        m_Name = _Data;
    } 
    //Char
    public int GetCharCnt()
    {
        return _Char.Count;
    }
    public void SetChar(int _Data)
    {
        // Negative IDs are dropped, so GetCharCnt counts only accepted IDs.
        if (_Data >= 0)
        {
            _Char.Add(_Data);
        }
    }
    public int GetChar(int _Num)
    {
        // Returns -1 for an index at or past the end of the list.
        if (_Num < _Char.Count)
        {
            return _Char[_Num];
        }
        return -1;
    } 
    public void SetCharSkill(int _Num, int _Skill, int _Lv)
    {
        try
        {
            // Writes the level for skill slot _Skill of character _Num; the slot must be below 40,
            // the size of the arrays made in Create.
            _CharSkill[_Num][_Skill] = _Lv;
        }

        catch (Exception ex) when (ex is IndexOutOfRangeException || ex is ArgumentOutOfRangeException)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", ex, _Num), false);
        }
    }
    public void SetCharLv(int _Num, int _Lv)
    {
        try
        {
            _CharLv[_Num] = _Lv;
        }
        catch (ArgumentOutOfRangeException ex)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", ex, _Num), false);
        }
    }    
    public void SetCharWeapon(int _Num, int _Weapon)
    {
        try
        {
            // -1 is stored as 0, so GetCharWeapon never reports -1 for a value set here.
            if (_Weapon == -1)
            {
                _Weapon = 0;
            }
            _CharWeapon[_Num] = _Weapon;
        }
        catch (ArgumentOutOfRangeException ex)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", ex, _Num), false);
        }
    }
    public void SetCharGrade(int _Num, int _Grade)
    {
        try
        {
            _CharGrade[_Num] = _Grade;
        }
        catch (ArgumentOutOfRangeException ex)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", ex, _Num), false);
        }
    }
    public void SetCharSelected(int _Num, int _Selected)
    {
        try
        {
            _CharSelected[_Num] = _Selected;
        }
        catch (ArgumentOutOfRangeException ex)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", ex, _Num), false);
        }
    }
    public int GetCharSelected(int _Num)
    {
        try
        {
            // -1 is returned as -1 without touching the list.
            if (_Num == -1)
            {
                return -1;
            }
            return _CharSelected[_Num];
        }
        catch (ArgumentOutOfRangeException ex)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", ex, _Num), false);
        }
        return -1;
            
    } 
    public void SetWeaponLv(int _IDX, int _Lv)
    {
        try
        {
            _WeaponLv[_IDX] = _Lv;
        }
        catch (ArgumentOutOfRangeException ex)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", ex, _IDX), false);
        }
    }
    public void SetWeaponChar(int _IDX, int _Char)
    {
        try
        {
            _WeaponChar[_IDX] = _Char;
        }
        catch (ArgumentOutOfRangeException ex)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", ex, _IDX), false);
        }
    }
    public void SetWeaponCnt(int _IDX, int _Cnt)
    {
        try
        {
            _WeaponCnt[_IDX] = _Cnt;
        }
        catch (ArgumentOutOfRangeException ex)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", ex, _IDX), false);
        }
    }

    public int IDX
    {
        get { return m_nIDX; }
        set { m_nIDX = value; }
    }

    public PlayerMgr.Equipdata GetEquipdata(int _IDX)
    {
        // Returns the object held in the array itself, so changes made to it alter this army's
        // data. An index outside 0 to 99 is logged and gives null.
        try
        {
            return _Equipdata[_IDX];
        }
        catch (IndexOutOfRangeException ex)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", ex, _IDX), false);
        }
        return null;
    }
    public void SetEquipLv(int _IDX, int _Lv)
    {
        try
        {
            _Equipdata[_IDX].level = _Lv;
        }
        catch (IndexOutOfRangeException ex)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", ex, _IDX), false);
        }
    }
    public void SetEquipCnt(int _IDX, int _Cnt)
    {
        try
        {
            _Equipdata[_IDX].Cnt = _Cnt;
        }
        catch (IndexOutOfRangeException ex)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", ex, _IDX), false);
        }
    }
    public void SetEquipChar1(int _IDX, int _Char)
    {
        try
        {
            _Equipdata[_IDX].Char1 = _Char;
        }
        catch (IndexOutOfRangeException ex)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", ex, _IDX), false);
        }
    }
    public void SetEquipChar2(int _IDX, int _Char)
    {
        try
        {
            _Equipdata[_IDX].Char2 = _Char;
        }
        catch (IndexOutOfRangeException ex)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", ex, _IDX), false);
        }
    }
    public float GetEquipValue(int _IDX)
    {
        try
        {
            return _Equipdata[_IDX].Value;
        }
        catch (IndexOutOfRangeException ex)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1}", ex, _IDX), false);
        }
        return 0;
    }
    public void SetEquipValue(int _IDX, float Value)
    {
        try
        {
            _Equipdata[_IDX].Value = Value;
        }
        catch (IndexOutOfRangeException ex)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", ex, _IDX), false);
        }
    }
    public int GetCharWeapon(int _Num)
    {
        // Unlike the guarded getters, this reads the list directly, so a bad index throws to the
        // caller.
        return _CharWeapon[_Num];
    }
    public int GetCharGrade(int _Num)
    {
        return _CharGrade[_Num];
    }
    public int FindCharSkillLv(int nChar, int nSkillnumber)
    {
        // Finds which of the character's first five table skill slots holds nSkillnumber and
        // returns the stored level for that slot, or 0 if none matches. Example: if the table puts
        // skill 17 in slot 2 of character 3, FindCharSkillLv(3, 17) returns _CharSkill[3][2].
        for (int i = 0; i < 5; i++)
        {
            int j = SingleTon<TableMgr>.Instance.GetCharSkill(nChar, i);
            if (j == nSkillnumber)
            {
                return GetCharSkill(nChar, i);
            }
        }
        return 0;
    }
    public int GetCharSkill(int ncharnumber, int nSkillnumber)
    {
        try
        {
            return _CharSkill[ncharnumber][nSkillnumber];
        }
        catch (Exception ex) when (ex is IndexOutOfRangeException || ex is ArgumentOutOfRangeException)
        {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", ex, ncharnumber), false);
        }
        return 0;
    }
    public float GetCharHP(int _Num)
    {
        // Base HP plus per-level growth times GetCharLv. Example: base 100, growth 5 and level 10
        // give 150. In dungeon and PVP modes every character uses the same level.
        return SingleTon<TableMgr>.Instance.GetCharHP(_Num) + SingleTon<TableMgr>.Instance.GetCharHPup(_Num) * GetCharLv(_Num);
    }
    public int GetWeaponDamage(int _IDX)
    {
        // Uses the stored weapon level in every mode, unlike the character stats. Example: base
        // 20, level 3 and growth 4 give 32.
        return SingleTon<TableMgr>.Instance.GetWeaponDamage(_IDX) + _WeaponLv[_IDX] * SingleTon<TableMgr>.Instance.GetWeaponDamageup(_IDX);
    }
    public int GetNowEuipEquip1(int nChar)
    {
        // Returns the first equipment index whose Char1 is nChar, or -1 if there is none;
        // GetNowEuipEquip2 does the same for Char2.
        for (int i = 0; i < _Equipdata.Length; i++)
        {
            if (_Equipdata[i].Char1 == nChar)
            {
                return i;
            }
        }
        return -1;
    }
    public int GetNowEuipEquip2(int nChar)
    {
        for (int i = 0; i < _Equipdata.Length; i++)
        {
            if (_Equipdata[i].Char2 == nChar)
            {
                return i;
            }
        }
        return -1;
    }
    public float GetEquipValueFromChar(int nChar, TableMgr.EQUIPVALUETYPE type)
    {
        // Checks the item in each slot against the wanted type. When both match, the Char2 slot's
        // value replaces the Char1 slot's rather than adding to it; when neither matches the
        // result is 0.
        float nValue = 0.0f;
        int j = GetNowEuipEquip1(nChar);
        if (j >= 0)
        {
            TableMgr.Equip kEquip = SingleTon<TableMgr>.Instance.GetEquip(j);
            if (kEquip.m_Type == type)
            {
                nValue = GetEquipValue(j);
            }
        }
        int i = GetNowEuipEquip2(nChar);
        if (i >= 0)
        {
            TableMgr.Equip kEquip = SingleTon<TableMgr>.Instance.GetEquip(i);
            if (kEquip.m_Type == type)
            {
                nValue = GetEquipValue(i);
            }
        }

        return nValue;
    }
    public int GetCharLv(int _Num)
    {
        // Dungeon modes use the selected dungeon's level and PVP mode uses the PVP table's level,
        // both ignoring _Num; only other modes read the per-character list.
        if (SingleTon<SystemMgr>.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON
            || SingleTon<SystemMgr>.Instance.m_Mode == SystemMgr.GAMEMODE.TUTO_DUNGEON)
        {
            return BaseWindow<DungeonMgr>.Instance.m_kSelectDungeon.ChaLevel;
        }
        else if (SingleTon<SystemMgr>.Instance.m_Mode == SystemMgr.GAMEMODE.PVP)
        {
            return SingleTon<PvpMgr>.Instance.m_kPVP.CharLevel;
        }
        return _CharLv[_Num];
    }
    public float GetCharDamage(int _Num)
    {
        return SingleTon<TableMgr>.Instance.GetCharDamage(_Num) + SingleTon<TableMgr>.Instance.GetCharDamageup(_Num) * GetCharLv(_Num);
    }
    public float GetCharDef(int _Num)
    {
        return SingleTon<TableMgr>.Instance.GetCharDef(_Num) + SingleTon<TableMgr>.Instance.GetCharDefup(_Num) * GetCharLv(_Num);
    }

    // Use this for initialization
    void Start()
    {
        Debug.Log(string.Empty);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
