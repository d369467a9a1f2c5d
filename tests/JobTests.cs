using System.Linq;
using Android.OS;
using AndroidX.Core.App;
using Device;
using Mobile.Configuration;
using Mobile.Droid;
using Xunit;

// The app and its stand-ins keep static state, as one phone's process does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class JobTests
	{
		/// <summary>
		/// This is a portal message that is an http(s) address, so App pushes a Payactiv page and
		/// the screen becomes that page.
		/// </summary>
		const string Payactiv = "post briravan_iab https://pay.example/ewa";

		/// <summary>
		/// Each call makes a new Phone, and so a new created and started MainActivity, while static
		/// state carries across calls.
		/// </summary>
		static Phone Run(params string[] lines)
		{
			var phone = new Phone();
			foreach (var line in lines)
				phone.Handle(line);
			return phone;
		}

		/// <summary>
		/// This is null when nothing has been handed since the current plug-in instance was made.
		/// </summary>
		static string Handed => MainActivity.payactivPluginInstance.Handed.LastOrDefault();

		[Fact]
		public void LaunchShowsThePortalWithItsBridge()
		{
			var phone = Run();
			Assert.Equal("https://portal.example/", phone.Screen.Url);
			Assert.IsType<CustomJsBridge>(phone.Screen.JavascriptInterfaces["briravan_iab"]);
		}

		[Fact]
		public void SignInCookiesAreStoredOnlyWhenTheyHoldAToken()
		{
			// These fields are static and other tests set them, so they are cleared first.
			Constants.ACCESS_TOKEN_KEY = Constants.ACCESS_REFRESH_TOKEN_KEY = Constants.COOKIE_STRING = null;
			// The other host's cookies hold only a session, and the test expects neither a token
			// nor a cookie string from them.
			Run("go https://other.example/", "cookie session=s1");
			Assert.Null(Constants.ACCESS_TOKEN_KEY);
			Assert.Null(Constants.COOKIE_STRING);

			// The cookie store keeps these per host in the order they were set, which gives the
			// joined string checked below.
			Run("cookie session=s1", "cookie token=abc", "cookie refresh=def");
			Assert.Equal("abc", Constants.ACCESS_TOKEN_KEY);
			Assert.Equal("def", Constants.ACCESS_REFRESH_TOKEN_KEY);
			Assert.Equal("session=s1; token=abc; refresh=def", Constants.COOKIE_STRING);

			// The first cookie has no leading space, and a value may hold '='.
			Run("go https://sso.example/", "cookie token=ab=", "cookie refresh=de==");
			Assert.Equal("ab=", Constants.ACCESS_TOKEN_KEY);
			Assert.Equal("de==", Constants.ACCESS_REFRESH_TOKEN_KEY);
		}

		[Fact]
		public void OnlyAPortalMessageThatIsAnAddressOpensThePayactivPage()
		{
			// "hello" is not an absolute http(s) address, so App's action returns early and the
			// portal stays on screen.
			var phone = Run("post briravan_iab hello");
			Assert.Equal("https://portal.example/", phone.Screen.Url);

			phone.Handle(Payactiv);
			Assert.Equal("https://pay.example/ewa?isNativeApp=true", phone.Screen.Url);
		}

		[Fact]
		public void PayactivPageLoadsAsANativeAppAndRunsTheShim()
		{
			// The test expects "loaded" to install the window.webkit shim as the first script; the
			// posted JSON then reaches the plug-in encoded as a JSON string.
			var phone = Run(Payactiv, "loaded", "post cordova_iab {\"type\":\"hello\"}");
			Assert.IsType<JSBridge>(phone.Screen.JavascriptInterfaces["cordova_iab"]);
			Assert.Equal("window.webkit={messageHandlers:{cordova_iab:cordova_iab}}", phone.Screen.Scripts[0]);
			Assert.Equal("payactiv.processWebviewMessage(\"{\\\"type\\\":\\\"hello\\\"}\")", phone.Screen.Scripts[1]);

			// An address that already names isNativeApp is expected to load unchanged.
			phone = Run("post briravan_iab https://pay.example/ewa?isNativeApp=false");
			Assert.Equal("https://pay.example/ewa?isNativeApp=false", phone.Screen.Url);
		}

		[Fact]
		public void EmptyAndMalformedPayactivMessagesAreDropped()
		{
			var phone = Run(Payactiv, "post cordova_iab", "post cordova_iab not json");
			Assert.Empty(phone.Screen.Scripts);
			Assert.Empty(MainActivity.payactivPluginInstance.Handed);
		}

		[Fact]
		public void EndDeviceSessionClosesThePayactivPageAndDisposesItsRenderer()
		{
			var phone = Run(Payactiv);
			// The web view is kept before the pop, since Screen afterwards gives the portal's web
			// view.
			var payactiv = phone.Screen;
			phone.Handle("post cordova_iab {\"action\":\"enddevicesession\"}");
			Assert.Equal("https://portal.example/", phone.Screen.Url);
			Assert.True(payactiv.Paused);
			Assert.Empty(payactiv.JavascriptInterfaces);
			Assert.Null(payactiv.Parent);
		}

		[Fact]
		public void PayactivNavigationOutsideTheWebIsTakenOver()
		{
			var phone = Run(Payactiv, "go tel:123");
			Assert.Equal("https://pay.example/ewa?isNativeApp=true", phone.Screen.Url);
			phone.Handle("go https://pay.example/next");
			Assert.Equal("https://pay.example/next", phone.Screen.Url);
		}

		[Fact]
		public void PushShowsANotificationOnlyWithTitleAndBodyAndAlwaysReachesThePlugin()
		{
			NotificationManagerCompat.Shown.Clear();
			// Without a title no notification is posted, yet the payload still reaches the
			// plug-in; with both a title and a body, it is posted under id 100.
			Run("push {\"body\":\"x\"}");
			Assert.Empty(NotificationManagerCompat.Shown);
			Assert.Equal("payactiv.willPresentForegroundNotification(\"{\\\"body\\\":\\\"x\\\"}\")", Handed);

			Run("push {\"body\":\"Pay is ready\",\"title\":\"Payday\"}");
			Assert.Equal("Payday", NotificationManagerCompat.Shown[100].Title);
			Assert.Equal("Pay is ready", NotificationManagerCompat.Shown[100].Text);
			Assert.Contains("willPresentForegroundNotification", Handed);
		}

		[Fact]
		public void TappedNotificationReachesThePluginAndIsNotPostedAgain()
		{
			NotificationManagerCompat.Shown.Clear();
			Run("tap {\"body\":\"Pay is ready\",\"title\":\"Payday\"}");
			Assert.Empty(NotificationManagerCompat.Shown);
			Assert.Equal("payactiv.didReceiveNotificationResponse(\"{\\\"body\\\":\\\"Pay is ready\\\",\\\"title\\\":\\\"Payday\\\"}\")", Handed);
		}

		[Fact]
		public void NewTokenIsStoredAndReachesThePluginOnceAfterARelaunch()
		{
			// CrossFirebasePushNotification.Current is one static object, so the second phone's
			// token event also reaches any handler that the first activity left on it.
			var phone = Run("token t1");
			Assert.Equal("t1", Constants.FCM_TOKEN_PREFERENCE_KEY);
			Assert.Equal("payactiv.didReceiveRegistrationToken(\"t1\")", Handed);

			// Every activity still open hands the token on; the one that back closed no longer does.
			var handed = MainActivity.payactivPluginInstance.Handed.Count;
			phone.Handle("back");
			Run("token t2");
			Assert.Equal(handed, MainActivity.payactivPluginInstance.Handed.Count);
		}

		[Fact]
		public void AppLinksReachThePluginWithTheDeepLinkOfADynamicLink()
		{
			Run("link https://x.page.link/?link=https%3A%2F%2Fportal.example%2Fwelcome%2Fa");
			Assert.Equal("payactiv.processOnNewIntent(\"https://portal.example/welcome/a\")", Handed);
			Run("link https://portal.example/welcome/b");
			Assert.Equal("payactiv.processOnNewIntent(\"https://portal.example/welcome/b\")", Handed);

			// A link with no text gives an intent with null data, and nothing is expected to be
			// handed.
			Run("link");
			Assert.Empty(MainActivity.payactivPluginInstance.Handed);
		}

		[Fact]
		public void NotificationPermissionIsAskedFromApi33AndItsAnswerReachesThePlugin()
		{
			// The request made at start on Tiramisu is answered with code 1000; Granted serializes
			// as 0 and Denied as -1.
			Run("allow");
			Assert.Equal("payactiv.onRequestPermissionsResult(1000,[\"android.permission.POST_NOTIFICATIONS\"],[0])", Handed);
			Run("deny");
			Assert.Equal("payactiv.onRequestPermissionsResult(1000,[\"android.permission.POST_NOTIFICATIONS\"],[-1])", Handed);

			// On S, below Tiramisu, no request is pending, so AnswerPermissions only prints and
			// nothing is handed.
			Build.VERSION.SdkInt = BuildVersionCodes.S;
			try
			{
				Run("allow");
				Assert.Empty(MainActivity.payactivPluginInstance.Handed);
			}
			finally
			{
				Build.VERSION.SdkInt = BuildVersionCodes.Tiramisu;
			}
		}

		[Fact]
		public void BackLeavesThePayactivPageThenClosesTheApp()
		{
			// The first back pops the Payactiv page off the navigation page; the second finds
			// nothing to pop, and the activity finishes.
			var phone = Run(Payactiv, "back");
			Assert.Equal("https://portal.example/", phone.Screen.Url);
			Assert.False(phone.Activity.IsFinishing);
			phone.Handle("back");
			Assert.True(phone.Activity.IsFinishing);
		}
	}
}
