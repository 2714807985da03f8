/*
 * Keeps the player's whole profile in memory (resources, team, characters, commanders, weapons,
 * equipment, missions and timed boosts) as a singleton that other managers read and change. A
 * server snapshot is stored by SaveData and applied later by LoadData. LoadData first calls Clear,
 * which sizes every per-character, per-commander, per-weapon and per-mission list from TableMgr
 * counts, then fills those lists by index. The Set methods used during loading change only local
 * state, while most Add, Update and Use methods also push the changed record through NetworkMgr.
 * Many changes also feed mission progress, either by adding to a counter (AddMissionValue) or by
 * keeping the highest value seen (UpdateMissionValue), and each timed boost is an expiry DateTime
 * compared against DateTime.Now.
 */
using System;
using System.Collections.Generic;
using CCNetwork;
using CyraLio;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

/// <summary>
/// Reached through SingleTon&lt;PlayerMgr&gt;.Instance. LoadData and several other methods write
/// through Instance rather than this, so they change the shared instance.
/// </summary>
public class PlayerMgr : SingleTon<PlayerMgr> {
    /// <summary>
    /// Clear resets this to false. Nothing in this class reads it.
    /// </summary>
    public bool _CheckTime = false;
    /// <summary>
    /// UpdateOnceFlag sets this to 1 before it asks NetworkMgr to update system data.
    /// </summary>
    public int m_bOnceFlag = 0;
    public int m_ChoboSet = 0;
    /// <summary>
    /// Nation flag id, where 0 means none is stored yet. SetFlag replaces 0 with a flag looked up
    /// from the device language.
    /// </summary>
    private int m_nFlag = 0;
    /// <summary>
    /// Pending server JSON. It is non-null only between SaveData and the next LoadData, which sets
    /// it back to null so that a repeated LoadData returns at once.
    /// </summary>
    private JSONNode m_SaveData;
    public int m_Season;
    public int m_nNationRank = 0;
    private int m_nMailCount = 0;
    /// <summary>
    /// Each DateTime field here holds the expiry instant of a timed boost. A value of zero ticks
    /// (year 1) is always earlier than now, so it reads as inactive.
    /// </summary>
    private DateTime m_10StageDatatime;
    private DateTime m_GOLD10Datatime;
    public int m_NameChanged = 0;
    private DateTime m_AutoSkillDatatime;
    private DateTime m_AutoLevelDatatime;
    private int _IDX;
    private int _Tuto;
    private string _Name;
    private int _Stage;
    private int _TotalStage;
    private int _SumStage = 0;
    private int _Rebirth = 0;
    private int _SumDungeon = 0;
    /// <summary>
    /// Holds the time passed to SetMailDia. GetMailDia compares only its calendar day with today.
    /// </summary>
    private DateTime mkRewardDate;
    private int _Commander = 0;
    /// <summary>
    /// Six counters that AddADCount caps at 3. Valid indexes are 0 to 5.
    /// </summary>
    public int[] m_DayCount = new int[6];
    /// <summary>
    /// Cooldown start times from Time.time, stored in a 2 by 4 grid indexed [n, num]. They pair
    /// with the durations in m_CoolTime.
    /// </summary>
    private float[,] m_CoolTimeStart = new float[2, 4];
    /// <summary>
    /// Cooldown durations for the same [n, num] cells. A value of 0 means no cooldown is running,
    /// and GetCooltimeRate then returns 0.
    /// </summary>
    private float[,] m_CoolTime = new float[2, 4];
    /// <summary>
    /// Twenty resource slots indexed by number. LoadData fills slots 0 to 12, and slot 4
    /// (RESOURCE.ENERGY) is clamped to SystemMgr's m_max_auto_energy.
    /// </summary>
    private Encription.Int[] _Resource = new Encription.Int[20];
    /// <summary>
    /// Team list of character table indexes in slot order. It is appended to by SetChar and
    /// replaced whole by UpdateChar, so it is not sized by Clear.
    /// </summary>
    private List<int> _Char = new List<int>();
    /// <summary>
    /// _CharLv, _CharWeapon, _CharGrade, _CharSkill and _CharSelected are parallel lists indexed by
    /// character table index. Clear rebuilds them with one entry per TableMgr character.
    /// </summary>
    private List<int> _CharLv = new List<int>();
    private List<int> _CharWeapon = new List<int>();
    private List<int> _CharGrade = new List<int>();
    /// <summary>
    /// Each element is an int[40] of skill levels, matching the C_Skill0 to C_Skill39 columns that
    /// LoadData reads.
    /// </summary>
    private List<int[]> _CharSkill = new List<int[]>();
    /// <summary>
    /// Selected skill per character. Clear fills it with -1.
    /// </summary>
    private List<int> _CharSelected = new List<int>();
    /// <summary>
    /// Mirror of _CharLv. SetCharLv and AddCharLv copy every new level into it.
    /// </summary>
    public List<int> _TempCharLv = new List<int>();
    /// <summary>
    /// Absolute timestamps (SystemMgr.GetTimestamp units) at which each of the current commander's
    /// four skills is ready again.
    /// </summary>
    private double[] _CommanderCool = new double[4];
    /// <summary>
    /// Commander lists are indexed by commander table index. Each skill entry is an int[4], one
    /// level per commander skill.
    /// </summary>
    private List<int> _CommanderLv = new List<int>();
    private List<int[]> _CommanderSkill = new List<int[]>();
    private List<int> _CommanderGrade = new List<int>();
    private static Action<bool> re;
    /// <summary>
    /// Weapon lists are indexed by weapon table index. _WeaponChar holds the owning character, with
    /// -1 meaning unassigned.
    /// </summary>
    private List<int> _WeaponLv = new List<int>();
    private List<int> _WeaponChar = new List<int>();
    private List<int> _WeaponCnt = new List<int>();
    /// <summary>
    /// Mission progress lists are indexed by mission category, the same index AddMissionValue uses
    /// on the TableMgr mission tables. Daily and weekly also keep a state value, while achievements
    /// keep only level and value.
    /// </summary>
    public List<int> _MissionDaily = new List<int>();
    public List<int> _MissionDailyLv = new List<int>();
    public List<double> _MissionDailyValue = new List<double>();
    private List<int> _MissionWeekly = new List<int>();
    private List<int> _MissionWeeklyLv = new List<int>();
    private List<double> _MissionWeeklyValue = new List<double>();
    private List<int> _MissionAchieveLv = new List<int>();
    private List<double> _MissionAchieveValue = new List<double>();
    /// <summary>
    /// Fixed 100 slots of per-item equipment data indexed by equipment table index. Clear fills
    /// every slot, and SetEquipLv and AddEquipCnt reject indexes at or past the table's equipment
    /// count.
    /// </summary>
    private PlayerMgr.Equipdata[] _Equipdata = new PlayerMgr.Equipdata[100];

    public PlayerMgr() {
    }

    /// <summary>
    /// Increments the counter for slot num and caps it at 3, so it stays within 0 to 3. The network
    /// update is sent on every call, even when the counter is already at the cap.
    /// </summary>
    public void AddADCount(int num) {
        m_DayCount[num] += 1;
        if (m_DayCount[num] >= 3) m_DayCount[num] = 3;
        SingleTon<NetworkMgr>.Instance.UpdateADCount();
    }

    public void UpdateOnceFlag() {
        m_bOnceFlag = 1;
        SingleTon<NetworkMgr>.Instance.UpdateSystemData();
    }

    public void UpdateChoboFlag() {
        m_ChoboSet = 1;
        SingleTon<NetworkMgr>.Instance.UpdateSystemData();
    }

    /// <summary>
    /// A Tuto value of 1 or lower, including the 0 set by Clear, counts as still in the tutorial.
    /// </summary>
    public bool IsTuto() {
        if (Tuto <= 1) return true;
        return false;
    }

    /// <summary>
    /// Only resets the auto-skill expiry to zero ticks, which IsAutoSkill reads as expired.
    /// </summary>
    public void ClearTutorial() {
        m_AutoSkillDatatime = new DateTime();
    }

    /// <summary>
    /// Any skill whose table grade is 1 but whose player level is 0 is raised to level 1, first for
    /// every commander and then for every character. bchange is reset for each entity, so at most
    /// one network update is sent per commander or character, not one per skill.
    /// </summary>
    public void CheckBaseSkill() {
        bool bchange = false;
        for (int i = 0; i < SingleTon<TableMgr>.Instance.GetCommanderCnt(); i++) {
            bchange = false;
            for (int j = 0; j < SingleTon<TableMgr>.Instance.GetCommanderSkillCnt(i); j++) {
                int grade = SingleTon<TableMgr>.Instance.GetCommanderGrade(i, j);
                if (grade == 1) {
                    if (GetCommanderSkill(i, j) == 0) {
                        SetCommanderSkill(i, j, 1);
                        bchange = true;
                    }
                }
            }
            if (bchange == true) {
                SingleTon<NetworkMgr>.Instance.UpdateCommander(i);
            }
        }

        for (int i = 0; i < SingleTon<TableMgr>.Instance.GetCharCnt(); i++) {
            bchange = false;
            for (int j = 0; j < SingleTon<TableMgr>.Instance.GetCharSkillCnt(i); j++) {
                int grade = SingleTon<TableMgr>.Instance.GetCharGrade(i, j);
                if (grade == 1) {
                    if (GetCharSkill(i, j) == 0) {
                        SetCharSkill(i, j, 1);
                        bchange = true;
                    }
                }
            }
            if (bchange == true) {
                SingleTon<NetworkMgr>.Instance.UpdateChar(i);
            }
        }
    }

    /// <summary>
    /// A stored value of 0 means no flag yet. In that case the flag is taken from the country code
    /// of the device's system language and uploaded, while a non-zero id is only kept locally.
    /// </summary>
    public void SetFlag(int nID) {
        m_nFlag = nID;
        if (m_nFlag == 0) {
            string countrycode = SystemMgr.ToCountryCode(Application.systemLanguage);
            m_nFlag = SingleTon<TableMgr>.Instance.FindFlag(countrycode);
            SingleTon<NetworkMgr>.Instance.AddFlag();
        }
    }

    public void AddFlag(int nID) {
        m_nFlag = nID;
        SingleTon<NetworkMgr>.Instance.AddFlag();
    }

    public int GetFlag() {
        return this.m_nFlag;
    }

    /// <summary>
    /// Clear must run first because every setter below writes by index into lists that Clear sizes,
    /// and because SetChar appends to _Char, which Clear empties. Rows are placed by their C_IDX,
    /// W_IDX, E_IDX or MA_IDX field, not by their position in the JSON array.
    /// </summary>
    public void LoadData() {
        if (this.m_SaveData == null) {
            return;
        }
        this.Clear();
        JSONNode init_data = this.m_SaveData;
        // Resources come from the keys P_Resource0 to P_Resource12 of the first Player row.
        // SetResource turns negative values into 0 and clamps energy.
        for (int i = 0; i < 13; i++) {
            string key = "P_Resource" + i.ToString();
            SingleTon<PlayerMgr>.Instance.SetResource(i, CWLib.ConvertDouble(init_data["Player"][0][key]));
        }
        // When the stored Flag is 0, SetFlag looks up a flag and sends it to the server during
        // loading.
        this.SetFlag(CWLib.ConvertInt(init_data["Flag"]));
        // SetCommander also restarts all four commander cooldowns from the current timestamp, so
        // every commander skill starts a full cooldown after a load.
        SingleTon<PlayerMgr>.Instance.SetCommander(CWLib.ConvertInt(init_data["Player"][0]["P_Commander"]));
        // SetChar skips negative ids, so an empty slot moves later members forward. For example,
        // P_Char0=2, P_Char1=-1, P_Char2=5 gives a team of [2, 5].
        SingleTon<PlayerMgr>.Instance.SetChar(CWLib.ConvertInt(init_data["Player"][0]["P_Char0"]));
        SingleTon<PlayerMgr>.Instance.SetChar(CWLib.ConvertInt(init_data["Player"][0]["P_Char1"]));
        SingleTon<PlayerMgr>.Instance.SetChar(CWLib.ConvertInt(init_data["Player"][0]["P_Char2"]));
        SingleTon<PlayerMgr>.Instance.SetChar(CWLib.ConvertInt(init_data["Player"][0]["P_Char3"]));
        for (int i = 0; i < init_data["Char"].Count; i++) {
            // SetCharLv turns a stored level of 0 into 1, so every character listed in the Char
            // rows loads at level 1 or higher. Characters not listed keep the 0 that Clear gave
            // them.
            SingleTon<PlayerMgr>.Instance.SetCharLv(CWLib.ConvertInt(init_data["Char"][i]["C_IDX"]), CWLib.ConvertInt(init_data["Char"][i]["C_Lv"]));
            SingleTon<PlayerMgr>.Instance.SetCharWeapon(CWLib.ConvertInt(init_data["Char"][i]["C_IDX"]), CWLib.ConvertInt(init_data["Char"][i]["C_Weapon"]));
            SingleTon<PlayerMgr>.Instance.SetCharGrade(CWLib.ConvertInt(init_data["Char"][i]["C_IDX"]), CWLib.ConvertInt(init_data["Char"][i]["C_Grade"]));
            // Reads all 40 skill columns, one for each slot in the int[40] that Clear allocated.
            for (int j = 0; j < 40; j++) {
                SingleTon<PlayerMgr>.Instance.SetCharSkill(CWLib.ConvertInt(init_data["Char"][i]["C_IDX"]), j, CWLib.ConvertInt(init_data["Char"][i]["C_Skill" + j.ToString()]));
            }
            SingleTon<PlayerMgr>.Instance.SetCharSelected(CWLib.ConvertInt(init_data["Char"][i]["C_IDX"]), CWLib.ConvertInt(init_data["Char"][i]["C_Selected"]));
        }
        for (int i = 0; i < init_data["Weapon"].Count; i++) {
            SingleTon<PlayerMgr>.Instance.SetWeaponLv(CWLib.ConvertInt(init_data["Weapon"][i]["W_IDX"]), CWLib.ConvertInt(init_data["Weapon"][i]["W_Lv"]));
            SingleTon<PlayerMgr>.Instance.SetWeaponChar(CWLib.ConvertInt(init_data["Weapon"][i]["W_IDX"]), CWLib.ConvertInt(init_data["Weapon"][i]["W_Char"]));
            SingleTon<PlayerMgr>.Instance.SetWeaponCnt(CWLib.ConvertInt(init_data["Weapon"][i]["W_IDX"]), CWLib.ConvertInt(init_data["Weapon"][i]["W_Cnt"]));
        }
        for (int i = 0; i < init_data["Equip"].Count; i++) {
            SingleTon<PlayerMgr>.Instance.SetEquipLv(CWLib.ConvertInt(init_data["Equip"][i]["E_IDX"]), CWLib.ConvertInt(init_data["Equip"][i]["E_Lv"]));
            SingleTon<PlayerMgr>.Instance.SetEquipCnt(CWLib.ConvertInt(init_data["Equip"][i]["E_IDX"]), CWLib.ConvertInt(init_data["Equip"][i]["E_Cnt"]));
            SingleTon<PlayerMgr>.Instance.SetEquipChar1(CWLib.ConvertInt(init_data["Equip"][i]["E_IDX"]), CWLib.ConvertInt(init_data["Equip"][i]["E_Char1"]));
            SingleTon<PlayerMgr>.Instance.SetEquipChar2(CWLib.ConvertInt(init_data["Equip"][i]["E_IDX"]), CWLib.ConvertInt(init_data["Equip"][i]["E_Char2"]));
            // E_Value is the only equipment field read as a float, and it holds the item's stat
            // value.
            SingleTon<PlayerMgr>.Instance.SetEquipValue(CWLib.ConvertInt(init_data["Equip"][i]["E_IDX"]), CWLib.ConvertFloat(init_data["Equip"][i]["E_Value"]));
        }
        for (int i = 0; i < init_data["Commander"].Count; i++) {
            SingleTon<PlayerMgr>.Instance.SetCommanderLv(CWLib.ConvertInt(init_data["Commander"][i]["C_IDX"]), CWLib.ConvertInt(init_data["Commander"][i]["C_Lv"]));
            SingleTon<PlayerMgr>.Instance.SetCommanderGrade(CWLib.ConvertInt(init_data["Commander"][i]["C_IDX"]), CWLib.ConvertInt(init_data["Commander"][i]["C_Grade"]));
            // Commanders always have four skill columns, matching the int[4] entries built by
            // Clear.
            SingleTon<PlayerMgr>.Instance.SetCommanderSkill(CWLib.ConvertInt(init_data["Commander"][i]["C_IDX"]), 0, CWLib.ConvertInt(init_data["Commander"][i]["C_Skill0"]));
            SingleTon<PlayerMgr>.Instance.SetCommanderSkill(CWLib.ConvertInt(init_data["Commander"][i]["C_IDX"]), 1, CWLib.ConvertInt(init_data["Commander"][i]["C_Skill1"]));
            SingleTon<PlayerMgr>.Instance.SetCommanderSkill(CWLib.ConvertInt(init_data["Commander"][i]["C_IDX"]), 2, CWLib.ConvertInt(init_data["Commander"][i]["C_Skill2"]));
            SingleTon<PlayerMgr>.Instance.SetCommanderSkill(CWLib.ConvertInt(init_data["Commander"][i]["C_IDX"]), 3, CWLib.ConvertInt(init_data["Commander"][i]["C_Skill3"]));
        }
        if (init_data["MissionDaily"].Count > 0) {
            for (int m = 0; m < init_data["MissionDaily"].Count; m++) {
                // MD is the mission state kept in _MissionDaily. Values pass through ConvertInt
                // and SetMissionValue's int parameter, so any fractional part is dropped before it
                // is stored as a double.
                SingleTon<PlayerMgr>.Instance.SetMissionDaily(CWLib.ConvertInt(init_data["MissionDaily"][m]["MD_IDX"]), CWLib.ConvertInt(init_data["MissionDaily"][m]["MD"]));
                SingleTon<PlayerMgr>.Instance.SetMissionLv(MISSION.DAILY, CWLib.ConvertInt(init_data["MissionDaily"][m]["MD_IDX"]), CWLib.ConvertInt(init_data["MissionDaily"][m]["MD_Lv"]));
                SingleTon<PlayerMgr>.Instance.SetMissionValue(MISSION.DAILY, CWLib.ConvertInt(init_data["MissionDaily"][m]["MD_IDX"]), CWLib.ConvertInt(init_data["MissionDaily"][m]["MD_Value"]));
            }
        }
        if (init_data["MissionWeekly"].Count > 0) {
            for (int m = 0; m < init_data["MissionWeekly"].Count; m++) {
                SingleTon<PlayerMgr>.Instance.SetMissionWeekly(CWLib.ConvertInt(init_data["MissionWeekly"][m]["MW_IDX"]), CWLib.ConvertInt(init_data["MissionWeekly"][m]["MW"]));
                SingleTon<PlayerMgr>.Instance.SetMissionLv(MISSION.WEEKLY, CWLib.ConvertInt(init_data["MissionWeekly"][m]["MW_IDX"]), CWLib.ConvertInt(init_data["MissionWeekly"][m]["MW_Lv"]));
                SingleTon<PlayerMgr>.Instance.SetMissionValue(MISSION.WEEKLY, CWLib.ConvertInt(init_data["MissionWeekly"][m]["MW_IDX"]), CWLib.ConvertInt(init_data["MissionWeekly"][m]["MW_Value"]));
            }
        }
        for (int m = 0; m < init_data["MissionAchieve"].Count; m++) {
            SingleTon<PlayerMgr>.Instance.SetMissionLv(MISSION.ACHIEVE, CWLib.ConvertInt(init_data["MissionAchieve"][m]["MA_IDX"]), CWLib.ConvertInt(init_data["MissionAchieve"][m]["MA_Lv"]));
            SingleTon<PlayerMgr>.Instance.SetMissionValue(MISSION.ACHIEVE, CWLib.ConvertInt(init_data["MissionAchieve"][m]["MA_IDX"]), CWLib.ConvertInt(init_data["MissionAchieve"][m]["MA_Value"]));
        }
        // Notices are not kept here. Each row is forwarded to NoticeMgr by type, group and number.
        if (init_data["Notice"].Count > 0) {
            for (int m = 0; m < init_data["Notice"].Count; m++) {
                SingleTon<NoticeMgr>.Instance.SetNotice((SystemMgr.TYPE)CWLib.ConvertInt(init_data["Notice"][m]["N_TYPE"]), CWLib.ConvertInt(init_data["Notice"][m]["N_Group"]), CWLib.ConvertInt(init_data["Notice"][m]["N_NUM"]));
            }
        }
        // All four boost expiries are set to zero ticks after loading, so every boost stays
        // inactive until Set10Stage, SetGOLD10, SetAutoSkill or SetAutoLevel is given a non-zero
        // tick count.
        this.m_AutoSkillDatatime = new DateTime(0L);
        this.m_AutoLevelDatatime = new DateTime(0L);
        this.m_GOLD10Datatime = new DateTime(0L);
        this.m_10StageDatatime = new DateTime(0L);
        this.m_SaveData = null;
    }

    /// <summary>
    /// Only stores the node. Nothing is applied until LoadData runs.
    /// </summary>
    public void SaveData(JSONNode _Data) {
        this.m_SaveData = _Data;
    }

    /// <summary>
    /// Rebuilds every table-sized list with default values. _TotalStage starts at -1 so that the
    /// m_Stage setter's check (total &lt;= stage) holds even for stage 0. Resources, flag,
    /// commander, name, day counts and cooldown arrays are left as they are.
    /// </summary>
    public void Clear() {
        this.m_AutoSkillDatatime = new DateTime();
        this.mkRewardDate = new DateTime();
        this.m_GOLD10Datatime = new DateTime(0L);
        this.m_10StageDatatime = new DateTime(0L);
        this.m_nMailCount = 0;
        this._CheckTime = false;
        this._Tuto = 0;
        // Writes the backing field directly rather than the m_Stage property, so no STAGE string
        // is published here.
        this._Stage = 0;
        this._TotalStage = -1;
        this._Rebirth = 0;
        this._SumStage = 0;
        this._Char.Clear();
        this._CharLv.Clear();
        this._CharWeapon.Clear();
        this._CharGrade.Clear();
        this._CharSkill.Clear();
        this._CharSelected.Clear();
        this._TempCharLv.Clear();
        for (int i = 0; i < SingleTon<TableMgr>.Instance.GetCharCnt(); i++) {
            this._CharLv.Add(0);
            this._TempCharLv.Add(0);
            this._CharWeapon.Add(0);
            this._CharGrade.Add(0);
            this._CharSkill.Add(new int[40]);
            // -1 marks a character with no selected skill.
            this._CharSelected.Add(-1);
        }
        this._CommanderLv.Clear();
        this._CommanderSkill.Clear();
        this._CommanderGrade.Clear();
        for (int i = 0; i < SingleTon<TableMgr>.Instance.GetCommanderCnt(); i++) {
            this._CommanderLv.Add(0);
            this._CommanderGrade.Add(0);
            this._CommanderSkill.Add(new int[4]);
        }
        this._WeaponLv.Clear();
        this._WeaponChar.Clear();
        this._WeaponCnt.Clear();
        for (int i = 0; i < SingleTon<TableMgr>.Instance.GetWeaponCnt(); i++) {
            this._WeaponLv.Add(0);
            // -1 marks a weapon that no character holds, which the owner searches rely on.
            this._WeaponChar.Add(-1);
            this._WeaponCnt.Add(0);
        }
        this._MissionDaily.Clear();
        this._MissionDailyLv.Clear();
        this._MissionDailyValue.Clear();
        for (int i = 0; i < SingleTon<TableMgr>.Instance.GetMissionCnt(MISSION.DAILY); i++) {
            this._MissionDaily.Add(0);
            this._MissionDailyLv.Add(0);
            this._MissionDailyValue.Add(0.0);
        }
        this._MissionWeekly.Clear();
        this._MissionWeeklyLv.Clear();
        this._MissionWeeklyValue.Clear();
        for (int i = 0; i < SingleTon<TableMgr>.Instance.GetMissionCnt(MISSION.WEEKLY); i++) {
            this._MissionWeekly.Add(0);
            this._MissionWeeklyLv.Add(0);
            this._MissionWeeklyValue.Add(0.0);
        }
        this._MissionAchieveLv.Clear();
        this._MissionAchieveValue.Clear();
        for (int i = 0; i < SingleTon<TableMgr>.Instance.GetMissionCnt(MISSION.ACHIEVE); i++) {
            this._MissionAchieveLv.Add(0);
            this._MissionAchieveValue.Add(0.0);
        }
        // Every one of the 100 slots gets a fresh record, so later lookups by index never meet
        // null.
        for (int i = 0; i < this._Equipdata.Length; i++) {
            this._Equipdata[i] = new PlayerMgr.Equipdata();
        }
    }

    /// <summary>
    /// Adds the nation rank's integer percentage bonus, using integer division. For example, 1000
    /// gold with nGold 15 gives 1000 + 15000/100 = 1150, and 99 with 15 gives 99 + 14 = 113. When
    /// the rank lookup returns null the amount is unchanged.
    /// </summary>
    public int GetNationGold(int nGold) {
        TableMgr.NationRank kRank = SingleTon<TableMgr>.Instance.GetNationRank(SingleTon<PlayerMgr>.Instance.m_nNationRank);
        if (kRank != null) {
            nGold += nGold * kRank.nGold / 100;
        }
        return nGold;
    }

    /// <summary>
    /// Works like GetNationGold but uses the rank's nReturn percentage. For example, 200 with
    /// nReturn 10 gives 220.
    /// </summary>
    public int GetNationReturn(int nReturn) {
        TableMgr.NationRank kRank = SingleTon<TableMgr>.Instance.GetNationRank(SingleTon<PlayerMgr>.Instance.m_nNationRank);
        if (kRank != null) {
            nReturn += nReturn * kRank.nReturn / 100;
        }
        return nReturn;
    }

    /// <summary>
    /// Stores the season locally without any network call. UpdateRank is the version that also
    /// uploads.
    /// </summary>
    public void SetRank(int season) {
        m_Season = season;
    }

    /// <summary>
    /// Only acts when both seasons are positive and differ. It then adopts the system season and
    /// uploads it, so later calls see equal seasons and return false.
    /// </summary>
    public bool SeasonCheck() {
        if (SingleTon<SystemMgr>.Instance.m_Season > 0 && SingleTon<PlayerMgr>.Instance.m_Season > 0
            && SingleTon<SystemMgr>.Instance.m_Season != SingleTon<PlayerMgr>.Instance.m_Season) {
            UpdateRank(SingleTon<SystemMgr>.Instance.m_Season);
            return true;
        }
        return false;
    }

    public void UpdateRank(int season) {
        m_Season = season;
        SingleTon<NetworkMgr>.Instance.UpdateRank(m_Season);
    }

    public int GetMailCount() {
        return m_nMailCount;
    }

    public void SetMailNotice(int nCount) {
        this.m_nMailCount = nCount;
    }

    public void AddCritical() {
    }

    /// <summary>
    /// Base stage reward of 1000 plus 2000 per stage plus the current commander's table gold. For
    /// example, stage 3 with commander gold 500 gives 1000 + 6000 + 500 = 7500.
    /// </summary>
    public int GetStageGold() {
        return 1000 + m_Stage * 2000 + SingleTon<TableMgr>.Instance.GetCommanderGold(_Commander);
    }

    /// <summary>
    /// The multiplier is 1 + the skill's addgold + skill level × per-level upgrade, and the result
    /// is truncated to int. With _CoolCheck set, gold is paid only when commander skill 0 is ready
    /// (cooldown ratio 1 or more), and paying restarts that cooldown. Otherwise it returns 0. For
    /// example, 7500 × (1 + 0.5 + 2 × 0.1) = 12750.
    /// </summary>
    public int GetSkillGold(bool _CoolCheck) {
        if (_CoolCheck) {
            if (GetCommanderCool(0) >= 1) {
                SetCommanderCool(0);
                int nskill = SingleTon<TableMgr>.Instance.GetCommanderSkill(_Commander, 0);
                return (int)(GetStageGold() * (1.0f + SingleTon<TableMgr>.Instance.GetSkill(nskill).addgold + GetCommanderSkill(_Commander, 0) * SingleTon<TableMgr>.Instance.GetSkillUpgrade(nskill)));
            } else {
                return 0;
            }
        } else {
            int nskill = SingleTon<TableMgr>.Instance.GetCommanderSkill(_Commander, 0);
            return (int)(GetStageGold() * (1.0f + SingleTon<TableMgr>.Instance.GetSkill(nskill).addgold + GetCommanderSkill(_Commander, 0) * SingleTon<TableMgr>.Instance.GetSkillUpgrade(nskill)));
        }
    }

    /// <summary>
    /// Progress from 0 to 1 of the cooldown in cell [n, num]. For example, a start at 10 s with a 4
    /// s duration and Time.time at 12 gives 0.5, and any time past 14 is clamped to 1.
    /// </summary>
    public float GetCooltimeRate(int n, int num) {
        if (m_CoolTime[n, num] == 0) {
            return 0;
        }
        float fTime = Time.time - m_CoolTimeStart[n, num];
        float fRate = fTime / m_CoolTime[n, num];
        return Mathf.Clamp(fRate, 0.0f, 1.0f);
    }

    /// <summary>
    /// num of -1 means no slot, so nothing is recorded.
    /// </summary>
    public void SetCooltimeRate(int n, int num, float fCooltime) {
        if (num == -1) {
            return;
        }
        m_CoolTimeStart[n, num] = Time.time;
        m_CoolTime[n, num] = fCooltime;
    }

    /// <summary>
    /// Zeroing the duration makes GetCooltimeRate return 0 for this cell.
    /// </summary>
    public void ClearCooltimeRate(int n, int num) {
        if (num == -1) {
            return;
        }
        m_CoolTimeStart[n, num] = 0;
        m_CoolTime[n, num] = 0;
    }

    /// <summary>
    /// The returned span turns negative once the boost has expired.
    /// </summary>
    public TimeSpan GetRestSpan10Stage() {
        return m_10StageDatatime - DateTime.Now;
    }

    /// <summary>
    /// Tick count returned as a double. An inactive boost returns 0.
    /// </summary>
    public double Get10StageTime() {
        return this.m_10StageDatatime.Ticks;
    }

    /// <summary>
    /// True only while the expiry is strictly in the future.
    /// </summary>
    public bool Is10Stage() {
        if ((m_10StageDatatime - DateTime.Now).TotalSeconds <= 0) return false;
        return true;
    }

    /// <summary>
    /// A tick count of 0 is ignored, leaving the current expiry unchanged.
    /// </summary>
    public void Set10Stage(long ltime) {
        if (ltime == 0) {
            return;
        }
        m_10StageDatatime = new DateTime(ltime);
    }

    /// <summary>
    /// Extends rather than replaces the boost. An expired boost restarts from now, while an active
    /// one adds time to what is left. For example, 120 s left plus nSec 600 gives 720 s left. The
    /// new expiry is then uploaded and StageMgr is told to start the effect.
    /// </summary>
    public void Reg10stage(int nSec) {
        if (m_10StageDatatime < DateTime.Now) {
            m_10StageDatatime = DateTime.Now;
        }
        m_10StageDatatime = m_10StageDatatime.AddSeconds(nSec);
        SingleTon<NetworkMgr>.Instance.UpdatePlayer10Stage();
        SingleTon<StageMgr>.Instance.Start10Stage();
    }

    /// <summary>
    /// Whole seconds left, truncated. The value is negative once the boost has expired.
    /// </summary>
    public int GetRest10Stage() {
        return (int)(m_10StageDatatime - DateTime.Now).TotalSeconds;
    }

    public double GetGOLD10Time() {
        return this.m_GOLD10Datatime.Ticks;
    }

    public bool IsGOLD10() {
        if ((m_GOLD10Datatime - DateTime.Now).TotalSeconds <= 0) return false;
        return true;
    }

    public int GetRestGOLD10() {
        return (int)(m_GOLD10Datatime - DateTime.Now).TotalSeconds;
    }

    /// <summary>
    /// Zero ticks makes IsGOLD10 false straight away.
    /// </summary>
    public void ClearGOLD10() {
        m_GOLD10Datatime = new DateTime(0L);
    }

    /// <summary>
    /// A tick count of 0 is ignored, as in Set10Stage.
    /// </summary>
    public void SetGOLD10(long ltime) {
        if (ltime == 0) {
            return;
        }
        m_GOLD10Datatime = new DateTime(ltime);
    }

    public TimeSpan GetRestSpanGOLD10() {
        return m_GOLD10Datatime - DateTime.Now;
    }

    /// <summary>
    /// Extends the gold boost the same way Reg10stage extends its own, then uploads it and starts
    /// it in StageMgr.
    /// </summary>
    public void RegGOLD10(int nSec) {
        if (m_GOLD10Datatime < DateTime.Now) {
            m_GOLD10Datatime = DateTime.Now;
        }
        m_GOLD10Datatime = m_GOLD10Datatime.AddSeconds(nSec);
        SingleTon<NetworkMgr>.Instance.UpdatePlayerGOLD10();
        SingleTon<StageMgr>.Instance.StartGOLD10();
    }

    public double GetAutoSkillTime() {
        return this.m_AutoSkillDatatime.Ticks;
    }

    /// <summary>
    /// True only while the auto-skill expiry is in the future.
    /// </summary>
    public bool IsAutoSkill() {
        if ((m_AutoSkillDatatime - DateTime.Now).TotalSeconds <= 0) return false;
        return true;
    }

    public TimeSpan GetRestSpan() {
        return m_AutoSkillDatatime - DateTime.Now;
    }

    public int GetRestAutoSkill() {
        return (int)(m_AutoSkillDatatime - DateTime.Now).TotalSeconds;
    }

    public void ClearAutoSkill() {
        m_AutoSkillDatatime = new DateTime(0L);
    }

    /// <summary>
    /// A tick count of 0 is ignored, keeping the current expiry.
    /// </summary>
    public void SetAutoSkill(long ltime) {
        if (ltime == 0) {
            return;
        }
        m_AutoSkillDatatime = new DateTime(ltime);
    }

    /// <summary>
    /// Extends from now if expired, otherwise from the current expiry, then uploads and starts
    /// auto-skill in StageMgr.
    /// </summary>
    public void RegAutoSkill(int nSec) {
        if (m_AutoSkillDatatime < DateTime.Now) {
            m_AutoSkillDatatime = DateTime.Now;
        }
        m_AutoSkillDatatime = m_AutoSkillDatatime.AddSeconds(nSec);
        SingleTon<NetworkMgr>.Instance.UpdatePlayerAutoSkill();
        SingleTon<StageMgr>.Instance.StartAutoSkill();
    }

    public double GetAutoLevelTime() {
        return this.m_AutoLevelDatatime.Ticks;
    }

    public bool IsAutoLevel() {
        if ((m_AutoLevelDatatime - DateTime.Now).TotalSeconds <= 0) return false;
        return true;
    }

    public TimeSpan GetRestSpanAutoLevel() {
        return m_AutoLevelDatatime - DateTime.Now;
    }

    public int GetRestAutoLevel() {
        return (int)(m_AutoLevelDatatime - DateTime.Now).TotalSeconds;
    }

    public void ClearAutoLevel() {
        m_AutoLevelDatatime = new DateTime(0L);
    }

    public void SetAutoLevel(long ltime) {
        if (ltime == 0) {
            return;
        }
        m_AutoLevelDatatime = new DateTime(ltime);
    }

    /// <summary>
    /// Extends the auto-level expiry the same way RegAutoSkill does, then uploads it and starts
    /// auto-level in StageMgr.
    /// </summary>
    public void RegAutoLevel(int nSec) {
        if (m_AutoLevelDatatime < DateTime.Now) {
            m_AutoLevelDatatime = DateTime.Now;
        }
        m_AutoLevelDatatime = m_AutoLevelDatatime.AddSeconds(nSec);
        SingleTon<NetworkMgr>.Instance.UpdatePlayerAutoLevel();
        SingleTon<StageMgr>.Instance.StartAutoLevel();
    }

    /// <summary>
    /// Records the reward time and raises the mail count by one. SetMailNotice then only stores
    /// that same count again.
    /// </summary>
    public void SetMailDia(long ticks) {
        this.mkRewardDate = new DateTime(ticks);
        this.m_nMailCount += 1;
        SetMailNotice(m_nMailCount);
    }

    /// <summary>
    /// True when the stored reward date falls on today's local calendar day, whatever the time. The
    /// default date (year 1) always gives false.
    /// </summary>
    public bool GetMailDia() {
        if (this.mkRewardDate.Year == System.DateTime.Now.Year) {
            if (this.mkRewardDate.Month == System.DateTime.Now.Month) {
                if (this.mkRewardDate.Day == System.DateTime.Now.Day) {
                    return true;
                }
            }
        }
        return false;
    }

    public void SetIDX(int _Data) {
        this._IDX = _Data;
    }

    public int GetIDX() {
        return this._IDX;
    }

    /// <summary>
    /// Local assignment only. UpdateName is the version that marks the name as changed and uploads
    /// it.
    /// </summary>
    public void SetName(string _Data) {
        this._Name = _Data;
    }

    /// <summary>
    /// Sets m_NameChanged to CODE.VALUE.ONE before the upload, so the change mark goes out with the
    /// new name.
    /// </summary>
    public void UpdateName(string _Data) {
        this._Name = _Data;
        m_NameChanged = (int)CODE.VALUE.ONE;
        SingleTon<NetworkMgr>.Instance.UpdatePlayerName();
    }

    public string GetName() {
        return this._Name;
    }

    public int GetTotalStage() {
        return this._TotalStage;
    }

    public int GetSumStage() {
        return this._SumStage;
    }

    public void SetSumStage(int _Data) {
        this._SumStage = _Data;
    }

    /// <summary>
    /// The published TOTALSTAGE string is the stored value + 1. The leaderboard report runs only
    /// outside the editor when ConfigMgr's system type is 0, and its callback ignores the result.
    /// </summary>
    public void SetTotalStage(int _Data) {
        this._TotalStage = _Data;
        SingleTon<CWVariableMgr>.Instance.UpdateString("TOTALSTAGE", (this._TotalStage + 1).ToString());
        if (!Application.isEditor && SingleTon<ConfigMgr>.Instance.GetSystemType() == 0) {
            Social.ReportScore(this._TotalStage, "YOUR_LEADERBOARD_ID", delegate (bool success) {
            });
        }
    }

    /// <summary>
    /// Goes through the m_Stage property, so it may also raise _TotalStage and update the STAGE and
    /// TOTALSTAGE strings.
    /// </summary>
    public void SetStage(int _Data) {
        this.m_Stage = _Data;
    }

    /// <summary>
    /// While the 10-stage boost is active each step counts ten times. For example, stage 40 plus 1
    /// gives 50. The property setter has already raised _TotalStage when mission category 0 is
    /// updated with it, and the clamp to the configured maximum comes after that. The server is
    /// told only when bSave is set.
    /// </summary>
    public void AddStage(int _Data, bool bSave) {
        if (Is10Stage()) {
            m_Stage += (_Data * 10);
        } else {
            m_Stage += _Data;
        }

        UpdateMissionValue(0, GetTotalStage());

        // FeverMgr's window instance can be null, so its critical counter is bumped only when it
        // exists.
        if (BaseWindow<FeverMgr>.Instance != null) {
            BaseWindow<FeverMgr>.Instance.AddCritical();
        }

        m_Stage = Mathf.Clamp(m_Stage, 0, SingleTon<TableMgr>.Instance.GetConfigStageMax());
        if (bSave) {
            SingleTon<NetworkMgr>.Instance.UpdatePlayerStage();
        }
    }

    public int GetStage() {
        return this.m_Stage;
    }

    public void ApplayRebirth() {
    }

    /// <summary>
    /// With bflag set, the rebirth log sends the levels of characters 0 to 5 and the current stage,
    /// so _CharLv must hold at least six entries.
    /// </summary>
    public void SetRebirth(int _Data, bool bflag = false) {
        this._Rebirth = _Data;
        SingleTon<CWVariableMgr>.Instance.UpdateString("REBIRTH", this._Rebirth.ToString());
        if (bflag) {
            SingleTon<NetworkMgr>.Instance.UpdateRebirthlog(_CharLv[0], _CharLv[1], _CharLv[2], _CharLv[3], _CharLv[4], _CharLv[5], m_Stage);
        }
    }

    public int GetRebirth() {
        return this._Rebirth;
    }

    /// <summary>
    /// Adds to a slot locally, with no clamping, mission progress or network call.
    /// </summary>
    public void UpdateResource(int _Num, double _Data) {
        this._Resource[_Num].Self += _Data;
    }

    /// <summary>
    /// Negative values become 0, and energy is also clamped to SystemMgr's m_max_auto_energy. Local
    /// only.
    /// </summary>
    public void SetResource(int _Num, double _Data) {
        if (_Data < 0) {
            _Data = 0;
        }
        this._Resource[_Num].Self = _Data;
        if (_Num == (int)RESOURCE.ENERGY) {
            this._Resource[_Num].Self = Mathf.Clamp((float)this._Resource[_Num].Self, 0.0f, SingleTon<SystemMgr>.Instance.m_max_auto_energy);
        }
    }

    /// <summary>
    /// Passes the amount, truncated to int, to SystemMgr's reward path instead of changing the slot
    /// here.
    /// </summary>
    public void AddResourceEX(int _Num, double _Data) {
        SingleTon<SystemMgr>.Instance.AddRewordResource(_Num, (int)_Data, false, false);
    }

    /// <summary>
    /// Negative amounts of resource 0 or 1 count as spending for missions 1 and 2. Resource 2
    /// records its new balance as the highest value for mission 6. Resource 0 is uploaded only when
    /// bgoldsave is true, while every other resource is uploaded on each call. Energy is clamped to
    /// 0 and the maximum auto energy after the add.
    /// </summary>
    public void AddResource(int _Num, double _Data, bool bgoldsave = false) {
        this._Resource[_Num].Self += _Data;
        if (_Num == (int)RESOURCE.ENERGY) {
            this._Resource[_Num].Self = Mathf.Clamp((float)this._Resource[_Num].Self, 0.0f, SingleTon<SystemMgr>.Instance.m_max_auto_energy);
        }
        if (_Num == 0) {
            if (_Data < 0) {
                AddMissionValue(1, -_Data);
            }
            if (bgoldsave == false) return;
        }
        if (_Num == 1) {
            if (_Data < 0) {
                AddMissionValue(2, -_Data);
            }
        }
        if (_Num == 2) {
            UpdateMissionValue(6, this._Resource[_Num].Self);
        }
        SingleTon<NetworkMgr>.Instance.AddResource(_Num, _Data);
    }

    /// <summary>
    /// Deducts and uploads only when the balance covers the amount. The server receives the amount
    /// negated, and _OnReceve is passed along. Spending resources 0 and 1 credits missions 1 and 2,
    /// and resource 2 records its remaining balance for mission 6.
    /// </summary>
    public bool UseResource(int _Num, double _Data, Action<JSONNode> _OnReceve) {
        if (this._Resource[_Num].Self >= _Data) {
            if (_Data < 0) {
                Debug.Log("");
            }

            this._Resource[_Num].Self -= _Data;
            SingleTon<NetworkMgr>.Instance.UseResource(_Num, -_Data, _OnReceve);
            if (_Num == 0) {
                AddMissionValue(1, _Data);
            }
            if (_Num == 1) {
                AddMissionValue(2, _Data);
            }
            if (_Num == 2) {
                UpdateMissionValue(6, this._Resource[_Num].Self);
            }
            return true;
        } else {
            // When the balance is too low, resource 0 returns false with no popup, while every
            // other resource shows the OneButtonMgr popup first. Both paths return false.
            if (_Num != 0) {
                BaseWindow<OneButtonMgr>.Instance.Show(null, 0, 340);
            } else {
                return false;
            }
            return false;
        }
    }

    public double GetResource(int _Num) {
        return this._Resource[_Num].Self;
    }
    /// <summary>
    /// Only the energy slot has a name, and the overload below converts it to its index 4.
    /// </summary>
    public enum RESOURCE { ENERGY = 4 }
    public double GetResource(RESOURCE _Num) { return GetResource((int)_Num); }

    /// <summary>
    /// Size of the team list, not the number of character types. GetCharLvCnt gives the table size.
    /// </summary>
    public int GetCharCnt() {
        return this._Char.Count;
    }

    public int GetCharLvCnt() {
        return this._CharLv.Count;
    }

    public int GetCharLvNumber(int num) {
        return this._CharLv[num];
    }

    /// <summary>
    /// True when every character type has a non-zero level. An empty list also gives true.
    /// </summary>
    public bool IsCharFull() {
        for (int i = 0; i < _CharLv.Count; i++) {
            if (_CharLv[i] == 0) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Negative ids are dropped, so only real characters are appended.
    /// </summary>
    public void SetChar(int _Data) {
        if (_Data >= 0) this._Char.Add(_Data);
    }

    /// <summary>
    /// Replaces the whole team in the order given, then uploads it.
    /// </summary>
    public void UpdateChar(List<int> _Data) {
        this._Char.Clear();
        this._Char.AddRange(_Data);
        SingleTon<NetworkMgr>.Instance.UpdatePlayerChar();
    }

    /// <summary>
    /// Positions past the end of the team return -1, the same marker used for no character.
    /// </summary>
    public int GetChar(int _Num) {
        if (_Num < this._Char.Count) {
            return this._Char[_Num];
        } else {
            return -1;
        }
    }

    /// <summary>
    /// A level of 0 is forced to 1, so a character set through here always counts as owned. The
    /// temporary level list is kept equal to the real one.
    /// </summary>
    public void SetCharLv(int _Num, int _Lv) {
        if (_Lv == 0) {
            Debug.Log("0이 들어오면 절대 안됨!");
            _Lv = 1;
        }

        try {
            this._CharLv[_Num] = _Lv;
            this._TempCharLv[_Num] = this._CharLv[_Num];
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1}", _Exception, _Num));
        }
    }

    /// <summary>
    /// The first level-up from 0 also sets grade 1 and skills 0 to 4 to level 1. After the upload,
    /// reaching exactly level 1 credits the per-character mission 16 + _Num (for characters 0 to 5)
    /// and mission 14. Mission 15 gains 1 on every call, whatever _Lv is.
    /// </summary>
    public void AddCharLv(int _Num, int _Lv) {
        try {
            if (_CharLv[_Num] == 0) {
                _CharGrade[_Num] = 1;
                for (int i = 0; i < 5; i++) {
                    _CharSkill[_Num][i] = 1;
                }
            }
            this._CharLv[_Num] += _Lv;
            this._TempCharLv[_Num] = this._CharLv[_Num];
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1}", _Exception, _Num));
        }

        Mathf.Clamp(_CharLv[_Num], 0, SingleTon<TableMgr>.Instance.GetConfigCharLvMax());

        SingleTon<NetworkMgr>.Instance.UpdateChar(_Num);

        if (_CharLv[_Num] == 1) {
            if (_Num == 0) {
                SingleTon<PlayerMgr>.Instance.UpdateMissionValue(16, _CharLv[_Num]);
            }
            if (_Num == 1) {
                SingleTon<PlayerMgr>.Instance.UpdateMissionValue(17, _CharLv[_Num]);
            }
            if (_Num == 2) {
                SingleTon<PlayerMgr>.Instance.UpdateMissionValue(18, _CharLv[_Num]);
            }
            if (_Num == 3) {
                SingleTon<PlayerMgr>.Instance.UpdateMissionValue(19, _CharLv[_Num]);
            }
            if (_Num == 4) {
                SingleTon<PlayerMgr>.Instance.UpdateMissionValue(20, _CharLv[_Num]);
            }
            if (_Num == 5) {
                SingleTon<PlayerMgr>.Instance.UpdateMissionValue(21, _CharLv[_Num]);
            }

            SingleTon<PlayerMgr>.Instance.AddMissionValue(14, 1);
        }
        SingleTon<PlayerMgr>.Instance.AddMissionValue(15, 1);
    }

    /// <summary>
    /// Returns int.MaxValue, so no level cap comes from here.
    /// </summary>
    public int GetMaxCharLv() {
        return int.MaxValue;
    }

    /// <summary>
    /// The level used for stats depends on the game mode. In dungeon modes every owned character
    /// uses the selected dungeon's ChaLevel. In PvP it uses the match's CharLevel, or 0 when there
    /// is no match. Unowned characters (level 0) stay 0 in both modes, and every other mode returns
    /// the real level.
    /// </summary>
    public int GetCharLv(int _Num) {
        if (SingleTon<SystemMgr>.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON ||
            SingleTon<SystemMgr>.Instance.m_Mode == SystemMgr.GAMEMODE.TUTO_DUNGEON) {
            if (_CharLv[_Num] == 0) {
                return 0;
            }
            return BaseWindow<DungeonMgr>.Instance.m_kSelectDungeon.ChaLevel;
        } else if (SingleTon<SystemMgr>.Instance.m_Mode == SystemMgr.GAMEMODE.PVP) {
            if (_CharLv[_Num] == 0) {
                return 0;
            }
            if (SingleTon<PvpMgr>.Instance.m_kPVP == null) {
                return 0;
            }
            return SingleTon<PvpMgr>.Instance.m_kPVP.CharLevel;
        }
        return _CharLv[_Num];
    }

    /// <summary>
    /// -1 is stored as 0 here. UpdateCharWeapon stores its value unchanged.
    /// </summary>
    public void SetCharWeapon(int _Num, int _Weapon) {
        try {
            if (_Weapon == -1) _Weapon = 0;
            this._CharWeapon[_Num] = _Weapon;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1}", _Exception, _Num));
        }
    }

    /// <summary>
    /// A grade of 0 is raised to 1, as in SetCharLv.
    /// </summary>
    public void SetCharGrade(int _Num, int _Grade) {
        try {
            if (_Grade == 0) _Grade = 1;
            this._CharGrade[_Num] = _Grade;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1}", _Exception, _Num));
        }
    }

    public void UpdateCharWeapon(int _Num, int _Weapon) {
        try {
            this._CharWeapon[_Num] = _Weapon;
            SingleTon<NetworkMgr>.Instance.UpdateChar(_Num);
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1}", _Exception, _Num));
        }
    }

    /// <summary>
    /// Raises the grade by one and caps it at the table's maximum grade for characters. For
    /// example, with a maximum of 5, grade 5 goes to 6 and is set back to 5. The record is uploaded
    /// either way.
    /// </summary>
    public void UpdateCharGrade(int _Num) {
        try {
            this._CharGrade[_Num]++;
            if (this._CharGrade[_Num] >= SingleTon<TableMgr>.Instance.GetMaxGrade((int)eWindowType.CHAR)) {
                this._CharGrade[_Num] = SingleTon<TableMgr>.Instance.GetMaxGrade((int)eWindowType.CHAR);
            }
            SingleTon<NetworkMgr>.Instance.UpdateChar(_Num);
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1}", _Exception, _Num));
        }
    }

    public int GetCharGrade(int _Num) {
        try {
            return this._CharGrade[_Num];
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1}", _Exception, _Num));
        }
        return 0;
    }

    public int GetCharWeapon(int _Num) {
        try {
            return this._CharWeapon[_Num];
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1}", _Exception, _Num));
        }
        return 0;
    }

    /// <summary>
    /// Returns the skill level and first raises a level of 0 to 1, locally and without an upload.
    /// Character -1 gives 0.
    /// </summary>
    public int CheckCharSkill(int ncharnumber, int nskillnumber, int _Lv) {
        if (ncharnumber == -1) {
            return 0;
        }
        try {
            if (this._CharSkill[ncharnumber][nskillnumber] == 0) {
                this._CharSkill[ncharnumber][nskillnumber] = 1;
            }
            return this._CharSkill[ncharnumber][nskillnumber];
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} {2} ", _Exception, ncharnumber, nskillnumber));
        }
        return 0;
    }

    public void SetCharSkill(int ncharnumber, int nskillnumber, int _Lv) {
        try {
            this._CharSkill[ncharnumber][nskillnumber] = _Lv;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} {2} ", _Exception, ncharnumber, nskillnumber));
        }
    }

    /// <summary>
    /// Adds _Lv and caps the result at _max, then uploads and returns the new level. For example, 8
    /// + 3 with a maximum of 10 gives 10.
    /// </summary>
    public int AddCharSkill(int _Num, int _Skill, int _Lv, int _max) {
        this._CharSkill[_Num][_Skill] += _Lv;

        if (this._CharSkill[_Num][_Skill] >= _max) {
            this._CharSkill[_Num][_Skill] = _max;
        }

        SingleTon<NetworkMgr>.Instance.UpdateChar(_Num);

        return this._CharSkill[_Num][_Skill];
    }

    /// <summary>
    /// Searches only slots 0 to 4 of the character's table skills for the given skill id and
    /// returns the player's level in that slot. Returns 0 if the id is not found there.
    /// </summary>
    public int FindCharSkillLv(int nChar, int nSkillnumber) {
        for (int i = 0; i < 5; i++) {
            int num = SingleTon<TableMgr>.Instance.GetCharSkill(nChar, i);
            if (num == nSkillnumber) {
                return GetCharSkill(nChar, i);
            }
        }
        return 0;
    }

    public int GetCharSkill(int _Num, int _Skill) {
        try {
            return this._CharSkill[_Num][_Skill];
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} {2} ", _Exception, _Num, _Skill));
        }
        return 0;
    }

    public void SetCharSelected(int _Num, int _Selected) {
        try {
            this._CharSelected[_Num] = _Selected;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _Num));
        }
    }

    /// <summary>
    /// Maps a character index to one of the four GameUIMgr character buttons. A character not on a
    /// button gives 0, the same value as the first button.
    /// </summary>
    public int GetCharUINumber(int nCharnumber) {
        for (int i = 0; i < 4; i++) {
            if (BaseWindow<GameUIMgr>.Instance._CharBtn[i]._IDX == nCharnumber) {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// A uiNum of -1 or lower skips refreshing the button's skill selection display. The new
    /// selection is still stored and uploaded.
    /// </summary>
    public void UpdateCharSelected(int _Num, int uiNum, int _Selected) {
        if (uiNum >= 0) {
            BaseWindow<GameUIMgr>.Instance._CharBtn[uiNum].SetSelectSkill();
            BaseWindow<GameUIMgr>.Instance._CharBtn[uiNum].SetSelectSkill2();
        }
        this._CharSelected[_Num] = _Selected;
        SingleTon<NetworkMgr>.Instance.UpdateChar(_Num);
    }

    /// <summary>
    /// -1 is passed straight through as no selection.
    /// </summary>
    public int GetCharSelected(int _Num) {
        if (_Num == -1) {
            return -1;
        }

        try {
            return this._CharSelected[_Num];
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _Num));
        }

        return -1;
    }

    /// <summary>
    /// Table base HP plus HP per level × the mode-aware level from GetCharLv. For example, 100 + 10
    /// × 5 = 150.
    /// </summary>
    public float GetCharHP(int _Num) {
        return SingleTon<TableMgr>.Instance.GetCharHP(_Num) + SingleTon<TableMgr>.Instance.GetCharHPup(_Num) * GetCharLv(_Num);
    }

    /// <summary>
    /// Adds up one stat across the character's passive skills (skill _Type 0), each weighted by its
    /// player level. For damage, the general damage column and the four weapon-type damage columns
    /// all count. For example, damage 0.02 and sr_damage 0.01 at level 3 give 0.09.
    /// </summary>
    public float GetSkillValueFromChar(int _PrefabNum, TableMgr.EQUIPVALUETYPE ktype) {
        float fDamage = 0.0f;
        int max = SingleTon<TableMgr>.Instance.GetCharSkillCnt(_PrefabNum);
        for (int i = 0; i < max; i++) {
            int nSkillnumber = SingleTon<TableMgr>.Instance.GetCharSkill(_PrefabNum, i);
            int _Lv = SingleTon<PlayerMgr>.Instance.GetCharSkill(_PrefabNum, i);

            TableMgr.Skill Skill = SingleTon<TableMgr>.Instance.GetSkill(nSkillnumber);
            if (Skill._Type == 0) {
                if (ktype == TableMgr.EQUIPVALUETYPE.CriDamage) {
                    fDamage += Skill.cridamage * _Lv;
                }
                if (ktype == TableMgr.EQUIPVALUETYPE.CriRate) {
                    fDamage += Skill.crirate * _Lv;
                }
                if (ktype == TableMgr.EQUIPVALUETYPE.damage) {
                    fDamage += Skill.damage * _Lv;
                    fDamage += Skill.sr_damage * _Lv;
                    fDamage += Skill.ar_damage * _Lv;
                    fDamage += Skill.mg_damage * _Lv;
                    fDamage += Skill.sg_damage * _Lv;
                }
                if (ktype == TableMgr.EQUIPVALUETYPE.defense) {
                    fDamage += Skill.defense * _Lv;
                }
                if (ktype == TableMgr.EQUIPVALUETYPE.evasiontrate) {
                    fDamage += Skill.avoidrate * _Lv;
                }
                if (ktype == TableMgr.EQUIPVALUETYPE.hitrate) {
                    fDamage += Skill.hitrate * _Lv;
                }
                if (ktype == TableMgr.EQUIPVALUETYPE.MaxHp) {
                    fDamage += Skill.maxhp * _Lv;
                }
            }
        }
        return fDamage;
    }

    /// <summary>
    /// Adds the stored Value of the items the character wears in slot 1 and slot 2, counting only
    /// items whose table type matches the requested stat.
    /// </summary>
    public float GetEquipValueFromChar(int nChar, TableMgr.EQUIPVALUETYPE type) {
        float fDamage = 0.0f;
        int equip1 = GetNowEuipEquip1(nChar);
        if (equip1 >= 0) {
            TableMgr.Equip Equip = SingleTon<TableMgr>.Instance.GetEquip(equip1);
            if (Equip.m_Type == type) {
                fDamage += GetEquipValue(equip1);
            }
        }
        int equip2 = GetNowEuipEquip2(nChar);
        if (equip2 >= 0) {
            TableMgr.Equip Equip = SingleTon<TableMgr>.Instance.GetEquip(equip2);
            if (Equip.m_Type == type) {
                fDamage += GetEquipValue(equip2);
            }
        }
        return fDamage;
    }

    /// <summary>
    /// Damage and defense scale the same way as HP: table base plus per-level gain × GetCharLv.
    /// </summary>
    public float GetCharDamage(int _Num) {
        return SingleTon<TableMgr>.Instance.GetCharDamage(_Num) + SingleTon<TableMgr>.Instance.GetCharDamageup(_Num) * GetCharLv(_Num);
    }

    public float GetCharDef(int _Num) {
        return SingleTon<TableMgr>.Instance.GetCharDef(_Num) + SingleTon<TableMgr>.Instance.GetCharDefup(_Num) * GetCharLv(_Num);
    }

    /// <summary>
    /// Changing the commander restarts all four cooldowns for the new commander's skills. Local
    /// only, while UpdateCommander also uploads.
    /// </summary>
    public void SetCommander(int _Data) {
        this._Commander = _Data;
        for (int i = 0; i < this._CommanderCool.Length; i++) {
            SetCommanderCool(i);
        }
    }

    public void UpdateCommander(int _Data) {
        this._Commander = _Data;
        for (int i = 0; i < this._CommanderCool.Length; i++) {
            SetCommanderCool(i);
        }
        SingleTon<NetworkMgr>.Instance.UpdatePlayerCommander();
    }

    public bool IsCommanderFull() {
        for (int i = 0; i < _CommanderLv.Count; i++) {
            if (_CommanderLv[i] == 0) {
                return false;
            }
        }
        return true;
    }

    public int GetCommander() {
        return this._Commander;
    }

    /// <summary>
    /// Stores the moment the skill is ready again: the current timestamp plus the table cooldown of
    /// that commander skill.
    /// </summary>
    public void SetCommanderCool(int _Num) {
        this._CommanderCool[_Num] = SingleTon<SystemMgr>.Instance.GetTimestamp() + SingleTon<TableMgr>.Instance.GetSkillCoolTime(SingleTon<TableMgr>.Instance.GetCommanderSkill(this._Commander, _Num));
    }

    /// <summary>
    /// Share of the cooldown that has passed: (cooldown − time remaining) / cooldown. It is not
    /// clamped, so it goes above 1 after the ready time. For example, a 60 s cooldown ready at 1060
    /// gives (60 − 15) / 60 = 0.75 at time 1045. A skill at level 0 returns 0, and GetSkillGold
    /// treats 1 or more as ready.
    /// </summary>
    public double GetCommanderCool(int _Num) {
        if (GetCommanderSkill(this._Commander, _Num) > 0) {
            return ((SingleTon<TableMgr>.Instance.GetSkillCoolTime(SingleTon<TableMgr>.Instance.GetCommanderSkill(this._Commander, _Num)) - (_CommanderCool[_Num] - SingleTon<SystemMgr>.Instance.GetTimestamp())) / SingleTon<TableMgr>.Instance.GetSkillCoolTime(SingleTon<TableMgr>.Instance.GetCommanderSkill(this._Commander, _Num)));
        }
        return 0;
    }

    public int GetCommanderCnt() {
        return this._CommanderLv.Count;
    }

    public void SetCommanderLv(int _Num, int _Lv) {
        try {
            this._CommanderLv[_Num] = _Lv;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _Num));
        }
    }

    /// <summary>
    /// A grade of 0 is stored as 1.
    /// </summary>
    public void SetCommanderGrade(int _Num, int _Lv) {
        try {
            this._CommanderGrade[_Num] = _Lv;
            if (this._CommanderGrade[_Num] == 0) {
                this._CommanderGrade[_Num] = 1;
            }
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _Num));
        }
    }

    /// <summary>
    /// Raises the grade by one and uploads the commander. No grade cap is applied in this method.
    /// </summary>
    public void AddCommanderGrade(int _Num) {
        try {
            this._CommanderGrade[_Num]++;
            SingleTon<NetworkMgr>.Instance.UpdateCommander(_Num);
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _Num));
        }
    }

    /// <summary>
    /// The first level from 0 also sets grade 1 and all four skills to level 1. Reaching exactly
    /// level 1 credits mission 22 + _Num, so commander 2 credits mission 24.
    /// </summary>
    public void AddCommanderLv(int _Num, int _Lv) {
        try {
            if (this._CommanderLv[_Num] == 0) {
                _CommanderGrade[_Num] = 1;
                _CommanderSkill[_Num][0] = 1;
                _CommanderSkill[_Num][1] = 1;
                _CommanderSkill[_Num][2] = 1;
                _CommanderSkill[_Num][3] = 1;
            }
            this._CommanderLv[_Num] += _Lv;
            SingleTon<NetworkMgr>.Instance.UpdateCommander(_Num);
            if (this._CommanderLv[_Num] == 1) {
                AddMissionValue(22 + _Num, 1);
            }
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _Num));
        }
    }

    /// <summary>
    /// True when the current commander has at least one skill at level 1 or higher.
    /// </summary>
    public bool IsCommander() {
        for (int i = 0; i < _CommanderSkill[_Commander].Length; i++) {
            if (_CommanderSkill[_Commander][i] >= 1) {
                return true;
            }
        }
        return false;
    }

    public int GetCommanderLv(int _Num) {
        return this._CommanderLv[_Num];
    }

    public int GetCommanderGrade(int _Num) {
        return this._CommanderGrade[_Num];
    }

    public void SetCommanderSkill(int _Num, int _Skill, int _Lv) {
        try {
            this._CommanderSkill[_Num][_Skill] = _Lv;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _Num));
        }
    }

    /// <summary>
    /// Adds _Lv and caps the result at _max, uploads, and returns the new level, as AddCharSkill
    /// does for characters.
    /// </summary>
    public int AddCommanderSkill(int _Num, int _Skill, int _Lv, int _max) {
        this._CommanderSkill[_Num][_Skill] += _Lv;
        if (this._CommanderSkill[_Num][_Skill] >= _max) {
            this._CommanderSkill[_Num][_Skill] = _max;
        }

        SingleTon<NetworkMgr>.Instance.UpdateCommander(_Num);

        return this._CommanderSkill[_Num][_Skill];
    }

    /// <summary>
    /// Negative or out-of-range commander and skill indexes return 0 instead of throwing.
    /// GetSkillGold and GetCommanderCool rely on this.
    /// </summary>
    public int GetCommanderSkill(int _Num, int _Skill) {
        if (_Num < 0) {
            return 0;
        }
        if (_Skill < 0) {
            return 0;
        }
        if (_Num >= _CommanderSkill.Count) {
            return 0;
        }
        if (_Skill >= _CommanderSkill[_Num].Length) {
            return 0;
        }
        return this._CommanderSkill[_Num][_Skill];
    }

    /// <summary>
    /// Per-level upgrade of the current commander's skill × the player's level in that skill.
    /// </summary>
    public float GetCommanderUpgrade(int _Skill) {
        return SingleTon<TableMgr>.Instance.GetSkillUpgrade(SingleTon<TableMgr>.Instance.GetCommanderSkill(this._Commander, _Skill)) * _CommanderSkill[this._Commander][_Skill];
    }

    public void SetWeaponLv(int _IDX, int _Lv) {
        try {
            this._WeaponLv[_IDX] = _Lv;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
    }

    public int GetWeaponLvCount() {
        return this._WeaponLv.Count;
    }

    public void AddWeaponLv(int _IDX, int _Lv) {
        try {
            this._WeaponLv[_IDX] += _Lv;
            SingleTon<NetworkMgr>.Instance.UpdateWeapon(_IDX);
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
    }

    public int GetWeaponLv(int _IDX) {
        try {
            return this._WeaponLv[_IDX];
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
        return 0;
    }

    public void SetWeaponCnt(int _IDX, int _Cnt) {
        try {
            this._WeaponCnt[_IDX] = _Cnt;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
    }

    /// <summary>
    /// Getting the first copy of a weapon sets its level to 1. The weapon type maps to a notice
    /// group (AR 1, SR 2, MG 3, SG 4, anything else 0). Every call adds 1 to mission 9, plus one
    /// type mission: AR 10, MG 11, SR 12, SG 13. Missions gain 1 per call whatever _Cnt is.
    /// </summary>
    public void AddWeaponCnt(int _IDX, int _Cnt) {
        if (_WeaponLv[_IDX] == 0) {
            SetWeaponLv(_IDX, 1);
        }

        string type = SingleTon<TableMgr>.Instance.GetWeaponType(_IDX);
        int nType = 0;
        if (type == "AR") nType = 1;
        if (type == "SR") nType = 2;
        if (type == "MG") nType = 3;
        if (type == "SG") nType = 4;
        SingleTon<NoticeMgr>.Instance.UpdateNotice(SystemMgr.TYPE.WEAPON, nType, _IDX);
        this._WeaponCnt[_IDX] += _Cnt;

        AddMissionValue(9, 1);
        if (nType == 1) {
            AddMissionValue(10, 1);
        }
        if (nType == 3) {
            AddMissionValue(11, 1);
        }
        if (nType == 2) {
            AddMissionValue(12, 1);
        }
        if (nType == 4) {
            AddMissionValue(13, 1);
        }
        SingleTon<NetworkMgr>.Instance.UpdateWeapon(_IDX);
    }

    /// <summary>
    /// Subtracts the count and uploads, with no lower bound on the result.
    /// </summary>
    public void UseWeaponCnt(int _IDX, int _Cnt) {
        try {
            this._WeaponCnt[_IDX] -= _Cnt;
            SingleTon<NetworkMgr>.Instance.UpdateWeapon(_IDX);
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
    }

    /// <summary>
    /// -1 and indexes past the list return 0.
    /// </summary>
    public int GetWeaponCnt(int _IDX) {
        if (_IDX == -1) {
            return 0;
        }

        if (_IDX >= _WeaponCnt.Count) {
            return 0;
        }

        try {
            return this._WeaponCnt[_IDX];
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
        return 0;
    }

    public void SetWeaponChar(int _IDX, int _Char) {
        try {
            this._WeaponChar[_IDX] = _Char;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
    }

    public void UpdateWeaponChar(int _IDX, int _Char) {
        try {
            this._WeaponChar[_IDX] = _Char;
            SingleTon<NetworkMgr>.Instance.UpdateWeapon(_IDX);
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
    }

    /// <summary>
    /// Returns the first weapon whose owner is nChar, or -1 if there is none. Because -1 also marks
    /// an unassigned weapon, a call with -1 returns the first unassigned weapon.
    /// </summary>
    public int GetNowEuipWeapon(int nChar) {
        for (int i = 0; i < _WeaponChar.Count; i++) {
            if (_WeaponChar[i] == nChar) {
                return i;
            }
        }
        return -1;
    }

    public int GetWeaponChar(int _IDX) {
        try {
            return this._WeaponChar[_IDX];
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
        return 0;
    }

    /// <summary>
    /// Table base upgrade plus weapon level × per-level upgrade. A weapon index of -1 gives 0.
    /// </summary>
    public int GetWeaponUpgrade(int _IDX) {
        if (_IDX == -1) {
            return 0;
        }
        return SingleTon<TableMgr>.Instance.GetWeaponUpgrade(_IDX) + _WeaponLv[_IDX] * SingleTon<TableMgr>.Instance.GetWeaponUpgradeup(_IDX);
    }

    /// <summary>
    /// Table base damage plus weapon level × per-level damage. A weapon index of -1 gives 0.
    /// </summary>
    public int GetWeaponDamage(int _IDX) {
        if (_IDX == -1) {
            return 0;
        }
        return SingleTon<TableMgr>.Instance.GetWeaponDamage(_IDX) + _WeaponLv[_IDX] * SingleTon<TableMgr>.Instance.GetWeaponDamageup(_IDX);
    }

    /// <summary>
    /// Returns the stored record itself, a reference type, so changes made by the caller change
    /// this player's data. An out-of-range index is logged and gives null.
    /// </summary>
    public PlayerMgr.Equipdata GetEquipdata(int _IDX) {
        try {
            return this._Equipdata[_IDX];
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
        return null;
    }

    /// <summary>
    /// Indexes at or past the equipment table count are refused with an error log, so the 100 slots
    /// past the table size stay unused.
    /// </summary>
    public void SetEquipLv(int _IDX, int _Lv) {
        if (_IDX >= SingleTon<TableMgr>.Instance.GetEquipCnt()) {
            Debug.LogError("Equip table 개수를 초과!");
            return;
        }

        try {
            this._Equipdata[_IDX].level = _Lv;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
    }

    /// <summary>
    /// Raises the level by one and uploads, with no upper bound in this method.
    /// </summary>
    public void AddEquipLv(int _IDX) {
        this._Equipdata[_IDX].level += 1;
        SingleTon<NetworkMgr>.Instance.UpdateEquip(_IDX);
    }

    /// <summary>
    /// Indexes past the 100 slots return 0.
    /// </summary>
    public int GetEquipLv(int _IDX) {
        try {
            if (_Equipdata.Length <= _IDX) {
                return 0;
            }
            return this._Equipdata[_IDX].level;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
        return 0;
    }

    public void SetEquipCnt(int _IDX, int _Cnt) {
        try {
            this._Equipdata[_IDX].Cnt = _Cnt;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
    }

    /// <summary>
    /// Default stat of an item: the first positive value in the fixed order damage, defense,
    /// hitrate, evasion rate, crit rate, crit damage, bullet, max HP. For example, damage 0 and
    /// defense 12 give 12. A missing table entry is logged and gives 0, as does an item with no
    /// positive stat.
    /// </summary>
    float GetEquipDefaultValue(int num) {
        TableMgr.Equip kEquip = SingleTon<TableMgr>.Instance.GetEquip(num);
        if (kEquip == null) {
            Debug.LogError(num);
            return 0;
        }

        if (kEquip.damage > 0) {
            return kEquip.damage;
        }
        if (kEquip.defense > 0) {
            return kEquip.defense;
        }
        if (kEquip.hitrate > 0) {
            return kEquip.hitrate;
        }
        if (kEquip.evasiontrate > 0) {
            return kEquip.evasiontrate;
        }
        if (kEquip.CriRate > 0) {
            return kEquip.CriRate;
        }
        if (kEquip.CriDamage > 0) {
            return kEquip.CriDamage;
        }
        if (kEquip.Bullet > 0) {
            return kEquip.Bullet;
        }
        if (kEquip.MaxHp > 0) {
            return kEquip.MaxHp;
        }
        return 0;
    }

    /// <summary>
    /// The first copy (level 0) sets level 1 and seeds Value from the table default. Later copies
    /// only add to the count. A notice is raised in group 0 and the item is uploaded.
    /// </summary>
    public void AddEquipCnt(int _IDX, int _Cnt) {
        if (_IDX >= SingleTon<TableMgr>.Instance.GetEquipCnt()) {
            Debug.LogError("장비 테이블 개수 초과! " + _IDX);
            return;
        }

        if (_Equipdata[_IDX].level == 0) {
            SetEquipLv(_IDX, 1);
            _Equipdata[_IDX].Value = GetEquipDefaultValue(_IDX);
        }

        this._Equipdata[_IDX].Cnt += _Cnt;
        SingleTon<NoticeMgr>.Instance.UpdateNotice(SystemMgr.TYPE.EQUIP, 0, _IDX);

        SingleTon<NetworkMgr>.Instance.UpdateEquip(_IDX);
    }

    /// <summary>
    /// Subtracts the count and uploads, with no lower bound on the result.
    /// </summary>
    public void UseEquipCnt(int _IDX, int _Cnt) {
        try {
            this._Equipdata[_IDX].Cnt -= _Cnt;
            SingleTon<NetworkMgr>.Instance.UpdateEquip(_IDX);
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
    }

    public int GetEquipCnt(int _IDX) {
        try {
            return this._Equipdata[_IDX].Cnt;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
        return 0;
    }

    public void SetEquipChar1(int _IDX, int _Char) {
        try {
            this._Equipdata[_IDX].Char1 = _Char;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
    }

    public void SetEquipChar2(int _IDX, int _Char) {
        try {
            this._Equipdata[_IDX].Char2 = _Char;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
    }

    /// <summary>
    /// Unassigns every item that nChar wears in slot 1 and uploads each item that changed.
    /// DelCharEquip2 does the same for slot 2.
    /// </summary>
    public void DelCharEquip1(int nChar) {
        for (int i = 0; i < this._Equipdata.Length; i++) {
            if (this._Equipdata[i].Char1 == nChar) {
                this._Equipdata[i].Char1 = -1;
                SingleTon<NetworkMgr>.Instance.UpdateEquip(i);
            }
        }
    }

    public void DelCharEquip2(int nChar) {
        for (int i = 0; i < this._Equipdata.Length; i++) {
            if (this._Equipdata[i].Char2 == nChar) {
                this._Equipdata[i].Char2 = -1;
                SingleTon<NetworkMgr>.Instance.UpdateEquip(i);
            }
        }
    }

    /// <summary>
    /// Assigning an item to slot 1 also clears its slot 2 owner, so one item is never worn in both
    /// slots. -1 as _Char unassigns the item.
    /// </summary>
    public void UpdateEquipChar1(int _IDX, int _Char) {
        this._Equipdata[_IDX].Char1 = _Char;
        this._Equipdata[_IDX].Char2 = -1;

        SingleTon<NetworkMgr>.Instance.UpdateEquip(_IDX);
    }

    /// <summary>
    /// The same as UpdateEquipChar1 but for slot 2, clearing the slot 1 owner.
    /// </summary>
    public void UpdateEquipChar2(int _IDX, int _Char) {
        this._Equipdata[_IDX].Char2 = _Char;
        this._Equipdata[_IDX].Char1 = -1;
        SingleTon<NetworkMgr>.Instance.UpdateEquip(_IDX);
    }

    public void ChangeEquipChar1(int _IDX, int _Char) {
        for (int i = 0; i < _Equipdata.Length; i++) {
            if (_Equipdata[i].Char1 == _Char) {
                //장착중이던 슬롯이 있으면 해제해준다.
                UpdateEquipChar1(i, -1);
                break;
            }
        }
        //다른 아이템 장착시 슬롯에 원래 있던 아이템은 자연스레 해제된다. 
        UpdateEquipChar1(_IDX, _Char);
    }

    /// <summary>
    /// Returns the first item worn in slot 1 by nChar, or -1 if there is none. A call with -1
    /// returns the first item not worn in slot 1.
    /// </summary>
    public int GetNowEuipEquip1(int nChar) {
        for (int i = 0; i < this._Equipdata.Length; i++) {
            if (this._Equipdata[i].Char1 == nChar) {
                return i;
            }
        }
        return -1;
    }

    public int GetNowEuipEquip2(int nChar) {
        for (int i = 0; i < this._Equipdata.Length; i++) {
            if (this._Equipdata[i].Char2 == nChar) {
                return i;
            }
        }
        return -1;
    }

    public int GetEquipChar1(int _IDX) {
        try {
            return this._Equipdata[_IDX].Char1;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
        return 0;
    }

    public int GetEquipChar2(int _IDX) {
        try {
            return this._Equipdata[_IDX].Char2;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
        return 0;
    }

    /// <summary>
    /// -1 and indexes past the 100 slots return 0.
    /// </summary>
    public float GetEquipValue(int _IDX) {
        if (_IDX == -1) {
            return 0;
        }

        if (_IDX >= _Equipdata.Length) {
            return 0;
        }

        try {
            return this._Equipdata[_IDX].Value;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
        return 0;
    }

    public void SetEquipValue(int _IDX, float Value) {
        try {
            this._Equipdata[_IDX].Value = Value;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
    }

    /// <summary>
    /// Table base upgrade plus item level × per-level upgrade.
    /// </summary>
    public int GetEquipUpgrade(int _IDX) {
        return SingleTon<TableMgr>.Instance.GetEquipUpgrade(_IDX) + this._Equipdata[_IDX].level * SingleTon<TableMgr>.Instance.GetEquipUpgradeup(_IDX);
    }

    /// <summary>
    /// Setting the stage also raises _TotalStage when the new stage reaches or passes it. Both
    /// values are published as 1-based strings. For example, total 9 and new stage 10 give total 10
    /// and STAGE and TOTALSTAGE both "11". Unlike SetTotalStage, no leaderboard score is reported.
    /// </summary>
    public int m_Stage {
        get {
            return this._Stage;
        }
        set {
            this._Stage = value;
            if (this._TotalStage <= this._Stage) {
                this._TotalStage = this._Stage;
                SingleTon<CWVariableMgr>.Instance.UpdateString("TOTALSTAGE", (this._TotalStage + 1).ToString());
            }
            SingleTon<CWVariableMgr>.Instance.UpdateString("STAGE", (m_Stage + 1).ToString());
        }
    }

    public int Tuto {
        get {
            return this._Tuto;
        }
        set {
            this._Tuto = value;
            // Publishes the tutorial step to CWVariableMgr as the "Tutorial" string on every set.
            SingleTon<CWVariableMgr>.Instance.UpdateString("Tutorial", this._Tuto.ToString());
        }
    }

    public void SetMissionDaily(int _IDX, int _Daily) {
        try {
            _MissionDaily[_IDX] = _Daily;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
    }

    /// <summary>
    /// Resets the daily mission state to the table's value and uploads with false.
    /// UpdateMissionWeekly does the same for weekly missions.
    /// </summary>
    public void UpdateMissionDaily(int _IDX) {
        try {
            this._MissionDaily[_IDX] = SingleTon<TableMgr>.Instance.GetMissionDaily(_IDX);
            SingleTon<NetworkMgr>.Instance.UpdateMissionDaily(_IDX, false);
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
    }

    public int GetMissionDaily(int _IDX) {
        try {
            return this._MissionDaily[_IDX];
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
        return 0;
    }

    public void SetMissionWeekly(int _IDX, int _Daily) {
        try {
            _MissionWeekly[_IDX] = _Daily;
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
    }

    public void UpdateMissionWeekly(int _IDX) {
        try {
            this._MissionWeekly[_IDX] = SingleTon<TableMgr>.Instance.GetMissionWeekly(_IDX);
            SingleTon<NetworkMgr>.Instance.UpdateMissionWeekly(_IDX, false);
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
    }

    public int GetMissionWeekly(int _IDX) {
        try {
            return this._MissionWeekly[_IDX];
        } catch (IndexOutOfRangeException _Exception) {
            SingleTon<DebugMgr>.Instance.SetText(string.Format("{0} - idx ={1} ", _Exception, _IDX));
        }
        return 0;
    }

    /// <summary>
    /// All three branches make the same table call, so the mission type is passed straight to
    /// TableMgr.
    /// </summary>
    public int GetMission(int _Type, int _IDX, int lv) {
        if (_Type == MISSION.DAILY) {
            return SingleTon<TableMgr>.Instance.GetMission(_Type, _IDX, lv);
        } else if (_Type == MISSION.WEEKLY) {
            return SingleTon<TableMgr>.Instance.GetMission(_Type, _IDX, lv);
        }
        return SingleTon<TableMgr>.Instance.GetMission(_Type, _IDX, lv);
    }

    /// <summary>
    /// Any type other than DAILY or WEEKLY is treated as an achievement.
    /// </summary>
    public void SetMissionLv(int _Type, int _IDX, int _Lv) {
        if (_Type == MISSION.DAILY) {
            _MissionDailyLv[_IDX] = _Lv;
        } else if (_Type == MISSION.WEEKLY) {
            _MissionWeeklyLv[_IDX] = _Lv;
        } else {
            _MissionAchieveLv[_IDX] = _Lv;
        }
    }

    /// <summary>
    /// Raises the level for the mission type and uploads with true, while value changes upload with
    /// false.
    /// </summary>
    public void AddMissionLv(int _Type, int _IDX) {
        if (_Type == MISSION.DAILY) {
            _MissionDailyLv[_IDX]++;
            SingleTon<NetworkMgr>.Instance.UpdateMissionDaily(_IDX, true);
        } else if (_Type == MISSION.WEEKLY) {
            _MissionWeeklyLv[_IDX]++;
            SingleTon<NetworkMgr>.Instance.UpdateMissionWeekly(_IDX, true);
        } else {
            _MissionAchieveLv[_IDX]++;
            SingleTon<NetworkMgr>.Instance.UpdateMissionAchieve(_IDX, true);
        }
    }

    public int GetMissionLv(int _Type, int _IDX) {
        if (_Type == MISSION.DAILY) {
            return _MissionDailyLv[_IDX];
        } else if (_Type == MISSION.WEEKLY) {
            return _MissionWeeklyLv[_IDX];
        } else {
            return _MissionAchieveLv[_IDX];
        }
    }

    public void SetMissionValue(int _Type, int _IDX, int _Value) {
        if (_Type == MISSION.DAILY) {
            _MissionDailyValue[_IDX] = _Value;
        } else if (_Type == MISSION.WEEKLY) {
            _MissionWeeklyValue[_IDX] = _Value;
        } else {
            _MissionAchieveValue[_IDX] = _Value;
        }
    }

    /// <summary>
    /// nCategory indexes both the mission tables and the value lists. The same category is credited
    /// in daily, weekly and achievement missions wherever that table has entries for it. For
    /// example, spending 500 gold adds 500 to category 1 in each table that lists category 1, with
    /// one upload per table.
    /// </summary>
    public void AddMissionValue(int nCategory, double nValue = 1) {
        if (SingleTon<TableMgr>.Instance._MissionDailyTable[nCategory].Count > 0) {
            this._MissionDailyValue[nCategory] += nValue;
            SingleTon<NetworkMgr>.Instance.UpdateMissionDaily(nCategory, false);
        }
        if (SingleTon<TableMgr>.Instance._MissionWeeklyTable[nCategory].Count > 0) {
            this._MissionWeeklyValue[nCategory] += nValue;
            SingleTon<NetworkMgr>.Instance.UpdateMissionWeekly(nCategory, false);
        }
        if (SingleTon<TableMgr>.Instance._MissionAchieveTable[nCategory].Count > 0) {
            this._MissionAchieveValue[nCategory] += nValue;
            SingleTon<NetworkMgr>.Instance.UpdateMissionAchieve(nCategory, false);
        }
    }

    /// <summary>
    /// Keeps the highest value reached. A value equal to or lower than the stored one changes
    /// nothing and sends nothing, so a balance that falls never lowers progress.
    /// </summary>
    public void UpdateMissionValue(int nCategory, double nValue) {
        if (SingleTon<TableMgr>.Instance._MissionDailyTable[nCategory].Count > 0) {
            if (nValue > _MissionDailyValue[nCategory]) {
                this._MissionDailyValue[nCategory] = nValue;
                SingleTon<NetworkMgr>.Instance.UpdateMissionDaily(nCategory, false);
            }
        }
        if (SingleTon<TableMgr>.Instance._MissionWeeklyTable[nCategory].Count > 0) {
            if (nValue > _MissionWeeklyValue[nCategory]) {
                this._MissionWeeklyValue[nCategory] = nValue;
                SingleTon<NetworkMgr>.Instance.UpdateMissionWeekly(nCategory, false);
            }
        }
        if (SingleTon<TableMgr>.Instance._MissionAchieveTable[nCategory].Count > 0) {
            if (nValue > _MissionAchieveValue[nCategory]) {
                this._MissionAchieveValue[nCategory] = nValue;
                SingleTon<NetworkMgr>.Instance.UpdateMissionAchieve(nCategory, false);
            }
        }
    }

    /// <summary>
    /// Indexes past the end of a list return 0 instead of throwing.
    /// </summary>
    public double GetMissionValue(int _Type, int _IDX) {
        if (_Type == MISSION.DAILY) {
            if (_MissionDailyValue.Count <= _IDX) {
                return 0;
            }
            return _MissionDailyValue[_IDX];
        } else if (_Type == MISSION.WEEKLY) {
            if (_MissionWeeklyValue.Count <= _IDX) {
                return 0;
            }
            return _MissionWeeklyValue[_IDX];
        } else {
            if (_MissionAchieveValue.Count <= _IDX) {
                return 0;
            }
            return _MissionAchieveValue[_IDX];
        }
    }

    /// <summary>
    /// Per-item equipment record. level 0 means not owned, Char1 and Char2 hold the wearer for each
    /// slot (-1 for none), and Value is the stat first seeded from the table default.
    /// </summary>
    public class Equipdata {
        public int level;
        public int Char1;
        public int Char2;
        public int Cnt;
        public float Value;

        public Equipdata() {
            this.level = 0;
            this.Char1 = -1;
            this.Char2 = -1;
            this.Cnt = 0;
            this.Value = 0.0f;
        }
    }
}
