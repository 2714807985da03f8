/*
 * Loads the game's data tables from CSV text and answers lookups on them through one shared
 * TableMgr instance. Each loader takes its text either as a string passed in (LoadString picks the
 * loader by file name) or from a Resources asset under Tables/, skips the header row, and fills a
 * list, an array of bucketed lists or a dictionary. One group of loaders splits each line on
 * commas and reads columns by position, after running the line through CryptUtil.AESDecryptString
 * when _Crypt is true. The other group hands the whole text and _Key to CWLoadCSV and reads
 * columns by header name. Start must allocate the bucket arrays before any loader runs, and
 * getters index rows by list position or bucket, turning name ids into text through GetLanguage
 * and the language index held by PrefsMgr.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using CyraLio;

using SimpleJSON;

/// <summary>
/// A single instance, reached through SingleTon&lt;TableMgr&gt;, holds every table in memory.
/// Callers load once through LoadTable, or per file through LoadString, and then read through the
/// Get methods. Reloading a table replaces its contents, so callers must not keep indices across a
/// reload.
/// </summary>
public class TableMgr : SingleTon<TableMgr>
{
    /// <summary>
    /// Key given to every CryptUtil.AESDecryptString call and every CWLoadCSV.Load call, so it has
    /// to be assigned before LoadTable, LoadString or ConvertJson runs.
    /// </summary>
    public string _Key;

    /// <summary>
    /// Highest _Grade among Grade rows whose _Type is 0. LoadGrade resets it to 0 and rebuilds it,
    /// and GetMaxGrade returns it for any type other than 1.
    /// </summary>
    int m_nMaxGrade0 = 0;
    /// <summary>
    /// Highest _Grade among Grade rows whose _Type is not 0, returned by GetMaxGrade(1). It stays 0
    /// when no such rows exist.
    /// </summary>
    int m_nMaxGrade1 = 0;
    int m_nMaxFlag0 = 0;
    int m_nMaxFlag1 = 0;
    

    // Config
    public class Config
    {
        public int _ItemMax;
        public int _UpgradeMax;
        public int _CommanderLvMax;
        public int _CharLvMax;
        public int _StageMax;
    }
    /// <summary>
    /// Holds one settings record. LoadConfig overwrites its fields for every data row, so when
    /// Config has several data rows the last one wins.
    /// </summary>
    Config _Config = new Config();

    // Language
    public class Language
    {
        public int _IDX;
        /// <summary>
        /// The array length is taken from SystemMgr's language list when each Language object is
        /// built, so SystemMgr must already hold that list. LoadLanguage fills slot i from CSV
        /// column i + 1, and getters select a slot with the PrefsMgr language index.
        /// </summary>
        public string[] _Language = new string[SingleTon<SystemMgr>.Instance._LanguageList.Count];
    }
    /// <summary>
    /// Rows kept in file order. GetLanguage(int) and the name getters treat an id as a position in
    /// this list, not as the _IDX column, so the two agree only when the file's rows are numbered
    /// 0, 1, 2 and so on without gaps.
    /// </summary>
    List<Language> _LanguageTable = new List<Language>();         // Language Tavle
    /// <summary>
    /// Maps the text in language slot 0 to its row, so GetLanguage(string) can translate a source
    /// string. When two rows share that text, the first one read is kept.
    /// </summary>
    Dictionary<string, Language> m_kLanguage = new Dictionary<string, Language>();         // Language Tavle

    // Shop
    public class Shop
    {
        public int _IDX;
        public int _OrderType;
        public int _OrderNum;
        public int _CostType;
        public int _CostValue;
        public int _Pakage;
        public string _Sku;
        public string _PackageName;
        public string _BonusCount;

        public int _CostValue2;
    }
    /// <summary>
    /// Sizes the three mission bucket arrays. Every Category value in the mission files must lie in
    /// 0..29, or the Add in the loader throws IndexOutOfRangeException.
    /// </summary>
    const int MAX_CATEGORI = 30;
    /// <summary>
    /// One list per _OrderType, indices 0..31. Start creates the lists, and GetShop* methods take
    /// an order type plus a position inside that bucket.
    /// </summary>
    List<Shop>[] _ShopTable = new List<Shop>[32];            // Shop Table

    // Commander
    public class Commander
    {
        public int _IDX;
        public int _Name;
        public int _Fever;
        public int _Gold;
        public int _Rebirth;
        public int[] _Skill = new int[4];
    }
    /// <summary>
    /// Commanders in file order. GetCommander* methods index this list by position.
    /// </summary>
    List<Commander> _CommanderTable = new List<Commander>();         // Native Table

    // Product
    public class Product
    {
        public int _IDX;
        public int _Type;
        public int _Value;
    }
    List<Product> _ProductTable = new List<Product>();         // Native Table

    // Char
    public class Char
    {
        public int _IDX;
        public int _NPC;
        public int _Name;
        public float _HP;
        public float _HPup;
        public float _Damage;
        public float _Damageup;
        public float _Def;
        public float _Defup;
        public int _CriticalRate;
        public int _CriticalDamage;
        public int _HitRate;
        public int _EvasionRate;
        public int[] _Skill = new int[5];

    }
    /// <summary>
    /// Characters in file order, indexed by position in every GetChar* method.
    /// </summary>
    List<Char> _CharTable = new List<Char>();          

    // Mob
    public class Mob
    {
        public int _IDX;
        public int _NPC;
        public int _Name;
        public float _HP;
        public float _HPup;
        public float _Damage;
        public float _Damageup;
        public float _Def;
        public float _Defup;
        public int _HitRate;
        public int _EvasionRate;
        public int _Weapon;
        public int _Boss;
        public int _Bomb;
        public int _Zombi;

        public string Production;
        public int GetItemType;
        public int GetItemCount;
    }
    /// <summary>
    /// Mobs in file order. Wave rows refer to mobs by value, and GetMob* methods index this list by
    /// position.
    /// </summary>
    List<Mob> _MobTable = new List<Mob>();           // Mob Table

    // Wave
    public class Wave
    {
        public int _IDX;
        public int _Stage;
        public int _StagePreb;
        /// <summary>
        /// Ten mob ids read from consecutive columns. GetWaveMob returns -1 for a slot index of 10
        /// or more instead of reading past the array.
        /// </summary>
        public int[] _Mob = new int[10];

        public string m_szEventNPC;     // 그랑부루뚜
    }
    /// <summary>
    /// Fifty buckets indexed by the _Stage column, so stage values 0..49 are stored. GetStageCnt
    /// returns this array length, not the number of stages that have rows, and stage numbers from
    /// PlayerMgr are wrapped into range with % before indexing.
    /// </summary>
    List<Wave>[] _WaveTable = new List<Wave>[50];

    /// <summary>
    /// Dungeon waves bucketed by stage in the same way. LoadWave_Dungeon indexes by _Stage
    /// directly, so dungeon stage values must be 0..49.
    /// </summary>
    List<Wave>[] _WaveTable_Dungeon = new List<Wave>[50];

    // Weapon
    public class Weapon
    {
        public int _IDX;
        public int _Name;
        public int _Grade;
        public string _Type;
        public int _Upgrade;
        public int _Upgradeup;
        public int _Damage;
        public int _Damageup;
        public int _Bullet;
        /// <summary>
        /// Three distance thresholds, each paired with the damage percentage at the same index in
        /// _DistanceDamage. The loader reads them as interleaved distance,damage column pairs.
        /// </summary>
        public int[] _Distance = new int[3];
        public int[] _DistanceDamage = new int[3];
        public float _DamageRange;
    }
    List<Weapon> _WeaponTable = new List<Weapon>();

    // Weapon Box
    public class WeaponBox
    {
        public int _IDX;
        public int _Box;
        public int _Weapon;
    }
    /// <summary>
    /// Four box buckets, indexed by the _Box column. A row is added as many times as its count
    /// column says, so duplicates act as draw weights for GetWeaponBoxWeapon and
    /// GetWeaponBoxPercent.
    /// </summary>
    List<WeaponBox>[] _WeaponBoxTable = new List<WeaponBox>[4];

    //combatequip Box
    public class EquipBox
    {
        public int _IDX;
        public int _Box;
        public int _CombatEquip;
    }
    /// <summary>
    /// Four combat equipment box buckets, weighted by repeating entries in the same way as
    /// _WeaponBoxTable.
    /// </summary>
    List<EquipBox>[] _EquipboxTable = new List<EquipBox>[4];
    
    //shopequip Box
    public class ShopEquipBox
    {
        public int _IDX;
        public int _Box;
        public int _ShopEquip;
    }
    /// <summary>
    /// Four shop equipment box buckets, weighted by repeated entries in the same way as the other
    /// box tables.
    /// </summary>
    List<ShopEquipBox>[] _ShopEquipboxTable = new List<ShopEquipBox>[4];


    //combatequip
    public enum EQUIPVALUETYPE
    {
        damage,
        defense,
        hitrate,
        evasiontrate,
        CriRate,
        CriDamage,
        Bullet,
        MaxHp,

    }
    /// <summary>
    /// One combat equipment row read by column name. m_Type is not a column: Loadequip derives it
    /// from whichever stat fields are positive.
    /// </summary>
    public class Equip
    {
        public int _IDX;
        public EQUIPVALUETYPE m_Type;
        public int Name;
        public int Grade;
        public string icon;
        public int MaxLevel;
        public int Upgrade;
        public int Upgradeup;
        public int MinUpgradeFeeType;
        public int MinUpgradeFeeCount;
        public int MinUpgradeFeeUpCount;
        public int MaxUpgradeFeeType;
        public int MaxUpgradeFeeCount;
        public int MaxUpgradeFeeUpCount;

        public int damage;
        public int damageUPMIN;
        public int damageUPMAX;

        public int defense;
        public int defenseUPMIN;
        public int defenseUPMAX;


        public float hitrate;
        public float hitrateUPMIN;
        public float hitrateUPMAX;


        public float evasiontrate;
        public float evasiontrateUPMIN;
        public float evasiontrateUPMAX;


        public float CriRate;
        public float CriRateUPMIN;
        public float CriRateUPMAX;

        public float CriDamage;
        public float CriDamageUPMIN;
        public float CriDamageUPMAX;


        public float Bullet;
        public float BulletUPMIN;
        public float BulletUPMAX;

        public int MaxHp;
        public float MaxHpUPMIN;
        public float MaxHpUPMAX;
    }
    /// <summary>
    /// Equipment rows in the order CWLoadCSV yields them. GetEquip, GetEquipGrade and the other
    /// getters index by list position, and GetEquipGradeRandom returns the stored _IDX, so the two
    /// agree only when the keys run 0, 1, 2 and so on in that order.
    /// </summary>
    List<Equip> _equipTable = new List<Equip>();




    // Mission
    public class Mission
    {
        public int _IDX;
        public int _Info;
    }
    List<Mission> _MissionTable = new List<Mission>();         // Native Table

    // Mission
    public class MissionData
    {
        public int _IDX;
        public int _Category;
        public int _Mission;
        public int _Level;
        public long _Goal;
        public int _RewardType;
        public int _RewardValue;

        public string m_szAchive;
    }
    /// <summary>
    /// Maps a dense UI slot (0, 1, 2, ...) to a daily category that has at least one row, skipping
    /// empty categories. LoadMissionDaily rebuilds it after filling the buckets.
    /// </summary>
    Dictionary<int, int> _MissionCategoryDaily = new Dictionary<int, int>();
    /// <summary>
    /// Daily mission rows bucketed by _Category. Within a bucket, rows keep the order CWLoadCSV
    /// yields them, and that position is the level index GetMission and GetMissionData use.
    /// </summary>
    public List<MissionData>[] _MissionDailyTable = new List<MissionData>[MAX_CATEGORI];

    Dictionary<int, int> _MissionCategoryWeekly = new Dictionary<int, int>();
    /// <summary>
    /// Weekly mission rows bucketed by category. The list position inside a bucket serves as the
    /// level.
    /// </summary>
    public List<MissionData>[] _MissionWeeklyTable = new List<MissionData>[MAX_CATEGORI];
    

    Dictionary<int, int> _MissionCategoryAchieve = new Dictionary<int, int>();
    /// <summary>
    /// Achievement rows bucketed by category. The list position is the level, and
    /// GetMissionAchieveMaxLv reports the last position.
    /// </summary>
    public List<MissionData>[] _MissionAchieveTable = new List<MissionData>[MAX_CATEGORI];

    public class MissionAchieveOrder
    {
        public int _IDX;
        public int _Category;
        public int _Mission;
    }
    /// <summary>
    /// Achievement order rows in file order. GetMissionAchieve maps a position here to a category.
    /// </summary>
    List<MissionAchieveOrder> _MissionAchieveOrderTable = new List<MissionAchieveOrder>();         // Native Table


    // Dungeon
    public class Dungeon
    {
        public int IDX;
        public int namenumber;
        public int Active1;
        public int Active2;
        public int Active3;
        public int Group;
        public string DungeonImg;
        public int ChaLevel;
        public int Moblevel;
        public int Level;
        public int NeedEnergy;
        public int Stage;
        public int RewardType1;
        public int RewardCount1;
        public int RewardType2;
        public int RewardCount2;
    }
    /// <summary>
    /// Dungeons in load order. GetDungeon and GetTutoDungeon scan it linearly and return the first
    /// match.
    /// </summary>
    public List<Dungeon> DungeonTable = new List<Dungeon>();


    // Sklll
    public class Skill
    {
        public int _IDX;
        public int _Type;
        public int _Name;
        public int _Info;
        public float _Upgrade;
        public int _CoolTime;
        public int _Cost;
        public int _CostUp;
        public string icon;
        public string Production;
        public int BattleIng;
        public int change_weapon;
        public int shooter_prefrb;
        public string shooter_body;
        public string animation;
        public string dummy;
        public int sound;
        public int shoot_effect;
        public int target_effect;
        public int camera_effect;
        public int range;
        public int attacktype;
        public float ar_damage;
        public float sr_damage;
        public float mg_damage;
        public float sg_damage;
        public float damage;
        public float attackspeed;
        public float defense;
        public float hitrate;
        public float crirate;
        public float cridamage;
        public float avoidrate;
        public float maxhp;
        public float hp;
        public float addgold;
        public float lifetime;
        public float waittime;
        public int shoottype;
        public float applaytime;
        public float shooter_speed;
        public int maxupgrade_grade;
        public int stun;
        public string summon;
        public int CommanderSkill;
    }
    /// <summary>
    /// Skills in load order. Skill getters index by list position while _IDX holds the CSV key, so
    /// ids line up only when keys are 0-based and consecutive.
    /// </summary>
    List<Skill> _SkillTable = new List<Skill>();

    //Ranking
    public class RankingReward
    {
        public int IDX;
        public string RankingImage;
        public int RankValueMin;
        public int RankValueMax;
        public int ItemType1;
        public int ItemCount1;
        public int ItemType2;
        public int ItemCount2;
        public int ItemType3;
        public int ItemCount3;
        public int ItemType4;
        public int ItemCount4;

        public int sumstage;
        public int totalstage;

        public int Dungeon;

    }
    /// <summary>
    /// Ranking reward rows in load order, read by position through GetRankingReward.
    /// </summary>
    public List<RankingReward> RankingRewardTable = new List<RankingReward>();

    // PVP
    public class PVP
    {
        public int IDX;
        public int LimitTime;
        public int GoalKillCount;
        public int CharLevel;
        public int Stage;
        public int RespawnTime;
        public int InvincibleTime;
        public int WinPVPPoint;
        public int LosePVPPoint;
        public int DrawPVPPoint;
    }
    /// <summary>
    /// PVP settings rows. GetPVP picks one of them at random.
    /// </summary>
    public List<PVP> PVPTable = new List<PVP>();

    // Package
    public class Package
    {
        public int IDX;
        public string ShopImage;
        public int Name;
        public int MailTitle;
        public int MailContents;
        public int[] ItemType = new int[5];
        public int[] ItemName = new int[5];
        public int[] Count = new int[5];
        public int notice1;
        public int notice2;
        public int notice3;
        public int overlap;
    }
    /// <summary>
    /// Packages keyed by their IDX column. A repeated IDX makes Dictionary.Add throw
    /// ArgumentException during LoadPackage.
    /// </summary>
    public Dictionary<int, Package> PackageTable = new Dictionary<int, Package>();


    // ItemType
    public class ItemType
    {
        public int IDX;
        public int StringName;
        public string ICON;
        public int LifeTime;
        public int PaymentCount;
    }
    /// <summary>
    /// Item types keyed by their IDX column. GetItemType returns null for an unknown key.
    /// </summary>
    public Dictionary<int, ItemType> ItemTypeTable = new Dictionary<int, ItemType>();


    // Bossmob
    public class Bossmob
    {
        public int IDX;
        public int Stage;
        public int UpStage;
        public int Boss;
    }
    /// <summary>
    /// Boss rules keyed by IDX. FindBossmob scans every entry instead of looking up by key.
    /// </summary>
    public Dictionary<int, Bossmob> BossmobTable = new Dictionary<int, Bossmob>();

    //Versionfile
    public class Versionfile
    {
        public int IDX;
        public string filename;
        public int version;
    }
    /// <summary>
    /// Version entries keyed by file name, so GetVersionfile can look up a name directly. A
    /// repeated file name makes the load throw.
    /// </summary>
    public Dictionary<string, Versionfile> VersionfileTable = new Dictionary<string, Versionfile>();


    // AttendanceReward
    public class AttendanceReward
    {
        public int IDX;
        public string Image;
        public int Name;
        public int Day;
        public int ItemType;
        public int ItemCount;
    }
    /// <summary>
    /// Attendance rewards keyed by their Day column. A repeated Day makes Dictionary.Add throw
    /// ArgumentException.
    /// </summary>
    public Dictionary<int, AttendanceReward> AttendanceRewardTable = new Dictionary<int, AttendanceReward>();

    /// <summary>
    /// The same attendance rewards in load order, for lookups by position through
    /// GetAttendanceRewardIndex.
    /// </summary>
    List<AttendanceReward> m_kList = new List<AttendanceReward>();

    /// <summary>
    /// One upgrade grade row. LoadGrade also folds _Grade into m_nMaxGrade0 or m_nMaxGrade1,
    /// depending on whether _Type is 0.
    /// </summary>
    public class Grade
    {
        public int IDX;
        public int _Type;   // 0 weapon 1 equip
        public int _Grade;
        public int _Cost;
        public int _Icon;
        public int _Step;
        public int _Grade_Step;
    }
    /// <summary>
    /// Grade rows keyed by IDX. GetGrade scans all values for a matching type and grade.
    /// </summary>
    public Dictionary<int, Grade> GradeTable = new Dictionary<int, Grade>();

    public class CharSkill
    {
        public int IDX;
        public int _Char;
        public int _Grade;
        public int _Skill;
    }
    /// <summary>
    /// Twenty buckets indexed by the Char column. LoadCharSkill creates new lists on every load, so
    /// Start does not have to prepare them.
    /// </summary>
    List<CharSkill>[] m_CharLists = new List<CharSkill>[20];

    public class CommanderSkill
    {
        public int IDX;
        public int _Commander;
        public int _Grade;
        public int _Skill;
    }
    /// <summary>
    /// Ten buckets indexed by the Commander column, created anew by LoadCommanderSkill.
    /// </summary>
    List<CommanderSkill>[] m_CommanderLists = new List<CommanderSkill>[10];




    // Flag
    public class Flag
    {
        public int IDX;
        public int Appear;
        public string Resource;        
    }
    /// <summary>
    /// Flags in load order. GetFlag, GetFlagIndex and FindFlag scan it linearly.
    /// </summary>
    public List<Flag> FlagTable = new List<Flag>();

    // 국가
    public class NationRank
    {
        public int IDX;
        public int nGold;
        public int nReturn;
    }
    /// <summary>
    /// Nation rank rewards keyed by their IDX column. GetNationRank returns null for a rank that
    /// has no row.
    /// </summary>
    public Dictionary<int, NationRank> NationRankTable = new Dictionary<int, NationRank>();

    public TableMgr() { }

    /// <summary>
    /// Creates the empty lists in each bucket array that the comma-split loaders and the mission
    /// loaders Clear and fill. It must have run before LoadTable or LoadString; otherwise LoadShop,
    /// LoadWave and the others hit a null slot on their first Clear.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < _ShopTable.Length; i++)
        {
            _ShopTable[i] = new List<Shop>();
        }

        for (int i = 0; i < _WaveTable.Length; i++)
        {
            _WaveTable[i] = new List<Wave>();
        }

        for (int i = 0; i < _WaveTable_Dungeon.Length; i++)
        {
            _WaveTable_Dungeon[i] = new List<Wave>();
        }
        
        for (int i = 0; i < _WeaponBoxTable.Length; i++)
        {
            _WeaponBoxTable[i] = new List<WeaponBox>();
        }

        for (int i = 0; i < _EquipboxTable.Length; i++)
        {
            _EquipboxTable[i] = new List<EquipBox>();
        }

        for (int i = 0; i < _ShopEquipboxTable.Length; i++)
        {
            _ShopEquipboxTable[i] = new List<ShopEquipBox>();
        }

        for (int i = 0; i < _MissionDailyTable.Length; i++)
        {
            _MissionDailyTable[i] = new List<MissionData>();
        }
        for (int i = 0; i < _MissionWeeklyTable.Length; i++)
        {
            _MissionWeeklyTable[i] = new List<MissionData>();
        }
        for (int i = 0; i < _MissionAchieveTable.Length; i++)
        {
            _MissionAchieveTable[i] = new List<MissionData>();
        }

        
    }

    /// <summary>
    /// Reads the Resources asset Tables/&lt;szfile&gt; as text, gives it and _Key to a new
    /// CWLoadCSV, and returns that loader's JSON form. None of the tables stored in this class
    /// change.
    /// </summary>
    public JSONNode ConvertJson(string szfile)
    {
        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = Resources.Load("Tables/" + string.Format("{0}", szfile)).ToString();
        CWCSV.Load(szValue, _Key);
        return CWCSV.ConvertJson();
    }
	/// <summary>
	/// Reloads one table from text supplied by the caller, choosing the loader by exact file name.
	/// A name that matches none of the branches does nothing. The names are all different, so at
	/// most one loader runs.
	/// </summary>
	public void LoadString(string szfile, string szRecord)
	{
        if (szfile == "Config.csv")             LoadConfig(true, szRecord);
        // Language text is passed with _Crypt false, so its lines are split as given, while the
        // other tables in this dispatch are handled with _Crypt true.
        if (szfile == "Language.csv")           LoadLanguage(false, szRecord);
        if (szfile == "Shop.csv")               LoadShop(true, szRecord);
        if (szfile == "Commander.csv")          LoadCommander(true, szRecord);
        if (szfile == "Product.csv")            LoadProduct(true, szRecord);
        if (szfile == "Char.csv")               LoadChar(true, szRecord);
        if (szfile == "Mob.csv")                LoadMob(true, szRecord);
        if (szfile == "Wave.csv")               LoadWave(true, szRecord);
        if (szfile == "DungeonWave.csv")        LoadWave_Dungeon(true, szRecord);
        if (szfile == "Weapon.csv")             LoadWeapon(true, szRecord);
        if (szfile == "Combatequip.csv")        Loadequip(true, szRecord);
        if (szfile == "WeaponBox.csv")          LoadWeaponBox(true, szRecord);
        if (szfile == "CombatEquipBox.csv")     LoadEquipBox(true, szRecord);
        if (szfile == "Mission.csv")            LoadMission(true, szRecord);
        if (szfile == "MissionDaily.csv")       LoadMissionDaily(true, szRecord);
        if (szfile == "MissionWeekly.csv")      LoadMissionWeekly(true, szRecord);
        if (szfile == "MissionAchieve.csv")     LoadMissionAchieve(true, szRecord);
        if (szfile == "Skill.csv")              LoadSkill(true, szRecord);
        if (szfile == "Dungeon.csv")            LoadDungeon(true, szRecord);
        if (szfile == "RankingReward.csv")      LoadRankingReward(true, szRecord);
        if (szfile == "PVP.csv")                LoadPVP(true, szRecord);
        if (szfile == "Package.csv")            LoadPackage(true, szRecord);
        if (szfile == "ShopEquipBox.csv")       LoadShopEquipBox(true, szRecord);
        if (szfile == "ItemType.csv")           LoadItemType(true, szRecord);
        if (szfile == "Boss.csv")               LoadBossmob(true, szRecord);
        if (szfile == "Versionfile.csv")        LoadVersionfile(true, szRecord);
        if (szfile == "AttendanceReward.csv")   LoadAttendanceReward(true, szRecord);
        if (szfile == "CharSkill.csv")          LoadCharSkill(true, szRecord);
        if (szfile == "CommanderSkill.csv")     LoadCommanderSkill(true, szRecord);
        if (szfile == "Grade.csv")              LoadGrade(true, szRecord);
        if (szfile == "Flag.csv")               LoadFlag(true, szRecord);
        if (szfile == "NationReward.csv")       LoadNationRank(true, szRecord);
        
    }

    /// <summary>
    /// Loads every table from Resources assets in a fixed order, with Language read unencrypted and
    /// the rest with _Crypt true. Names are resolved through GetLanguage only when a getter is
    /// called, so the order of these calls does not affect the stored rows.
    /// </summary>
    public void LoadTable()
    {
        LoadConfig(true);
        LoadLanguage(false);
        LoadShop(true);
        LoadCommander(true);
        LoadProduct(true);
        LoadChar(true);
        LoadMob(true);
        LoadWave(true);
        LoadWave_Dungeon(true);
        LoadWeapon(true);
        Loadequip(true);
        LoadWeaponBox(true);
        LoadEquipBox(true);
        LoadMission(true);
        LoadMissionDaily(true);
        LoadMissionWeekly(true);
        LoadMissionAchieve(true);
        LoadMissionAchieveOrder(true);
        LoadSkill(true);
        LoadDungeon(true);
        LoadRankingReward(true);
        LoadPVP(true);
        LoadPackage(true);
        LoadShopEquipBox(true);
        LoadItemType(true);
        LoadBossmob(true);
        LoadVersionfile(true);
        LoadAttendanceReward(true);
        LoadGrade(true);
        LoadFlag(true);
        LoadCharSkill(true);
        LoadCommanderSkill(true);
        LoadNationRank(true);
    }


    //-----------------------------------------------------------------------
    void LoadConfig(bool _Crypt, string szfile = null)
    {
        // Reads Config from the given text or from the Tables/Config asset. Every data row writes
        // the same five fields of _Config, so after the loop they hold the last row's values.
        // Fields are not reset first: with no data rows they keep their earlier values.
        string szValue = szfile;

        if (szValue == null)
        {
            // string.Format("Config") returns the literal name, so this loads the Tables/Config
            // asset and uses its text through ToString.
            szValue = Resources.Load("Tables/" + string.Format("Config")).ToString();
        }
        StringReader reader = new StringReader(szValue);

        int nI = 0;
        int nCountIdx = 0;

        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
                break;

            // When _Crypt is set, each raw line, the header included, goes through
            // CryptUtil.AESDecryptString with _Key before it is split on commas.
            if (_Crypt)
                line = CryptUtil.AESDecryptString(line, _Key);

            // 콤마 단위로 분리
            var stArray = line.Split(',');

            // 헤더 스킵
            if (nCountIdx == 0)
            {
                // Counting the header keeps later rows from being mistaken for it. nCountIdx is
                // only compared against 0.
                nCountIdx++;
                continue;
            }

            // The column cursor restarts at 0 for every row. The five values must appear in this
            // exact order: item max, upgrade max, commander level max, character level max, stage
            // max.
            nI = 0;
            _Config._ItemMax = CWLib.ConvertInt(stArray[nI++]);
            _Config._UpgradeMax = CWLib.ConvertInt(stArray[nI++]);
            _Config._CommanderLvMax = CWLib.ConvertInt(stArray[nI++]);
            _Config._CharLvMax = CWLib.ConvertInt(stArray[nI++]);
            _Config._StageMax = CWLib.ConvertInt(stArray[nI++]);

            nCountIdx++;
        }
        reader.Close();
    }
    public int GetConfigItemMax() { return _Config._ItemMax; }
    public int GetConfigUpgradeMax() { return _Config._UpgradeMax; }
    public int GetConfigCommanderLvMax() { return _Config._CommanderLvMax; }
    public int GetConfigCharLvMax() { return _Config._CharLvMax; }
    public int GetConfigStageMax() { return _Config._StageMax; }


    //-----------------------------------------------------------------------
    void LoadLanguage(bool _Crypt, string szfile = null)
    {
        // Rebuilds both language indexes from the given text or the Tables/Language asset. Each
        // data row becomes one Language entry holding the id in column 0 and one string per
        // configured language in the columns after it.
        string szValue = szfile;

        if(szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("Language")).ToString();
        }
        StringReader reader = new StringReader(szValue);
        
        // Both collections are emptied so that reloading does not append duplicates or leave stale
        // keys in the dictionary.
        _LanguageTable.Clear();
        m_kLanguage.Clear();

        int nCountIdx = 0;
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
                break;

            // LoadString and LoadTable both pass false here, so language lines are normally split
            // as read, without decryption.
            if (_Crypt)
                line = CryptUtil.AESDecryptString(line, _Key);

            // 콤마 단위로 분리
            var stArray = line.Split(',');
            if (nCountIdx != 0)
            {
                Language _Language = new Language();
                
                _Language._IDX = CWLib.ConvertInt(stArray[0]);

                // Column i + 1 supplies language i. A row with fewer than count + 1 columns throws
                // IndexOutOfRangeException.
                for (int i = 0; i < SingleTon<SystemMgr>.Instance._LanguageList.Count; i++)
                {
                    _Language._Language[i] = stArray[i + 1];
                }

                _LanguageTable.Add(_Language);

                // Only the first row with a given slot-0 text becomes the dictionary entry. Later
                // duplicates stay reachable by position in _LanguageTable.
                if ( false == m_kLanguage.ContainsKey(_Language._Language[0]) )
                {
                    m_kLanguage.Add(_Language._Language[0], _Language);
                }
            }
            nCountIdx++;
        }
        reader.Close();
    }
    public int GetLanguageCnt()
    {
        return _LanguageTable.Count;
    }
    /// <summary>
    /// Uses the language index from PrefsMgr to pick the column, and _Num as a position in
    /// _LanguageTable. No range check is made before indexing.
    /// </summary>
    public string GetLanguage(UILabel _Label, int _Num)
    {
        int nLanguage = SingleTon<PrefsMgr>.Instance.GetLanguage();        

        return _LanguageTable[_Num]._Language[nLanguage];
    }
    /// <summary>
    /// Returns string.Empty when _Num is at or past the row count. Otherwise it returns row _Num's
    /// text in the PrefsMgr language. Most name getters in this class go through this overload.
    /// </summary>
    public string GetLanguage(int _Num)
    {
        if( _LanguageTable.Count <= _Num )
        {
            return string.Empty;
        }

        int nLanguage = SingleTon<PrefsMgr>.Instance.GetLanguage();

        return _LanguageTable[_Num]._Language[nLanguage];
    }
    /// <summary>
    /// Translates a source string by its slot-0 text. A string with no entry comes back unchanged,
    /// so untranslated labels still show their source text.
    /// </summary>
    public string GetLanguage(string szstr)
    {
        int nLanguage = SingleTon<PrefsMgr>.Instance.GetLanguage();
        if (false == m_kLanguage.ContainsKey(szstr) )
        {
            return szstr;
        }

        return m_kLanguage[szstr]._Language[nLanguage];
    }


    //-----------------------------------------------------------------------
    void LoadShop(bool _Crypt, string szfile = null)
    {
        // Rebuilds _ShopTable from the given text or the Tables/Shop asset. Each row is placed in
        // the bucket named by its _OrderType, so a bucket's positions follow file order among rows
        // of that type.
        for (int i = 0; i < _ShopTable.Length; i++)
        {
            _ShopTable[i].Clear();
        }

        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("Shop")).ToString();
        }
        StringReader reader = new StringReader(szValue);

        int nI = 0;
        int nCountIdx = 0;
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
                break;

            if (_Crypt)
                line = CryptUtil.AESDecryptString(line, _Key);

            // 콤마 단위로 분리
            var stArray = line.Split(',');
            if (nCountIdx != 0)
            {
                nI = 0;
                Shop _Shop = new Shop();
                // Ten columns are read in a fixed order. Sku, package name and bonus count stay
                // raw strings, and the other columns go through CWLib.ConvertInt.
                _Shop._IDX = CWLib.ConvertInt(stArray[nI++]);
                _Shop._OrderType = CWLib.ConvertInt(stArray[nI++]);
                _Shop._OrderNum = CWLib.ConvertInt(stArray[nI++]);
                _Shop._CostType = CWLib.ConvertInt(stArray[nI++]);
                _Shop._CostValue = CWLib.ConvertInt(stArray[nI++]);
                _Shop._Pakage = CWLib.ConvertInt(stArray[nI++]);
                _Shop._Sku = stArray[nI++];
                _Shop._PackageName = stArray[nI++];
                _Shop._BonusCount = stArray[nI++];
                _Shop._CostValue2 = CWLib.ConvertInt(stArray[nI++]);

                // _OrderType is the bucket index, so values must be 0..31. Any other value throws
                // IndexOutOfRangeException and stops the load.
                _ShopTable[_Shop._OrderType].Add(_Shop);
            }
            nCountIdx++;
        }
        reader.Close();
    }
    /// <summary>
    /// Counts the rows in one order-type bucket. Callers loop from 0 to this count and pass that
    /// position as _Num to the other GetShop* methods.
    /// </summary>
    public int GetShopCnt(int _OrderType)
    {
        return _ShopTable[_OrderType].Count;
    }
    public int GetShopNum(int _OrderType, int _Num)
    {
        return _ShopTable[_OrderType][_Num]._OrderNum;
    }
    public int GetShopPakage(int _OrderType, int _Num)
    {
        return _ShopTable[_OrderType][_Num]._Pakage;
    }
    /// <summary>
    /// Remaps negative cost types other than -2 using platform and language: with system type 1 the
    /// result is -3; otherwise -1 becomes -3 when the language index is 0, and -3 becomes -1 when
    /// it is not. For example, a row with -1 read by a language-0 player returns -3. Zero, positive
    /// values and -2 are returned unchanged.
    /// </summary>
    public int GetShopCostType(int _OrderType, int _Num) 
    {
        if (_ShopTable[_OrderType][_Num]._CostType != -2 && _ShopTable[_OrderType][_Num]._CostType < 0)
        {
            if (SingleTon<ConfigMgr>.Instance.GetSystemType() == 1)
            {
                return -3;
            }
            else if (SingleTon<PrefsMgr>.Instance.GetLanguage() == 0 && _ShopTable[_OrderType][_Num]._CostType == -1)
            {
                return -3;
            }
            else if (SingleTon<PrefsMgr>.Instance.GetLanguage() != 0 && _ShopTable[_OrderType][_Num]._CostType == -3)
            {
                return -1;
            }
        }

        return _ShopTable[_OrderType][_Num]._CostType;
    }
    /// <summary>
    /// Chooses the price column to match the remapped cost type from GetShopCostType: -3 reads
    /// _CostValue2, and -1 or any other value reads _CostValue. With the default _CostType of 0,
    /// the first price is returned.
    /// </summary>
    public int GetShopCostValue(int _OrderType, int _Num, int _CostType = 0)
    {
        if(_CostType == -1)
        {
            return _ShopTable[_OrderType][_Num]._CostValue;
        }
        else if (_CostType == -3)
        {
            return _ShopTable[_OrderType][_Num]._CostValue2;
        }

        return _ShopTable[_OrderType][_Num]._CostValue;
    }
    public string GetShopSku(int _OrderType, int _Num)
    {
        return _ShopTable[_OrderType][_Num]._Sku;
    }
    public string GetShopPackageName(int _OrderType, int _Num)
    {
        return _ShopTable[_OrderType][_Num]._PackageName;
    }  
    public string GetBonusCount(int _OrderType, int _Num)
    {
        return _ShopTable[_OrderType][_Num]._BonusCount;
    }


    //-----------------------------------------------------------------------
    void LoadCommander(bool _Crypt, string szfile = null)
    {
        // Rebuilds _CommanderTable from the given text or the Tables/Commander asset. Each data
        // row needs at least nine columns: five scalar values followed by four skill ids.
        _CommanderTable.Clear();

        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("Commander")).ToString();
        }
        StringReader reader = new StringReader(szValue);

        int nI = 0;
        int nCountIdx = 0;
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
                break;

            if (_Crypt)
                line = CryptUtil.AESDecryptString(line, _Key);

            // 콤마 단위로 분리
            var stArray = line.Split(',');
            if (nCountIdx != 0)
            {
                nI = 0;
                Commander _Commander = new Commander();
                _Commander._IDX = CWLib.ConvertInt(stArray[nI++]);
                _Commander._Name = CWLib.ConvertInt(stArray[nI++]);
                _Commander._Fever = CWLib.ConvertInt(stArray[nI++]);
                _Commander._Gold = CWLib.ConvertInt(stArray[nI++]);
                _Commander._Rebirth = CWLib.ConvertInt(stArray[nI++]);
                // Skill ids take the next _Skill.Length (four) columns right after Rebirth, so a
                // shorter row throws IndexOutOfRangeException.
                for (int i = 0; i < _Commander._Skill.Length; i++)
                {
                    _Commander._Skill[i] = CWLib.ConvertInt(stArray[nI++]);
                }

                _CommanderTable.Add(_Commander);                
            }
            nCountIdx++;
        }
        reader.Close();
    }
    public int GetCommanderCnt()
    {
        return _CommanderTable.Count;
    }
    public string GetCommanderName(int _Num)
    {        
        // The stored _Name is a row position in the language table, so the returned text follows
        // the current PrefsMgr language.
        return GetLanguage(_CommanderTable[_Num]._Name);
    }
    public int GetCommanderFerver(int _Num)
    {
        return _CommanderTable[_Num]._Fever;
    }
    public int GetCommanderGold(int _Num)
    {
        return _CommanderTable[_Num]._Gold;
    }
    public int GetCommanderRebirth(int _Num)
    {
        return _CommanderTable[_Num]._Rebirth;
    }


    //-----------------------------------------------------------------------
    void LoadProduct(bool _Crypt, string szfile = null)
    {
        // Rebuilds _ProductTable from the given text or the Tables/Product asset. Each row has
        // three integer columns: id, type and value.
        _ProductTable.Clear();

        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("Product")).ToString();
        }
        StringReader reader = new StringReader(szValue);

        int nI = 0;
        int nCountIdx = 0;
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
                break;

            if (_Crypt)
                line = CryptUtil.AESDecryptString(line, _Key);

            // 콤마 단위로 분리
            var stArray = line.Split(',');
            if (nCountIdx != 0)
            {
                nI = 0;
                Product _Product = new Product();
                _Product._IDX = CWLib.ConvertInt(stArray[nI++]);
                _Product._Type = CWLib.ConvertInt(stArray[nI++]);
                _Product._Value = CWLib.ConvertInt(stArray[nI++]);

                _ProductTable.Add(_Product);
            }
            nCountIdx++;
        }
        reader.Close();
    }
    public int GetProductType(int _Num)
    {
        return _ProductTable[_Num]._Type;
    }
    public int GetProductValue(int _Num)
    {
        return _ProductTable[_Num]._Value;
    }


    //-----------------------------------------------------------------------
    void LoadChar(bool _Crypt, string szfile = null)
    {
        // Rebuilds _CharTable from the given text or the Tables/Char asset. Three integer columns
        // come first, then six float stat columns, four integer rate columns and five skill ids,
        // eighteen columns in all.
        _CharTable.Clear();

        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("Char")).ToString();
        }
        StringReader reader = new StringReader(szValue);

        int nI = 0;
        int nCountIdx = 0;
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
                break;

            if (_Crypt)
                line = CryptUtil.AESDecryptString(line, _Key);

            // 콤마 단위로 분리
            var stArray = line.Split(',');
            if (nCountIdx != 0)
            {
                nI = 0;
                Char _Char = new Char();
                _Char._IDX = CWLib.ConvertInt(stArray[nI++]);
                _Char._NPC = CWLib.ConvertInt(stArray[nI++]);
                _Char._Name = CWLib.ConvertInt(stArray[nI++]);
                // The stat columns go through float.Parse, which uses the current culture and
                // throws FormatException on text it cannot parse. The integer columns go through
                // CWLib.ConvertInt instead.
                _Char._HP = float.Parse(stArray[nI++]);
                _Char._HPup = float.Parse(stArray[nI++]);
                _Char._Damage = float.Parse(stArray[nI++]);
                _Char._Damageup = float.Parse(stArray[nI++]);
                _Char._Def = float.Parse(stArray[nI++]);
                _Char._Defup = float.Parse(stArray[nI++]);
                _Char._CriticalRate = CWLib.ConvertInt(stArray[nI++]);
                _Char._CriticalDamage = CWLib.ConvertInt(stArray[nI++]);
                _Char._HitRate = CWLib.ConvertInt(stArray[nI++]);
                _Char._EvasionRate = CWLib.ConvertInt(stArray[nI++]);
                // The five skill ids take the last columns in order.
                for (int i = 0; i < _Char._Skill.Length; i++)
                {
                    _Char._Skill[i] = CWLib.ConvertInt(stArray[nI++]);
                }

                _CharTable.Add(_Char);
            }
            nCountIdx++;
        }
        reader.Close();
    }
    public int GetCharCnt()
    {
        return _CharTable.Count;
    }
    public int GetCharNPC(int _Num)
    {
        return _CharTable[_Num]._NPC;
    }
    /// <summary>
    /// Resolves the character's name id to text with the label overload of GetLanguage, which skips
    /// the row-count check done by GetLanguage(int).
    /// </summary>
    public string GetCharName(UILabel _Label, int _Num)
    {
        return GetLanguage(_Label, _CharTable[_Num]._Name);
    }
    public string GetCharName(int _Num)
    {
        return GetLanguage(_CharTable[_Num]._Name);
    }
    public float GetCharHP(int _Num)
    {
        return _CharTable[_Num]._HP;
    }
    public float GetCharHPup(int _Num)
    {
        return _CharTable[_Num]._HPup;
    }
    public float GetCharDamage(int _Num)
    {
        return _CharTable[_Num]._Damage;
    }
    public float GetCharDamageup(int _Num)
    {
        return _CharTable[_Num]._Damageup;
    }
    public float GetCharDef(int _Num)
    {
        return _CharTable[_Num]._Def;
    }
    public float GetCharDefup(int _Num)
    {
        return _CharTable[_Num]._Defup;
    }  
    public int GetCharCriticalRate(int _Num)
    {
        return _CharTable[_Num]._CriticalRate;  
    }
    public int GetCharCriticalDamage(int _Num)
    {
        return _CharTable[_Num]._CriticalDamage;
    }
    /// <summary>
    /// The table stores hit rate as a whole percentage. For example, 85 becomes 0.85f.
    /// </summary>
    public float GetCharHitRate(int _Num)
    {
        return _CharTable[_Num]._HitRate / 100.0f;
    }
    /// <summary>
    /// Evasion rate is converted from a whole percentage in the same way, so 20 is returned as
    /// 0.2f.
    /// </summary>
    public float GetCharEvasionRate(int _Num)
    {
        return _CharTable[_Num]._EvasionRate / 100.0f;
    }

    //-----------------------------------------------------------------------
    void LoadMob(bool _Crypt, string szfile = null)
    {
        // Rebuilds _MobTable from the given text or the Tables/Mob asset. Each row holds three
        // ids, six float stats, six integer flags and ratings, a production string and two reward
        // columns, eighteen columns in all.
        _MobTable.Clear();

        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("Mob")).ToString();
        }
        StringReader reader = new StringReader(szValue);

        int nI = 0;
        int nCountIdx = 0;
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
                break;

            if (_Crypt)
                line = CryptUtil.AESDecryptString(line, _Key);

            // 콤마 단위로 분리
            var stArray = line.Split(',');
            if (nCountIdx != 0)
            {
                nI = 0;
                Mob _Mob = new Mob();
                _Mob._IDX = CWLib.ConvertInt(stArray[nI++]);
                _Mob._NPC = CWLib.ConvertInt(stArray[nI++]);
                _Mob._Name = CWLib.ConvertInt(stArray[nI++]);
                _Mob._HP = float.Parse(stArray[nI++]);
                _Mob._HPup = float.Parse(stArray[nI++]);
                _Mob._Damage = float.Parse(stArray[nI++]);
                _Mob._Damageup = float.Parse(stArray[nI++]);
                _Mob._Def = float.Parse(stArray[nI++]);
                _Mob._Defup = float.Parse(stArray[nI++]);
                _Mob._HitRate = CWLib.ConvertInt(stArray[nI++]);
                _Mob._EvasionRate = CWLib.ConvertInt(stArray[nI++]);
                _Mob._Weapon = CWLib.ConvertInt(stArray[nI++]);
                _Mob._Boss = CWLib.ConvertInt(stArray[nI++]);                
                _Mob._Bomb = CWLib.ConvertInt(stArray[nI++]);
                _Mob._Zombi = CWLib.ConvertInt(stArray[nI++]);

                // A production value of one character or fewer is stored as string.Empty, so a
                // cell holding a single placeholder character reads as no production.
                _Mob.Production = stArray[nI++];
                if(_Mob.Production.Length <= 1)
                {
                    _Mob.Production = string.Empty;
                }

                _Mob.GetItemType = CWLib.ConvertInt(stArray[nI++]);
                _Mob.GetItemCount = CWLib.ConvertInt(stArray[nI++]);

                _MobTable.Add(_Mob);
            }
            nCountIdx++;
        }
        reader.Close();
    }
    public int GetMobCnt()
    {
        return _MobTable.Count;
    }
    /// <summary>
    /// Logs the index when it is -1 or past the end, then still indexes _MobTable, which throws
    /// ArgumentOutOfRangeException for those values.
    /// </summary>
    public int GetMobNPC(int  _Num)
    {
        if(_Num == -1)
        {
            Debug.LogError(_Num.ToString());
        }
        if(_Num >= _MobTable.Count)
        {
            Debug.LogError(_Num.ToString());
        }
        return _MobTable[_Num]._NPC;
    }
    public string GetMobName(UILabel _Label, int _Num)
    {
        return GetLanguage(_Label, _MobTable[_Num]._Name);
    }
    /// <summary>
    /// Health grows linearly with level: base HP plus HPup times nLevel. With HP 100, HPup 10 and
    /// level 3 the result is 130. Level 0 gives the base value.
    /// </summary>
    public float GetMobHP(int _Num , int nLevel)
    {
        return _MobTable[_Num]._HP + (_MobTable[_Num]._HPup * nLevel);
    }
    public float GetMobDamage(int _Num)
    {
        return _MobTable[_Num]._Damage;
    }

    public int GetMobZombi(int _Num)
    {
        return _MobTable[_Num]._Zombi;
    }
    public float GetMobDamageup(int _Num)
    {
        return _MobTable[_Num]._Damageup;
    }
    public float GetMobDef(int _Num)
    {
        return _MobTable[_Num]._Def;
    }
    public float GetMobDefup(int _Num)
    {
        return _MobTable[_Num]._Defup;
    }
    /// <summary>
    /// The mob hit rate is stored as a whole percentage, so 90 is returned as 0.9f.
    /// </summary>
    public float GetMobHitRate(int _Num)
    {
        return _MobTable[_Num]._HitRate / 100.0f;
    }
    public float GetMobEvasionRate(int _Num)
    {
        return _MobTable[_Num]._EvasionRate / 100.0f;
    }
    public int GetMobWeapon(int _Num)
    {
        return _MobTable[_Num]._Weapon;
    }
    /// <summary>
    /// Only a stored value of exactly 1 counts as a boss. Other non-zero values return false.
    /// </summary>
    public bool GetMobBos(int _Num)
    {
        return (_MobTable[_Num]._Boss == 1);
    }
    /// <summary>
    /// Only a stored value of exactly 1 counts as true.
    /// </summary>
    public bool GetMobBomb(int _Num)
    {
        return (_MobTable[_Num]._Bomb == 1);
    }
	public string GetMobProduction(int _Num)
	{
		return _MobTable[_Num].Production;
	}

    public int GetMobItemType(int _Num)
    {
        return _MobTable[_Num].GetItemType;
    }
    public int GetMobItemCount(int _Num)
    {
        return _MobTable[_Num].GetItemCount;
    }
    //-----------------------------------------------------------------------
    void LoadWave(bool _Crypt, string szfile = null)
    {
        // Rebuilds the 50 stage buckets from the given text or the Tables/Wave asset. Each row
        // holds id, stage, prefab, ten mob ids and an event NPC string, fourteen columns in all.
        for (int i = 0; i < _WaveTable.Length; i++)
        {
            _WaveTable[i].Clear();
        }

        string szValue = szfile;

        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("Wave")).ToString();
        }
        StringReader reader = new StringReader(szValue);

        int nI = 0;
        int nCountIdx = 0;
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
                break;

            if (_Crypt)
                line = CryptUtil.AESDecryptString(line, _Key);

            // 콤마 단위로 분리
            var stArray = line.Split(',');
            if (nCountIdx != 0)
            {
                nI = 0;
                Wave _Wave = new Wave();
                _Wave._IDX = CWLib.ConvertInt(stArray[nI++]);
                _Wave._Stage = CWLib.ConvertInt(stArray[nI++]);
                _Wave._StagePreb = CWLib.ConvertInt(stArray[nI++]);
                // The ten mob columns follow the prefab column directly, so they are columns 3 to
                // 12 of the row.
                for (int i = 0; i < _Wave._Mob.Length; i++)
                {
                    _Wave._Mob[i] = CWLib.ConvertInt(stArray[nI++]);
                }
                // A stage of 50 or more is logged and that row is dropped instead of being stored.
                // Negative stages are not caught here and throw on the Add.
                if (_Wave._Stage >= _WaveTable.Length)
                {
                    Debug.LogError("_WaveTable :  _Wave._Stage " + _Wave._Stage + " Error" );
                }
                else
                {
                    _WaveTable[_Wave._Stage].Add(_Wave);
                }

                // The event NPC column is read after the row is added. Because the list stores a
                // reference to the same object, the stored wave still receives the value.
                _Wave.m_szEventNPC = stArray[nI++];             //그랑부르뚜
            }
            nCountIdx++;
        }
        reader.Close();
    }

    /// <summary>
    /// Rebuilds the dungeon wave buckets from the given text or the Tables/DungeonWave asset. These
    /// rows have no prefab or event NPC column: id, stage and then ten mob ids.
    /// </summary>
    void LoadWave_Dungeon(bool _Crypt, string szfile = null)
    {
        for (int i = 0; i < _WaveTable_Dungeon.Length; i++)
        {
            _WaveTable_Dungeon[i].Clear();
        }

        string szValue = szfile;

        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("DungeonWave")).ToString();
        }
        StringReader reader = new StringReader(szValue);

        int nI = 0;
        int nCountIdx = 0;
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
                break;

            if (_Crypt)
                line = CryptUtil.AESDecryptString(line, _Key);

            // 콤마 단위로 분리
            var stArray = line.Split(',');
            if (nCountIdx != 0)
            {
                nI = 0;
                Wave _Wave = new Wave();
                _Wave._IDX = CWLib.ConvertInt(stArray[nI++]);
                _Wave._Stage = CWLib.ConvertInt(stArray[nI++]);
                for (int i = 0; i < _Wave._Mob.Length; i++)
                {
                    _Wave._Mob[i] = CWLib.ConvertInt(stArray[nI++]);
                }

                // The stage is used directly as the bucket index, with no range check, so the
                // file's stage values must lie in 0..49.
                _WaveTable_Dungeon[_Wave._Stage].Add(_Wave);
            }
            nCountIdx++;
        }
        reader.Close();
    }

    public int GetStageCnt()
    {
        return _WaveTable.Length;
    }    
    /// <summary>
    /// Wraps the stage into 0..49 with %, and a negative remainder is forced to 0. For example,
    /// stage 53 reads bucket 3, and stage -7 gives -7 % 50 = -7, so it reads bucket 0. The prefab
    /// comes from the first wave of that stage, so the bucket must not be empty.
    /// </summary>
    public int GetStagePrefab(int nStage)
    {
        nStage %= GetStageCnt();
        if(nStage < 0 )
        {
            nStage = 0;
        }

        return _WaveTable[nStage][0]._StagePreb;
    }

    /// <summary>
    /// Uses the player's current stage from PlayerMgr, wrapped with % 50, so stage 120 reads bucket
    /// 20. A negative stage is not clamped here.
    /// </summary>
    public int GetWaveCnt()
    {
        int nStage = SingleTon<PlayerMgr>.Instance.GetStage();
        nStage %= this.GetStageCnt();

        return _WaveTable[nStage].Count;
    }
    /// <summary>
    /// Returns string.Empty for a negative player stage. Otherwise it wraps the stage into 0..49
    /// and returns the event NPC text of wave _Num in that bucket.
    /// </summary>
    public string GetEventNPC(int _Num)
    {
        int nStage = SingleTon<PlayerMgr>.Instance.GetStage();
        if(nStage < 0)
        {
            return string.Empty;
        }

        nStage %= this.GetStageCnt();

        return _WaveTable[nStage][_Num].m_szEventNPC;
    }
    /// <summary>
    /// Reads the wave list of the player's current stage, wrapped with % 50. _Num selects the wave
    /// and _Mob the mob slot. A slot of 10 or more returns -1 rather than reading outside the ten
    /// stored ids.
    /// </summary>
    public int GetWaveMob(int _Num, int _Mob)
    {
        int nStage = SingleTon<PlayerMgr>.Instance.GetStage();
        nStage %= GetStageCnt();

        if (_Mob >= _WaveTable[nStage][_Num]._Mob.Length)
            return -1;

        return _WaveTable[nStage][_Num]._Mob[_Mob];
    }
    public int GetStageCnt_Dungeon()
    {
        return _WaveTable_Dungeon.Length;
    }
    /// <summary>
    /// The caller supplies the stage, which is wrapped with % 50 like the normal stages, so 57
    /// reads dungeon bucket 7.
    /// </summary>
    public int GetWaveCnt_Dungeon(int nStage)
    {
        nStage %= GetStageCnt_Dungeon();
        return _WaveTable_Dungeon[nStage].Count;
    }
    /// <summary>
    /// Wraps the given stage, then returns the mob id in slot _Mob of wave _Num, or -1 when the
    /// slot is past the ten stored ids.
    /// </summary>
    public int GetWaveMob_Dungeon(int nStage,int _Num, int _Mob)
    {
        nStage %= GetStageCnt_Dungeon();
        if (_Mob >= _WaveTable_Dungeon[nStage][_Num]._Mob.Length)
            return -1;

        return _WaveTable_Dungeon[nStage][_Num]._Mob[_Mob];
    }

    //-----------------------------------------------------------------------
    void LoadWeapon(bool _Crypt, string szfile = null)
    {
        // Rebuilds _WeaponTable from the given text or the Tables/Weapon asset. Each row holds
        // nine scalar columns, three distance and damage pairs, and a float damage range, sixteen
        // columns in all.
        _WeaponTable.Clear();

        string szValue = szfile;

        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("Weapon")).ToString();
        }
        StringReader reader = new StringReader(szValue);

        int nI = 0;
        int nCountIdx = 0;
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
                break;

            if (_Crypt)
                line = CryptUtil.AESDecryptString(line, _Key);

            // 콤마 단위로 분리
            var stArray = line.Split(',');
            if (nCountIdx != 0)
            {
                nI = 0;
                Weapon _Weapon = new Weapon();
                _Weapon._IDX = CWLib.ConvertInt(stArray[nI++]);
                _Weapon._Name = CWLib.ConvertInt(stArray[nI++]);
                _Weapon._Grade = CWLib.ConvertInt(stArray[nI++]);
                // The weapon type is kept as raw text, and GetWeaponType returns it unchanged.
                _Weapon._Type = stArray[nI++];
                _Weapon._Upgrade = CWLib.ConvertInt(stArray[nI++]);
                _Weapon._Upgradeup = CWLib.ConvertInt(stArray[nI++]);
                _Weapon._Damage = CWLib.ConvertInt(stArray[nI++]);
                _Weapon._Damageup = CWLib.ConvertInt(stArray[nI++]);
                _Weapon._Bullet = CWLib.ConvertInt(stArray[nI++]);
                // Each pass reads a distance and then its damage, so the columns alternate
                // distance, damage, distance, damage, distance, damage.
                for (int i = 0; i < _Weapon._Distance.Length; i++)
                {
                    _Weapon._Distance[i] = CWLib.ConvertInt(stArray[nI++]);
                    _Weapon._DistanceDamage[i] = CWLib.ConvertInt(stArray[nI++]);
                }
                // The damage range goes through float.Parse, which uses the current culture and
                // throws FormatException on text it cannot parse.
                _Weapon._DamageRange = float.Parse(stArray[nI++]);
                _WeaponTable.Add(_Weapon);
            }
            nCountIdx++;
        }
        reader.Close();
    }
    public int GetWeaponCnt()
    {
        return _WeaponTable.Count;
    }
    /// <summary>
    /// Positions outside the table give string.Empty instead of throwing. The numeric weapon
    /// getters below return 0 in the same cases.
    /// </summary>
    public string GetWeaponName(int _Num)
    {
        if (_Num < 0)
            return string.Empty;

        if (_Num >= _WeaponTable.Count)
            return string.Empty;

        return GetLanguage(_WeaponTable[_Num]._Name);
    }
    public int GetWeaponGrade(int _Num)
    {
        if (_Num < 0)
            return 0;

        if (_Num >= _WeaponTable.Count)
            return 0;

        return _WeaponTable[_Num]._Grade;
    }
    public string GetWeaponType(int _Num)
    {
        if (_Num < 0)
            return string.Empty;

        if (_Num >= _WeaponTable.Count)
            return string.Empty;

        return _WeaponTable[_Num]._Type;
    }
    public int GetWeaponUpgrade(int _Num)
    {
        if (_Num < 0)
            return 0;

        if (_Num >= _WeaponTable.Count)
            return 0;

        return _WeaponTable[_Num]._Upgrade;
    }
    public int GetWeaponUpgradeup(int _Num)
    {
        if (_Num < 0)
            return 0;

        if (_Num >= _WeaponTable.Count)
            return 0;

        return _WeaponTable[_Num]._Upgradeup;
    }
    public int GetWeaponDamage(int _Num)
    {
        if (_Num < 0)
            return 0;

        if (_Num >= _WeaponTable.Count)
            return 0;

        return _WeaponTable[_Num]._Damage;
    }
    public int GetWeaponDamageup(int _Num)
    {
        if (_Num < 0)
            return 0;

        if (_Num >= _WeaponTable.Count)
            return 0;

        return _WeaponTable[_Num]._Damageup;
    }
    public int GetWeaponBullet(int _Num)
    {
        if (_Num < 0)
            return 0;

        if (_Num >= _WeaponTable.Count)
            return 0;

        return _WeaponTable[_Num]._Bullet;
    }

    /// <summary>
    /// Returns the damage percentage of the first threshold that is at least the given distance,
    /// divided by 100. With thresholds 10, 20 and 30 and damages 100, 80 and 50, a distance of 15
    /// gives 0.8f and a distance of 40 falls past every threshold and gives the last value, 0.5f.
    /// Thresholds are checked in stored order, so they need to ascend.
    /// </summary>
    public float GetWeaponDistanceDamage(int _Num, float _Distance)
    {
        for (int i = 0; i < _WeaponTable[_Num]._Distance.Length; i++)
        {
            if (_Distance <= _WeaponTable[_Num]._Distance[i])
                return _WeaponTable[_Num]._DistanceDamage[i] / 100.0f;
        }

        return _WeaponTable[_Num]._DistanceDamage[_WeaponTable[_Num]._Distance.Length - 1] / 100.0f;
    }
    public float GetWeaponDamageRange(int _Num)
    {
        return _WeaponTable[_Num]._DamageRange;
    }

    /// <summary>
    /// Gathers the _IDX of every weapon with the given grade and returns one of them chosen
    /// uniformly. Random.Range with int bounds excludes the upper bound, so every candidate can be
    /// picked. When no weapon has that grade the list is empty and indexing it throws.
    /// </summary>
    public int GetWeaponGradeRandom(int Grade)
    {
        List<int> _List = new List<int>();

        foreach (Weapon _weapon in _WeaponTable)
        {
            if (_weapon._Grade == Grade)
                _List.Add(_weapon._IDX);
        }

        int randomnum = UnityEngine.Random.Range(0, _List.Count);

        return _List[randomnum];
    }

    //-----------------------------------------------------------------------
    void LoadWeaponBox(bool _Crypt, string szfile = null)
    {
        // Rebuilds the four weapon box buckets from the given text or the Tables/WeaponBox asset.
        // Each row names a box, a weapon and a count.
        for (int i = 0; i < _WeaponBoxTable.Length; i++)
        {
            _WeaponBoxTable[i].Clear();
        }

        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("WeaponBox")).ToString();
        }
        StringReader reader = new StringReader(szValue);

        int nI = 0;
        int nCountIdx = 0;
        int nCount = 0;
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
                break;

            if (_Crypt)
                line = CryptUtil.AESDecryptString(line, _Key);

            // 콤마 단위로 분리
            var stArray = line.Split(',');
            if (nCountIdx != 0)
            {
                nI = 0;
                WeaponBox _WeaponBox = new WeaponBox();
                _WeaponBox._IDX = CWLib.ConvertInt(stArray[nI++]);
                _WeaponBox._Box = CWLib.ConvertInt(stArray[nI++]);
                _WeaponBox._Weapon = CWLib.ConvertInt(stArray[nI++]);
                // The fourth column is a weight. The same WeaponBox object is added that many
                // times, so a count of 3 makes the entry three times as likely to be drawn as a
                // count of 1. A count of 0 or less adds nothing.
                nCount = CWLib.ConvertInt(stArray[nI++]);
                for (int i = 0; i < nCount; i++)
                {
                    _WeaponBoxTable[_WeaponBox._Box].Add(_WeaponBox);
                }
            }
            nCountIdx++;
        }
        reader.Close();
    }
    /// <summary>
    /// Returns the share of weighted entries in box _Box whose weapon has grade _Grade, as a whole
    /// percentage rounded down. Grades come from GetWeaponGrade on the stored _Weapon value, which
    /// is treated as a position in _WeaponTable. For example, with weights 3 and 1 and only the
    /// first entry matching, 3 * 100 / 4 = 75. An empty box divides by zero and throws.
    /// </summary>
    public int GetWeaponBoxPercent(int _Box, int _Grade)
    {
        List<WeaponBox> _List = _WeaponBoxTable[_Box].FindAll(delegate (WeaponBox WeaponBox) { return (GetWeaponGrade(WeaponBox._Weapon) == _Grade); });
        return ((_List.Count * 100) / _WeaponBoxTable[_Box].Count);
    }

    /// <summary>
    /// Draws one weighted entry from the box uniformly. The repeated entries made at load make the
    /// chance of each weapon proportional to its count.
    /// </summary>
    public int GetWeaponBoxWeapon(int _Box)
    {
        return _WeaponBoxTable[_Box][UnityEngine.Random.Range(0, _WeaponBoxTable[_Box].Count)]._Weapon;
    }


    //-----------------------------------------------------------------------
    void LoadEquipBox(bool _Crypt, string szfile = null)
    {
        // Rebuilds the four combat equipment box buckets from the given text or the
        // Tables/CombatEquipBox asset, repeating each row by its count column to weight the draws.
        for (int i = 0; i < _EquipboxTable.Length; i++)
        {
            _EquipboxTable[i].Clear();
        }

        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("CombatEquipBox")).ToString();

        }
        StringReader reader = new StringReader(szValue);

        int nI = 0;
        int nCountIdx = 0;
        int nCount = 0;
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
                break;

            if (_Crypt)
                line = CryptUtil.AESDecryptString(line, _Key);

            // 콤마 단위로 분리
            var stArray = line.Split(',');
            if (nCountIdx != 0)
            {
                nI = 0;
                EquipBox _EquipBox = new EquipBox();
                _EquipBox._IDX = CWLib.ConvertInt(stArray[nI++]);
                _EquipBox._Box = CWLib.ConvertInt(stArray[nI++]);
                _EquipBox._CombatEquip = CWLib.ConvertInt(stArray[nI++]);
                nCount = CWLib.ConvertInt(stArray[nI++]);
                for (int i = 0; i < nCount; i++)
                {
                    _EquipboxTable[_EquipBox._Box].Add(_EquipBox);
                }
            }
            nCountIdx++;
        }
        reader.Close();
    }
    /// <summary>
    /// Whole-percentage share of weighted entries whose equipment has the given grade.
    /// GetEquipGrade treats the stored equipment value as a position in _equipTable. An empty box
    /// divides by zero and throws.
    /// </summary>
    public int GetEquipBoxPercent(int _Box, int _Grade)
    {
        List<EquipBox> _List = _EquipboxTable[_Box].FindAll(delegate (EquipBox EquipBox) { return (GetEquipGrade(EquipBox._CombatEquip) == _Grade); });
        return ((_List.Count * 100) / _EquipboxTable[_Box].Count);
    }

    /// <summary>
    /// Returns the equipment value of one weighted entry drawn uniformly from the box.
    /// </summary>
    public int GetequipBoxequip(int _Box)
    {
        return _EquipboxTable[_Box][UnityEngine.Random.Range(0, _EquipboxTable[_Box].Count)]._CombatEquip;
    }


    //-----------------------------------------------------------------------
    void LoadShopEquipBox(bool _Crypt, string szfile = null)
    {
        // Rebuilds the four shop equipment box buckets from the given text or the
        // Tables/ShopEquipBox asset, repeating each row by its count column to weight the draws.
        for (int i = 0; i < _ShopEquipboxTable.Length; i++)
        {
            _ShopEquipboxTable[i].Clear();
        }

        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("ShopEquipBox")).ToString();
        }
        StringReader reader = new StringReader(szValue);

        int nI = 0;
        int nCountIdx = 0;
        int nCount = 0;
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
                break;

            if (_Crypt)
                line = CryptUtil.AESDecryptString(line, _Key);

            // 콤마 단위로 분리
            var stArray = line.Split(',');
            if (nCountIdx != 0)
            {
                nI = 0;
                ShopEquipBox _ShopEquipBox = new ShopEquipBox();
                _ShopEquipBox._IDX = CWLib.ConvertInt(stArray[nI++]);
                _ShopEquipBox._Box = CWLib.ConvertInt(stArray[nI++]);
                _ShopEquipBox._ShopEquip = CWLib.ConvertInt(stArray[nI++]);
                nCount = CWLib.ConvertInt(stArray[nI++]);
                for (int i = 0; i < nCount; i++)
                {
                    _ShopEquipboxTable[_ShopEquipBox._Box].Add(_ShopEquipBox);
                }
            }
            nCountIdx++;
        }
        reader.Close();
    }
    /// <summary>
    /// Grades are looked up in the combat equipment table through GetEquipGrade, so shop box values
    /// have to be valid positions in _equipTable. The result is a whole percentage rounded down,
    /// and an empty box divides by zero and throws.
    /// </summary>
    public int GetShopEquipBoxPercent(int _Box, int _Grade)
    {
        List<ShopEquipBox> _List = _ShopEquipboxTable[_Box].FindAll(delegate (ShopEquipBox ShopEquipBox) { return (GetEquipGrade(ShopEquipBox._ShopEquip) == _Grade); });
        return ((_List.Count * 100) / _ShopEquipboxTable[_Box].Count);
    }

    /// <summary>
    /// Returns the equipment value of one weighted entry drawn uniformly from the shop box.
    /// </summary>
    public int GetShopequipBoxequip(int _Box)
    {
        return _ShopEquipboxTable[_Box][UnityEngine.Random.Range(0, _ShopEquipboxTable[_Box].Count)]._ShopEquip;
    }

    /// <summary>
    /// Rebuilds _equipTable from the given text or the Tables/Combatequip asset through CWLoadCSV,
    /// reading every column by header name. The row order follows the enumeration of
    /// CWLoadCSV.m_mkData.
    /// </summary>
    void Loadequip(bool _Crypt, string szfile = null)
    {
        _equipTable.Clear();

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("Combatequip")).ToString();
        }
        CWCSV.Load(szValue, _Key);

        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            // 컬럼을 읽음
            Equip pData = new Equip();

            // The row key from CWLoadCSV becomes _IDX, and no separate IDX column is read.
            pData._IDX = pair.Key;
            // Name goes through GetString and ConvertInt, while the other integer columns use
            // GetStringInt. Both end up as ints.
            pData.Name = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Name"));
            pData.Grade = CWCSV.GetStringInt(pair.Key, "Grade");
            pData.icon = CWCSV.GetString(pair.Key, "Icon");

            pData.MaxLevel = CWCSV.GetStringInt(pair.Key, "MaxLevel");
            pData.Upgrade = CWCSV.GetStringInt(pair.Key, "Upgrade");
            pData.Upgradeup = CWCSV.GetStringInt(pair.Key, "Upgradeup");

            pData.MinUpgradeFeeType = CWCSV.GetStringInt(pair.Key, "MinUpgradeFeeType");
            pData.MinUpgradeFeeCount = CWCSV.GetStringInt(pair.Key, "MinUpgradeFeeCount");
            pData.MinUpgradeFeeUpCount = CWCSV.GetStringInt(pair.Key, "MinUpgradeFeeUpCount");

            pData.MaxUpgradeFeeType = CWCSV.GetStringInt(pair.Key, "MaxUpgradeFeeType");
            pData.MaxUpgradeFeeCount = CWCSV.GetStringInt(pair.Key, "MaxUpgradeFeeCount");
            pData.MaxUpgradeFeeUpCount = CWCSV.GetStringInt(pair.Key, "MaxUpgradeFeeUpCount");


            pData.damage = CWCSV.GetStringInt(pair.Key, "damage");
            pData.damageUPMIN = CWCSV.GetStringInt(pair.Key, "damageUPMIN");
            pData.damageUPMAX = CWCSV.GetStringInt(pair.Key, "damageUPMAX");

            pData.defense = CWCSV.GetStringInt(pair.Key, "defense");
            pData.defenseUPMIN = CWCSV.GetStringInt(pair.Key, "defenseUPMIN");
            pData.defenseUPMAX = CWCSV.GetStringInt(pair.Key, "defenseUPMAX");

            pData.hitrate = CWCSV.GetStringFloat(pair.Key, "hitrate");
            pData.hitrateUPMIN = CWCSV.GetStringFloat(pair.Key, "hitrateUPMIN");
            pData.hitrateUPMAX = CWCSV.GetStringFloat(pair.Key, "hitrateUPMAX");

            pData.evasiontrate = CWCSV.GetStringFloat(pair.Key, "evasiontrate");
            pData.evasiontrateUPMIN = CWCSV.GetStringFloat(pair.Key, "evasiontrateUPMIN");
            pData.evasiontrateUPMAX = CWCSV.GetStringFloat(pair.Key, "evasiontrateUPMAX");

            pData.CriRate = CWCSV.GetStringFloat(pair.Key, "CriRate");
            pData.CriRateUPMIN = CWCSV.GetStringFloat(pair.Key, "CriRateUPMIN");
            pData.CriRateUPMAX = CWCSV.GetStringFloat(pair.Key, "CriRateUPMAX");

            pData.CriDamage = CWCSV.GetStringFloat(pair.Key, "CriDamage");
            pData.CriDamageUPMIN = CWCSV.GetStringFloat(pair.Key, "CriDamageUPMIN");
            pData.CriDamageUPMAX = CWCSV.GetStringFloat(pair.Key, "CriDamageUPMAX");

            pData.Bullet = CWCSV.GetStringFloat(pair.Key, "Bullet");
            pData.BulletUPMIN = CWCSV.GetStringFloat(pair.Key, "BulletUPMIN");
            pData.BulletUPMAX = CWCSV.GetStringFloat(pair.Key, "BulletUPMAX");

            pData.MaxHp = CWCSV.GetStringInt(pair.Key, "MaxHp");
            pData.MaxHpUPMIN = CWCSV.GetStringFloat(pair.Key, "MaxHpUPMIN");
            pData.MaxHpUPMAX = CWCSV.GetStringFloat(pair.Key, "MaxHpUPMAX");


            // The checks run from damage through MaxHp, and each positive stat overwrites m_Type.
            // The last positive stat in this order therefore wins: a row with defense 5 and
            // CriRate 0.1 becomes CriRate. When no stat is positive, m_Type keeps its default enum
            // value, damage.
            if (pData.damage > 0)
            {
                pData.m_Type = EQUIPVALUETYPE.damage;
            }


            if (pData.defense > 0)
            {
                pData.m_Type = EQUIPVALUETYPE.defense;
            }

            if (pData.hitrate > 0)
            {
                pData.m_Type = EQUIPVALUETYPE.hitrate;
            }

            if (pData.evasiontrate > 0)
            {
                pData.m_Type = EQUIPVALUETYPE.evasiontrate;
            }

            if (pData.CriRate > 0)
            {
                pData.m_Type = EQUIPVALUETYPE.CriRate;
            }




            if (pData.CriDamage > 0)
            {
                pData.m_Type = EQUIPVALUETYPE.CriDamage;
            }

            if (pData.Bullet > 0)
            {
                pData.m_Type = EQUIPVALUETYPE.Bullet;
            }



            if (pData.MaxHp > 0)
            {
                pData.m_Type = EQUIPVALUETYPE.MaxHp;
            }

            _equipTable.Add(pData);
        }
    }
    public string GetEquipName(int _Num)
    {
        return GetLanguage(_equipTable[_Num].Name);
    }

    /// <summary>
    /// Returns null for -1 or for a position at or past the end, so callers can probe with an
    /// unequipped marker. Other negative values are not checked.
    /// </summary>
    public Equip GetEquip(int num)
    {
        if (num == -1)
            return null;

        if (num >= _equipTable.Count)
            return null;

        return _equipTable[num];
    }

    public int GetEquipCnt()
    {
        return _equipTable.Count;
    }

    public int GetEquipGrade(int _Num)
    {
        return _equipTable[_Num].Grade;
    }

    public int GetEquipUpgrade(int _Num)
    {
        return _equipTable[_Num].Upgrade;
    }

    public int GetEquipUpgradeup(int _Num)
    {
        return _equipTable[_Num].Upgradeup;
    }

    public int GetEquipDamage(int _Num)
    {
        return _equipTable[_Num].damage;
    }

    /// <summary>
    /// Collects the _IDX of every equipment row with the given grade and returns one chosen
    /// uniformly. An empty candidate list makes the index throw.
    /// </summary>
    public int GetEquipGradeRandom(int Grade)
    {
        List<int> _List = new List<int>();

        foreach (Equip _equip in _equipTable)
        {
            if (_equip.Grade == Grade)
                _List.Add(_equip._IDX);
        }

        int randomnum = UnityEngine.Random.Range(0, _List.Count);

        return _List[randomnum];
    }

    //-----------------------------------------------------------------------
    void LoadMission(bool _Crypt, string szfile = null)
    {
        // Rebuilds _MissionTable from the given text or the Tables/Mission asset. Each row holds
        // an id and an info string id.
        _MissionTable.Clear();

        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("Mission")).ToString();
        }
        StringReader reader = new StringReader(szValue);

        int nI = 0;
        int nCountIdx = 0;
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
                break;

            if (_Crypt)
                line = CryptUtil.AESDecryptString(line, _Key);

            // 콤마 단위로 분리
            var stArray = line.Split(',');
            if (nCountIdx != 0)
            {
                nI = 0;
                Mission _Mission = new Mission();
                _Mission._IDX = CWLib.ConvertInt(stArray[nI++]);
                _Mission._Info = CWLib.ConvertInt(stArray[nI++]);

                _MissionTable.Add(_Mission);
            }
            nCountIdx++;
        }
        reader.Close();
    }
    /// <summary>
    /// Resolves the mission's info id through the label overload of GetLanguage, which does no
    /// row-count check.
    /// </summary>
    public string GetMissionInfo(UILabel _Label, int _Num)
    {
        return GetLanguage(_Label, _MissionTable[_Num]._Info);
    }

    /// <summary>
    /// Returns the number of levels in category _Num of the chosen mission kind. Any _Type that is
    /// neither daily nor weekly falls through to the achievement table, including MISSION.ACHIEVE
    /// itself.
    /// </summary>
    public int GetMissionMaxCnt(int _Type, int _Num )
    {
        switch (_Type)
        {
            case MISSION.DAILY:
                {
                    return _MissionDailyTable[_Num].Count;
                }
            case MISSION.WEEKLY:
                {
                    return _MissionWeeklyTable[_Num].Count;
                }
            case MISSION.ACHIEVE:
            default:
                {
                    return _MissionAchieveTable[_Num].Count;
                }
        }
    }
    /// <summary>
    /// Returns the bucket array length, MAX_CATEGORI (30), for every kind, not the number of
    /// populated categories. Use GetCategoryforUI to skip empty ones.
    /// </summary>
    public int GetMissionCnt(int _Type)
    {
        switch (_Type)
        {
            case MISSION.DAILY:
                {
                    return _MissionDailyTable.Length;
                }
            case MISSION.WEEKLY:
                {
                    return _MissionWeeklyTable.Length;
                }
            case MISSION.ACHIEVE:
            default:
                {
                    return _MissionAchieveTable.Length;
                }
        }
    }
    /// <summary>
    /// Clamps the level to the last entry of the category before reading its mission id. For
    /// example, with 3 levels a requested level 5 becomes 2. An empty category makes the clamp -1
    /// and the read throws.
    /// </summary>
    public int GetMission(int _Type, int _Num, int level)
    {
        switch (_Type)
        {
            case MISSION.DAILY:
                {
                    if (_MissionDailyTable[_Num].Count <= level)
                        level = _MissionDailyTable[_Num].Count - 1;

                    return _MissionDailyTable[_Num][level]._Mission;
                }
            case MISSION.WEEKLY:
                {
                    if (_MissionWeeklyTable[_Num].Count <= level)
                        level = _MissionWeeklyTable[_Num].Count - 1;

                    return _MissionWeeklyTable[_Num][level]._Mission;
                }
            case MISSION.ACHIEVE:
            default:
                {
                    if (_MissionAchieveTable[_Num].Count <= level)
                        level = _MissionAchieveTable[_Num].Count - 1;

                    return _MissionAchieveTable[_Num][level]._Mission;
                }
        }
    }
    /// <summary>
    /// Reads the reward type of level _SubNum with no clamping, unlike GetMission, so _SubNum must
    /// be a valid position.
    /// </summary>
    public int GetMissionRewardType(int _Type, int _Num, int _SubNum)
    {
        switch (_Type)
        {
            case MISSION.DAILY:
                {
                    return _MissionDailyTable[_Num][_SubNum]._RewardType;
                }
            case MISSION.WEEKLY:
                {
                    return _MissionWeeklyTable[_Num][_SubNum]._RewardType;
                }
            case MISSION.ACHIEVE:
            default:
                {
                    return _MissionAchieveTable[_Num][_SubNum]._RewardType;
                }
        }
    }
    public int GetMissionRewardValue(int _Type, int _Num, int _SubNum)
    {
        switch (_Type)
        {
            case MISSION.DAILY:
                {
                    return _MissionDailyTable[_Num][_SubNum]._RewardValue;
                }
            case MISSION.WEEKLY:
                {
                    return _MissionWeeklyTable[_Num][_SubNum]._RewardValue;
                }
            case MISSION.ACHIEVE:
            default:
                {
                    return _MissionAchieveTable[_Num][_SubNum]._RewardValue;
                }
        }
    }

    //-----------------------------------------------------------------------
    void LoadMissionDaily(bool _Crypt, string szfile = null)
    {
        // Rebuilds the daily category buckets and the UI slot map from the given text or the
        // Tables/MissionDaily asset through CWLoadCSV, reading columns by header name.
        for (int i = 0; i < _MissionDailyTable.Length; i++)
        {
            _MissionDailyTable[i].Clear();
        }
        _MissionCategoryDaily.Clear();

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("MissionDaily")).ToString();
        }
        CWCSV.Load(szValue, _Key);

        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            // 컬럼을 읽음
            MissionData pData = new MissionData();

            pData._IDX = pair.Key;
            pData._Level = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Level"));
            pData._Category = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Category"));
            pData._Mission = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Mission"));
            // Goal is read as a long, so targets larger than the int range fit.
            pData._Goal = CWLib.ConvertLong(CWCSV.GetString(pair.Key, "Goal"));
            pData._RewardType = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "RewardType"));
            pData._RewardValue = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "RewardValue"));

            // Rows are appended to their category bucket in the order CWLoadCSV yields them. That
            // order becomes the level order, so the source rows for a category must be listed from
            // the lowest level up.
            _MissionDailyTable[pData._Category].Add(pData);            
        }

        // 필터링 시작
        int nNewI = 0;
        // Compacts the populated categories into consecutive UI slots. For example, if only
        // categories 0, 3 and 7 have rows, the map becomes {0:0, 1:3, 2:7}.
        for ( int i = 0; i < _MissionDailyTable.Length; i ++ )
        {
            if( _MissionDailyTable[i].Count > 0 )
            {
                _MissionCategoryDaily.Add(nNewI, i);
                nNewI++;
            }
        }
    }

    /// <summary>
    /// Reads a row directly by category and level with no bounds checks. Any type other than daily
    /// or weekly reads the achievement table.
    /// </summary>
    public TableMgr.MissionData GetMissionData(int nType, int nCategory, int level)
    {
        if (nType == MISSION.DAILY)
            return _MissionDailyTable[nCategory][level];
        else if (nType == MISSION.WEEKLY)
            return _MissionWeeklyTable[nCategory][level];

        return _MissionAchieveTable[nCategory][level];
    }

    /// <summary>
    /// Turns a UI slot into a category index through the compacted map of the chosen kind. It
    /// returns -1 once nUInumber reaches the number of populated categories, which callers can use
    /// to stop filling UI rows.
    /// </summary>
    public int GetCategoryforUI(int nType, int nUInumber)
    {
        if (nType == MISSION.DAILY)
        {
            if (_MissionCategoryDaily.Count <= nUInumber)
                return -1;

            return _MissionCategoryDaily[nUInumber];
        }
        else if(nType == MISSION.WEEKLY)
        {
            if (_MissionCategoryWeekly.Count <= nUInumber)
                return -1;

            return _MissionCategoryWeekly[nUInumber];
        }

        if (_MissionCategoryAchieve.Count <= nUInumber)
            return -1;

        return _MissionCategoryAchieve[nUInumber];
    }
    /// <summary>
    /// Picks a random level position in a daily category. Random.Range with int bounds excludes the
    /// upper bound, so an empty category returns 0.
    /// </summary>
    public int GetMissionDaily(int _Num)
    {
        return UnityEngine.Random.Range(0, _MissionDailyTable[_Num].Count);
    }

    //-----------------------------------------------------------------------
    void LoadMissionWeekly(bool _Crypt, string szfile = null)
    {
        // Rebuilds the weekly buckets and their UI slot map by the same steps as LoadMissionDaily,
        // from the given text or the Tables/MissionWeekly asset.
        for (int i = 0; i < _MissionWeeklyTable.Length; i++)
        {
            _MissionWeeklyTable[i].Clear();
        }
        _MissionCategoryWeekly.Clear();

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("MissionWeekly")).ToString();
        }
        CWCSV.Load(szValue, _Key);

        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            // 컬럼을 읽음
            MissionData pData = new MissionData();

            pData._IDX = pair.Key;
            pData._Level = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Level"));
            pData._Category = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Category"));
            pData._Mission = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Mission"));
            pData._Goal = CWLib.ConvertLong(CWCSV.GetString(pair.Key, "Goal"));
            pData._RewardType = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "RewardType"));
            pData._RewardValue = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "RewardValue"));

            _MissionWeeklyTable[pData._Category].Add(pData);            
        }


        // Populated weekly categories get consecutive UI slots in ascending category order.
        int nNewI = 0;
        for (int i = 0; i < _MissionWeeklyTable.Length; i++)
        {
            if (_MissionWeeklyTable[i].Count > 0)
            {
                _MissionCategoryWeekly.Add(nNewI, i);
                nNewI++;
            }
        }
    }
    /// <summary>
    /// Returns a random level position in a weekly category, or 0 when the category is empty.
    /// </summary>
    public int GetMissionWeekly(int _Num)
    {
        return UnityEngine.Random.Range(0, _MissionWeeklyTable[_Num].Count);
    }

    //-----------------------------------------------------------------------
    void LoadMissionAchieve(bool _Crypt, string szfile = null)
    {
        // Rebuilds the achievement buckets and their UI slot map from the given text or the
        // Tables/MissionAchieve asset. Unlike the daily and weekly loaders, it also keeps the
        // GoogleAchive column.
        for (int i = 0; i < _MissionAchieveTable.Length; i++)
        {
            _MissionAchieveTable[i].Clear();
        }
        _MissionCategoryAchieve.Clear();

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("MissionAchieve")).ToString();
        }
        CWCSV.Load(szValue, _Key);

        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            // 컬럼을 읽음
            MissionData pData = new MissionData();

            pData._IDX = pair.Key;
            pData._Level = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Level"));
            pData._Category = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Category"));
            pData._Mission = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Mission"));
            pData._Goal = CWLib.ConvertLong(CWCSV.GetString(pair.Key, "Goal"));
            pData._RewardType = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "RewardType"));
            pData._RewardValue = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "RewardValue"));
            // Achievement identifier text is stored per row, and GetMissionAchieveGlString reads
            // it from the first level of a category.
            pData.m_szAchive = CWCSV.GetString(pair.Key, "GoogleAchive");

            _MissionAchieveTable[pData._Category].Add(pData);            
        }

        int nNewI = 0;
        for (int i = 0; i < _MissionAchieveTable.Length; i++)
        {
            if (_MissionAchieveTable[i].Count > 0)
            {
                _MissionCategoryAchieve.Add(nNewI, i);
                nNewI++;
            }
        }
    }
    /// <summary>
    /// Returns the identifier stored on level 0 of an achievement category. It returns null for a
    /// negative category, one past the 30 buckets, or an empty category, so callers must handle
    /// null.
    /// </summary>
    public string GetMissionAchieveGlString(int _Num)
    {
        if (_Num < 0)
            return null;
        if (_Num >= _MissionAchieveTable.Length)
            return null;

        if (_MissionAchieveTable[_Num].Count == 0)
            return null;


        return _MissionAchieveTable[_Num][0].m_szAchive;
    }
    /// <summary>
    /// Returns the index of the highest level, which is the count minus one. An empty category
    /// gives -1.
    /// </summary>
    public int GetMissionAchieveMaxLv(int _Num)
    {
        return _MissionAchieveTable[_Num].Count - 1;
    }

    /// <summary>
    /// Rebuilds _MissionAchieveOrderTable from the given text or the Tables/MissionAchieveOrder
    /// asset, with id, category and mission columns. LoadTable loads it after the achievement
    /// buckets.
    /// </summary>
    void LoadMissionAchieveOrder(bool _Crypt, string szfile = null)
    {
        _MissionAchieveOrderTable.Clear();

        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("MissionAchieveOrder")).ToString();
        }
        StringReader reader = new StringReader(szValue);

        int nI = 0;
        int nCountIdx = 0;
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
                break;

            if (_Crypt)
                line = CryptUtil.AESDecryptString(line, _Key);

            // 콤마 단위로 분리
            var stArray = line.Split(',');
            if (nCountIdx != 0)
            {
                nI = 0;
                MissionAchieveOrder _MissionAchieveOrder = new MissionAchieveOrder();
                _MissionAchieveOrder._IDX = CWLib.ConvertInt(stArray[nI++]);
                _MissionAchieveOrder._Category = CWLib.ConvertInt(stArray[nI++]);
                _MissionAchieveOrder._Mission = CWLib.ConvertInt(stArray[nI++]);

                _MissionAchieveOrderTable.Add(_MissionAchieveOrder);
            }
            nCountIdx++;
        }
        reader.Close();
    }
    /// <summary>
    /// Maps a display position to an achievement category through the order table. No range check
    /// is made.
    /// </summary>
    public int GetMissionAchieve(int _Num)
    {
        return _MissionAchieveOrderTable[_Num]._Category;
    }


    //-----------------------------------------------------------------------
    void LoadDungeon(bool _Crypt, string szfile = null)
    {
        // Rebuilds DungeonTable from the given text or the Tables/Dungeon asset through CWLoadCSV,
        // reading columns by header name.
        DungeonTable.Clear();

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;

        if (szValue == null)
            szValue = Resources.Load("Tables/" + string.Format("Dungeon")).ToString();

        CWCSV.Load(szValue, _Key);
        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            // 컬럼을 읽음
            Dungeon pData = new Dungeon();

            // The CSV row key becomes IDX. namenumber comes from the column named Name, and
            // Moblevel from MobLevel.
            pData.IDX = pair.Key;
            pData.namenumber = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Name"));
            pData.Active1 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Active1"));
            pData.Active2 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Active2"));
            pData.Active3 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Active3"));
            pData.Group = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Group"));
            pData.DungeonImg = CWCSV.GetString(pair.Key, "DungeonImg");
            pData.ChaLevel = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "ChaLevel"));
            pData.Moblevel = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "MobLevel"));
            pData.Level = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Level"));
            pData.NeedEnergy = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "NeedEnergy"));
            pData.Stage = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Stage"));
            pData.RewardType1 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "RewardType1"));
            pData.RewardCount1 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "RewardCount1"));
            pData.RewardType2 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "RewardType2"));
            pData.RewardCount2 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "RewardCount2"));
            // 테이블에 저장

            DungeonTable.Add(pData);
        }
    }

    /// <summary>
    /// Returns the first dungeon whose Group and Level both match, scanning in load order, or null
    /// when none matches.
    /// </summary>
    public Dungeon GetDungeon( int nGroup, int Level)
    {
        foreach (Dungeon pData in DungeonTable)
        {
            if (nGroup == pData.Group && Level == pData.Level)
            {
                return pData;
            }
        }

        return null;
    }

	public int GetDungeonCnt()
	{
		return DungeonTable.Count;
	}

    /// <summary>
    /// A Group of -1 marks the dungeon returned here. Only the first such row is found, and null is
    /// returned when none exists.
    /// </summary>
    public Dungeon GetTutoDungeon()
    {
        foreach (Dungeon pData in DungeonTable)
        {
            if (-1 == pData.Group )
            {
                return pData;
            }
        }

        return null;
    }

    //-----------------------------------------------------------------------
    void LoadSkill(bool _Crypt, string szfile = null)
    {
        // Rebuilds _SkillTable from the given text or the Tables/Skill asset through CWLoadCSV.
        // Every field is read by its header name, and numeric columns go through CWLib.ConvertInt
        // or ConvertFloat.
        _SkillTable.Clear();

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("Skill")).ToString();
        }
        CWCSV.Load(szValue, _Key);

        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            // 컬럼을 읽음
            Skill pData = new Skill();

            // The CSV key is stored as _IDX, but lookups use the list position, so the two match
            // only for 0-based keys in order.
            pData._IDX = pair.Key;
            pData._Type = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Type"));
            pData._Name = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Name"));
            pData._Info = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Info"));
            pData._Upgrade = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "Upgrade"));
            pData._CoolTime = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "CoolTime"));
            pData._Cost = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Cost"));
            pData._CostUp = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "CostUp"));
            pData.icon = CWCSV.GetString(pair.Key, "icon");
            pData.Production = CWCSV.GetString(pair.Key, "Production");
            pData.BattleIng = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "BattleIng"));
            pData.change_weapon = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "change_weapon"));
            pData.shooter_prefrb = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "shooter_prefrb"));
            pData.shooter_body = CWCSV.GetString(pair.Key, "shooter_body");
            pData.animation = CWCSV.GetString(pair.Key, "animation");
            pData.dummy = CWCSV.GetString(pair.Key, "dummy");
            pData.sound = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "sound"));
            pData.shoot_effect = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "shoot_effect"));
            pData.target_effect = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "target_effect"));
            pData.camera_effect = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "camera_effect"));
            pData.range = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "range"));
            pData.attacktype = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "attacktype"));
            pData.ar_damage = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "ar_damage"));
            pData.sr_damage = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "sr_damage"));
            pData.mg_damage = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "mg_damage"));
            pData.sg_damage = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "sg_damage"));
            pData.damage = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "damage"));
            pData.attackspeed = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "attackspeed"));
            pData.defense = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "defense"));
            pData.hitrate = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "hitrate"));
            pData.crirate = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "crirate"));
            pData.cridamage = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "cridamage"));
            pData.avoidrate = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "avoidrate"));
            pData.maxhp = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "maxhp"));
            pData.hp = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "hp"));
            pData.lifetime = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "lifetime"));
            pData.waittime = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "waittime"));
            pData.addgold = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "addgold"));
            pData.shoottype = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "shoottype"));
            pData.applaytime = CWLib.ConvertFloat(CWCSV.GetString(pair.Key, "applaytime"));
            pData.shooter_speed = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "shooter_speed"));
            pData.maxupgrade_grade = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "maxupgrade_grade"));
            pData.stun = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "stun"));
            pData.summon = CWCSV.GetString(pair.Key, "summon");
            pData.CommanderSkill = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "CommanderSkill"));

            _SkillTable.Add(pData);
        }
    }
    /// <summary>
    /// Returns null only for -1. An empty table or an out-of-range index is logged and then still
    /// indexed, which throws ArgumentOutOfRangeException.
    /// </summary>
    public Skill GetSkill(int _Num)
    {
        if (_Num == -1)
        {
            Debug.LogError("Skill Error! =>" + _Num.ToString());
            return null;
        }
        if(_SkillTable.Count == 0)
        {
            Debug.LogError("Skill Error!");
        }

        if(_SkillTable.Count <= _Num)
        {
            Debug.LogError("Skill Error!");
        }
        
        return _SkillTable[_Num];
    }

    public int GetSkillType(int _Num)
    {
         return _SkillTable[_Num]._Type;
    }
    /// <summary>
    /// Returns string.Empty for any position outside the table, and otherwise the name text through
    /// the label overload of GetLanguage.
    /// </summary>
    public string GetSkillName(UILabel _Label, int _Num)
    {
        if( _SkillTable.Count <= _Num || _Num < 0 )
        {
            return string.Empty;
        }
        return GetLanguage(_Label, _SkillTable[_Num]._Name);
    }
    public string GetSkillInfo(int _Num)
    {
        if( _SkillTable.Count <= _Num || _Num < 0 )
        {
            return string.Empty;
        }
        return GetLanguage(_SkillTable[_Num]._Info);
    }
    public float GetSkillUpgrade(int _Num)
    {
        return _SkillTable[_Num]._Upgrade;
    }
    /// <summary>
    /// Returns 0 for positions outside the table instead of throwing.
    /// </summary>
    public int GetSkillCoolTime(int _Num)
    {
        if (_Num < 0 || _Num >= _SkillTable.Count)
        {
            return 0;
        }
        return _SkillTable[_Num]._CoolTime;
    }
    /// <summary>
    /// Reports the first positive effect value in a fixed priority order: damage, sr, mg, sg and ar
    /// damage, attack speed, defense, hit rate, crit damage, avoid rate, max HP, HP, then added
    /// gold. A skill with both damage 1.5 and hitrate 0.2 reports 1.5. Crit rate and the timing
    /// fields are never checked, and 0 is returned when nothing in the list is positive.
    /// </summary>
    public float GetSkillPower(int _Num)
    {
        if (_SkillTable[_Num].damage > 0)
        {
            return _SkillTable[_Num].damage;
        }
        else if (_SkillTable[_Num].sr_damage > 0)
        {
            return _SkillTable[_Num].sr_damage;
        }
        else if (_SkillTable[_Num].mg_damage > 0)
        {
            return _SkillTable[_Num].mg_damage;
        }
        else if (_SkillTable[_Num].sg_damage > 0)
        {
            return _SkillTable[_Num].sg_damage;
        }
        else if (_SkillTable[_Num].ar_damage > 0)
        {
            return _SkillTable[_Num].ar_damage;
        }
        else if (_SkillTable[_Num].attackspeed > 0)
        {
            return _SkillTable[_Num].attackspeed;
        }
        else if (_SkillTable[_Num].defense > 0)
        {
            return _SkillTable[_Num].defense;
        }
        else if (_SkillTable[_Num].hitrate > 0)
        {
            return _SkillTable[_Num].hitrate;
        }
        else if (_SkillTable[_Num].cridamage > 0)
        {
            return _SkillTable[_Num].cridamage;
        }
        else if (_SkillTable[_Num].avoidrate > 0)
        {
            return _SkillTable[_Num].avoidrate;
        }
        else if (_SkillTable[_Num].maxhp > 0)
        {
            return _SkillTable[_Num].maxhp;
        }
        else if (_SkillTable[_Num].hp > 0)
        {
            return _SkillTable[_Num].hp;
        }
        else if (_SkillTable[_Num].addgold > 0)
        {
            return _SkillTable[_Num].addgold;
        }
        return 0;
    }
    /// <summary>
    /// Cost grows linearly with level: base cost plus _Lv times the per-level increase. For
    /// example, a base of 100 with an increase of 20 at level 3 costs 160. Positions outside the
    /// table cost 0.
    /// </summary>
    public int GetSkillCost(int _Num, int _Lv)
    {
        if (_Num < 0 || _Num >= _SkillTable.Count)
        {
            return 0;
        }
        return _SkillTable[_Num]._Cost + _Lv * _SkillTable[_Num]._CostUp;
    }

    //-----------------------------------------------------------------------
    void LoadRankingReward(bool _Crypt, string szfile = null)
    {
        // Rebuilds RankingRewardTable from the given text or the Tables/RankingReward asset
        // through CWLoadCSV: rank bounds, four item type and count pairs, stage totals and a
        // dungeon value per row.
        RankingRewardTable.Clear();

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("RankingReward")).ToString();
        }
        CWCSV.Load(szValue, _Key);

        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            // 컬럼을 읽음
            RankingReward pData = new RankingReward();

            pData.IDX = pair.Key;
            pData.RankingImage = CWCSV.GetString(pair.Key, "RankingImage");
            pData.RankValueMin = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "RankValueMin"));
            pData.RankValueMax = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "RankValueMax"));
            pData.ItemType1 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "ItemType1"));
            pData.ItemCount1 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "ItemCount1"));
            pData.ItemType2 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "ItemType2"));
            pData.ItemCount2 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "ItemCount2"));
            pData.ItemType3 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "ItemType3"));
            pData.ItemCount3 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "ItemCount3"));
            pData.ItemType4 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "ItemType4"));
            pData.ItemCount4 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "ItemCount4"));
            pData.sumstage = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "sumstage"));
            pData.totalstage = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "totalstage"));
            pData.Dungeon = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Dungeon"));

            RankingRewardTable.Add(pData);
        }
    }
    /// <summary>
    /// Returns null for a position at or past the end. Negative positions are not checked.
    /// </summary>
    public RankingReward GetRankingReward(int num)
    {
        if (num >= RankingRewardTable.Count)
        {
            return null;
        }

        return RankingRewardTable[num];
    }
    public int GetRankingRewardCnt()
    {
        return RankingRewardTable.Count;
    }


    //-----------------------------------------------------------------------
    void LoadPVP(bool _Crypt, string szfile = null)
    {
        // Rebuilds PVPTable from the given text or the Tables/PVP asset through CWLoadCSV. Each
        // row holds match limits, respawn and invincibility times and the point awards for win,
        // loss and draw.
        PVPTable.Clear();

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if(szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("PVP")).ToString();
        }
        CWCSV.Load(szValue, _Key);

        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            // 컬럼을 읽음
            PVP pData = new PVP();

            pData.IDX = pair.Key;
            pData.LimitTime = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "LimitTime"));

            pData.GoalKillCount = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "GoalKillCount"));
            pData.CharLevel = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "CharLevel"));
            pData.Stage = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Stage"));
            pData.RespawnTime = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "RespawnTime"));
            pData.InvincibleTime = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "InvincibleTime"));
            pData.WinPVPPoint = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "WinPVPPoint"));
            pData.LosePVPPoint = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "LosePVPPoint"));
            pData.DrawPVPPoint = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "DrawPVPPoint"));

            PVPTable.Add(pData);
        }
    }
    /// <summary>
    /// Picks one PVP row uniformly at random, so each match can use a different rule set. An empty
    /// table makes the index throw.
    /// </summary>
    public PVP GetPVP()
    {
        int num = UnityEngine.Random.Range(0, PVPTable.Count);
        return PVPTable[num];
    }
    public int GetPVPCnt()
    {
        return PVPTable.Count;
    }
    //-----------------------------------------------------------------------
    void LoadPackage(bool _Crypt, string szfile = null)
    {
        // Rebuilds PackageTable from the given text or the Tables/Package asset through CWLoadCSV.
        // Rows are keyed by their own IDX column rather than by the CSV row key.
        PackageTable.Clear();

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("Package")).ToString();
        }
        
        CWCSV.Load(szValue, _Key);

        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            // 컬럼을 읽음
            Package pData = new Package();

            pData.IDX = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "IDX"));
            pData.ShopImage = CWCSV.GetString(pair.Key, "ShopImage");
            pData.Name = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Name"));
            pData.MailTitle = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "MailTitle"));
            pData.MailContents = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "MailContents"));
            // The five item slots come from columns ItemType1..5, ItemName1..5 and Count1..5,
            // whose names are built by appending i + 1.
            for (int i = 0; i < 5; i++)
            {
                pData.ItemType[i] = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "ItemType"+(i+1).ToString()));
                pData.ItemName[i] = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "ItemName" + (i + 1).ToString()));
                pData.Count[i] = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Count" + (i + 1).ToString()));
            }
            pData.notice1 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Notice1"));
            pData.notice2 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Notice2"));
            pData.notice3 = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Notice3"));
            pData.overlap = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "overlap"));

            // A repeated IDX makes Dictionary.Add throw ArgumentException and stops the load
            // partway.
            PackageTable.Add(pData.IDX ,pData);
        }
    }
    /// <summary>
    /// Looks the package up by its IDX value, returning null when absent.
    /// </summary>
    public Package GetPackage(int num)
    {
        if (PackageTable.ContainsKey(num) == true)
        {
            return PackageTable[num];
        }

        return null;
    }
    public int GetPackageCnt()
    {
        return PackageTable.Count;
    }
    //-----------------------------------------------------------------------
    void LoadItemType(bool _Crypt, string szfile = null)
    {
        // Rebuilds ItemTypeTable from the given text or the Tables/ItemType asset through
        // CWLoadCSV, keyed by the IDX column. A repeated IDX throws on Add.
        ItemTypeTable.Clear();

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("ItemType")).ToString();
        }
        CWCSV.Load(szValue, _Key);

        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            // 컬럼을 읽음
            ItemType pData = new ItemType();

            pData.IDX = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "IDX"));
            pData.ICON = CWCSV.GetString(pair.Key, "ICON");
            pData.StringName = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "StringName"));
            pData.LifeTime = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "LifeTime"));
            pData.PaymentCount = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "PaymentCount"));            
            ItemTypeTable.Add(pData.IDX,pData);
        }
    }
    /// <summary>
    /// Looks the item type up by its IDX value, returning null when absent.
    /// </summary>
    public ItemType GetItemType(int num)
    {
        if (ItemTypeTable.ContainsKey(num) == true)
        {
            return ItemTypeTable[num];
        }

        return null;
    }
    public int GetItemTypeCnt()
    {
        return ItemTypeTable.Count;
    }
    //-----------------------------------------------------------------------
    void LoadBossmob(bool _Crypt, string szfile = null)
    {
        // Rebuilds BossmobTable from the given text or the Tables/Boss asset through CWLoadCSV,
        // keyed by the IDX column. A repeated IDX throws on Add.
        BossmobTable.Clear();

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("Boss")).ToString();
        }
        CWCSV.Load(szValue, _Key);
        
        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            // 컬럼을 읽음
            Bossmob pData = new Bossmob();

            pData.IDX = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "IDX"));
            pData.Stage = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Stage"));
            pData.UpStage = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "UpStage"));
            pData.Boss = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Boss"));
            BossmobTable.Add(pData.IDX, pData);
        }
    }
    /// <summary>
    /// Finds a boss rule that applies to a stage: from its Stage onward, the rule repeats every
    /// UpStage stages. With Stage 10 and UpStage 5, stages 10, 15 and 20 match while 22 does not.
    /// Entries are tried in dictionary enumeration order and the first match is returned, or null
    /// when none applies.
    /// </summary>
    public Bossmob FindBossmob(int nStage)
    {
        foreach(KeyValuePair<int,Bossmob> data in BossmobTable)
        {
            if(nStage >= data.Value.Stage)
            {
                int num = nStage - data.Value.Stage;
                // An UpStage of 0 makes this modulo throw DivideByZeroException once a rule's
                // start stage is reached.
                if(num % data.Value.UpStage == 0)
                {
                    return data.Value;
                }				
            }
        }
        return null;
    }
    public int GetBossmobCnt()
    {
        return BossmobTable.Count;
    }
    //-----------------------------------------------------------------------
    void LoadVersionfile(bool _Crypt, string szfile = null)
    {
        // Rebuilds VersionfileTable from the given text or the Tables/Versionfile asset through
        // CWLoadCSV, keyed by the filename column.
        VersionfileTable.Clear();

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if( szValue == null )
        {
            szValue = Resources.Load("Tables/" + string.Format("Versionfile")).ToString();
        }
        CWCSV.Load(szValue, _Key);
        
        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            Versionfile pData = new Versionfile();

            pData.IDX = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "IDX"));
            pData.filename = CWCSV.GetString(pair.Key, "filename");
            pData.version = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "version"));

            VersionfileTable.Add(pData.filename,pData);
        }
    }
    /// <summary>
    /// Returns the stored version number for a file name, or 0 when the name is not in the table.
    /// </summary>
    public int GetVersionfile(string szname)
    {
        if(VersionfileTable.ContainsKey(szname) == true)
        {
            return VersionfileTable[szname].version;
        }
        return 0;
    }
    public int GetVersionfileCnt()
    {
        return VersionfileTable.Count;
    }
    //-----------------------------------------------------------------------
    void LoadAttendanceReward(bool _Crypt, string szfile = null)
    {
        // Rebuilds both attendance collections together from the given text or the
        // Tables/AttendanceReward asset, so lookups by day and by position see the same rows.
        AttendanceRewardTable.Clear();
        m_kList.Clear();
        
        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("AttendanceReward")).ToString();
        }
        CWCSV.Load(szValue, _Key);
        
        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            // 컬럼을 읽음
            AttendanceReward pData = new AttendanceReward();

            pData.IDX = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "IDX"));
            pData.Image = CWCSV.GetString(pair.Key, "Image");
            pData.Name = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Name"));
            pData.Day = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Day"));
            pData.ItemType = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "ItemType"));
            pData.ItemCount = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "ItemCount"));

            // The same object goes into the Day-keyed dictionary and the ordered list. A repeated
            // Day throws on Add, after the earlier rows are already stored.
            AttendanceRewardTable.Add(pData.Day,pData);
            m_kList.Add(pData);
        }
    }
    /// <summary>
    /// Returns the reward at a load-order position, or null for a negative position or one past the
    /// end.
    /// </summary>
    public AttendanceReward GetAttendanceRewardIndex(int nIndex)
    {
        if(m_kList.Count <= nIndex)
        {
            return null;
        }
        if( nIndex < 0 )
        {
            return null;
        }

        return m_kList[nIndex];
    }

    /// <summary>
    /// Looks the reward up by its Day value, returning null for a day with no row.
    /// </summary>
    public AttendanceReward GetAttendanceReward(int nDay)
    {
        if (AttendanceRewardTable.ContainsKey(nDay) == true)
        {
            return AttendanceRewardTable[nDay];
        }

        return null;
    }

    public int GetAttendanceRewardCnt()
    {
        return AttendanceRewardTable.Count;
    }

    /// <summary>
    /// Rebuilds GradeTable from the given text or the Tables/Grade asset, and recomputes both
    /// maximum-grade fields from 0 while reading.
    /// </summary>
    void LoadGrade(bool _Crypt, string szfile = null)
    {
        GradeTable.Clear();
        m_nMaxGrade0 = 0;
        m_nMaxGrade1 = 0;

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("Grade")).ToString();
        }
        CWCSV.Load(szValue, _Key);

        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            Grade pData = new Grade();

            pData.IDX = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "IDX"));
            pData._Type = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Type"));
            pData._Grade = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Grade"));
            pData._Cost = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Cost"));
            pData._Icon = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Icon"));
            pData._Step = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Step"));
            pData._Grade_Step = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Grade_Step"));

            // Type 0 updates m_nMaxGrade0, and every other type updates m_nMaxGrade1. For example,
            // rows of type 0 with grades 1, 4 and 2 leave m_nMaxGrade0 at 4.
            if (pData._Type == 0)
            {
                if (m_nMaxGrade0 < pData._Grade)
                    m_nMaxGrade0 = pData._Grade;
            }
            else
            {
                if (m_nMaxGrade1 < pData._Grade)
                    m_nMaxGrade1 = pData._Grade;
            }

            // Keyed by the IDX column. A repeated IDX throws ArgumentException after the max
            // fields have already counted that row.
            GradeTable.Add(pData.IDX, pData);
        }
    }

    /// <summary>
    /// Type 1 returns the maximum for non-zero types. Any other argument, including values other
    /// than 0, returns the type 0 maximum.
    /// </summary>
    public int GetMaxGrade(int nType)
    {
        if (nType == 1)
            return m_nMaxGrade1;

        return m_nMaxGrade0;
    }

    /// <summary>
    /// Scans all grade rows and returns the first whose type and grade both match, or null.
    /// </summary>
    public Grade GetGrade(int nType, int num)
    {
        foreach (KeyValuePair<int, Grade> pData in GradeTable)
        {
            if (pData.Value._Type == nType && pData.Value._Grade == num)
            {
                return pData.Value;
            }
        }
        return null;
    }
        

    public int GetGradeCnt()
    {
        return GradeTable.Count;
    }

    /// <summary>
    /// Creates fresh buckets and then groups character skill rows by their Char column, read from
    /// the given text or the Tables/CharSkill asset. Within a bucket, positions follow load order.
    /// </summary>
    void LoadCharSkill(bool _Crypt, string szfile = null)
    {
        for (int i = 0; i < m_CharLists.Length; i++)
        {
            m_CharLists[i] = new List<CharSkill>();
        }

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("CharSkill")).ToString();
        }
        CWCSV.Load(szValue, _Key);

        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            CharSkill pData = new CharSkill();

            pData.IDX = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "IDX"));
            pData._Char = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Char"));
            pData._Grade = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Grade"));
            pData._Skill = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Skill"));

            // Char values must be 0..19. Any other value throws IndexOutOfRangeException on this
            // index.
            m_CharLists[pData._Char].Add(pData);
        }
    }

    public int GetCharSkillCnt(int _Char)
    {
        return m_CharLists[_Char].Count;
    }

    /// <summary>
    /// Returns 0 instead of throwing for -1 arguments, a character past the 20 buckets, or a
    /// position past that character's list. Other negative values are not caught.
    /// </summary>
    public int GetCharSkill(int _Char, int _Number)
    {
        if (_Char == -1)
            return 0;
        if (_Number == -1)
            return 0;
        if (_Char >= m_CharLists.Length)
            return 0;
        if (_Number >= m_CharLists[_Char].Count)
            return 0;
        return m_CharLists[_Char][_Number]._Skill;
    }

    /// <summary>
    /// Same guards as GetCharSkill, returning the grade stored with that skill entry.
    /// </summary>
    public int GetCharGrade(int _Char, int _Number)
    {
        if (_Char == -1)
            return 0;
        if (_Number == -1)
            return 0;
        if (_Char >= m_CharLists.Length)
            return 0;
        if (_Number >= m_CharLists[_Char].Count)
            return 0;
        return m_CharLists[_Char][_Number]._Grade;
    }


    /// <summary>
    /// Creates fresh buckets and then groups commander skill rows by their Commander column, read
    /// from the given text or the Tables/CommanderSkill asset.
    /// </summary>
    void LoadCommanderSkill(bool _Crypt, string szfile = null)
    {
        for (int i = 0; i < m_CommanderLists.Length; i++)
        {
            m_CommanderLists[i] = new List<CommanderSkill>();
        }

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("CommanderSkill")).ToString();
        }
        CWCSV.Load(szValue, _Key);

        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            CommanderSkill pData = new CommanderSkill();

            pData.IDX = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "IDX"));
            pData._Commander = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Commander"));
            pData._Grade = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Grade"));
            pData._Skill = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Skill"));

            // Commander values must be 0..9. Any other value throws IndexOutOfRangeException here.
            m_CommanderLists[pData._Commander].Add(pData);
        }
    }

    public int GetCommanderSkillCnt(int _Commander)
    {
        return m_CommanderLists[_Commander].Count;
    }

    /// <summary>
    /// Returns 0 for -1 arguments, a commander past the 10 buckets, or a position past that
    /// commander's list. Otherwise it returns the skill id at that position.
    /// </summary>
    public int GetCommanderSkill(int _Commander, int _Number)
    {
        if (_Commander == -1)
            return 0;
        if (_Number == -1)
            return 0;
        if (_Commander >= m_CommanderLists.Length)
            return 0;
        if (_Number >= m_CommanderLists[_Commander].Count)
            return 0;
        return m_CommanderLists[_Commander][_Number]._Skill;
    }

    /// <summary>
    /// Same guards as GetCommanderSkill, returning the grade stored with that entry.
    /// </summary>
    public int GetCommanderGrade(int _Commander, int _Number)
    {
        if (_Commander == -1)
            return 0;
        if (_Number == -1)
            return 0;
        if (_Commander >= m_CommanderLists.Length)
            return 0;
        if (_Number >= m_CommanderLists[_Commander].Count)
            return 0;
        return m_CommanderLists[_Commander][_Number]._Grade;
    }
    //--Flag
    void LoadFlag(bool _Crypt, string szfile = null)
    {
        // Rebuilds FlagTable from the given text or the Tables/Flag asset through CWLoadCSV. Each
        // row holds an id, an appear value and a resource name.
        FlagTable.Clear();

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("Flag")).ToString();
        }
        CWCSV.Load(szValue, _Key);

        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            Flag pData = new Flag();

            // This table's id column is named in lowercase, idx, unlike the IDX columns of the
            // other tables.
            pData.IDX = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "idx"));
            pData.Appear = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "Appear"));
            pData.Resource = CWCSV.GetString(pair.Key, "Resource");

            FlagTable.Add(pData);
        }
    }

    /// <summary>
    /// Returns the id of the first flag whose resource name equals str, ignoring case under ordinal
    /// comparison. When nothing matches it returns 110.
    /// </summary>
    public int FindFlag(string str)
    {
        foreach(Flag pData in FlagTable)
        {
            if (str.Equals(pData.Resource, StringComparison.OrdinalIgnoreCase))
            {
                return pData.IDX;
            }
        }

        return 110;
    }

    /// <summary>
    /// Finds the flag by id and asks ResourceMgr for a texture in the Flag group under its resource
    /// name. It returns null for an unknown id.
    /// </summary>
    public Texture2D GetFlagTexture(int nID)
    {
        Flag pData = this.GetFlag(nID);
        if (null != pData)
            return SingleTon<ResourceMgr>.Instance.GetTexture("Flag", pData.Resource);

        return null;
    }

    /// <summary>
    /// Linear scan by flag id, returning null when absent.
    /// </summary>
    public Flag GetFlag(int nID)
    {
        foreach (Flag pData in FlagTable)
        {
            if (pData.IDX == nID)
                return pData;
        }

        return null;
    }
    

    /// <summary>
    /// Performs the same id scan as GetFlag, returning null when no flag has that id.
    /// </summary>
    public Flag GetFlagIndex(int num)
    {
        foreach(Flag pData in FlagTable)
        {
            if(pData.IDX == num)
            {
                return pData;
            }
        }

        return null;
    }

    public int GetFlagCnt()
    {
        return FlagTable.Count;
    }
    //--국가
    void LoadNationRank(bool _Crypt, string szfile = null)
    {
        // Rebuilds NationRankTable from the given text or the Tables/NationReward asset through
        // CWLoadCSV, keyed by the IDX column.
        NationRankTable.Clear();

        CWLoadCSV CWCSV = new CWLoadCSV();
        string szValue = szfile;
        if (szValue == null)
        {
            szValue = Resources.Load("Tables/" + string.Format("NationReward")).ToString();
        }
        CWCSV.Load(szValue, _Key);

        foreach (KeyValuePair<int, string[]> pair in CWCSV.m_mkData)
        {
            NationRank pData = new NationRank();

            pData.IDX = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "IDX"));
            // nGold comes from the lowercase gold column and nReturn from the return column.
            pData.nGold = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "gold"));
            pData.nReturn = CWLib.ConvertInt(CWCSV.GetString(pair.Key, "return"));

            NationRankTable.Add(pData.IDX, pData);
        }
    }

    /// <summary>
    /// Looks a rank up by its IDX value, returning null when no row has that rank.
    /// </summary>
    public NationRank GetNationRank(int nRank)
    {
        if (NationRankTable.ContainsKey(nRank) == true)
        {
            return NationRankTable[nRank];
        }

        return null;
    }

    public int GetNationRankCnt()
    {
        return NationRankTable.Count;
    }
}
