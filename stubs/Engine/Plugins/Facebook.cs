// Stand-in for the Facebook SDK for Unity (Facebook.Unity): LogInWithReadPermissions signs the
// local user in at once (FB.IsLoggedIn becomes true) and calls back with a login result; the
// access token's UserId is the sign-in setting (SIGNIN_USER_ID, default "local-user").
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; private set; }

		public string UserId { get; private set; }

		internal AccessToken(string userId) { UserId = userId; }

		internal static void SetCurrent(AccessToken token) { CurrentAccessToken = token; }
	}

	public static class FB
	{
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			var token = new AccessToken(UnityEngine.SocialPlatforms.Impl.LocalUser.SignInId());
			AccessToken.SetCurrent(token);
			if (callback != null)
				callback(new LoginResult(token));
		}

		class LoginResult : ILoginResult
		{
			public AccessToken AccessToken { get; private set; }

			public LoginResult(AccessToken token) { AccessToken = token; }
		}
	}
}
