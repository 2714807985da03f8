/*
 * A rebirth confirmation popup. SetScreen previews the reward as stage^1.3 truncated, plus the
 * commander rebirth value times a rate; the rate is truncated from 1 + (stage − 14) / 50, so it is
 * 0 below stage 14 and 2 at stage 64. For example, stage 64 with a commander value of 10 gives 222
 * + 20 = 242. Click_Accept recomputes the reward, passes it through GetNationReturn (which the
 * preview leaves out), and adds it to resource 2.
 */
using UnityEngine;

public class RebirthMgr : NormalPopup<RebirthMgr>
{
   public UILabel[] _Label;

	public override void Show()
	{
		Open();
		SetScreen();
	}

	public void SetScreen()
	{
		int nStage = SingleTon<PlayerMgr>.Instance.GetStage();
		int nBase = (int)Mathf.Pow(nStage, 1.3f);
		int nRate = (int)(1f + (nStage - 14f) / 50f);
		int nCommander = SingleTon<TableMgr>.Instance.GetCommanderRebirth(SingleTon<PlayerMgr>.Instance.GetCommander());
		int nReward = nBase + (int)((float)nCommander * nRate);
		_Label[5].text = string.Format("{0} [efae61]{1}", SingleTon<TableMgr>.Instance.GetLanguage(219), nReward);
	}

	public void Click_Accept()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		Close();

		// Every character above level 0 is reset to level 1; characters at level 0 stay at 0.
		for (int i = 0; i < SingleTon<TableMgr>.Instance.GetCharCnt(); i++)
		{
			if (SingleTon<PlayerMgr>.Instance.GetCharLv(i) != 0)
			{
				SingleTon<PlayerMgr>.Instance.SetCharLv(i,1);
			}
		}

		// The stage is read before SetStage(0) below; with the opposite order, every payout would
		// be computed for stage 0.
		int nStage = SingleTon<PlayerMgr>.Instance.GetStage();
		int nBase = (int)Mathf.Pow(nStage, 1.3f);
		int nGold = (int)Mathf.Pow(nStage, 2.5f);
		int nRate = (int)(1f + (nStage - 14f) / 50f);
		// Resource 0 is overwritten, not added to; stage 16 gives 16 * 400 + 16^2.5 = 6400 + 1024
		// = 7424.
		SingleTon<PlayerMgr>.Instance.SetResource(0, nStage * 400 + nGold);

		int nCommander = SingleTon<TableMgr>.Instance.GetCommanderRebirth(SingleTon<PlayerMgr>.Instance.GetCommander());
		int nReward = nBase + (int)((float)nCommander * nRate);
		nReward = SingleTon<PlayerMgr>.Instance.GetNationReturn(nReward);

		SingleTon<PlayerMgr>.Instance.SetResource(2, nReward + SingleTon<PlayerMgr>.Instance.GetResource(2));
		SingleTon<NetworkMgr>.Instance.SetSafeResource(2, SingleTon<PlayerMgr>.Instance.GetResource(2));

		string szData = string.Format("X{0}", nReward);
		SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.ITEM, szData, 2);

		SingleTon<PlayerMgr>.Instance.SetStage(0);
		SingleTon<PlayerMgr>.Instance.SetRebirth(SingleTon<PlayerMgr>.Instance.GetRebirth() + 1, true);
		SingleTon<PlayerMgr>.Instance.ApplayRebirth();
		SingleTon<NetworkMgr>.Instance.Rebirth();

		BaseWindow<GameUIMgr>.Instance._TweenBlind.PlayReverse();

	}

	public override void Click_Close()
	{
		SingleTon<SystemMgr>.Instance._FX[(int)SystemMgr.INGAME_SFX.TAP].Play();
		Close();
	}
}
