/*
 * Rewarded ads through the ad service: ShowReady tells whether an ad can be shown, ShowAD shows one
 * and calls back only when it was watched to the end.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityADMgr : SingleTon<UnityADMgr>
{
	public bool ShowReady()
	{
		return Advertisement.IsReady("rewardedVideo");
	}

	public void ShowAD(System.Action _OnFinished)
	{
		ShowOptions kOptions		= new ShowOptions();
		kOptions.resultCallback	= delegate(ShowResult kResult)
		{
			if(kResult == ShowResult.Finished && _OnFinished != null)
				_OnFinished();
		};
		Advertisement.Show("rewardedVideo", kOptions);
	}
}
