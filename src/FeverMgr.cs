/*
 * Counts critical hits outside PVP and turns them into up to three stored fever charges, using a
 * per-commander threshold from the table. Each new charge shows the fever button for ten seconds.
 * Clicking it spends one charge, puts every NPC character into fever and starts a five-second
 * countdown coroutine. When fever ends, the button is offered again while charges remain, and
 * Update redraws the three gauge sprites every frame.
 */
using UnityEngine;
using System.Collections;

public class FeverMgr : BaseWindow<FeverMgr>
{
    /// <summary>
    /// Static, so these counts are shared by every instance and survive scene loads; the fever
    /// count stays within 0..3.
    /// </summary>
    public static int m_nFeverCount = 0;
    public static int m_nCriticalCount = 0;

    /// <summary>
    /// True from FeverStart until FeverEnd, so FeverEnable shows no button while a fever is
    /// running.
    /// </summary>
    private bool m_bFeverRun = false;
    public UISprite[] m_kFever;
    public GameObject _ObjFever = null;
    public UILabel _LabelTimer = null;
    public UIButton _ButtonFever = null;
    /// <summary>
    /// Absolute end time: the SystemMgr timestamp at start plus five seconds.
    /// </summary>
    private double _FeverTime = 0.0d;


    /// <summary>
    /// For example, 5 criticals against a threshold of 20 give 0.25.
    /// </summary>
    public float GetFeverRate()
    {
        return (float)m_nCriticalCount / SingleTon<TableMgr>.Instance.GetCommanderFerver(SingleTon<PlayerMgr>.Instance.GetCommander());
    }

    public void AddCritical()
    {
        if (SingleTon<SystemMgr>.Instance.m_Mode == SystemMgr.GAMEMODE.PVP)
            return;
        // With three charges stored, further criticals are discarded instead of banked.
        if (m_nFeverCount >= 3)
        {
            m_nFeverCount = 3;
            m_nCriticalCount = 0;
            return;
        }
        m_nCriticalCount++;
        if (m_nCriticalCount >= SingleTon<TableMgr>.Instance.GetCommanderFerver(SingleTon<PlayerMgr>.Instance.GetCommander()))
        {
            m_nCriticalCount = 0;
            m_nFeverCount++;
            if (m_nFeverCount >= 3)
                m_nFeverCount = 3;
            FeverEnable();
        }
    }

    public void FeverEnable()
    {
        if (m_bFeverRun == false)
        {
            _LabelTimer.text = string.Empty;
            _ObjFever.SetActive(true);
            // If the button is not clicked within ten seconds, FeverEnd hides the panel;
            // Click_Fever cancels this timer.
            Invoke("FeverEnd", 10.0f);
            _ButtonFever.gameObject.SetActive(true);
        }
    }

    public void Click_Fever()
    {
        CancelInvoke("FeverEnd");
        _ButtonFever.gameObject.SetActive(false);
        FeverStart();
    }

    void FeverStart()
    {
        m_bFeverRun = true;
        m_nFeverCount--;
        if (m_nFeverCount < 0)
            m_nFeverCount = 0;
        for (int i = 0; i < SingleTon<NPCMgr>.Instance.GetCharListCnt(); i++)
        {
            SingleTon<NPCMgr>.Instance.GetCharList(i).FeverStart();
        }
        _FeverTime = SingleTon<SystemMgr>.Instance.GetTimestamp() + 5.0d;
        
        // Stops any earlier countdown chain so only one runs.
        StopCoroutine("Fever");
        StartCoroutine("Fever");
    }

    IEnumerator Fever()
    {
        _LabelTimer.text = SingleTon<SystemMgr>.Instance.GetTime(_FeverTime - SingleTon<SystemMgr>.Instance.GetTimestamp());
        // Waits about one frame, then either ends fever or restarts itself to refresh the label.
        yield return new WaitForSeconds(0.001f);

        if (_FeverTime < SingleTon<SystemMgr>.Instance.GetTimestamp())
        {
            FeverEnd();
        }
        else
        {
            StartCoroutine("Fever");
        }
    }

    void FeverEnd()
    {
        m_bFeverRun = false;
        _LabelTimer.text = string.Empty;
        _ObjFever.SetActive(false);
        for (int i = 0; i < SingleTon<NPCMgr>.Instance.GetCharListCnt(); i++)
        {
            SingleTon<NPCMgr>.Instance.GetCharList(i).FeverEnd();
        }
        // Any remaining charge is offered again at once.
        if (m_nFeverCount > 0)
        {
            FeverEnable();
        }
    }


    void Start()
    {
        DontDestroyOnLoad(transform);
    }

    // 열기 입구 함수.
    public override void Show()
    {
        // 열기.
        Open();
    }

    void Update()
    {
        if (m_bShow == false)
            return;
        if (SingleTon<StageMgr>.Instance == null)
            return;
        if (m_nFeverCount < 3)
        {
            float fFeverRate = GetFeverRate();
            // The charge being filled shows partial progress: with one charge and a rate of 0.25
            // the gauges read 1, 0.25, 0.
            m_kFever[m_nFeverCount].fillAmount = Mathf.Clamp(fFeverRate, 0.0f, 1.0f);
            for (int i = 0; i < m_nFeverCount; i++)
            {
                m_kFever[i].fillAmount = 1.0f;
            }

            for (int i = m_nFeverCount + 1; i < 3; i++)
            {
                m_kFever[i].fillAmount = 0.0f;
            }
            if (m_nFeverCount == 0)
            {
                _ButtonFever.gameObject.SetActive(false);
            }
        }
        else
        {
            // All gauges are full; the button stays up unless a fever is running.
            m_nFeverCount = 3;
            if (m_bFeverRun == false)
            {
                _ButtonFever.gameObject.SetActive(true);
            }
            for (int i = 0; i < m_nFeverCount; i++)
            {
                m_kFever[i].fillAmount = 1.0f;
            }
        }
    }
}
