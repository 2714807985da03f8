// Stand-in for the Unity Ads service (UnityEngine.Advertisements): an ad is always ready, and
// showing one finishes at once, calling the result callback with ShowResult.Finished.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool IsReady(string placementId = null)
		{
			return true;
		}

		public static void Show(string placementId = null, ShowOptions showOptions = null)
		{
			if (showOptions != null && showOptions.resultCallback != null)
				showOptions.resultCallback(ShowResult.Finished);
		}
	}
}
