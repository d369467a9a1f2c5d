// Stand-ins for the Firebase push notification plug-in, Firebase Dynamic Links and Google Play
// services tasks. The phone (stubs/Device) raises the push events through the Receive, Open and
// RefreshToken host calls.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Web;
using Android.Content;

namespace Plugin.FirebasePushNotification
{
	public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);
	public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);
	public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);

	public class FirebasePushNotificationDataEventArgs : EventArgs
	{
		public IDictionary<string, object> Data { get; set; }
	}

	public class FirebasePushNotificationResponseEventArgs : EventArgs
	{
		public IDictionary<string, object> Data { get; set; }
	}

	public class FirebasePushNotificationTokenEventArgs : EventArgs
	{
		public string Token { get; set; }
	}

	public class FirebasePushNotification
	{
		public event FirebasePushNotificationDataEventHandler OnNotificationReceived;
		public event FirebasePushNotificationResponseEventHandler OnNotificationOpened;
		public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;

		public void Receive(IDictionary<string, object> data) => OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs { Data = data });

		public void Open(IDictionary<string, object> data) => OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs { Data = data });

		public void RefreshToken(string token) => OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs { Token = token });
	}

	public static class CrossFirebasePushNotification
	{
		public static FirebasePushNotification Current { get; } = new FirebasePushNotification();
	}

	public static class FirebasePushNotificationManager
	{
		public static string DefaultNotificationChannelId { get; set; }
		public static string DefaultNotificationChannelName { get; set; }

		/// <summary>
		/// This only prints the channel; the plug-in itself starts Firebase messaging and creates
		/// the default channel when asked.
		/// </summary>
		public static void Initialize(Context context, bool resetToken, bool createDefaultNotificationChannel, bool autoRegistration)
		{
			Console.WriteLine("push: channel " + DefaultNotificationChannelId + " (" + DefaultNotificationChannelName + ")");
		}
	}
}

namespace Android.Gms.Tasks
{
	public class Task : Java.Lang.Object
	{
		public Task(Java.Lang.Object result)
		{
			Result = result;
		}

		public Java.Lang.Object Result { get; }
	}
}

namespace Android.Gms.Extensions
{
	public static class TasksExtensions
	{
		public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task) => System.Threading.Tasks.Task.FromResult(task.Result).GetAwaiter();
	}
}

namespace Firebase.DynamicLinks
{
	public class PendingDynamicLinkData : Java.Lang.Object
	{
		public Android.Net.Uri Link { get; set; }
	}

	public class FirebaseDynamicLinks
	{
		public static FirebaseDynamicLinks Instance { get; } = new FirebaseDynamicLinks();

		/// <summary>A *.page.link address yields the deep link in its link parameter; anything else, no result.</summary>
		public Android.Gms.Tasks.Task GetDynamicLink(Intent intent)
		{
			PendingDynamicLinkData result = null;
			// The link is read from the address's own link parameter, with no call to the Firebase
			// service that resolves real dynamic links.
			if (Uri.TryCreate(intent.Data?.ToString(), UriKind.Absolute, out var uri) && uri.Host.EndsWith(".page.link"))
			{
				var link = HttpUtility.ParseQueryString(uri.Query)["link"];
				if (link != null)
					result = new PendingDynamicLinkData { Link = Android.Net.Uri.Parse(link) };
			}
			return new Android.Gms.Tasks.Task(result);
		}
	}
}
