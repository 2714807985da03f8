/*
 * Time-based helpers. CWTimer and CWTimerFuc run one-shot waits on unscaled real time, polled by
 * IsEnd or Run. CWTimerValues returns a value only inside a window of scaled game time.
 * CWTimerEvent repeats a bool callback until the callback returns false, and CWTimerManager holds
 * up to five of them in a ring and ticks them all from Play. TimerLoofValue yields a sine pulse
 * per slot for a set number of periods. None of them tick on their own: the owner must poll them,
 * typically once per frame.
 */
using UnityEngine;

//지속성 타이머 클레스
public class CWTimer
{
    private float m_fWaitTime;              //도달 시간
    private float m_fStartTime;             //시작 시간

    private bool m_bStartflag = false;
    
    //생성자
    public CWTimer()
    {

    }

    //타이머 시작
    public void Begin(float fWait)
    {
        m_fWaitTime = fWait;
        m_fStartTime = Time.realtimeSinceStartup;
        // Begin can be called again at any time to restart the wait from now.
        m_bStartflag = true;
    }

    //타이머 도달여부
    public bool IsEnd()
    {
        //타이머 시작전
        if (!m_bStartflag) { return false; }

        float temp = Time.realtimeSinceStartup;

        //도달 했을경우 True
        if ((temp - m_fStartTime) > m_fWaitTime)
        {
            m_bStartflag = false;
            return true;
        }
        return false;
    }
}

#region CWTimerValues

//값반환 타이머
public class CWTimerValues
{
    private float m_fWaitTime;              //도달 시간
    private float m_fStartTime;             //시작 시간
    private int m_nValues;                  //반환 값

    //생성자
    public CWTimerValues()
    {
    }

    //타이머 시작
    public void Begin(float fTime, int values)
    {
        m_nValues = values;
        m_fWaitTime = fTime;
        // Uses scaled Time.time, unlike CWTimer, so pausing via timeScale stretches the window.
        m_fStartTime = Time.time;
    }

    //값 반환
    public int Result()
    {
        float temp = Time.time;

        //시간안에 갈경우는 값을 돌려준다.
        if ((temp - m_fStartTime) < m_fWaitTime)
        {
            return m_nValues;
        }

        //아니면 0를넘겨준다.
        return 0;
    }
}

#endregion

#region CWTimerFuc

//지속성 타이머 클레스
public class CWTimerFuc
{
    public delegate void CallBack_TimerEvent();

    public CallBack_TimerEvent cbfuc_Event;

    private float m_fWaitTime;              //도달 시간
    private float m_fStartTime;             //시작 시간

    private bool m_bStartflag = false;

    //생성자
    public CWTimerFuc()
    {

    }

    //타이머 시작
    public void Begin(float fTime, CallBack_TimerEvent fuc)
    {
        cbfuc_Event = fuc;

        m_fWaitTime = fTime;
        m_fStartTime = Time.realtimeSinceStartup;
        m_bStartflag = true;
    }

    //타이머 도달시 콜백 호출
    public void Run()
    {
        //타이머 시작전
        if (!m_bStartflag) { return; }

        float temp = Time.realtimeSinceStartup;

        //도달 했을경우 콜백 호출
        if ((temp - m_fStartTime) > m_fWaitTime)
        {
            // Cleared before the callback, so a callback that calls Begin again restarts the timer
            // instead of being cancelled.
            m_bStartflag = false;

            if (cbfuc_Event != null)
            {
                cbfuc_Event();
            }

            return; 
        }
    }
}

#endregion

#region CWTimerEvent

//타이머 이벤트
public class CWTimerEvent
{
    //메세지 함수
    public delegate bool CallBack_TimerEvent();

    public CallBack_TimerEvent cbfuc_Event;

    private float m_fStartTime;         //시작시간
    private float m_fLooftime;          //반복간격
    private float m_fWaitTime;          //대기시간

    private bool m_bOnce;               //일회 호출 플레그
    private bool m_bWaitflag;           //대기 플레그
    /// <summary>
    /// Starts true, so Play does nothing until RegTimer is called.
    /// </summary>
    private bool m_bDeleted = true;     //지워졌는지 플레그

    //생성자
    public CWTimerEvent()
    {
        
    }

    //타이머 등록
    public void RegTimer(CallBack_TimerEvent fuc, float fLooftime, float fWaitTime = 0)
    {
        m_bOnce = false;
        m_fWaitTime = fWaitTime;
        m_bDeleted = false;
        cbfuc_Event = fuc;
        m_fLooftime = fLooftime;

        if (m_fWaitTime > 0)
        {
            m_bWaitflag = true;//대기 플레그 사용
        }
        else
        {
            m_bWaitflag = false;
        }
            
        // Zero acts as the "not yet started" marker that Play checks; Close resets it too.
        m_fStartTime = 0;
    }

    //타이머 종료
    public void Close()
    {
        m_bDeleted = true;
        m_fStartTime = 0;
    }

    //메세지 호출
    public void OnceRun()
    {
        // Runs at most once per registration, right after any initial wait. Returning false from
        // the callback stops the timer.
        if (m_bOnce) {return;}
        m_bOnce = true;

        m_fStartTime = Time.time;
        if (cbfuc_Event != null)
        {
            if (!cbfuc_Event())
            {
                m_bDeleted = true;
            }
        }
    }

    //타이머 등록 호출
    public bool Play()
    {
        //지워진 상태
        if (m_bDeleted) {return false;}

        //첫 호출일때
        if (m_fStartTime == 0f)
        {
            m_fStartTime = Time.time;
            return true;
        }

        //대기 시간이 플레그 일때
        if (m_bWaitflag)
        {
            float fWait = Time.time - m_fStartTime;

            //대기 시간이 채워지지 않았을 경우
            if (fWait < m_fWaitTime) { return true; }
        }
        
        //대기 플레그 끄기
        m_bWaitflag = false;

        //일회 호출 수행
        OnceRun();

        //지정시간 끝났을경우
        float fTime = Time.time - m_fStartTime;
        if (fTime > m_fLooftime)
        {
            //메세지 호출
            if (cbfuc_Event != null)
            {
                if(!cbfuc_Event())
                {
                    m_bDeleted = true;
                    return false;
                }
            }
            // The start is taken again after the callback, so intervals are measured from the last
            // firing and any lag is not carried over.
            m_fStartTime = Time.time;
        }
        return true;
    }
}
#endregion

#region CWTimerManager

//타이머 관리
public class CWTimerManager
{
    private CWTimerEvent[] m_List;        //리스트

    const int m_nMaxCount = 5;          //최대 크기
    int m_nCount;

    //생성자
    public CWTimerManager()
    {
        m_List = new CWTimerEvent[m_nMaxCount];
    }

    //타이머 등록
    public void AddTimer(CWTimerEvent.CallBack_TimerEvent fuc, float fLooftime, float fWaitTime = 0)
    {
        ++m_nCount;
        // The index moves before the slot is written, so the first timer goes to slot 1. The sixth
        // AddTimer wraps around and replaces the first timer.
        m_nCount %= m_nMaxCount;
        m_List[m_nCount] = null;//메모리 초기
        m_List[m_nCount] = new CWTimerEvent();
        m_List[m_nCount].RegTimer(fuc, fLooftime, fWaitTime);
    }

    //타이머 삭제
    public void DeleteTimer(int nIndex)
    {
        m_List[nIndex] = null;//메모리 초기
    }

    public void Play()
    {
        for (int i = 0; i < m_nMaxCount; i++)
        {
            if (m_List[i] != null)
            {
                // The return value is ignored. A timer that stopped itself stays in its slot and
                // returns false from then on.
                m_List[i].Play();
            }
        }
    }

}

#endregion

public class TimerLoofValue
{
    struct TData
    {
        public float m_fStart;
        public float m_fDelay;
        
        public int m_nCount;    //반복횟수
        public int m_nNowCount; //현재횟수

        public bool m_bflag;
    }

    TData[] m_Array;

    /// <summary>
    /// ncnt fixes the number of slots; num in RegFlag and Result must be below it.
    /// </summary>
    public TimerLoofValue(int ncnt)
    {
        m_Array = new TData[ncnt];
    }

    //넘버,주기시간,반복횟수
    public void RegFlag(int num, float fLoofTime, int ncnt = 0)
    {
        m_Array[num].m_fDelay = fLoofTime;
        m_Array[num].m_fStart = Time.time;
        m_Array[num].m_nCount = ncnt;
        m_Array[num].m_nNowCount = 0;
        m_Array[num].m_bflag = true;
    }

    public float Result(int num)
    {
        if (!m_Array[num].m_bflag) { return 0; }
        
        float fTime = Time.time - m_Array[num].m_fStart;

        //호출 주기 값이 크면
        if (fTime < m_Array[num].m_fDelay)
        {
            // The phase runs from 0 to PI over one period, so the value rises from 0 to 1 and
            // back. For example, with a delay of 2 and fTime 0.5, the result is sin(PI/4), about
            // 0.707.
            float fWant = fTime * Mathf.PI / m_Array[num].m_fDelay;
            return Mathf.Sin(fWant);
        }
        
        // The call that crosses the period end returns 0 and begins the next period. A count of 0
        // repeats forever.
        m_Array[num].m_nNowCount++;
        
        //반복이 있을경우 끝났으면
        if ((m_Array[num].m_nCount > 0) && (m_Array[num].m_nNowCount >= m_Array[num].m_nCount))
        {
            m_Array[num].m_bflag = false;
            m_Array[num].m_fStart = 0;
        }
        else
        {
            m_Array[num].m_fStart = Time.time;
        }

        return 0;
    }
}
