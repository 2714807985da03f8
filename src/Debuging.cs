/*
 * Debug component whose inspector fields drive game state. Run2 wakes every two seconds, applies a
 * changed m_Stage through ChangeStage, and pushes each changed Resource entry to both PlayerMgr
 * and NetworkMgr. It uses m_PreStage and m_PreResource as the last-applied copies. Run presses the
 * objects tagged SkillBtt in turn, sending OnClick to one every Delaytime seconds. NStop forwards
 * changes of its stop state to StageMgr.Play.
 */
using UnityEngine;
using System.Collections;

public class Debuging : MonoBehaviour {

    public bool noCooltime = false;
    public bool AutoSkill = false;
    public bool Mujuk = false;
    public bool m_bStop = true;

    public long[] Resource = new long[13];

    public int m_Stage = 0;
    int m_PreStage = 0;
    public static bool g_noCooltime = false;
    public static bool g_Mujuk = false;
    public float Delaytime = 1f;
    /// <summary>
    /// Last values pushed by Run2, indexed like Resource, so it must be at least as long as
    /// Resource. Entries start at zero, so a Resource entry that stays at zero is never pushed.
    /// </summary>
    long[] m_PreResource = new long[100];


    public int m_TutoNumber = 0;
    

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
    }

    IEnumerator Run2()
    {
        
        while (true)
        {
            yield return new WaitForSeconds(2f);
            if (m_PreStage != m_Stage)
            {
                m_PreStage = m_Stage;
                ChangeStage(m_Stage);
            }

            for (int i = 0; i < Resource.Length; ++i)
            {
                if (m_PreResource[i] != Resource[i])
                {
                    m_PreResource[i] = Resource[i];                        
                    SingleTon<PlayerMgr>.Instance.SetResource(i, Resource[i]);
                    SingleTon<NetworkMgr>.Instance.SetSafeResource(i, Resource[i]);
                }
            }
        }
    }
    GameObject[] m_SkillBtt;
    int m_nCount = 0;
    IEnumerator Run()
    {
        while (true)
        {
            // No list yet, an empty one or a null slot makes Run wait, collect all SkillBtt objects
            // again, and restart from the first one.
            if(m_SkillBtt == null || m_SkillBtt.Length == 0 || m_SkillBtt[m_nCount] == null)
            {
                yield return new WaitForSeconds(Delaytime);
                m_SkillBtt = GameObject.FindGameObjectsWithTag("SkillBtt");
                m_nCount = 0;
                continue;
            }
            
            m_SkillBtt[m_nCount].SendMessage("OnClick");
            m_nCount++;
            if (m_nCount >= m_SkillBtt.Length)
            {
                m_nCount = 0;
            }
            yield return new WaitForSeconds(Delaytime);            
        }
    }

    void ChangeStage(int stage)
    {
        if(SingleTon<SystemMgr>.Instance.m_Mode == SystemMgr.GAMEMODE.INGAME)
        {
            // In the main game, values below 1 are clamped to 1 and the player's stage is set one
            // lower; for example, m_Stage 5 sets stage 4. In the dungeon, m_Stage is used directly
            // as the level.
            if(m_Stage <= 1)
            {
                m_Stage = 1;
            }

            SingleTon<PlayerMgr>.Instance.SetStage(m_Stage-1);
            BaseWindow<GameUIMgr>.Instance._TweenBlind.PlayReverse();
        }
        if (SingleTon<SystemMgr>.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON)
        {
            BaseWindow<DungeonMgr>.Instance.SetLevel(m_Stage);
        }
    }

    public bool NStop
    {
        get
        {
            return bStop;
        }
        set
        {
            // StageMgr.Play is called only on an actual change and only when the instance exists.
            // The stored value is updated either way.
            if(bStop != value)
            {
                if (SingleTon<StageMgr>.Instance != null)
                    SingleTon<StageMgr>.Instance.Play(value);
            }
            bStop = value;
        }
    }
    bool bStop = false;
	// Update is called once per frame
    bool flag = false;
	void Update () {
	}
}
