/*
 * Hosts the Xamarin.Forms app as the launcher activity and relays Android and Firebase events to
 * the JSWebviewInterface plugin. OnCreate creates the plugin instance, initialises the libraries,
 * loads App and attaches push handlers that forward payloads and tokens to static plugin methods.
 * Incoming links are resolved as Firebase dynamic links on a background task before they reach the
 * plugin. Permission results pass through Essentials, then the plugin, then the base activity, in
 * that order.
 */
using System;
using System.Linq;
using AndroidX.Core.App;
using Plugin.FirebasePushNotification;

using Xamarin.Forms;
using Android.App;
using Android.OS;
using Acr.UserDialogs;
using Rg.Plugins.Popup;
using Android.Content;
using Com.Payactiv.Aar;
using Firebase.DynamicLinks;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.Gms.Extensions;
using Xamarin.Essentials;
using Android.Runtime;
using Mobile.Configuration;
using Newtonsoft.Json;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter;

namespace Mobile.Droid
{
	/// <summary>
	/// App links for three https hosts open this activity; the two portal hosts match only paths
	/// under /welcome, and AutoVerify asks Android to verify each host.
	/// </summary>
	[Android.App.IntentFilter(new[] { Intent.ActionView },
		Categories = new[] {
			Intent.CategoryBrowsable,
			Intent.CategoryDefault
		},
		DataScheme = "https",
		DataHost = "applinks.example",
		AutoVerify = true)]
	[Android.App.IntentFilter(new[] { Intent.ActionView },
		Categories = new[] {
			Intent.CategoryBrowsable,
			Intent.CategoryDefault
		},
		DataScheme = "https",
		DataHost = "portal.example",
		DataPathPrefix = "/welcome",
		AutoVerify = true)]
	[Android.App.IntentFilter(new[] { Intent.ActionView },
		Categories = new[] {
			Intent.CategoryBrowsable,
			Intent.CategoryDefault
		},
		DataScheme = "https",
		DataHost = "portal-staging.example",
		DataPathPrefix = "/welcome",
		AutoVerify = true)]
	[Activity(Exported = true, LaunchMode = LaunchMode.SingleTask, Label = "BriraVan", Icon = "@drawable/icon167", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		// Recreated on every OnCreate and read by HandleNewIntent and OnRequestPermissionsResult,
		// which both skip the plugin while it is null.
		public static JSWebviewInterface payactivPluginInstance { get; private set; }

		// The same channel id is given to the push plugin as its default and used by
		// ShowNotification, so both post to one channel.
		internal static readonly string CHANNEL_ID = "briravan_notification_channel";
		// Serves as both the pending intent request code and the notification id, so each new
		// local notification replaces the previous one.
		internal static readonly int NOTIFICATION_ID = 100;

		// Kept so that OnDestroy can take them off the static push plugin again.
		FirebasePushNotificationDataEventHandler notificationReceived;
		FirebasePushNotificationResponseEventHandler notificationOpened;
		FirebasePushNotificationTokenEventHandler tokenRefresh;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			bool hasForTest = false;
			payactivPluginInstance = new JSWebviewInterface(this, hasForTest);

			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				FirebasePushNotificationManager.DefaultNotificationChannelId = CHANNEL_ID;
				FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
			}

			base.OnCreate(savedInstanceState);

			Popup.Init(this);
			Xamarin.Essentials.Platform.Init(this, savedInstanceState);
			global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
			UserDialogs.Init(this);
			LoadApplication(new App());

			try
			{
				// Only physical devices initialise the push plugin; on an emulator the handlers
				// below are still attached.
				if (DeviceInfo.DeviceType == DeviceType.Physical)
					FirebasePushNotificationManager.Initialize(this, false, true, true);

				// Takes the first two data entries, in enumeration order, as body and title, and
				// shows a local notification only when both are non-empty. It then forwards the
				// whole data dictionary as JSON either way.
				CrossFirebasePushNotification.Current.OnNotificationReceived += notificationReceived = (s, p) =>
				{
					var payload = p.Data.ToArray();
					if (payload.Length >= 2)
					{
						string body = payload[0].Value.ToString();
						string title = payload[1].Value.ToString();

						System.Console.WriteLine("OnNotificationReceived - Notification Title: {0} - Message: {1}", title, body);
						if (!string.IsNullOrEmpty(body) && !string.IsNullOrEmpty(title))
						{
							ShowNotification(title, body);
						}
					}

					var payloadJson = JsonConvert.SerializeObject(p.Data);
					System.Console.WriteLine("Xamarin - Notification payload: {0}", payloadJson);

					// Pass this notification on to the plugin
					JSWebviewInterface.WillPresentForegroundNotification(payloadJson);
				};

				// Unlike the received handler, an opened notification only logs its first two
				// entries and posts nothing; the JSON still goes to the plugin.
				CrossFirebasePushNotification.Current.OnNotificationOpened += notificationOpened = (s, p) =>
				{
					var payload = p.Data.ToArray();

					if (payload.Length >= 2)
					{
						string body = payload[0].Value.ToString();
						string title = payload[1].Value.ToString();

						System.Console.WriteLine("OnNotificationOpened - Notification Title: {0} - Message: {1}", title, body);
					}

					var payloadJson = JsonConvert.SerializeObject(p.Data);
					System.Console.WriteLine("Xamarin - Notification Opened: {0}", payloadJson);

					// Pass this notification on to the plugin
					JSWebviewInterface.DidReceiveNotificationResponse(payloadJson);
				};

				CrossFirebasePushNotification.Current.OnTokenRefresh += tokenRefresh = (s, p) =>
				{
					System.Console.WriteLine("FCM Token: {0}", p.Token.ToString());

					Constants.FCM_TOKEN_PREFERENCE_KEY = p.Token;

					// Pass the token on to the plugin
					JSWebviewInterface.DidReceiveRegistrationTokenFcmNotification(this, p.Token.ToString());
				};
			}
			catch (Exception ex)
			{
				// A failure here is reported to App Center and the activity keeps running with
				// whatever handlers were attached before the throw.
				Crashes.TrackError(ex);
			}
		}

		protected override void OnDestroy()
		{
			CrossFirebasePushNotification.Current.OnNotificationReceived -= notificationReceived;
			CrossFirebasePushNotification.Current.OnNotificationOpened -= notificationOpened;
			CrossFirebasePushNotification.Current.OnTokenRefresh -= tokenRefresh;
			base.OnDestroy();
		}

		public override void OnBackPressed()
		{
			//Handling backpress of PopupPage
			if (Popup.SendBackPressed(base.OnBackPressed))
			{
				// Do something if there are some pages in the `PopupStack`
			}
			else
			{
				// Do something if there are not any pages in the `PopupStack`
			}
		}

		// With SingleTask launch mode, a link opened while the activity exists arrives here
		// instead of starting a new instance.
		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);
			// Link handling runs on a thread-pool task so this callback returns at once; its
			// errors are caught and logged inside HandleNewIntent.
			Task.Run(async () => await HandleNewIntent(intent));
		}

		async Task HandleNewIntent(Intent intent)
		{
			try
			{
				Android.Net.Uri data = intent.Data;
				// If the intent has no data URI, this call throws, so only the exception message
				// is logged and the plugin is not called.
				System.Console.WriteLine("Xamarin - HandleNewIntent uri: {0}", data.ToString());

				// When Firebase resolves the intent to a dynamic link with a non-null Link, that
				// deep link replaces the raw intent URI; otherwise the original URI goes on.
				var task = FirebaseDynamicLinks.Instance.GetDynamicLink(intent);
				var result = await task;

				if (result != null)
				{
					var linkData = (PendingDynamicLinkData)result;
					Android.Net.Uri link = linkData.Link;

					if (link != null)
					{
						data = link;

						System.Console.WriteLine("Firebase - deep link: {0}", data);
					}
				}

				if (payactivPluginInstance != null)
				{
					payactivPluginInstance.ProcessOnNewIntent(data);
				}
			}
			catch (Exception e)
			{
				System.Console.WriteLine("HandleNewIntent Exception: {0}", e.Message);
			}
		}

		protected override void OnStart()
		{
			base.OnStart();
			// Only Android 13 and later need this runtime permission; it is requested with code
			// 1000 on every start until granted.
			string[] requiredPermissions = new string[] { Android.Manifest.Permission.PostNotifications };
			if (Build.VERSION.SdkInt < BuildVersionCodes.Tiramisu)
			{
				return;
			}
			if ((CheckSelfPermission(Android.Manifest.Permission.PostNotifications) != Permission.Granted))
			{
				// Request permission
				RequestPermissions(requiredPermissions, 1000);
			}
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			if (payactivPluginInstance != null)
			{
				// The plugin gets a one-element array built from the first result only, so an
				// empty grantResults, as from a cancelled dialog, becomes Denied.
				int[] intArray = new int[] { (int)Permission.Denied };

				if ((grantResults.Length > 0) && (grantResults[0] == Permission.Granted))
				{
					intArray[0] = (int)Permission.Granted;
				}
				// Call back into plugin so it can capture the success or failure state
				payactivPluginInstance.OnRequestPermissionsResult(requestCode, permissions, intArray);
			}
			// permissions are also passed up the chain to the underlying Android FormsAppCompatActivity
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}

		private void ShowNotification(string title, string messageBody)
		{
			var intent = new Intent(this, typeof(MainActivity));
			intent.AddFlags(ActivityFlags.ClearTop);
			// Android 12 and later require an explicit mutability flag, so Immutable is added
			// there; UpdateCurrent refreshes an existing pending intent.
			var pendingFlags = Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent : PendingIntentFlags.UpdateCurrent;
			var pendingIntent = PendingIntent.GetActivity(this, NOTIFICATION_ID, intent, pendingFlags);

			var notificationBuilder = new NotificationCompat.Builder(this, CHANNEL_ID)
				.SetSmallIcon(Resource.Drawable.icon)
				.SetContentTitle(title)
				.SetContentText(messageBody)
				.SetAutoCancel(true)
				.SetContentIntent(pendingIntent);


			var notificationManager = NotificationManagerCompat.From(this);

			notificationManager.Notify(NOTIFICATION_ID, notificationBuilder.Build());
		}
	}
}
