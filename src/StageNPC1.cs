/*
 * Drives an enemy unit in stage content, with stats from TableMgr that scale by a level taken from
 * the selected dungeon or the player's stage. Mobs flagged as zombies walk toward their target
 * until within reach and only then shoot. A static selection shared by every instance tracks the
 * aimed mob, and each mob's m_Aim and m_Press objects are toggled to match it. On death the mob
 * may set off a bomb, grant reward resources, return its path to PathMgr and leave NPCMgr's list.
 */
using System;
using System.Collections;
using CyraLio;
using UnityEngine;

//스테이지 컨텐츠 전용 몬스터
public class StageNPC1 : NPC
{
	public GameObject m_Press;
	public GameObject m_Aim;
	
	
	/// <summary>
	/// Static, so one selected mob is shared by every StageNPC1.
	/// </summary>
	private static		StageNPC1	m_Select;
	
	
	/// <summary>
	/// The unit direction from this mob to its target, fixed when the zombie move starts.
	/// </summary>
	Vector3 m_ZDir;
	/// <summary>
	/// The target's position captured at the start of the zombie move; later target movement is not
	/// followed.
	/// </summary>
	Vector3 m_vZombiTarget;
	
	
	public override bool IsMob()
	{
		return true;
	}
	
	public override bool IsZombi()
	{
		if( SingleTon<TableMgr>.Instance.GetMobZombi( _PrefabNum ) == 1)
			return true;
		else return false;
	}
	
	public override void SetNPC( int _PrefabNum, int _ListNum )
	{
		base.SetNPC(_PrefabNum, _ListNum);
		
		LoadPrefab("NPC", SingleTon<TableMgr>.Instance.GetMobNPC( _PrefabNum ) );
		LoadPrefab("Weapon", SingleTon<TableMgr>.Instance.GetMobWeapon( _PrefabNum ) );
		
		// Mob objects and all their children are put on layer 10.
		CWLib.SetGameObjectLayer( gameObject, 10 );
		
		// Spawn HP equals GetHPMax at the current level.
		_HP	= SingleTon<TableMgr>.Instance.GetMobHP( _PrefabNum, Getlevel() );
	}
	
	public override float GetHPMax()
	{
		return SingleTon<TableMgr>.Instance.GetMobHP( _PrefabNum, Getlevel() );	
	}
	
	public override float GetDamage()
	{
		// Damage is the base plus the per-level increase times the level. For example, base 20, an
		// increase of 2 and level 5 give 30.
		return SingleTon<TableMgr>.Instance.GetMobDamage( _PrefabNum ) + GetExtraDamage();
	}
	
	public override float GetExtraDamage()
	{
		return SingleTon<TableMgr>.Instance.GetMobDamageup( _PrefabNum ) * Getlevel();
	}
	
	public override float GetHitRate()
	{
		return SingleTon<TableMgr>.Instance.GetMobHitRate( _PrefabNum );
	}
	
	private int Getlevel()
	{
		// Dungeon and tutorial dungeon modes use the selected dungeon's mob level; every other
		// mode uses the player's stage.
		if( SingleTon<SystemMgr>.Instance.m_Mode == SystemMgr.GAMEMODE.DUNGEON ||
			SingleTon<SystemMgr>.Instance.m_Mode == SystemMgr.GAMEMODE.TUTO_DUNGEON )
		{
			return BaseWindow<DungeonMgr>.Instance.m_kSelectDungeon.Moblevel;
		}
		else
		{
			return SingleTon<PlayerMgr>.Instance.GetStage();
		}
	}
	
	public override float GetDef()
	{
		// Defense scales the same way as damage, with its own per-level increase.
		return SingleTon<TableMgr>.Instance.GetMobDef( _PrefabNum ) + SingleTon<TableMgr>.Instance.GetMobDefup(_PrefabNum) * Getlevel();
	}
	
	public override float GetEvasionRate()
	{
		return SingleTon<TableMgr>.Instance.GetMobEvasionRate( _PrefabNum );
	}
	
	bool ZombiCheck()
	{
		if(_Enemy)
		{
			// A target with negative HP is treated as out of reach; otherwise any distance under 4
			// is in reach.
			if(_Enemy.GetNowHP() < 0f) return false;
			
			float fDist = Vector3.Distance(_Enemy.transform.position,transform.position);
			if(fDist < 4f) return true;
		}
		
		return false;
	}

	
	public override void MoveStart()
	{
		_Path = SingleTon<PathMgr>.Instance.GetMobPath();
		
		base.MoveStart();
	}
	
	protected override void MoveEnd()
	{
		_Enemy = SingleTon<NPCMgr>.Instance.GetCharNPC();
		
		TurnChar( SingleTon<PathMgr>.Instance.GetMobIdle() - transform.position );
		
		base.MoveEnd();
	}
	
	public virtual void ZombiMoveStart()
	{
		if(_Enemy == null) return;
		
		m_ZDir = _Enemy.transform.position - transform.position;
		m_ZDir.Normalize();
		
		m_vZombiTarget = _Enemy.transform.position;
		
		TurnChar(m_vZombiTarget - transform.position);
		
		SetAni( NPCState.Move, "Run" );
		
		// Started by name, so it can also be stopped by name.
		StartCoroutine("ZombiMove");
	}
	
	IEnumerator ZombiMove()
	{
		yield return new WaitForFixedUpdate();
		
		// Each fixed step moves this mob by m_ZDir times deltaTime and restarts the coroutine. The
		// stop distance is re-rolled between 2.7 and 3.7 on every step, and MoveEnd then
		// retargets.
		if(Vector3.Distance(transform.localPosition,m_vZombiTarget) >=UnityEngine.Random.Range(2.7f,3.7f))
		{
			transform.localPosition = transform.localPosition + (m_ZDir * Time.deltaTime); 
			
			StartCoroutine("ZombiMove");
		}
		else
		{
			MoveEnd();
		}
	}
	
	public override void BattleEnd()
	{
		TurnChar( SingleTon<PathMgr>.Instance.GetMobIdle() - transform.position );
		
		base.BattleEnd();
	}
	
	public override void ClearSkill()
	{
		_Enemy = SingleTon<NPCMgr>.Instance.GetCharNPC();
	}

	protected override void AimAction()
	{
		// Zombies shoot only once ZombiCheck finds the target in reach; otherwise they start the
		// approach.
		if( SingleTon<TableMgr>.Instance.GetMobZombi( _PrefabNum ) == 1)
		{
			if(ZombiCheck())
			{
				SetAni( NPCState.Shot, string.Empty );
			}
			else
			{
				ZombiMoveStart();
			}
		}
		else
		{
			SetAni( NPCState.Shot, string.Empty );
		}
	}

	protected override bool FindEnemy()
	{
		// A dead target is dropped and a character is picked, but the method still returns false
		// on that call.
		if(_Enemy != null)
		if(_Enemy.GetNowHP() <= 0f) _Enemy = null;
		
		if(_Enemy == null)
		{
			_Enemy = SingleTon<NPCMgr>.Instance.GetCharNPC();
			
			return false;
		}
		
		return true;
	}

	protected override void RangeCheck()
	{
		_EnemyList = SingleTon<NPCMgr>.Instance.GetRangeCharNPC( _Enemy, SingleTon<TableMgr>.Instance.GetWeaponDamageRange(_Weapon.GetNum()) );
	}

	public override void SetRange(float fRange)
	{
		if(_Enemy == null) _Enemy = SingleTon<NPCMgr>.Instance.GetCharNPC();
		_EnemyList = SingleTon<NPCMgr>.Instance.GetRangeCharNPC( _Enemy, fRange );
	}
	
	
	protected override void HitEnd(string _Result, float _LastDamage, bool _Focus, bool isZombi)
	{
		base.HitEnd( _Result, _LastDamage, _Focus, isZombi );
		
		SingleTon<EffectMgr>.Instance.CreateHitEffect( transform, 1 );
		
		switch( _Result )
		{
		case "Hit":
			// The damage text is truncated to int, so 37.8 shows as "-37".
			SingleTon<EffectMgr>.Instance.CreateDamageEffect( transform, string.Format("-{0}",(int)_LastDamage));
			break;
		case "Miss":
			SingleTon<EffectMgr>.Instance.CreateDamageEffect( transform, _Result );
			break;
		case "Critical":
			
			if(_Focus)
			{
				// The critical UI cue plays only for focused hits, but every critical is counted
				// through AddCritical.
				BaseWindow<GameUIMgr>.Instance.Critical();
			}
			
			SingleTon<EffectMgr>.Instance.CreateDamageEffect( transform, _Result );
			
			//크리티컬이 터졌을때 실행
			
			SingleTon<PlayerMgr>.Instance.AddCritical();
			
			break;
			
			
		}
	}
	
	
	protected override void DieFuc()
	{
		if(SingleTon<TableMgr>.Instance.GetMobBomb(_PrefabNum))
		{
			BaseWindow<StageUIMgr>.Instance.BombSet(this);
		}
		
		if(SingleTon<TableMgr>.Instance.GetMobItemCount(_PrefabNum)>0)
		{
			int itemType = SingleTon<TableMgr>.Instance.GetMobItemType(_PrefabNum);
			int itemCnt = SingleTon<TableMgr>.Instance.GetMobItemCount(_PrefabNum);
			
			bool bNET = false;
			// Open popups set the first boolean flag passed to AddRewordResource.
			if(SingleTon<PopupMgr>.Instance.PopupCnt() > 0) bNET = true;
			
			SingleTon<SystemMgr>.Instance.AddRewordResource(itemType, itemCnt, bNET, false);
		}
		
		// The path goes back to PathMgr before the mob is removed.
		SingleTon<PathMgr>.Instance.SetMobPath( _Path );
		SingleTon<NPCMgr>.Instance.RemoveMobNPC(this);
		
		CancelInvoke("HideHP");
		HideHP();
		// If this mob was selected, every remaining mob returns to the press-ready state and the
		// shared selection is cleared.
		if( m_Select == this )
		{
			for(int i = 0; i < SingleTon<NPCMgr>.Instance.GetMobNPCCnt(); ++i)
			{
				StageNPC1 m = (StageNPC1)SingleTon<NPCMgr>.Instance.GetMobNPC( i );
				if(m) m.ClearTarget();
			}
			
			m_Select = null;
		}
		
		if(m_Aim) 
		{
			m_Aim.SetActive( false );
		}
		
		if(m_Press) m_Press.SetActive(false);
		
		SingleTon<UserAim>.Instance.SetAim( this, false );

		
		base.DieFuc();
		
		
	}
	
	public void ClearTarget()
	{
		if(m_Aim) m_Aim.SetActive( false );
		if(m_Press) m_Press.SetActive(true);
	}
	
	public void SetAim( bool bflag )
	{
		// SetAim(false) hides the indicators but leaves m_Select unchanged.
		if(bflag) m_Select = this;
		
		if(m_Aim) m_Aim.SetActive( bflag );
		if(m_Press) m_Press.SetActive(false);
	}
	
	void Start()
	{
		//경품 보여주기
		string ProductionName = SingleTon<TableMgr>.Instance.GetMobProduction( _PrefabNum );
		if(ProductionName.Length > 0)
		{
			// When a popup is open, the production prefab is not attached and the indicator setup
			// below is skipped as well.
			if(SingleTon<PopupMgr>.Instance.PopupCnt() > 0) return;
			
			GameObject Production =	SingleTon<ResourceMgr>.Instance.GetPrefab("Production", ProductionName);
			
			Production.transform.parent = transform;
			Production.transform.localPosition = Vector3.zero;
		}
		
		
		if(m_Aim) m_Aim.SetActive( false );
		
		// New mobs show m_Press only while no mob is selected.
		if(m_Select == null)
		{
			if(m_Press) m_Press.SetActive(true);
		}
		else
		{
			if(m_Press) m_Press.SetActive(false);
		}
	}
}
