/*
 * The dungeon HUD. StageMgr shows it in dungeon mode and raises the success or the fail banner when
 * the run ends. Click_Exit leaves: after a success the dungeon's rewards are granted and its level
 * moves up; then the mode goes back to NORMAL and the blind fades out to reload the stage. The end
 * of the tutorial dungeon comes here too: it finishes the tutorial, putting back the saved profile.
 */
using UnityEngine;

public class DungeonUI : BaseWindow<DungeonUI>
{
	public GameObject	Sprite_GameEventSuccess;
	public GameObject	Sprite_GameEventFail;

	public override void Show()
	{
		Sprite_GameEventSuccess.SetActive(false);
		Sprite_GameEventFail.SetActive(false);
		Open();
	}

	public void Click_Exit()
	{
		if(SystemMgr.Instance.m_Mode == SystemMgr.GAMEMODE.TUTO_DUNGEON)
		{
			SingleTon<PlayerMgr>.Instance.ClearTutorial();
			SingleTon<PlayerMgr>.Instance.LoadData();
			SingleTon<PlayerMgr>.Instance.Tuto = 2;
			SingleTon<NetworkMgr>.Instance.UpdateTutorial();
		}
		else if(Sprite_GameEventSuccess.activeSelf)
		{
			TableMgr.Dungeon kDungeon = DungeonMgr.Instance.m_kSelectDungeon;
			if(kDungeon.RewardType1 >= 0)	SystemMgr.Instance.AddRewordResource(kDungeon.RewardType1, kDungeon.RewardCount1);
			if(kDungeon.RewardType2 >= 0)	SystemMgr.Instance.AddRewordResource(kDungeon.RewardType2, kDungeon.RewardCount2);
			DungeonMgr.Instance.AddLevel();
		}
		Sprite_GameEventSuccess.SetActive(false);

		SystemMgr.Instance.m_Mode = SystemMgr.GAMEMODE.NORMAL;
		GameUIMgr.Instance._TweenBlind.PlayReverse();
	}
}
