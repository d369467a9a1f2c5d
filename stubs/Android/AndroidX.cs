// Stand-in for AndroidX Core's notifications: the builder makes a notification, and the manager
// shows it, one per id (the newest replaces the last), and prints it.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
	public static class NotificationCompat
	{
		public class Builder
		{
			readonly Notification notification = new Notification();

			/// <summary>
			/// The channel id is dropped here.
			/// </summary>
			public Builder(Context context, string channelId)
			{
			}

			public Builder SetSmallIcon(int icon)
			{
				notification.Icon = icon;
				return this;
			}

			public Builder SetContentTitle(string title)
			{
				notification.Title = title;
				return this;
			}

			public Builder SetContentText(string text)
			{
				notification.Text = text;
				return this;
			}

			/// <summary>
			/// Auto-cancel is ignored here; in AndroidX it makes a tap dismiss the notification.
			/// </summary>
			public Builder SetAutoCancel(bool autoCancel) => this;

			public Builder SetContentIntent(PendingIntent intent)
			{
				notification.Intent = intent;
				return this;
			}

			public Notification Build() => notification;
		}
	}

	public class NotificationManagerCompat
	{
		public static Dictionary<int, Notification> Shown { get; } = new Dictionary<int, Notification>();

		public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

		public void Notify(int id, Notification notification)
		{
			Shown[id] = notification;
			Console.WriteLine("notification " + id + ": " + notification.Title + " / " + notification.Text);
		}
	}
}
