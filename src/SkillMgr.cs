/*
 * Runs skills cast by characters and mobs. Begin checks the caster and the battle state, then
 * builds a Skilldata. Its Create plays animation, effects and projectiles, schedules timed
 * callbacks, and adds the entry to a list. Each frame Update calls Run on every entry. Run waits
 * out the wait time, applies damage or healing once at the apply time, and closes the skill at its
 * lifetime, after which the entry is dropped. A UI index of -1 marks a mob-side cast: the enemy
 * then comes from the characters and skill levels come from PvpMgr.
 */
using UnityEngine;
using System.Collections.Generic;
using CyraLio;
public class SkillMgr : SingleTon<SkillMgr> {

	/// <summary>
	/// One cast of one skill by one NPC. It holds the timing state and the callbacks that CWLib
	/// timers and the projectile call later.
	/// </summary>
	public class Skilldata
	{
		CallBackCloseEvent closeEvent;
		int		m_nSkillUIIndex;
		bool    m_bCommnder;
        bool m_bApplied;
		public NPC		m_kNPC;
		public float m_ftime;
		public float m_fPasstime;
		public TableMgr.Skill       m_kSkill;
		bool            m_bPlayed;
		bool			m_bClosed;
		// This cast's apply time: the table's, or a projectile's flight time.
		float			m_fApplaytime;

		public Skilldata()
		{

		}
		/// <summary>
		/// Player-side apply. attacktype 1 applies the skill to every character when its hp is
		/// positive, 0 applies it to the caster, and any other value deals damage through
		/// Applay_Enemy.
		/// </summary>
		private void Applay()
		{
			if(m_kNPC == null)
				return ;

			if(m_kSkill.attacktype == 1)
			{
                for(int n=0;n<SingleTon<NPCMgr>.Instance.GetCharListCnt();n++)
                {
                    NPC n1 = SingleTon<NPCMgr>.Instance.GetCharList(n);
                    if(m_kSkill.hp > 0.0f)
                    {
                        n1.ApplaySkill(m_kSkill);
                    }
                }
            }
			else if(m_kSkill.attacktype == 0)
			{
                m_kNPC.ApplaySkill(m_kSkill);
            }
			else
			{
                Applay_Enemy(m_kNPC._Enemy);
			}

		}
		/// <summary>
		/// Damage grows linearly with skill level: damage 10, level 3 and _Upgrade 2 give 10 + 3 ×
		/// 2 = 16. That value goes to the caster's Judgement after its range is set to the skill's
		/// range.
		/// </summary>
		public void Applay_Enemy(NPC ktarget)
		{
			m_kNPC.SetRange (m_kSkill.range);

			int nSkillLv = FindCharSkillLv(m_kNPC._PrefabNum,m_kSkill._IDX);

			float fdamage = m_kSkill.damage + nSkillLv * m_kSkill._Upgrade;
            m_kNPC.Judgement (fdamage);
		}

        /// <summary>
        /// Mob-side counterpart of Applay. Here attacktype 1 reaches every mob instead of every
        /// character.
        /// </summary>
        void ApplayByMob()
        {
            if (m_kNPC == null)
                return;
            if (m_kSkill.attacktype == 1)
            {
                for (int n = 0; n < SingleTon<NPCMgr>.Instance.GetMobListCnt(); n++)
                {
                    NPC n1 = SingleTon<NPCMgr>.Instance.GetMobList(n);
                    if (m_kSkill.hp > 0.0f)
                    {
                        n1.ApplaySkill(m_kSkill);
                    }
                }
            }
            else if (m_kSkill.attacktype == 0)
            {
                m_kNPC.ApplaySkill(m_kSkill);
            }
            else
            {
                Applay_Enemy(m_kNPC._Enemy);
            }
        }
        void ShowWeaponFuc()
		{
			m_kNPC.ShowWeapon(true);

		}
		bool	m_bTargetEffectflag;
		Transform	m_vTargetTrans;
		/// <summary>
		/// The flag makes the target effect spawn only once, even though both the timer from Create
		/// and the projectile's ShootClose can call this. Type 2 plays the effect on the stored
		/// enemy transform, 0 on the caster, and other types on every character.
		/// </summary>
		void TargetEffectRun()
		{
			if(m_bTargetEffectflag)
				return;
			m_bTargetEffectflag = true;
			if (m_kNPC == null)
				return ;
			if(m_kSkill.attacktype == 2)
			{
				if(m_vTargetTrans != null)
				{
					SingleTon<EffectMgr>.Instance.CreateEffect(m_vTargetTrans,m_kSkill.target_effect);
				}
			}
			else if(m_kSkill.attacktype == 0 )
			{
				SingleTon<EffectMgr>.Instance.CreateEffect(m_kNPC.transform,m_kSkill.target_effect);					

			}
			else
			{
				for(int n=0;n<SingleTon<NPCMgr>.Instance.GetCharListCnt();n++)
				{
					NPC n1 = SingleTon<NPCMgr>.Instance.GetCharList(n);
					SingleTon<EffectMgr>.Instance.CreateEffect(n1.transform,m_kSkill.target_effect);					
				}
			}
		}
		/// <summary>
		/// Runs at applaytime for summon skills. It picks an enemy if none is set, scales the
		/// summon's damage by the caster's skill power level, and places the summon near the enemy.
		/// </summary>
		void SummonFuc()
		{
            if (m_kNPC._Enemy == null)
            {
                m_kNPC._Enemy = GetEnemyNPC();
                if (m_kNPC._Enemy == null)
                    return;
            }

            m_kNPC.CheckWeapon ();
            
			GameObject gSpw = SingleTon<ResourceMgr>.Instance.GetPrefab("summon",m_kSkill.summon);
			CWAI ai = gSpw.GetComponent<CWAI>();
			if(ai != null)
			{
                int powerlv = FindCharSkillLv(m_kNPC._PrefabNum, m_kSkill._IDX);
				ai.SetDamage(m_kSkill.damage  * powerlv );
                ai.m_gOwner = m_kNPC;
			}

            // Random.Range with int arguments excludes the maximum, so each offset is -2, -1, 0 or
            // 1 units.
            Vector3 vRand = new Vector3(Random.Range(-2, 2),0.0f,Random.Range(-2, 2));

            gSpw.transform.position =  m_kNPC._Enemy.transform.position + vRand;
        }
        /// <summary>
        /// A UI index of -1 means the caster is a mob, so its enemy is taken from the characters;
        /// otherwise it is taken from the mobs.
        /// </summary>
        NPC  GetEnemyNPC()
        {
            if(m_nSkillUIIndex == -1 )return  SingleTon<NPCMgr>.Instance.GetCharNPC();
            return SingleTon<NPCMgr>.Instance.GetMobNPC();
        }
        int FindCharSkillLv(int num,int nSkillnumber)
        {
            if(m_nSkillUIIndex == -1 )
            {
                return SingleTon<PvpMgr>.Instance.FindCharSkillLv(num,m_kSkill._IDX);
            }
            return SingleTon<PlayerMgr>.Instance.FindCharSkillLv(num,m_kSkill._IDX);

        }
        /// <summary>
        /// Sets up a cast and stores its inputs. It then grants bonus gold, may spawn a production
        /// prefab, hides or attaches the weapon, and plays effects. Next it schedules summon and
        /// target-effect timers, fires any projectile, and finally calls BeginSkill. With no caster
        /// or no enemy it returns early, and the entry simply times out in Run.
        /// </summary>
        public void Create(NPC kNPC,int nskillUiIndex, bool bCommnder,TableMgr.Skill kSkill,Transform kParentProductionolny = null,CallBackCloseEvent _CloseEvent = null)
		{
			m_bCommnder = bCommnder;
			m_nSkillUIIndex = nskillUiIndex;
			m_bClosed = false;
			closeEvent = _CloseEvent;
			m_ftime = Time.time;
            m_bApplied = false;
			m_kNPC = kNPC;
			m_kSkill = kSkill;
			m_fApplaytime = kSkill.applaytime;


			Vector3 vstart;
			Vector3 vend;
            GameObject weapon = null;
            GameObject pshoot = null;

            if (m_kNPC == null)
				return ;
			if(m_kSkill.addgold > 0.0f)
			{
				int ngold = SingleTon<PlayerMgr>.Instance.GetStageGold();
                int nskill = SingleTon<PlayerMgr>.Instance.GetSkillGold(false);
				// Stage gold plus skill gold is granted scaled up by addgold: 100 and 50 with
				// addgold 0.2 add 150 + 30 = 180.
				float ft = ngold+nskill + (ngold+nskill) *  m_kSkill.addgold;
				SingleTon<PlayerMgr>.Instance.AddResource(0, (int)ft, false);
            }

			// The production prefab plays only for UI-slot casts with no popup open, and only when
			// no production root exists yet.
			if(m_kSkill.Production.Length > 0 && m_nSkillUIIndex >= 0 && SingleTon<PopupMgr>.Instance.PopupCnt() == 0   )
			{
				if(CWProductionRoot.m_gProductionRoot == null)
				{
					string sprn = "Prefabs/Production/" + m_kSkill.Production;
					GameObject gProRoot = Resources.Load(sprn) as GameObject;
					GameObject gPro = Object.Instantiate(gProRoot) as GameObject;	
					gPro.transform.parent = kParentProductionolny;
                    gPro.transform.localPosition = Vector3.zero;
                    gPro.transform.localScale = Vector3.one;
                }
            }
            if (m_kSkill.change_weapon == 1)
            {
                m_kNPC.ShowWeapon(false);
            }

            if (m_kSkill.shooter_prefrb > 0)
            {
                float ft = kNPC.GetAnitime(m_kSkill.animation);
                weapon = SingleTon<ResourceMgr>.Instance.GetPrefab("Shooter", m_kSkill.shooter_prefrb);

				// With a body dummy, the spawned weapon is attached to the NPC and destroyed when
				// the animation ends. Without one, ShowWeaponFuc shows the NPC's own weapon again
				// after the animation time.
				if( m_kSkill.shooter_body.Length > 0 )
				{
					Object.Destroy(weapon,ft);
					kNPC.AttachObject (weapon);
				}
				else
				{
					CWLib.TimerFuc(ft,new CallBackCloseEvent(ShowWeaponFuc));
				}
            }
			if(  m_kSkill.shooter_body.Length > 0 && weapon)
			{
				Object.Destroy(weapon,m_kSkill.lifetime);
				
				// After the spawned weapon's removal is scheduled, weapon is rebound to the body
				// dummy, so the later Shoot call moves that dummy.
				weapon = kNPC.FindDummy(m_kSkill.shooter_body);

				vstart = weapon.transform.position;

			}
			if( m_kSkill.dummy.Length > 0 )
            {
				pshoot =  kNPC.FindDummy(m_kSkill.dummy);

				vstart = pshoot.transform.position;
			}

			// The launch point falls back from the dummy to the weapon to the NPC itself, and
			// vstart is finally read from it.
			if(pshoot == null)
				pshoot = weapon;

			if (pshoot == null)
				pshoot = m_kNPC.gameObject;
			
			if(m_kSkill.shoot_effect > 0 )
			{
				SingleTon<EffectMgr>.Instance.CreateEffect(pshoot.transform,m_kSkill.shoot_effect);
			}
			
			if( m_kSkill.summon.Length > 0 )
			{
				CWLib.TimerFuc(m_kSkill.applaytime,new CallBackCloseEvent(SummonFuc));
			}
            if (m_kSkill.stun == 1 && m_kNPC._Enemy)
            {
                m_kNPC._Enemy.SetStun(m_kSkill.lifetime);
            }
			vstart = pshoot.transform.position;

            // With no enemy nothing is fired: the spawned weapon is destroyed and BeginSkill is
            // never called.
            if(m_kNPC._Enemy == null)
            {
                if (weapon != null)
                {
                    Object.Destroy(weapon);
                }
                return;
            }
            if (m_kSkill.animation.Length > 0)
            {
                kNPC.SetAni(NPC.NPCState.Skill, m_kSkill.animation);
            }

            vend = m_kNPC._Enemy.transform.position;
			if(weapon != null)
            {
				// Shoot returns the flight time, which replaces this cast's apply time. Run then
				// applies the skill, and the target-effect timer fires, when the projectile arrives.
				m_fApplaytime = SingleTon<SkillMgr>.Instance.Shoot (weapon, vstart, vend, m_kSkill.shoottype, m_kSkill.shooter_speed, m_kSkill.applaytime,m_kSkill.target_effect,new CallBackCloseEvent(ShootClose));				
            }
			if ( m_kSkill.target_effect > 0 )
			{
                if (m_kNPC._Enemy == null)
                {
                    m_kNPC._Enemy = GetEnemyNPC();
                    if (m_kNPC._Enemy.IsMob() == m_kNPC.IsMob())
                    {
                        return;
                    }
                }
                if ( m_kNPC._Enemy)
				{
					m_vTargetTrans = m_kNPC._Enemy.transform;
					CWLib.TimerFuc(m_fApplaytime,new CallBackCloseEvent(TargetEffectRun));
				}
			}
			m_kNPC.BeginSkill(m_kSkill);
		}
		void ShootClose()
		{

			TargetEffectRun();
        }
		/// <summary>
		/// Ends the NPC's skill state, clears the enemy's skill, runs the caller's close callback
		/// and marks the entry closed. Run calls it once, when the lifetime passes.
		/// </summary>
		void Close()
		{
            if(m_kNPC != null)
            {
                m_kNPC.EndSkill();
            }
			if (m_kNPC != null && m_kNPC._Enemy)
			{
				m_kNPC._Enemy.ClearSkill ();
			}
			if(closeEvent != null)
			{
				closeEvent();
			}

			m_bClosed = true;

			
		}
		public bool IsClosed()
		{
			return m_bClosed;
		}
		public float GetCooltimeRate(int n)
		{
			return SingleTon<PlayerMgr>.Instance.GetCooltimeRate(n,m_nSkillUIIndex);
		}
		/// <summary>
		/// Returns false once the entry should be removed. A wait time delays everything and then
		/// restarts the clock. For example, waittime 1, applaytime 0.5 and lifetime 2 apply the
		/// skill 1.5 s and close it 3 s after Create.
		/// </summary>
		public bool Run()
        {
			// An entry with no skill is dropped without Close running.
			if(m_kSkill == null)
			{
				return false;
			}
            if(!m_bPlayed && m_kSkill.waittime > 0.0f)
            {
                if (Time.time - m_ftime < m_kSkill.waittime)
                {
                    return true;
                }
                m_bPlayed = true;
                m_ftime = Time.time;
            }
			m_fPasstime = Time.time - m_ftime;
			// m_bApplied limits the apply step to a single call per cast.
			if (!m_bApplied)
            {
				if (m_fPasstime >= m_fApplaytime)
				{
					m_bApplied = true;
                
                    if(m_nSkillUIIndex == -1)
                    {
                        ApplayByMob();
                    }
                    else
                    {
                        Applay();
                    }
                }
			}
            if (m_fPasstime >= m_kSkill.lifetime)
            {
				Close();
                return false;
            }
            return true;
        }
    }
	/// <summary>
	/// Active casts. Update removes each one once its Run returns false.
	/// </summary>
	List<Skilldata> m_kData = new List<Skilldata>();

    public GameObject m_gParent;
	CallBackCloseEvent CloseEvent;
	public AnimationCurve m_kShootCurve;
    public float m_fShootHeightRate = 10.0f;

	/// <summary>
	/// Hands the actor to a new Shooter and returns the flight time. For example, 20 units at speed
	/// 10 gives 2 s, and the actor is destroyed 0.02 s later. Detaching it first keeps the caster's
	/// movement from carrying it.
	/// </summary>
	public float Shoot(GameObject gActor, Vector3 vStart, Vector3 vEnd,int mtype, float fspeed, float flifetime, int nEffect,CallBackCloseEvent Closefuc = null)
	{


		float fdistance = Vector3.Distance(vEnd, vStart);
        float fsec = fdistance / fspeed;
		gActor.transform.parent = null;
        gActor.transform.position = vStart;

		Shooter kShooter = gActor.AddComponent<Shooter> ();

		if (kShooter != null) 
		{
			kShooter.Begin (vStart,vEnd,mtype,fspeed,m_kShootCurve,fsec,m_fShootHeightRate,nEffect,Closefuc);
		}
		Destroy (gActor, fsec + 0.02f);
		return fsec;
	}
    /// <summary>
    /// Returns null and starts nothing in these cases: the NPC is missing or dead, the stage is not
    /// in battle, or a skill with BattleIng 0 comes from an NPC that is not allowed to attack.
    /// </summary>
    public Skilldata Begin(int n, NPC kNpc, int nSkillUIindex, int num, bool bCommnder,CallBackCloseEvent _CloseEvent = null)
    {
		if (kNpc == null)
			return null;
		if (kNpc.GetNowHP() <= 0.0f )
			return null;


		if (!SingleTon<StageMgr>.Instance.IsBattle ())
			return null;

		TableMgr.Skill kTSkill = SingleTon<TableMgr>.Instance.GetSkill (num);

		if (kTSkill.BattleIng == 0)
        {
			if(kNpc.IsAttackAllow() == false)
			{
				return null;
			}
		}
		// In the editor a debug switch sets the cooldown on the skill entry itself to 1.
		if(Application.isEditor && Debuging.g_noCooltime)
		{
			kTSkill._CoolTime = 1;
		}
		Skilldata skdata = new Skilldata();

		skdata.Create (kNpc, nSkillUIindex,bCommnder, kTSkill,m_gParent.transform, _CloseEvent);

		m_kData.Add (skdata);

		// Commander casts do not start the slot cooldown.
		if(!bCommnder)
			SingleTon<PlayerMgr>.Instance.SetCooltimeRate (n,nSkillUIindex, kTSkill._CoolTime);
			
		return skdata;
	}	
	/// <summary>
	/// Drops all active casts without running Close on them.
	/// </summary>
	public void Close()
	{
		m_kData.Clear ();
	}
	void Start () {
	
	}

	void Update () {

		// The loop runs over a copy so entries can be removed from m_kData during it. Casts added
		// by callbacks during this pass first run in the next frame.
		List<Skilldata>	kEraseList = new List<Skilldata>();

		foreach(Skilldata it in m_kData)
		{
			kEraseList.Add(it);

		}
		foreach(Skilldata it2 in kEraseList)
		{
			if(it2.Run() == false)
            {
				m_kData.Remove(it2);
            }
        }
	
	}
}
