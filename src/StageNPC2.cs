/*
 * The opponent's character in a player battle. It fights on the mob side as StageNPC1 does, but its
 * model, weapon and stats come from the opponent's army in PvpMgr and the character tables, the way
 * StageNPC0 builds the player's own: table values at the PVP level, plus the weapon's damage, the
 * equipment, and the opponent's levels of the passive skills and of the active skill it is casting.
 */
using System;
using CyraLio;
using UnityEngine;

public class StageNPC2 : StageNPC1
{
	public override bool IsZombi()
	{
		return false;
	}

	public override void SetNPC( int _PrefabNum, int _ListNum )
	{
		this._PrefabNum = _PrefabNum;
		this._ListNum = _ListNum;

		LoadPrefab("NPC", SingleTon<TableMgr>.Instance.GetCharNPC( _PrefabNum ) );
		LoadPrefab("Weapon", SingleTon<PvpMgr>.Instance.GetCharWeapon( _PrefabNum ) );

		CWLib.SetGameObjectLayer( gameObject, 10 );

		_HP = SingleTon<PvpMgr>.Instance.GetCharHP( _PrefabNum );
	}

	// No prize production as a mob has: only the aim marks are set.
	void Start()
	{
		ClearTarget();
	}

	protected override void PvpResen()
	{
		_HP = SingleTon<PvpMgr>.Instance.GetCharHP( _PrefabNum );

		base.PvpResen();
	}

	protected override void AimAction()
	{
		SetAni( NPCState.Shot, string.Empty );
	}

	public override void EndSkill()
	{
		ShowWeapon( true );

		base.EndSkill();
	}

	public override void ApplaySkill(TableMgr.Skill skill)
	{
		if(_HP == 0f) return;

		base.ApplaySkill(skill);

		if( skill.hp > 0f )
		{
			_HP += GetHPMax() * skill.hp;
			_HP = Mathf.Clamp( _HP, 0f, GetHPMax() );
		}
	}

	// One value summed over the character's five skill slots at the opponent's skill levels.
	private float GetSkillTotal(Func<TableMgr.Skill, int, float> fValue)
	{
		float fTotal = 0f;
		for(int i = 0; i < 5; ++i)
		{
			TableMgr.Skill kSkill = SingleTon<TableMgr>.Instance.GetSkill( SingleTon<TableMgr>.Instance.GetCharSkill(_PrefabNum, i) );
			if(kSkill._Type == 0 || (m_kActiveSkill != null && kSkill._IDX == m_kActiveSkill._IDX))
			{
				fTotal = fTotal + fValue(kSkill, SingleTon<PvpMgr>.Instance.GetCharSkill(_PrefabNum, i));
			}
		}
		return fTotal;
	}

	public override float GetHitRate()
	{
		return SingleTon<TableMgr>.Instance.GetCharHitRate(_PrefabNum) + GetSkillTotal((s, lv) => s.hitrate * lv) + SingleTon<PvpMgr>.Instance.GetEquipValueFromChar(_PrefabNum, TableMgr.EQUIPVALUETYPE.hitrate);
	}

	public override int GetCriticalDamage()
	{
		return (int)(SingleTon<TableMgr>.Instance.GetCharCriticalDamage(_PrefabNum) + GetSkillTotal((s, lv) => s.cridamage * lv) + SingleTon<PvpMgr>.Instance.GetEquipValueFromChar(_PrefabNum, TableMgr.EQUIPVALUETYPE.CriDamage));
	}

	public override int GetCriticalRate()
	{
		return (int)(SingleTon<TableMgr>.Instance.GetCharCriticalRate(_PrefabNum) + GetSkillTotal((s, lv) => s.crirate * lv) + SingleTon<PvpMgr>.Instance.GetEquipValueFromChar(_PrefabNum, TableMgr.EQUIPVALUETYPE.CriRate));
	}

	public override float GetEvasionRate()
	{
		return SingleTon<TableMgr>.Instance.GetCharEvasionRate(_PrefabNum) + GetSkillTotal((s, lv) => s.avoidrate * lv) + SingleTon<PvpMgr>.Instance.GetEquipValueFromChar(_PrefabNum, TableMgr.EQUIPVALUETYPE.evasiontrate);
	}

	public override float GetHPMax()
	{
		return SingleTon<PvpMgr>.Instance.GetCharHP(_PrefabNum) + GetSkillTotal((s, lv) => s.maxhp * lv) + SingleTon<PvpMgr>.Instance.GetEquipValueFromChar(_PrefabNum, TableMgr.EQUIPVALUETYPE.MaxHp);
	}

	public override float GetExtraDamage()
	{
		return SingleTon<PvpMgr>.Instance.GetWeaponDamage( SingleTon<PvpMgr>.Instance.GetCharWeapon(_PrefabNum) );
	}

	public override float GetDamage()
	{
		float fTotal = GetSkillTotal((s, lv) => (s.sg_damage + s.ar_damage + s.sr_damage + s.mg_damage + s.damage) * lv) + GetExtraDamage();
		return SingleTon<PvpMgr>.Instance.GetCharDamage(_PrefabNum) + fTotal + SingleTon<PvpMgr>.Instance.GetEquipValueFromChar(_PrefabNum, TableMgr.EQUIPVALUETYPE.damage);
	}

	public override float GetDef()
	{
		return SingleTon<PvpMgr>.Instance.GetCharDef(_PrefabNum) + GetSkillTotal((s, lv) => s.defense * lv) + SingleTon<PvpMgr>.Instance.GetEquipValueFromChar(_PrefabNum, TableMgr.EQUIPVALUETYPE.defense);
	}

	protected override float GetAttackSpeed()
	{
		return GetSkillTotal((s, lv) => s.attackspeed + s.attackspeed * lv);
	}

	protected override int GetEquipBullet()
	{
		return (int)SingleTon<PvpMgr>.Instance.GetEquipValueFromChar(_PrefabNum, TableMgr.EQUIPVALUETYPE.Bullet);
	}
}
