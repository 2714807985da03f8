/*
 * The stage HUD, shown in normal play and in the tutorial dungeon. It shows the active commander's
 * skills, whose slots fire them, and the gold its gold skill brings, warns while a bomb mob is on
 * the field, and opens the popups that have no other opener: options, mail, missions, PVP
 * rankings, total rankings and help.
 */
using UnityEngine;

public class StageUIMgr : BaseWindow<StageUIMgr>
{
	public UISprite[]	Sprite_Skill;		// one per commander skill slot
	public UILabel		Label_Gold;			// gold of the commander's gold skill
	public GameObject	Sprite_Bomb;		// shown while a bomb mob lives

	public override void Show()
	{
		SkillCheck();
		GoldCheck();
		Open();
	}

	// The commander's learned skills show their icons; slots it lacks or has not learned are hidden.
	public void SkillCheck()
	{
		int nCommander	= SingleTon<PlayerMgr>.Instance.GetCommander();
		for(int i = 0; i < Sprite_Skill.Length; i++)
		{
			bool bLearned	= i < SingleTon<TableMgr>.Instance.GetCommanderSkillCnt(nCommander) && SingleTon<PlayerMgr>.Instance.GetCommanderSkill(nCommander, i) > 0;
			Sprite_Skill[i].gameObject.SetActive(bLearned);
			if(bLearned)
				Sprite_Skill[i].spriteName = SingleTon<TableMgr>.Instance.GetSkill(SingleTon<TableMgr>.Instance.GetCommanderSkill(nCommander, i)).icon;
		}
	}

	// A commander skill slot pressed: in battle, with its cooldown over, a living character casts it
	// and the cooldown starts again.
	public void Click_Skill(int nSlot)
	{
		PlayerMgr kPlayer	= SingleTon<PlayerMgr>.Instance;
		if(kPlayer.GetCommanderCool(nSlot) < 1)
			return;
		int nSkill	= SingleTon<TableMgr>.Instance.GetCommanderSkill(kPlayer.GetCommander(), nSlot);
		for(int i = 0; i < SingleTon<NPCMgr>.Instance.GetCharListCnt(); i++)
		{
			if(SingleTon<SkillMgr>.Instance.Begin(0, SingleTon<NPCMgr>.Instance.GetCharList(i), nSlot, nSkill, true) != null)
			{
				kPlayer.SetCommanderCool(nSlot);
				return;
			}
		}
	}

	public void GoldCheck()
	{
		Label_Gold.text = string.Format("{0}", SingleTon<PlayerMgr>.Instance.GetSkillGold(false));
	}

	// Battle start: the warning shows while the wave holds a bomb mob.
	public void BombCheck()
	{
		Sprite_Bomb.SetActive(m_bShow && IsBomb(null));
	}

	// A bomb mob died: the warning stays only while another one lives.
	public void BombSet(StageNPC1 kMob)
	{
		Sprite_Bomb.SetActive(m_bShow && IsBomb(kMob));
	}

	bool IsBomb(NPC kDead)
	{
		for(int i = 0; i < SingleTon<NPCMgr>.Instance.GetMobNPCCnt(); i++)
		{
			NPC kMob = SingleTon<NPCMgr>.Instance.GetMobNPC(i);
			if(kMob != kDead && SingleTon<TableMgr>.Instance.GetMobBomb(kMob._PrefabNum))
				return true;
		}
		return false;
	}

	public void Click_Option()
	{
		OptionMgr.Instance.Show();
	}

	public void Click_Mail()
	{
		MailMgr.Instance.Show();
	}

	public void Click_Mission()
	{
		MissionMgr.Instance.Show();
	}

	public void Click_Ranking()
	{
		RankingMgr.Instance.Show();
	}

	public void Click_TotalRanking()
	{
		TotalRankingMgr.Instance.Show();
	}

	public void Click_Help()
	{
		HelpMgr.Instance.Show();
	}
}
