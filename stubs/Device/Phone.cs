// The stand-in phone: starts MainActivity as Android does (create, start), then delivers the
// events typed on standard input, one a line.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Webkit;
using AndroidX.Core.App;
using Mobile.Configuration;
using Mobile.Droid;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Xamarin.Forms.Platform.Android;

namespace Device
{
	public class Phone
	{
		const string Events = "events: push JSON, tap JSON, token TEXT, link URI, allow, deny, back, loaded, cookie NAME=VALUE, post NAME MESSAGE, go URL, show";

		public Phone()
		{
			Activity = new MainActivity();
			// Android goes on to OnResume after OnStart; this phone stops at OnStart.
			Activity.PerformCreate(null);
			Activity.PerformStart();
		}

		public MainActivity Activity { get; }

		/// <summary>The web view of the topmost rendered page.</summary>
		public WebView Screen => ((WebViewRenderer)Activity.Renderers[Activity.Renderers.Count - 1]).Control;

		public void Handle(string line)
		{
			var words = line.Trim().Split(' ', 2);
			var text = words.Length > 1 ? words[1] : "";
			switch (words[0])
			{
				case "push":
					CrossFirebasePushNotification.Current.Receive(Payload(text));
					break;
				case "tap":
					CrossFirebasePushNotification.Current.Open(Payload(text));
					break;
				case "token":
					CrossFirebasePushNotification.Current.RefreshToken(text);
					break;
				case "link":
					// The activity handles a link in the background: wait until the plug-in has it,
					// or a second for one that it never gets.
					var handed = MainActivity.payactivPluginInstance.Handed.Count;
					Activity.PerformNewIntent(new Intent(Intent.ActionView, text == "" ? null : Android.Net.Uri.Parse(text)));
					SpinWait.SpinUntil(() => MainActivity.payactivPluginInstance.Handed.Count > handed, 1000);
					break;
				case "allow":
				case "deny":
					Activity.AnswerPermissions(words[0] == "allow");
					break;
				case "back":
					Activity.OnBackPressed();
					break;
				case "loaded":
					Screen.PageFinished();
					break;
				case "cookie":
					CookieManager.Instance.SetCookie(Screen.Url, text);
					Screen.PageFinished();
					break;
				case "post":
					var message = text.Split(' ', 2);
					Screen.PostMessage(message[0], message.Length > 1 ? message[1] : "");
					break;
				case "go":
					Screen.Navigate(text);
					break;
				case "show":
					Console.WriteLine("page: " + Screen.Url);
					Console.WriteLine("token: " + Constants.ACCESS_TOKEN_KEY + ", refresh: " + Constants.ACCESS_REFRESH_TOKEN_KEY + ", fcm: " + Constants.FCM_TOKEN_PREFERENCE_KEY);
					Console.WriteLine("cookies: " + Constants.COOKIE_STRING);
					break;
				default:
					Console.WriteLine(Events);
					break;
			}
		}

		static IDictionary<string, object> Payload(string json) => JsonConvert.DeserializeObject<Dictionary<string, object>>(json);

		static void Main()
		{
			var phone = new Phone();
			string line;
			while (!phone.Activity.IsFinishing && (line = Console.ReadLine()) != null)
				phone.Handle(line);
		}
	}
}
