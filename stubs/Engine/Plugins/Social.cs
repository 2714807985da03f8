// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms(.Impl)) and the
// Google Play Games plug-in (GooglePlayGames). Signing in always succeeds with the local user, whose
// id comes from the sign-in setting: environment variable SIGNIN_USER_ID, default "local-user".
// Score and achievement reports and the platform UIs are printed to the log with their id and
// value; the reports succeed (callback(true)).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	public class LocalUser : ILocalUser
	{
		/// <summary>The local user's id: the SIGNIN_USER_ID setting, or "local-user".</summary>
		public static string SignInId()
		{
			string id = Environment.GetEnvironmentVariable("SIGNIN_USER_ID");
			return string.IsNullOrEmpty(id) ? "local-user" : id;
		}

		/// <summary>Empty until Authenticate has signed the user in.</summary>
		public string id { get; private set; } = "";

		public void Authenticate(Action<bool> callback)
		{
			id = SignInId();
			if (callback != null)
				callback(true);
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		public ILocalUser localUser { get; } = new UnityEngine.SocialPlatforms.Impl.LocalUser();

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			UnityEngine.Debug.Log("Google Play: ReportScore " + board + " " + score);
			if (callback != null)
				callback(true);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			UnityEngine.Debug.Log("Google Play: ReportProgress " + achievementID + " " + progress);
			if (callback != null)
				callback(true);
		}

		public void ShowAchievementsUI()
		{
			UnityEngine.Debug.Log("Google Play: ShowAchievementsUI");
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
			UnityEngine.Debug.Log("Google Play: ShowLeaderboardUI " + leaderboardId);
		}
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	/// <summary>Named only in a using directive by the game; kept so that the namespace exists.</summary>
	public class Participant
	{
	}
}

namespace UnityEngine
{
	public static class Social
	{
		/// <summary>The active platform: Google Play Games (the game's store type 0).</summary>
		public static ISocialPlatform Active { get; set; } = GooglePlayGames.PlayGamesPlatform.Instance;

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}
	}
}
