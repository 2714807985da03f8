/*
 * Base behaviour for every character and mob. It loads a body prefab and a weapon, walks a Path
 * one waypoint at a time with the self-restarting Move coroutine, and on arrival in the Battle
 * stage starts the Run loop. Run alternates Aim, Shot and Reload: SetAni picks the state and its
 * clip name, Action carries the state out, and Judgement rolls damage against _EnemyList and calls
 * Hit on each target. m_NPCState and m_szAnimation are shared between SetAni, Action and Run, and
 * m_bStoped pauses both coroutines through StopFuc. LoadPrefab("NPC") must run before
 * LoadPrefab("Weapon"), because the weapon is parented to a hand dummy found in the body.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CyraLio;
using CWData;
using UnityEngine;

public class NPC : MonoBehaviour
{
	/// <summary>
	/// SetAni builds the clip name for Reload, Shot, Aim and Ready from the weapon type; Move, Die
	/// and Skill take the name passed in.
	/// </summary>
	public enum NPCState
	{
		Ready,
		Move,
		Aim,
		Shot,
		Die,
		Reload,
		Skill
	}

    /// <summary>
    /// Shown for one second after each hit by ShowHP. Update turns it toward the camera while it is
    /// visible.
    /// </summary>
    public UISlider _SliderHP;
    public TableMgr.Skill m_kActiveSkill;
    /// <summary>
    /// Driven by TurnChar. FeverStart halves its duration to 0.375 and FeverEnd restores 0.75.
    /// </summary>
    public TweenRotation _TweenRotation;
    public Transform _CameraDummy;
    public AudioSource _AudioSource;

    /// <summary>
    /// Identifies the character prefab. ChangeWeapon uses it to ask PlayerMgr for the weapon, and
    /// NPCMgr looks NPCs up by it.
    /// </summary>
    public int _PrefabNum;
    /// <summary>
    /// Slot index. The HP key published by _HP uses this value plus one.
    /// </summary>
    public int _ListNum;
    public float fTimetest = 1.1f;

    protected float m_hp;
    protected Animation _Animation;
	
    /// <summary>
    /// Filled by LoadPrefab("NPC"): index 0 is the right-hand dummy and index 1 the left. Weapons
    /// and AttachObject go on index 0.
    /// </summary>
    Transform[] _GunDummy = new Transform[2];
	protected Weapon _Weapon;
	/// <summary>
	/// While true, Hit applies no damage. PvpResen sets it for the PVP invincibility time and
	/// DisableMujuk clears it.
	/// </summary>
	public bool Mujuk;

    /// <summary>
    /// Clamps HP at 0. For non-mobs it also publishes the value to CWVariableMgr under a
    /// slot-numbered key. For example, with _ListNum 2, setting -5 stores 0 and publishes "0" under
    /// the key built from 3.
    /// </summary>
    protected float _HP
    {
        get { return m_hp; }
        set
        {
            m_hp = value;
            if (m_hp < 0)
            {
                m_hp = 0;
            }
            if(IsMob() == false)
            {
                string szName = string.Format("{0}번슬롯HP",_ListNum + 1); 
                SingleTon<CWVariableMgr>.Instance.UpdateString(szName,m_hp.ToString());
            }
            
        }
    }

    public virtual bool IsZombi() { return false; }
	public virtual bool IsMob()
    {
        return false;
    }

    /// <summary>
    /// Both Hit and NPCMgr.FindEnemy use this check. An NPC that is dead, walking or idle (Ready)
    /// can't be hit or picked as a target.
    /// </summary>
    public virtual bool IsAttackAllow()
    {
        if(_HP <= 0)
        {
            return false;
        }
        if(GetState() == NPCState.Move)
        {
            return false;
        }
        if (GetState() == NPCState.Ready)
        {
            return false;
        }
        if (GetState() == NPCState.Die)
        {
            return false;
        }
        return true;
    }

    public int GetNumber()
    {
        return _ListNum;
    }

    public virtual void SetNPC(int _PrefabNum, int _ListNum)
    {
        this._PrefabNum = _PrefabNum;
        this._ListNum = _ListNum;
    }
    public float GetNowHP()
    {
        return _HP;
    }
	/// <summary>
	/// With the default of 1, the HP slider fraction equals raw HP unless a subclass overrides
	/// this.
	/// </summary>
	public virtual float GetHPMax()
	{
		return 1;
	}

	public virtual float GetDamage()
	{
        return 0;
	}
    public virtual float GetExtraDamage()
    {
        return 0;
    }
    public virtual float GetHitRate()
    {
        return 0;
    }

    public virtual int GetCriticalDamage()
    {
        return 0;
    }
    public virtual int GetCriticalRate()
    {
        return 0;
    }
    public virtual float GetDef()
    {
        return 0;
    }
    public virtual float GetEvasionRate()
    {
        return 0;
    }
    public virtual void EndSkill()
    {
        m_kActiveSkill = null;
    }
    public virtual void BeginSkill(TableMgr.Skill skill)
    {
        m_kActiveSkill = skill;
    }
    public virtual void ApplaySkill(TableMgr.Skill skill)
    {

    }
    /// <summary>
    /// Parents the object to the right-hand dummy with an identity local transform. _GunDummy[0]
    /// must already be set by LoadPrefab("NPC").
    /// </summary>
    public void AttachObject(GameObject _Prefab)
    {
        _Prefab.transform.parent = _GunDummy[0];
        _Prefab.transform.localPosition = Vector3.zero;
        _Prefab.transform.localRotation = Quaternion.Euler(Vector3.zero);
        _Prefab.transform.localScale = Vector3.one;
    }
    public void CheckWeapon()
    {
        ShowWeapon(true);
    }
    /// <summary>
    /// Destroys the current weapon and loads the weapon PlayerMgr assigns to this _PrefabNum.
    /// </summary>
    public void ChangeWeapon(int nWeapon)
    {
        Destroy(_Weapon.gameObject);
        LoadPrefab("Weapon", SingleTon<PlayerMgr>.Instance.GetCharWeapon(_PrefabNum));
    }

    public void ShowWeapon(bool flag)
    {
        if(_Weapon != null)
        {
            _Weapon.gameObject.SetActive(flag);
        }
        
    }

    public GameObject FindDummy(string szname)
    {
        return CWLib.FindChild(this.gameObject, szname);
    }
    protected virtual int GetEquipBullet()
    {
        return 0;
    }
	/// <summary>
	/// A negative number means nothing to load. The "Weapon" branch needs the hand dummy and seeds
	/// the magazine from GetEquipBullet. The "NPC" branch caches the Animation component and the
	/// two hand dummies.
	/// </summary>
	protected void LoadPrefab(string _PrefabType, int _PrefabNum)
	{
        if(_PrefabNum < 0)
        {
            return;
        }
		GameObject _Object = SingleTon<ResourceMgr>.Instance.GetPrefab(_PrefabType, _PrefabNum);
        switch (_PrefabType)
        {
            case "Weapon":
                _Object.transform.parent = _GunDummy[0];
                _Object.transform.localPosition = Vector3.zero;
                _Object.transform.localRotation = Quaternion.Euler(Vector3.zero);
                _Object.transform.localScale = Vector3.one;
                _Weapon = _Object.GetComponent<Weapon>();
                _Weapon.SetWeapon(_PrefabNum, GetEquipBullet());
                break;

            case "NPC":
                _Object.transform.parent = transform;
                _Object.transform.localPosition = Vector3.zero;
                _Object.transform.localRotation = Quaternion.Euler(Vector3.zero);
                _Object.transform.localScale = Vector3.one;
                _Animation = _Object.GetComponent<Animation>();
                // Bone paths follow a Biped rig; a model with other bone names leaves the dummy
                // null.
                _GunDummy[0] = _Object.transform.Find("Root/Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/gun_dummy");
                _GunDummy[1] = _Object.transform.Find("Root/Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 L Clavicle/Bip001 L UpperArm/Bip001 L Forearm/Bip001 L Hand/gun_dummy_l");

                break;
        }

	}

	/// <summary>
	/// Atan2(x, z) gives a yaw where +z is 0° and +x is 90°, in the range -180..180. The start
	/// angle is then unwrapped so the tween takes the short way. Example: facing 350 with target
	/// -90 gives a difference of 440, so from becomes -10 and the tween turns 80° instead of 440°.
	/// </summary>
	protected void TurnChar(Vector3 _Way)
	{
		float _Ang = Mathf.Atan2(_Way.x, _Way.z) * Mathf.Rad2Deg;
		_TweenRotation.from = transform.eulerAngles;
		_TweenRotation.to = new Vector3(0, _Ang, 0);
		if (_TweenRotation.from.y - _TweenRotation.to.y > 180)
		{
			_TweenRotation.from.y -= 360;
		}
		else if (_TweenRotation.from.y - _TweenRotation.to.y < -180)
		{
			_TweenRotation.from.y += 360;
		}
		_TweenRotation.ResetToBeginning();
		_TweenRotation.PlayForward();
	}
	private bool m_bCameraFollow = true;
	public Transform GetCameraDummy()
	{
		return _CameraDummy;
	}
    public bool IsCameraFollow()
    {
        return m_bCameraFollow;
    }

    /// <summary>
    /// The getter scales the stored value by one plus attack speed; _Fever 2 with attack speed 0.5
    /// reads as 3. GetAnitime divides clip length by this value, so a higher Fever shortens each
    /// Run wait.
    /// </summary>
    float _Fever = 1;
    public float Fever
    {
        set { _Fever = value; }
        get { return _Fever + _Fever * GetAttackSpeed(); }
    }
	/// <summary>
	/// Judgement rolls a hit for each entry and skips null entries. RangeCheck is called right
	/// before Judgement as the override hook.
	/// </summary>
	protected List<NPC> _EnemyList = new List<NPC>();
    
    /// <summary>
    /// Draws a new path, puts the NPC on its last point and runs MoveEnd as if it had just arrived.
    /// It then forces Aim and unpauses.
    /// </summary>
    public void ReStart()
    {
        _Path = SingleTon<PathMgr>.Instance.GetCharPath();
        _PathStep = _Path._Path.Count - 1;
        transform.localPosition = _Path._Path[_PathStep];
        MoveEnd();
        SetAni(NPCState.Aim);
        Play();
    }
  
    protected Path _Path;
    protected int _PathStep;
	public float _MoveSpeed;

    /// <summary>
    /// While true, StopFuc keeps yielding, so Move and Run freeze at their next step.
    /// </summary>
    bool m_bStoped;
    Vector3 m_vDir;
    public void Play()
    {
        m_bStoped = false;
    }
    public void Stop()
    {
        m_bStoped = true;
    }
    string _Result;
    float _LastDamage;

   
    int nnCount;
    /// <summary>
    /// StopAllCoroutines also cancels Move and Run. After the delay only Run is restarted, so a
    /// walk in progress does not resume.
    /// </summary>
    public void SetStun(float ftime)
    {
        StopAllCoroutines();
        StartCoroutine(StunRun(ftime));
    }
    IEnumerator StunRun(float ftime)
    {
        yield return new WaitForSeconds(ftime);
        yield return StartCoroutine("Run");
    }

    public virtual void ClearSkill()
    {
        
    }
    protected virtual float GetAttackSpeed()
    {
        return 0;
    }
    /// <summary>
    /// Doubles the animation rate factor and makes turns twice as fast.
    /// </summary>
    public void FeverStart()
    {
        Fever = 2.0f;
        _TweenRotation.duration = 0.375f;
    }
    public void FeverEnd()
    {
        Fever = 1.0f;
        _TweenRotation.duration = 0.75f;
    }
   
    public NPC _Enemy;

    /// <summary>
    /// Snaps to the first waypoint and faces the second. On a one-point path the step clamps to 0,
    /// so TurnChar gets a zero vector and Atan2 yields yaw 0.
    /// </summary>
    protected virtual void StartPos()
    {
        transform.position = _Path._Path[0];
        _PathStep = 1;
        if (_PathStep >= _Path._Path.Count)
        {
            _PathStep = _Path._Path.Count - 1;
        }
        TurnChar(_Path._Path[_PathStep] - transform.position);
    }
    /// <summary>
    /// With no path it refills PathMgr's pool and draws one. A valid _PathStep repositions the NPC
    /// through StartPos; otherwise another path is drawn without moving. The implicit bool test
    /// treats a destroyed Path as absent.
    /// </summary>
    public virtual void MoveStart()
    {
        if(_Path == null)
        {
            SingleTon<PathMgr>.Instance.ResetData();
            _Path = SingleTon<PathMgr>.Instance.GetCharPath();
            Debug.Log("Path reset!!");
        }
        if (_Path)
        {
            if (_PathStep >= 0 && _PathStep < _Path._Path.Count)
            {
                StartPos();
            }
            else
            {
                _Path = SingleTon<PathMgr>.Instance.GetCharPath();
            }
        }
       
        _Animation.CrossFade("Run");
        m_bMoveEnd = false;
        StartCoroutine("Move");
    }

    /// <summary>
    /// CancelInvoke before Invoke makes repeated hits push the hide time back instead of stacking
    /// hides.
    /// </summary>
    void ShowHP()
    {
        if (_SliderHP) _SliderHP.gameObject.SetActive(true);
        CancelInvoke("HideHP");
        Invoke("HideHP", 1.0f);
    }
    protected void HideHP()
    {
        if (_SliderHP) _SliderHP.gameObject.SetActive(false);
    }
	// Update is called once per frame
	void Update()
	{
        if (_SliderHP == null)
        {
            return;
        }
        if (_SliderHP.gameObject.activeSelf == true)
        {
            _SliderHP.transform.LookAt(SingleTon<CameraMgr>.Instance.transform);
        }
    }
    /// <summary>
    /// Each resumption first waits out any pause, then steps toward the current waypoint by
    /// _MoveSpeed * deltaTime; speed 5 at deltaTime 0.02 moves 0.1 units. Within 0.1 of the
    /// waypoint it advances and turns, and after the last one it calls MoveEnd. It continues by
    /// starting a new Move rather than looping.
    /// </summary>
    IEnumerator Move()
    {
		yield return StartCoroutine("StopFuc");
        if (Vector3.Distance(transform.localPosition, _Path._Path[_PathStep]) >= 0.1f)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, _Path._Path[_PathStep], _MoveSpeed * Time.deltaTime);
            StartCoroutine("Move");
        }
        else
        {
            if (_PathStep < _Path._Path.Count - 1)
            {
                _PathStep++;
                TurnChar(_Path._Path[_PathStep] - transform.position);
                StartCoroutine("Move");
            }
            else
            {
                MoveEnd();
            }
        }
    }
    /// <summary>
    /// Marks arrival first, so IsMoveEnd is true even for a dead NPC. In Battle it starts Run and
    /// plays the Aim clip; otherwise it plays the weapon's idle clip.
    /// </summary>
    protected virtual void MoveEnd()
    {
        m_bMoveEnd = true;
        if (_HP <= 0)
        {
            return;
        }
        if(SingleTon<StageMgr>.Instance.GetState() == StageMgr.GameState.Battle)
        {
            BattleStart();
            SetAni(NPCState.Aim);
            _Animation.CrossFade(m_szAnimation);
            
        }
        else
        {
            if(_Weapon == null)
            {
                Debug.Log("");
                return;
            }
            string szTemp = "Idle" + _Weapon.GetType();
            _Animation.CrossFade(szTemp);
            
            SetAni(NPCState.Aim);
        }
        m_bCameraFollow = true;

    }

    protected virtual void RangeCheck() { }
    public virtual void SetRange(float fRange){}
    /// <summary>
    /// For each target, a roll of 0.00–99.99 hits if it is no more than hit rate minus evasion; hit
    /// 80 with evasion 10 hits on rolls up to 70. A roll of 0–99 under the crit rate adds crit
    /// damage. Defence is subtracted with a floor of 1, the result is scaled by the weapon's
    /// distance factor, and the skill fraction is added. Example: damage 30 + crit 20 - def 10 =
    /// 40, times factor 0.5 = 20, plus 50% skill = 30.
    /// </summary>
    public void Judgement(float fskildamage = 0)
    {
        if (this == null)
            return;
        if (_EnemyList == null)
        {
            return;
        }
            
        for (int i = 0; i < _EnemyList.Count; ++i)
        {
            if(_EnemyList[i] == null)
            {
                continue;
            }
            if (UnityEngine.Random.Range(0, 10000) / 100.0f <= GetHitRate() - _EnemyList[i].GetEvasionRate())
            {
                _LastDamage = GetDamage();
                if (UnityEngine.Random.Range(0, 100) < GetCriticalRate())
                {
                    _Result = "Critical";
                    _LastDamage += GetCriticalDamage();
                }
                else
                {
                    _Result = "Hit";
                }
                _LastDamage = Mathf.Clamp(_LastDamage - _EnemyList[i].GetDef(),1,float.PositiveInfinity);
                _LastDamage *= SingleTon<TableMgr>.Instance.GetWeaponDistanceDamage(_Weapon.GetNum(), Vector3.Distance(transform.localPosition, _EnemyList[i].transform.localPosition));
                _LastDamage += _LastDamage * fskildamage;
            }
            else
            {
                _Result = "Miss";
                _LastDamage = 0;
            }
            _EnemyList[i].Hit(_Result, _LastDamage,SingleTon<CameraMgr>.Instance.Focus == this, IsZombi());
        }
    }
    
    /// <summary>
    /// Targets that are walking, idle or dead ignore hits completely. HitEnd runs before Die, so
    /// the killing hit still plays its sound and updates the bar.
    /// </summary>
    public void Hit(string _Result, float _LastDamage, bool _Focus,bool isZombi)
    {
        if(IsAttackAllow() == false)
        {
            return;
        }
        if (_HP > 0)
        {
            if(Debuging.g_Mujuk == true && IsMob() == false)
            {
                return;
            }
            if(Mujuk == true)
            {
                return;
            }
            _HP -= _LastDamage;
            HitEnd(_Result, _LastDamage, _Focus, isZombi);
            if (_HP <= 0)
            {
                Die();
            }
        }
    }

    /// <summary>
    /// Volume is read from PrefsMgr on every hit, so FX setting changes apply at once.
    /// </summary>
    protected virtual void HitEnd(string _Result, float _LastDamage, bool _Focus, bool isZombi)
    {
        _AudioSource.volume = SingleTon<PrefsMgr>.Instance.GetFX();
        _AudioSource.Play();
        ShowHP();
		if (_SliderHP) _SliderHP.value = _HP / GetHPMax();
    }
    public virtual float UpdateHP()
    {
        _SliderHP.value = _HP / GetHPMax();
        return _SliderHP.value;
    }
    void DisableMujuk()
    {
        Mujuk = false;
    }
    /// <summary>
    /// Invoked three seconds after a PVP death; it returns early if the object is inactive. It
    /// restarts Run in Aim and spawns an effect on this transform. When PvpMgr defines an
    /// invincibility time, it sets Mujuk and schedules DisableMujuk for that time.
    /// </summary>
    protected virtual void PvpResen()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (!gameObject.activeSelf)
        {
            return;
        }
        StartCoroutine("Run");
        SetAni(NPCState.Aim);
        SingleTon<EffectMgr>.Instance.CreateEffect(transform, 18);

        if (SingleTon<PvpMgr>.Instance.m_kPVP.InvincibleTime > 0)
        {
            Mujuk = true;
            Invoke("DisableMujuk", SingleTon<PvpMgr>.Instance.m_kPVP.InvincibleTime);
        }
    }
    /// <summary>
    /// In PVP it counts the kill on the UI (a mob's death counts as an enemy kill) and schedules
    /// PvpResen; Invoke is not cancelled by StopAllCoroutines. m_bBattleEnd is only set outside
    /// PVP, before the DieFuc hook.
    /// </summary>
    protected void Die()
    {
        if (SingleTon<SystemMgr>.Instance.m_Mode == SystemMgr.GAMEMODE.PVP)
        {
            if (IsMob())
            {
                BaseWindow<PVPUI>.Instance.AddEnemyKill();
            }
            else
            {
                BaseWindow<PVPUI>.Instance.AddAllyKill(); 
            }
            
            _Animation.CrossFade("Die");
            //do respen
            Invoke("PvpResen", 3f);
            StopAllCoroutines();
            return;
        }
       
        _Animation.CrossFade("Die");
        m_bBattleEnd = true;
        DieFuc();
        StopAllCoroutines();

    }
  

    
    protected virtual void DieFuc()
    {

    }
    bool m_bMoveEnd;
    public bool IsMoveEnd()
    {
        return m_bMoveEnd;
    }
    bool m_bBattleEnd;
    /// <summary>
    /// A dead NPC counts as finished whatever the flag says.
    /// </summary>
    public bool IsBattleEnd()
    {
        if(_HP <= 0)
        {
            return true;
        }
        return m_bBattleEnd;
    }
    NPCState m_NPCState;
    public NPCState GetState()
    {
        return m_NPCState;
    }
    /// <summary>
    /// Depends on the current state rather than on the motion passed in: Aim always waits 0.6 s.
    /// Otherwise a 1.2 s clip at Fever 2 gives 0.6 s.
    /// </summary>
    public float GetAnitime(string szMotion)
    {
        if(m_NPCState == NPCState.Aim)
        {
            return 0.6f;
        }
        else
        {
            return _Animation[szMotion].length / Fever;
        }
    }
    string m_szAnimation;
    /// <summary>
    /// Setting m_bStopAni ends any running WaitAniTime wait. The four weapon states need _Weapon
    /// set, and Shot also makes the weapon visible. In the default case an omitted name leaves
    /// m_szAnimation empty rather than null.
    /// </summary>
    public void SetAni(NPCState nState, string szAniName = "")
    {
        m_bStopAni = true;
        m_NPCState = nState;
        switch (m_NPCState)
        {
            case NPCState.Reload:
                m_szAnimation = "Reload" + _Weapon.GetType();
                break;

            case NPCState.Shot:
                m_szAnimation = "Shot" + _Weapon.GetType();
                CheckWeapon();
                break;

            case NPCState.Aim:
                m_szAnimation = "Aim" + _Weapon.GetType();
                break;


            case NPCState.Ready:
                m_szAnimation = "Idle" + _Weapon.GetType();
                break;

            default:
                m_szAnimation = szAniName;
                break;

        }
    }

    /// <summary>
    /// Run starts after a random delay of 0–1.2 s, so NPCs that start together don't fire in step.
    /// </summary>
    public virtual void BattleStart()
    {
        StartCoroutine("Run");
        m_bBattleEnd = false;
    }

    public virtual void BattleEnd()
    {
        string szTemp = "Idle" + _Weapon.GetType();
        _Animation.CrossFade(szTemp);
    }

  
    /// <summary>
    /// True only when alive and in Shot, Aim, Reload or Ready; Move, Die and Skill return false.
    /// </summary>
    public bool IsSkillEnable()
    {
        if(_HP <= 0)
        {
            return false;
        }
        if (m_NPCState == NPCState.Shot)
        {
            return true;
        }

        if (m_NPCState == NPCState.Aim)
        {
            return true;
        }
        if (m_NPCState == NPCState.Reload)
        {
            return true;
        }
        if (m_NPCState == NPCState.Ready)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Faces the enemy and pitches the weapon 5° per unit of height difference; an enemy 2 units
    /// higher gives 10°.
    /// </summary>
    public void SetEnemy(NPC gEnemy)
    {
        _Enemy = gEnemy;
        TurnChar(_Enemy.transform.position - transform.position);
        Vector3 vAngle = _Weapon.transform.localEulerAngles;
        float fHeight = _Enemy.transform.position.y - transform.position.y;
        vAngle.x = fHeight * 5;
        _Weapon.transform.localEulerAngles = vAngle;
    }
    public void AimEnd()
    {
    }
  
    /// <summary>
    /// Carries out the current state and then cross-fades m_szAnimation. It returns false only when
    /// there is no clip name or Aim finds no target; Run treats that as losing the fight. In Shot
    /// with no enemy it just plays the clip. An empty magazine triggers a reload; otherwise it
    /// fires, runs RangeCheck and applies Judgement.
    /// </summary>
    bool Action()
    {
        if(m_szAnimation == null)
        {
            return false;
        }
        switch (m_NPCState)
        {
            case NPCState.Shot:
                if (_Enemy == null)
                {
                    return true;
                }
                int _Bullet = _Weapon.GetBullet();
                if (_Bullet <= 0)
                {
                    _Weapon.Reload(GetEquipBullet());
                    SetAni(NPCState.Reload);
                    m_NPCState = NPCState.Reload;
                }
                else
                {
                    _Weapon.Shot();
                    RangeCheck();
                    Judgement();
                }
                break;

            case NPCState.Aim:
                FindEnemy();
                if (_Enemy == null)
                {
                    return false;
                }

                TurnChar(_Enemy.transform.position - transform.position);
                Vector3 vAngle = _Weapon.transform.localEulerAngles;
                float fHeight = _Enemy.transform.position.y - transform.position.y;
                vAngle.x = fHeight * 5;
                _Weapon.transform.localEulerAngles = vAngle;
                break;
            case NPCState.Die:
                DieFuc();
                break;


        }
        _Animation.CrossFade(m_szAnimation);
        return true;
    }

    /// <summary>
    /// Drops a dead target. When there is no target it asks NPCMgr for a random attackable mob but
    /// still returns false, so callers check _Enemy rather than the result.
    /// </summary>
    protected virtual bool FindEnemy()
    {
        if (_Enemy != null &&  _Enemy.GetNowHP() <= 0)
        {
            
            _Enemy = null;
        }
        if (_Enemy == null)
        {
            _Enemy = SingleTon<NPCMgr>.Instance.FindEnemy();
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Turns the finished aim into a shot on Run's next pass. Subclasses can override it to act
    /// differently.
    /// </summary>
    protected virtual void AimAction()
    {
        SetAni(NPCState.Shot);
    }



    private bool m_bStopAni = false;
    /// <summary>
    /// Ends after fdelaytime or as soon as SetAni sets m_bStopAni, whichever comes first.
    /// </summary>
    IEnumerator WaitAniTime(float fdelaytime)
    {
       
        m_bStopAni = false;
        float fstart = Time.time;
        while (m_bStopAni == false)
        {
            float fElapsed = Time.time - fstart;
            if (fElapsed >= fdelaytime)
            {
                break;
            }
            yield return null ;
        }
    }
    IEnumerator StopFuc()
    {
        while(m_bStoped)
        {
            yield return null;
        }
    }
    /// <summary>
    /// After a random start delay, each pass waits out the local pause and the stage-wide pause,
    /// then runs Action. A false result plays idle and retries next frame in PVP or after two
    /// seconds elsewhere. The clip time is read before the next state is chosen, so the wait covers
    /// the clip just played. Aim leads to Shot; Shot returns to Aim if the target is gone, goes to
    /// Reload if empty, or shoots again. Ready and Die leave the loop, and any other state returns
    /// to Aim.
    /// </summary>
    IEnumerator Run()
    {
       
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 1.2f));
        while (true)
        {
            yield return StartCoroutine("StopFuc");
            if(StageMgr.m_bStoped == true)
            {
                yield return null;
                continue;
            }
            if(m_szAnimation != null)
            {
                // 캐릭터가 적 못찾으면, 현재 애님 끊음, 총질 다시 시작
                if (Action() == false)
                {
                    BattleEnd();
                    if(SingleTon<SystemMgr>.Instance.m_Mode == SystemMgr.GAMEMODE.PVP)
                    {
                        yield return null;
                        continue;
                    }
                    yield return new WaitForSeconds(2);
                    continue;
                }
                float ftime = GetAnitime(m_szAnimation);
                if (m_NPCState == NPCState.Aim)
                {
                    m_bCameraFollow = false;
                    AimAction();
                }
                else if (m_NPCState == NPCState.Shot)
                {
                    m_bCameraFollow = false;
                    if (_Enemy == null || _Enemy._HP <= 0)
                    {

                        SetAni(NPCState.Aim);
                    }
                    else if (_Weapon.GetBullet() <= 0)
                    {
                        // 총탄 갈아줌
                        _Weapon.Reload(GetEquipBullet());
                        SetAni(NPCState.Reload);
                    }
                    else
                    {


                        SetAni(NPCState.Shot);
                    }
                }
                else if (m_NPCState == NPCState.Ready)
                {
                    // Leaving the loop falls through to set the battle-end and camera-follow
                    // flags.
                    break;
                }
                else if (m_NPCState == NPCState.Die)
                {
                    break;
                }
                else
                {
                    SetAni(NPCState.Aim);
                }
                yield return new WaitForSeconds(ftime);
            }
            else
            {
                yield return null;
            }
        }
        m_bBattleEnd = true;
        m_bCameraFollow = true;
    }

}
