// Stand-in for the IGAWorks Adbrix analytics plug-in (IgaworksUnityAOS): purchase reports are
// accepted and go nowhere, as there is no analytics service here.
namespace IgaworksUnityAOS
{
	public class IgaworksUnityPluginAOS
	{
		public class Adbrix
		{
			public enum Currency
			{
				KR_KRW
			}

			public static void purchase(string orderId, string productId, string productName, double price, int quantity, Currency currency, string category)
			{
			}
		}
	}
}
