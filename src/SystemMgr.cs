/*
 * The game's system controller, on the boot object of the first scene. Boot creates the managers
 * and the popups that outlive scene loads, loads the tables, starts the store and logs in (as a
 * guest of this device when no login is saved). It holds the play mode, the client version, the
 * language list, the UI sounds and shaders and the season values the login sends, and it owns the
 * scene moves, the restart after a fatal network state and the quit. Time helpers work in seconds
 * since the Unix epoch, the unit of the server's timestamps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SystemMgr : SingleTon<SystemMgr>
{
    public enum GAMEMODE
    {
        NORMAL,
        INGAME,
        DUNGEON,
        PVP,
        TUTO_DUNGEON,
    }

    // Notice category, sent to the server as N_TYPE.
    public enum TYPE
    {
        MISSION,
        EQUIP,
        WEAPON,
    }

    // Notice group of a CheckNotice: ALLCHECK is any group of the type, 0 a per-item lookup and a
    // positive value that group itself.
    public enum EMGROUP
    {
        ALLCHECK = -1,
    }

    // Index into _FX.
    public enum INGAME_SFX
    {
        TAP,
    }

    public GAMEMODE m_Mode = GAMEMODE.NORMAL;

    public AudioSource[] _FX;
    public Shader[] _Shader;

    public List<string> _LanguageList = new List<string> { "Korean", "English" };

    public int _Version = 100;

    // Login ids used in the editor in place of the platform sign-in.
    public string _GoogleID = string.Empty;
    public string _GameCenterID = string.Empty;

    public string m_Rankday = string.Empty;
    public int m_Season = 0;
    // The energy cap until the login's System row gives the server's value.
    public int m_max_auto_energy = 30;

    string m_szBootScene;

    static readonly DateTime m_kEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    void Start()
    {
        DontDestroyOnLoad(gameObject);
        m_szBootScene = SceneManager.GetActiveScene().name;
        _Shader = new Shader[] { Shader.Find("Unlit/Transparent Colored"), Shader.Find("Unlit/Transparent Colored Gray") };

        StartCoroutine("Boot");
    }

    IEnumerator Boot()
    {
        Time.timeScale = 1f;
        m_Mode = GAMEMODE.NORMAL;

        // What the boot scene holds: the managers, kept across scene loads (popups keep themselves).
        MonoBehaviour[] kKeep =
        {
            SingleTon<ConfigMgr>.Instance, SingleTon<PrefsMgr>.Instance, SingleTon<TableMgr>.Instance,
            SingleTon<ResourceMgr>.Instance, SingleTon<PlayerMgr>.Instance, SingleTon<NetworkMgr>.Instance,
            SingleTon<SocketMgr>.Instance, SingleTon<NoticeMgr>.Instance, SingleTon<CWVariableMgr>.Instance,
            SingleTon<PopupMgr>.Instance, SingleTon<PvpMgr>.Instance, SingleTon<ShowProductionMgr>.Instance,
            SingleTon<OneStoreMgr>.Instance, SingleTon<DebugMgr>.Instance,
        };
        foreach (MonoBehaviour kMgr in kKeep)
        {
            DontDestroyOnLoad(kMgr.gameObject);
        }

        // The fields a scene would set.
        string szKey = SingleTon<ConfigMgr>.Instance.GetKey();
        SingleTon<TableMgr>.Instance._Key = szKey;
        SingleTon<NetworkMgr>.Instance._Key = szKey;
        SingleTon<SocketMgr>.Instance._Port = SingleTon<ConfigMgr>.Instance.GetPort();
        SingleTon<DebugMgr>.Instance._Debug = SingleTon<ConfigMgr>.Instance.GetDebug();

        SetSoundVol(SingleTon<PrefsMgr>.Instance.GetFX());

        // TableMgr's Start makes the lists LoadTable fills.
        yield return null;

        SingleTon<TableMgr>.Instance.LoadTable();
        LoadDownloadedTables();

        // PlayerMgr sizes its lists from the tables.
        SingleTon<PlayerMgr>.Instance.Clear();

        switch (SingleTon<ConfigMgr>.Instance.GetSystemType())
        {
            case 0:
                PersistSingleton<Platform.InAppMgr>.Instance.Initialize();
                break;
            case 1:
                SingleTon<OneStoreMgr>.Instance.SetOneStore();
                break;
        }

        if (SingleTon<PrefsMgr>.Instance.GetLoginType() == "None")
        {
            SingleTon<PrefsMgr>.Instance.SetLoginType("Guest");
            SingleTon<PrefsMgr>.Instance.SetLoginID(GetdeviceUniqueIdentifier());
        }

        SingleTon<NetworkMgr>.Instance.StartPost();
        SingleTon<NetworkMgr>.Instance.Login();
    }

    // Tables updated from the server (NetworkMgr.CheckFile) are kept in the data folder under their
    // file name, with their version in PlayerPrefs; they replace the shipped ones at every boot.
    void LoadDownloadedTables()
    {
        foreach (string szPath in Directory.GetFiles(Application.persistentDataPath))
        {
            string szName = System.IO.Path.GetFileName(szPath);
            if (PlayerPrefs.HasKey(szName))
            {
                SingleTon<TableMgr>.Instance.LoadString(szName, File.ReadAllText(szPath));
            }
        }
    }

    public string GetdeviceUniqueIdentifier()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public double GetTimestamp()
    {
        return (DateTime.UtcNow - m_kEpoch).TotalSeconds;
    }

    // Seconds left as "mm:ss".
    public string GetTime(double dTime)
    {
        TimeSpan kSpan = TimeSpan.FromSeconds(Math.Max(0.0, dTime));
        return string.Format("{0:D2}:{1:D2}", (int)kSpan.TotalMinutes, kSpan.Seconds);
    }

    // Seconds left in nFormat units, counted up from seconds: 1 "Ns", 2 "Nm Ns", 3 "Nh Nm Ns",
    // 4 "Nd Nh Nm Ns". The largest unit holds all the time above it.
    public string GetDateTime(double dTime, int nFormat)
    {
        TimeSpan kSpan = TimeSpan.FromSeconds(Math.Max(0.0, dTime));
        switch (nFormat)
        {
            case 1:
                return string.Format("{0}s", (int)kSpan.TotalSeconds);
            case 2:
                return string.Format("{0}m {1}s", (int)kSpan.TotalMinutes, kSpan.Seconds);
            case 3:
                return string.Format("{0}h {1}m {2}s", (int)kSpan.TotalHours, kSpan.Minutes, kSpan.Seconds);
            default:
                return string.Format("{0}d {1}h {2}m {3}s", (int)kSpan.TotalDays, kSpan.Hours, kSpan.Minutes, kSpan.Seconds);
        }
    }

    public void SetTimeScale(float fScale)
    {
        Time.timeScale = fScale;
    }

    public void SetSoundVol(float fVol)
    {
        for (int i = 0; i < _FX.Length; i++)
        {
            _FX[i].volume = fVol;
        }
    }

    // Back to the boot scene and through the boot and login again, with the login type and id
    // now in PrefsMgr.
    public void Restart()
    {
        StopCoroutine("Boot");
        StopCoroutine("LoadScene");

        SingleTon<SocketMgr>.Instance.DisConnect();
        SingleTon<NetworkMgr>.Instance.StopPost();

        BaseWindow<DungeonMgr>.Instance.Clear();
        SingleTon<NoticeMgr>.Instance.Clear();
        SingleTon<CWVariableMgr>.Instance.Clear();
        BaseWindow<FeverMgr>.Instance.Hide();

        SceneManager.LoadScene(m_szBootScene);
        StartCoroutine("Boot");
    }

    public void Quit()
    {
        if (SingleTon<ConfigMgr>.Instance.GetSystemType() == 1)
        {
            SingleTon<OneStoreMgr>.Instance.Exit();
        }
        Application.Quit();
    }

    // The session state of this manager, reset before a logout or a new login.
    public void Clear()
    {
        m_Mode = GAMEMODE.NORMAL;
        m_Rankday = string.Empty;
        m_Season = 0;
        SetSoundVol(SingleTon<PrefsMgr>.Instance.GetFX());
    }

    // Loads a scene, leaving the old scene's objects behind, and starts the object that drives the
    // new one. The loading screen shows until the Stage is ready (StageMgr hides it); a move made
    // behind the stage's blind passes false.
    public void MoveScene(string szScene, bool bLoading = true)
    {
        Time.timeScale = 1f;
        if (bLoading)
        {
            BaseWindow<LoadingMgr>.Instance.Show();
        }

        // The tutorial is the tutorial dungeon, played in the Stage scene.
        if (szScene == "Tutorial")
        {
            m_Mode = GAMEMODE.TUTO_DUNGEON;
            BaseWindow<DungeonMgr>.Instance.m_kSelectDungeon = SingleTon<TableMgr>.Instance.GetTutoDungeon();
            szScene = "Stage";
        }

        StopCoroutine("LoadScene");
        StartCoroutine("LoadScene", szScene);
    }

    IEnumerator LoadScene(string szScene)
    {
        // An object of the old scene: it is gone once the load has happened.
        GameObject gOldScene = new GameObject("OldScene");
        // The gauges look for the StageMgr, which is gone until the next Stage scene shows them.
        BaseWindow<FeverMgr>.Instance.Hide();
        SceneManager.LoadScene(szScene);
        while (gOldScene != null)
        {
            yield return null;
        }

        if (szScene == "Stage")
        {
            new GameObject("EffectMgr").AddComponent<EffectMgr>();
            new GameObject("UserAim").AddComponent<UserAim>();
            new GameObject("StageMgr").AddComponent<StageMgr>();
        }
    }

    // The move at the end of login and attendance. An open season reward moves on its own close.
    public void CheckMoveScene(string szScene)
    {
        if (BaseWindow<RankingRewardMgr>.Instance.IsShow())
        {
            return;
        }
        MoveScene(szScene);
    }

    public void SetSystem(string szRankday, int nSeason, int nMaxAutoEnergy)
    {
        m_Rankday = szRankday;
        m_Season = nSeason;
        m_max_auto_energy = nMaxAutoEnergy;
    }

    // Last season's ranks, sent with each login. When the season has rolled over since the
    // player's stored one and the player was ranked, the reward popup shows: the PVP reward is the
    // row whose rank range holds the rank, and the summed and total stage rankings take the row of
    // their place (first place row 0; no row when unranked).
    public void SetSeasonRank(int nRank, int nSumRank, int nTotalRank)
    {
        if (!SingleTon<PlayerMgr>.Instance.SeasonCheck())
        {
            return;
        }
        if (nRank <= 0 && nSumRank <= 0 && nTotalRank <= 0)
        {
            return;
        }

        RankingRewardMgr kReward = BaseWindow<RankingRewardMgr>.Instance;
        kReward.m_RankingReward = null;
        foreach (TableMgr.RankingReward kRow in SingleTon<TableMgr>.Instance.RankingRewardTable)
        {
            if (nRank > 0 && kRow.RankValueMin <= nRank && nRank <= kRow.RankValueMax)
            {
                kReward.m_RankingReward = kRow;
                break;
            }
        }
        kReward.m_Ranking = nRank;
        kReward.m_SumRanking = GetRankRow(nSumRank);
        kReward.m_TotalRanking = GetRankRow(nTotalRank);
        kReward.m_szScean = "Stage";
        kReward.Show();
    }

    int GetRankRow(int nRank)
    {
        if (nRank <= 0)
        {
            return SingleTon<TableMgr>.Instance.GetRankingRewardCnt();
        }
        return nRank - 1;
    }

    // Grants resource nType (0..12) and shows it unless bhide. Gold bought in the shop is saved
    // with the stage, as ShopItem does; other gold is sent at once.
    public void AddRewordResource(int nType, int nCount, bool bhide = false, bool bshop = false)
    {
        SingleTon<PlayerMgr>.Instance.AddResource(nType, nCount, !bshop);

        if (!bhide)
        {
            SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.ITEM, string.Format("X{0}", nCount), nType);
        }
    }

    // Called as each Stage scene starts: the notice badges of the new scene are set.
    public void ShowNotice()
    {
        SingleTon<NoticeMgr>.Instance.Refresh();
    }

    // The country code of a device language, matched against Flag.Resource; "" where none fits.
    public static string ToCountryCode(SystemLanguage eLanguage)
    {
        switch (eLanguage)
        {
            case SystemLanguage.Korean: return "KR";
            case SystemLanguage.English: return "US";
            case SystemLanguage.Japanese: return "JP";
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified: return "CN";
            case SystemLanguage.ChineseTraditional: return "TW";
            case SystemLanguage.German: return "DE";
            case SystemLanguage.French: return "FR";
            case SystemLanguage.Spanish: return "ES";
            case SystemLanguage.Italian: return "IT";
            case SystemLanguage.Portuguese: return "PT";
            case SystemLanguage.Russian: return "RU";
            case SystemLanguage.Thai: return "TH";
            case SystemLanguage.Vietnamese: return "VN";
            case SystemLanguage.Indonesian: return "ID";
            case SystemLanguage.Turkish: return "TR";
            case SystemLanguage.Dutch: return "NL";
            case SystemLanguage.Polish: return "PL";
            case SystemLanguage.Arabic: return "SA";
            default: return string.Empty;
        }
    }
}
