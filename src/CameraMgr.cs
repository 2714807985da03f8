/*
 * Moves the camera for a chosen character: it snaps to the character's camera dummy, follows it
 * each frame when the character allows following, and can shake for a short time. SetCamera sets
 * the focus and the base position. Update first applies the shake around _Position and then, when
 * following, replaces both the position and _Position. ShakeStart and ShakeEnd use the _Shaking
 * flag so that only one shake runs at a time.
 */
using UnityEngine;

// 0 : 메인 , 1 : 타워 , 2 ~ 5 : 캐릭터
public class CameraMgr : SingleTon<CameraMgr>
{
    public float Maxangle = 60f;

    NPC m_focus;

    float m_fStartAngle;
    public static int m_Select = 0;

    bool _Shaking = false;
    float _Shake = 0f;
    Vector3 _Position;

    float m_fy = 0f;

    public void Clear()
    {
        Focus = null;
        m_Select = 0;
    }

    public void SetCamera(int _Num)
    {
        // Cancels any shake, so the base position read from the dummy is not offset.
        ShakeEnd();

        m_Select = _Num;

        Focus = SingleTon<NPCMgr>.Instance.GetCharList(_Num);
        if (Focus == null)
            return;

        transform.position = Focus.GetCameraDummy().position;
        _Position = transform.position;
        transform.rotation = Focus.GetCameraDummy().rotation;

        m_fStartAngle = Focus.GetCameraDummy().eulerAngles.y;
    }

    void FixedUpdate()
    {
    }

    // 살아 있는 캐릭터중 하나를 보여준다
    public void FindAllowUser()
    {        
        // Chooses the first character, in list order, whose HP is above 0. If none is alive, the
        // camera does not change.
        for (int i = 0; i < SingleTon<NPCMgr>.Instance.GetCharListCnt(); i++)
        {
            StageNPC0 _npc = (StageNPC0)SingleTon<NPCMgr>.Instance.GetCharList(i);
            if (_npc != null)
            {
                if (_npc.GetNowHP() > 0)
                {
                    SetCamera(i);
                    return;
                }
            }
        }      
    }

    public NPC Focus
    {
        get { return m_focus; }
        set 
        {
            m_focus = value;
        }
    }

    void Update()
    {
        if (_Shake > 0f)
        {
            // Each frame the camera jitters at a random point within 0.05 units of the base
            // position. _Shake counts down in seconds, so ShakeStart(0.5) gives about half a
            // second of shaking.
            transform.localPosition = _Position + Random.insideUnitSphere * 0.05f;
            _Shake -= Time.deltaTime * 1f;
            // The shake is over: a second later ShakeEnd lets the next one start.
            if (_Shake <= 0f)
                Invoke("ShakeEnd", 1f);
        }
        else
        {
            _Shake = 0f;
            transform.localPosition = _Position;
        }
        if (Focus != null && Focus.IsCameraFollow() )
        {
            Vector3 vtemp = Focus.GetCameraDummy().position;

            float fDist = Vector3.Distance(Focus.transform.position, vtemp);
            Vector3 vDir = vtemp - Focus.transform.position;
            vDir.Normalize();

            // Keeps the direction from the character to its dummy but scales the distance. For
            // example, a dummy 4 units away with g_fRate 0.5 puts the camera 2 units from the
            // character.
            transform.position = Focus.transform.position + vDir * fDist * StageInfo.g_fRate;
            _Position = transform.position;
            transform.rotation = Focus.GetCameraDummy().rotation;
        }
    }

    public void ShakeStart(float _Shake)
    {
        // A new shake is ignored while one is running. The base position is taken at the start of
        // the shake.
        if (!_Shaking)
        {
            _Position = transform.localPosition;
            _Shaking = true;
            this._Shake = _Shake;
        }
    }

    void ShakeEnd()
    {
        _Shaking = false;
        _Shake = 0f;
    }
}
