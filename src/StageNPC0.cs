/*
 * Drives a player-side combat unit in stage content. Each stat getter adds a base value from
 * TableMgr or PlayerMgr, a skill total and the character's equipment value. Every skill total
 * walks the character's five skill slots: type 0 skills always count, and other skills count only
 * while they are the active skill m_kActiveSkill. HP starts at the character's base HP and is
 * clamped to GetHPMax when ApplaySkill or Potion raises it. Targets are mob units taken from
 * NPCMgr, and movement follows the character path from PathMgr.
 */
using CyraLio;
using UnityEngine;

//스테이지 컨텐츠 전용 플레이어
public class StageNPC0 : NPC
{
	private int	ntcnt = 0;
	
	public override bool IsMob()
	{
		return false;
	}
	
	//PVP용
	protected override void PvpResen()
	{
		// HP is reset to the character's base HP from PlayerMgr before the base respawn logic
		// runs. This leaves out the skill and equipment max-HP bonuses that GetHPMax adds.
		_HP = SingleTon<PlayerMgr>.Instance.GetCharHP(_PrefabNum);
		
		base.PvpResen();
	}
	
	public override void SetNPC( int _PrefabNum, int _ListNum )
	{
		base.SetNPC(_PrefabNum, _ListNum);
		
		// The body model comes from the character table, while the weapon model comes from the
		// weapon PlayerMgr holds for this character.
		LoadPrefab("NPC", SingleTon<TableMgr>.Instance.GetCharNPC( _PrefabNum ) );
		LoadPrefab("Weapon", SingleTon<PlayerMgr>.Instance.GetCharWeapon(_PrefabNum) );

		// Starting HP is the base HP only, so skill and equipment max-HP bonuses are not filled at
		// spawn.
		_HP = SingleTon<PlayerMgr>.Instance.GetCharHP( _PrefabNum );

		// A list slot with no matching UI button skips the button binding, but the unit itself is
		// still set up. For example, _ListNum 5 with five buttons returns here.
		if(BaseWindow<GameUIMgr>.Instance._CharBtn.Length <= _ListNum) return;
		BaseWindow<GameUIMgr>.Instance._CharBtn[ _ListNum ].SetTexture( _ListNum, _PrefabNum, this );
		BaseWindow<GameUIMgr>.Instance._CharBtn[ _ListNum ].SetCharLv();
	}
	
	
	public override void EndSkill()
	{
		// The weapon model is shown again before the base logic ends the skill.
		ShowWeapon( true );
		
		base.EndSkill();
	}
	
	public override void ApplaySkill(TableMgr.Skill skill)
	{
		// A unit at exactly zero HP gets no skill effect at all, including the base class effects.
		if(_HP == 0f) return;
		
		base.ApplaySkill(skill);
		
		if( skill.hp > 0f )
		{
			// skill.hp is a fraction of max HP. For example, a max of 1000 and an hp of 0.2 heal
			// 200, and the clamp then caps HP at 1000.
			_HP += GetHPMax() * skill.hp;
			_HP = Mathf.Clamp( _HP, 0f, GetHPMax() );
		}
		
		if( skill.hitrate > 0f )
		{
		}
	}
	
	public override void ClearSkill()
	{
		// The base ClearSkill is not called; clearing only retargets the first mob from NPCMgr.
		_Enemy = SingleTon<NPCMgr>.Instance.GetMobNPC();
	}
	

	
	
	
	public override void BeginSkill(TableMgr.Skill skill)
	{
		base.BeginSkill( skill );
	}
	
	//포션
	public void Potion( int starthp, float _Per )
	{
		// Only a living unit can be healed.
		if( _HP > 0f  )
		{
			// Healing is the base HP times _Per plus the flat starthp. For example, base 800, _Per
			// 0.1 and starthp 50 heal 130 before the clamp to GetHPMax.
			_HP += SingleTon<PlayerMgr>.Instance.GetCharHP(_PrefabNum) *_Per + starthp;
			_HP = Mathf.Clamp( _HP, 0f, GetHPMax() );
		}
	}

	
	public override float GetExtraDamage()
	{
		// Extra damage is the damage value of the weapon PlayerMgr holds for this character.
		return SingleTon<PlayerMgr>.Instance.GetWeaponDamage(SingleTon<PlayerMgr>.Instance.GetCharWeapon( _PrefabNum ) );
	}

	//Skill기능
	private float GetSkillTotal_hitrate()
	{
		// Slots 0 to 4 each give a skill id from TableMgr and a learned level from PlayerMgr, and
		// each counted skill adds value times level. For example, a type 0 skill with hitrate 0.5
		// at level 4 adds 2.
		float fTotal = 0f;
		for(int i = 0; i < 5; ++i)
		{
			int nSkill = SingleTon<TableMgr>.Instance.GetCharSkill(_PrefabNum, i);
			int nLV = SingleTon<PlayerMgr>.Instance.GetCharSkill(_PrefabNum, i);
			
			
			TableMgr.Skill kSkill = SingleTon<TableMgr>.Instance.GetSkill( nSkill );
			
			// Type 0 skills count whether or not any skill is active.
			if(kSkill._Type == 0)
			{
				fTotal = fTotal + (kSkill.hitrate * nLV);
			}
			else if(m_kActiveSkill != null)
			{
				// A non-passive skill counts only when its _IDX matches the active skill.
				if(kSkill._IDX == m_kActiveSkill._IDX)
				{
					fTotal = fTotal + (kSkill.hitrate * nLV);
				}
			}
		}
		
		return fTotal;
	}
	
	private float GetSkillTotal_crirate()
	{
		// Same slot walk as the hit-rate total, applied to critical rate.
		float fTotal = 0f;
		for(int i = 0; i < 5; ++i)
		{
			int nSkill = SingleTon<TableMgr>.Instance.GetCharSkill(_PrefabNum, i);
			int nLV = SingleTon<PlayerMgr>.Instance.GetCharSkill(_PrefabNum, i);
			
			
			TableMgr.Skill kSkill = SingleTon<TableMgr>.Instance.GetSkill( nSkill );
			
			if(kSkill._Type == 0)
			{
				fTotal = fTotal + (kSkill.crirate * nLV);
			}
			else 
			{
				// With no active skill, non-passive slots are skipped.
				if(m_kActiveSkill == null) continue;
				
				if(kSkill._IDX == m_kActiveSkill._IDX)
				{
					fTotal = fTotal + (kSkill.crirate * nLV);
				}
			}
		}
		
		return fTotal;
	}
	
	private float GetSkillTotal_cridamage()
	{
		// Same slot walk, applied to critical damage.
		float fTotal = 0f;
		for(int i = 0; i < 5; ++i)
		{
			int nSkill = SingleTon<TableMgr>.Instance.GetCharSkill(_PrefabNum, i);
			int nLV = SingleTon<PlayerMgr>.Instance.GetCharSkill(_PrefabNum, i);
			
			
			TableMgr.Skill kSkill = SingleTon<TableMgr>.Instance.GetSkill( nSkill );
			
			if(kSkill._Type == 0)
			{
				fTotal = fTotal + (kSkill.cridamage * nLV);
			}
			else 
			{
				if(m_kActiveSkill == null) continue;
				
				if(kSkill._IDX == m_kActiveSkill._IDX)
				{
					fTotal = fTotal + (kSkill.cridamage * nLV);
				}
			}
		}
		
		return fTotal;
	}
	
	private float GetSkillTotal_avoidrate()
	{
		// Same slot walk, applied to evasion.
		float fTotal = 0f;
		for(int i = 0; i < 5; ++i)
		{
			int nSkill = SingleTon<TableMgr>.Instance.GetCharSkill(_PrefabNum, i);
			int nLV = SingleTon<PlayerMgr>.Instance.GetCharSkill(_PrefabNum, i);
			
			
			TableMgr.Skill kSkill = SingleTon<TableMgr>.Instance.GetSkill( nSkill );
			
			if(kSkill._Type == 0)
			{
				fTotal = fTotal + (kSkill.avoidrate * nLV);
			}
			else 
			{
				if(m_kActiveSkill == null) continue;
				
				if(kSkill._IDX == m_kActiveSkill._IDX)
				{
					fTotal = fTotal + (kSkill.avoidrate * nLV);
				}
			}
		}
		
		return fTotal;
	}
	
	private float GetSkillTotal_maxhp()
	{
		// Same slot walk, applied to the max-HP bonus used by GetHPMax.
		float fTotal = 0f;
		for(int i = 0; i < 5; ++i)
		{
			int nSkill = SingleTon<TableMgr>.Instance.GetCharSkill(_PrefabNum, i);
			int nLV = SingleTon<PlayerMgr>.Instance.GetCharSkill(_PrefabNum, i);
			
			
			TableMgr.Skill kSkill = SingleTon<TableMgr>.Instance.GetSkill( nSkill );
			
			if(kSkill._Type == 0)
			{
				fTotal = fTotal + (kSkill.maxhp * nLV);
			}
			else 
			{
				if(m_kActiveSkill == null) continue;
				
				if(kSkill._IDX == m_kActiveSkill._IDX)
				{
					fTotal = fTotal + (kSkill.maxhp * nLV);
				}
			}
		}
		
		return fTotal;
	}
	
	private float GetSkillTotal_defence()
	{
		// Same slot walk, applied to defense.
		float fTotal = 0f;
		for(int i = 0; i < 5; ++i)
		{
			int nSkill = SingleTon<TableMgr>.Instance.GetCharSkill(_PrefabNum, i);
			int nLV = SingleTon<PlayerMgr>.Instance.GetCharSkill(_PrefabNum, i);
			
			
			TableMgr.Skill kSkill = SingleTon<TableMgr>.Instance.GetSkill( nSkill );
			
			if(kSkill._Type == 0)
			{
				fTotal = fTotal + (kSkill.defense * nLV);
			}
			else 
			{
				if(m_kActiveSkill == null) continue;
				
				if(kSkill._IDX == m_kActiveSkill._IDX)
				{
					fTotal = fTotal + (kSkill.defense * nLV);
				}
			}
		}
		
		return fTotal;
	}
	
	private float GetSkillTotal_damage()
	{
		float fTotal = 0f;
		for(int i = 0; i < 5; ++i)
		{
			int nSkill = SingleTon<TableMgr>.Instance.GetCharSkill(_PrefabNum, i);
			int nLV = SingleTon<PlayerMgr>.Instance.GetCharSkill(_PrefabNum, i);
			
			
			TableMgr.Skill kSkill = SingleTon<TableMgr>.Instance.GetSkill( nSkill );
			
			if(kSkill._Type == 0)
			{
				// Damage sums all five damage columns times level. For example, columns 1, 0, 0,
				// 0, 2 at level 3 add 9.
				fTotal = fTotal + (kSkill.sg_damage * nLV);
				fTotal = fTotal + (kSkill.ar_damage * nLV);
				fTotal = fTotal + (kSkill.sr_damage * nLV);
				fTotal = fTotal + (kSkill.mg_damage * nLV);
				fTotal = fTotal + (kSkill.damage * nLV);
			}
			else 
			{
				if(m_kActiveSkill == null) continue;
				
				if(kSkill._IDX == m_kActiveSkill._IDX)
				{
					fTotal = fTotal + (kSkill.sg_damage * nLV);
					fTotal = fTotal + (kSkill.ar_damage * nLV);
					fTotal = fTotal + (kSkill.sr_damage * nLV);
					fTotal = fTotal + (kSkill.mg_damage * nLV);
					fTotal = fTotal + (kSkill.damage * nLV);
				}
			}
		}
		
		// An active commander skill adds its damage again for each commander skill slot holding
		// its id. That bonus uses the commander skill level from PlayerMgr instead of the
		// character's level, and a slot value of -1 means the slot is empty.
		if(m_kActiveSkill != null)
		{
			if(m_kActiveSkill.CommanderSkill == 1)
			{
				int num = SingleTon<PlayerMgr>.Instance.GetCommander();
				for(int i = 0; i < SingleTon<TableMgr>.Instance.GetCommanderCnt(); ++i)
				{
					int nSkill = SingleTon<TableMgr>.Instance.GetCommanderSkill(num, i);
					if(nSkill == -1) continue;
					
					if(nSkill == m_kActiveSkill._IDX)
					{
						int nItemLv = SingleTon<PlayerMgr>.Instance.GetCommanderSkill(num, i);
						
						fTotal = fTotal + (m_kActiveSkill.sg_damage * nItemLv);
						fTotal = fTotal + (m_kActiveSkill.ar_damage * nItemLv);
						fTotal = fTotal + (m_kActiveSkill.sr_damage * nItemLv);
						fTotal = fTotal + (m_kActiveSkill.mg_damage * nItemLv);
						fTotal = fTotal + (m_kActiveSkill.damage * nItemLv);
					}
				}
			}
		}
		
		return fTotal;
	}
	
	private float GetSkillTotal_attackspeed()
	{
		float fTotal = 0f;
		for(int i = 0; i < 5; ++i)
		{
			int nSkill = SingleTon<TableMgr>.Instance.GetCharSkill(_PrefabNum, i);
			int nLV = SingleTon<PlayerMgr>.Instance.GetCharSkill(_PrefabNum, i);
			
			
			TableMgr.Skill kSkill = SingleTon<TableMgr>.Instance.GetSkill( nSkill );
			
			if(kSkill._Type == 0)
			{
				// Attack speed adds the value times (level + 1), so a level 0 skill still counts
				// once. For example, 0.1 at level 3 adds 0.4.
				fTotal = fTotal + (kSkill.attackspeed + kSkill.attackspeed*nLV);
			}
			else 
			{
				if(m_kActiveSkill == null) continue;
				
				if(kSkill._IDX == m_kActiveSkill._IDX)
				{
					fTotal = fTotal + (kSkill.attackspeed + kSkill.attackspeed*nLV);
				}
			}
		}
		
		return fTotal;
	}
	
	
	
		
	
	public override float GetHitRate()
	{
		float fTotal = GetSkillTotal_hitrate();
		// Hit rate is the table base plus the skill total plus the equipment hitrate value.
		return SingleTon<TableMgr>.Instance.GetCharHitRate(_PrefabNum) + fTotal + SingleTon<PlayerMgr>.Instance.GetEquipValueFromChar(_PrefabNum, TableMgr.EQUIPVALUETYPE.hitrate);
	}
	
	public override int GetCriticalDamage()
	{
		float fTotal = GetSkillTotal_cridamage();
		// The float sum is cast to int, which drops the fraction, so 150.9 becomes 150.
		return (int)(SingleTon<TableMgr>.Instance.GetCharCriticalDamage(_PrefabNum) + fTotal + SingleTon<PlayerMgr>.Instance.GetEquipValueFromChar(_PrefabNum, TableMgr.EQUIPVALUETYPE.CriDamage));
	}
	
	public override int GetCriticalRate()
	{
		float fTotal = GetSkillTotal_crirate();
		return (int)(SingleTon<TableMgr>.Instance.GetCharCriticalRate(_PrefabNum) + fTotal + SingleTon<PlayerMgr>.Instance.GetEquipValueFromChar(_PrefabNum, TableMgr.EQUIPVALUETYPE.CriRate));
	}
	
	public override float GetEvasionRate()
	{
		float fTotal = GetSkillTotal_avoidrate();
		return SingleTon<TableMgr>.Instance.GetCharEvasionRate(_PrefabNum) + fTotal + SingleTon<PlayerMgr>.Instance.GetEquipValueFromChar(_PrefabNum, TableMgr.EQUIPVALUETYPE.evasiontrate);
	}
	
	public override float GetHPMax()
	{
		float fTotal = GetSkillTotal_maxhp();
		// Max HP starts from PlayerMgr's base HP, so it stays above the spawn HP set in SetNPC
		// whenever the bonuses are positive.
		return SingleTon<PlayerMgr>.Instance.GetCharHP(_PrefabNum) + fTotal + SingleTon<PlayerMgr>.Instance.GetEquipValueFromChar(_PrefabNum, TableMgr.EQUIPVALUETYPE.MaxHp);
	}
	
	public override float GetDamage()
	{
		float fTotal = GetSkillTotal_damage();
		// Weapon damage is folded in through GetExtraDamage before the base and equipment damage
		// are added.
		fTotal = fTotal + this.GetExtraDamage();
		return SingleTon<PlayerMgr>.Instance.GetCharDamage(_PrefabNum) + fTotal + SingleTon<PlayerMgr>.Instance.GetEquipValueFromChar(_PrefabNum, TableMgr.EQUIPVALUETYPE.damage);
	}
	
	protected override float GetAttackSpeed()
	{
		// Attack speed has no base or equipment part; it comes from skills alone.
		return GetSkillTotal_attackspeed();
	}
	
	protected override int GetEquipBullet()
	{
		// The bullet count comes from equipment alone and is truncated to int.
		return (int)SingleTon<PlayerMgr>.Instance.GetEquipValueFromChar(_PrefabNum, TableMgr.EQUIPVALUETYPE.Bullet);
	}
	
	public override float GetDef()
	{
		float fTotal = GetSkillTotal_defence();
		return SingleTon<PlayerMgr>.Instance.GetCharDef(_PrefabNum) + fTotal + SingleTon<PlayerMgr>.Instance.GetEquipValueFromChar(_PrefabNum, TableMgr.EQUIPVALUETYPE.defense);
	}

	protected override void StartPos()
	{
		// The unit faces the current path point given by _PathStep.
		TurnChar( _Path._Path[ _PathStep ] - transform.position );
	}
	
	public override void MoveStart()
	{
		// The path must be assigned before the base MoveStart, because StartPos reads _Path.
		_Path = SingleTon<PathMgr>.Instance.GetCharPath();
		
		base.MoveStart();
	}
	
	protected override void MoveEnd()
	{
		// On arrival the unit targets the first mob and faces the character idle point before the
		// base logic runs.
		_Enemy = SingleTon<NPCMgr>.Instance.GetMobNPC();
		
		TurnChar( SingleTon<PathMgr>.Instance.GetCharIdle() - transform.position );
		
		base.MoveEnd();
	}
	
	public override void BattleEnd()
	{
		// The weapon object is shown again only if it exists.
		if(_Weapon &&  _Weapon.gameObject) _Weapon.gameObject.SetActive( true );
		TurnChar( SingleTon<PathMgr>.Instance.GetCharIdle() - transform.position );
		
		base.BattleEnd();
	}
	
	public override void SetRange(float fRange)
	{
		// With no target, one mob is picked first, because the range query is centred on _Enemy.
		if(_Enemy == null) _Enemy = SingleTon<NPCMgr>.Instance.GetMobNPC();
		_EnemyList = SingleTon<NPCMgr>.Instance.GetRangeMobNPC( _Enemy, fRange );
	}
	
	protected override void RangeCheck()
	{
		// The area of effect is the damage range of the equipped weapon, looked up by its number.
		_EnemyList = SingleTon<NPCMgr>.Instance.GetRangeMobNPC( _Enemy, SingleTon<TableMgr>.Instance.GetWeaponDamageRange(_Weapon.GetNum()) );
	}
	
	protected override void HitEnd(string _Result, float _LastDamage, bool _Focus, bool isZombi)
	{
		base.HitEnd( _Result, _LastDamage, _Focus, isZombi );
		
		// Hit effect type 0 marks a hit on a character; mobs use type 1.
		SingleTon<EffectMgr>.Instance.CreateHitEffect( transform, 0 );
		
		BaseWindow<GameUIMgr>.Instance.Hit();
		
		if(isZombi)
		BaseWindow<GameUIMgr>.Instance.ZombiAttack();
		
	}
	
	
	protected override void DieFuc()
	{
		// The unit leaves NPCMgr's character list before the base death logic runs. Afterwards the
		// camera looks for a unit to follow.
		SingleTon<NPCMgr>.Instance.RemoveCharNPC( this );
		
		base.DieFuc();
		
		SingleTon<CameraMgr>.Instance.FindAllowUser();
	}
}
