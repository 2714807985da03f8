// Stand-in for the Unity Ads service (UnityEngine.Advertisements): an ad is always ready, and
// showing one finishes at once: the next frame calls the result callback with ShowResult.Finished,
// after the caller has gone on, as the real service answers later.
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
				new GameObject("Advertisement").AddComponent<AdResult>().m_Callback = showOptions.resultCallback;
		}
	}

	class AdResult : MonoBehaviour
	{
		internal Action<ShowResult> m_Callback;

		void Update()
		{
			Destroy(gameObject);
			m_Callback(ShowResult.Finished);
		}
	}
}
