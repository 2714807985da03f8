// Stand-in for UnityChannel (Xiaomi) store sign-in of Unity IAP (UnityEngine.Store): initialising
// always succeeds, and Login signs in the local user, whose id comes from the sign-in setting
// (environment variable SIGNIN_USER_ID, default "local-user").
namespace UnityEngine.Store
{
	public class AppInfo
	{
		public string appId;
		public string appKey;
		public string clientId;
		public string clientKey;
		public bool debug;
	}

	public class UserInfo
	{
		public string channel;
		public string userId;
	}

	public interface ILoginListener
	{
		void OnInitialized();
		void OnInitializeFailed(string message);
		void OnLogin(UserInfo userInfo);
		void OnLoginFailed(string message);
	}

	public static class StoreService
	{
		public static void Initialize(AppInfo appInfo, ILoginListener listener)
		{
			listener.OnInitialized();
		}

		public static void Login(ILoginListener listener)
		{
			listener.OnLogin(new UserInfo { channel = "local", userId = UnityEngine.SocialPlatforms.Impl.LocalUser.SignInId() });
		}
	}
}
