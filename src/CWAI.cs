/*
 * Runs a spawned helper unit that lives for a set time and repeatedly picks a target, chases it or
 * shoots it. Start fixes the unit's height and starts the Run coroutine. Each Run cycle waits,
 * asks AllowAttack for a target in range, and then either attacks or follows. The value returned
 * by Attack or Follow sets how long to wait before the next cycle. TurnChar and the Move coroutine
 * work on the shared m_gEnemy target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CWAI : MonoBehaviour 
{
    public string attackname;
    Animation m_Animation;

    public float m_Range = 5f;
    public float m_Damage = 10f;
    public float m_Delaytime = 1f;
    public float m_Speed = 5f;
    public float m_Lifetime = 2f;

    public ParticleSystem _ParticleSystem;

    public float m_fHeight = 5f;

    public NPC m_gOwner;

    private int m_nWave;

    NPC m_gEnemy;
    float m_fDist;

    TweenRotation m_TweenRotation;

    void Start()
    {
        m_nWave = SingleTon<StageMgr>.Instance.GetWave();

        m_Animation = GetComponentInChildren<Animation>();

        StartCoroutine("Run");

        // The unit removes itself after m_Lifetime seconds, whatever the state of the loop.
        Destroy(gameObject, m_Lifetime);

        // Y포지션 강제 이동
        Vector3 _pos = transform.position;
        _pos.y = m_fHeight;
        transform.position = _pos;

        m_TweenRotation = gameObject.AddComponent<TweenRotation>();
    }

    void ShotStop()
    {
        if (_ParticleSystem)
            _ParticleSystem.Stop();

        m_Animation.CrossFade(m_Animation.clip.name);
    }

    void Shot()
    {
        if (_ParticleSystem)
            _ParticleSystem.Play();
    }

    protected void TurnChar(Vector3 _Way)
    {
        // Turns the direction into a yaw from +Z toward +X, in degrees.
        float fAngle = Mathf.Atan2(_Way.x, _Way.z) * Mathf.Rad2Deg;

        m_TweenRotation.from = transform.eulerAngles;
        m_TweenRotation.to = new Vector3(0, fAngle, 0);

        // Shifts the start angle so the tween turns the short way round. Example: from 350 to 10
        // is a difference of 340, so from becomes -10 and the turn is 20 degrees.
        if (m_TweenRotation.from.y - m_TweenRotation.to.y > 180)
        {
            m_TweenRotation.from.y -= 360;
        }
        else if (m_TweenRotation.from.y - m_TweenRotation.to.y < -180)
        {
            m_TweenRotation.from.y += 360;
        }

        m_TweenRotation.ResetToBeginning();
        m_TweenRotation.PlayForward();
    }

    bool AllowAttack()
    {
        // A unit whose owner is a mob targets player characters, and any other unit targets
        // enemies. The unit turns toward the target even when the target is out of range.
        if ( m_gOwner.IsMob() )
            m_gEnemy = SingleTon<NPCMgr>.Instance.FindEnemyChar();
        else
            m_gEnemy = SingleTon<NPCMgr>.Instance.FindEnemy();

        if (!m_gEnemy)
            return false;

        TurnChar(m_gEnemy.transform.position - transform.position);

        m_fDist = Vector3.Distance(transform.position, m_gEnemy.transform.position);

        if ( m_fDist < m_Range)
            return true;

        return false;
    }

    float Follow()
    {
        // With no target, the owner is stored as m_gEnemy and 0 is returned, so the next cycle
        // waits only m_Delaytime. AllowAttack picks a target again at the start of each cycle.
        if (m_gEnemy == null)
        {
            m_gEnemy = m_gOwner;
            m_Animation.CrossFade(m_Animation.clip.name);
            return 0;
        }

        TurnChar(m_gEnemy.transform.position - transform.position);
        m_Animation.CrossFade("Run");

        StartCoroutine("Move");
        ShotStop();

        // The wait is based on the distance to the target. For example, distance 12 at speed 5
        // gives 2.4 seconds.
        return m_fDist / m_Speed;
    }

    float Attack()
    {
        ParticleSystem _Particle = GetComponentInChildren<ParticleSystem>();
        if (_Particle != null)
            _Particle.Play();

        Shot();
        m_Animation.CrossFade(attackname);
        m_gEnemy.Hit(string.Empty, m_Damage, SingleTon<CameraMgr>.Instance.Focus == this , false);

        // The next cycle starts after the attack clip has finished playing.
        return m_Animation[attackname].length;
    }

    public void SetDamage(float ndamage)
    {
        // Adds to the current damage, so repeated calls build up.
        m_Damage += ndamage;
    }

    // 타겟 포지션 부근까지만 이동한다
    IEnumerator Move()
    {
        Vector3 vDir = m_gEnemy.transform.position - transform.position;
        float fdist = Vector3.Distance(m_gEnemy.transform.position,transform.position) - (m_Range-1f);

        // The end point lies on the way to the target, m_Range - 1 short of it.
        Vector3 vEnd = transform.position + vDir.normalized*fdist;
        vEnd.y = transform.position.y;

        while (true)
        {
            if (m_gEnemy == null)
                break;

            transform.position = Vector3.MoveTowards(transform.position, vEnd, m_Speed * Time.deltaTime);

            fdist = Vector3.Distance(transform.position, vEnd);
            if (fdist < 0.2)
                break;

            yield return null;
        }
    }

    IEnumerator Run()
    {
        while( true)
        {
            yield return new WaitForSeconds(m_Delaytime);

            float ftime = 0;

            if (AllowAttack())
                ftime = Attack();
            else
                ftime = Follow();     

            yield return new WaitForSeconds(ftime);
        }
    }
}
