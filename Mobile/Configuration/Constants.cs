/*
 * Holds the portal address the app opens first, and static token and cookie fields starting null.
 */
namespace Mobile.Configuration
{
	public static class Constants
	{
		public const string PORTAL_URL = "https://portal.example/";

		public static string ACCESS_TOKEN_KEY;
		public static string ACCESS_REFRESH_TOKEN_KEY;
		public static string COOKIE_STRING;
		public static string FCM_TOKEN_PREFERENCE_KEY;
	}
}
