// Stand-in for the Payactiv Android library. It keeps the client web view that the app hands it;
// what the app hands on (messages, links, notification payloads, the token and the permission
// answer) goes to its page as a script run in that web view, and is kept in Handed.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Webkit;
using Newtonsoft.Json;

namespace Com.Payactiv.Aar
{
	public class JSWebviewInterface
	{
		static JSWebviewInterface last;
		WebView client;

		public JSWebviewInterface(Activity activity, bool hasForTest)
		{
			last = this;
		}

		public List<string> Handed { get; } = new List<string>();

		public void SetClientWebview(WebView webView) => client = webView;

		public string GetNativeAppUrlWithBaseURL(string url)
		{
			var builder = new UriBuilder(url);
			builder.Query = (builder.Query.Length > 1 ? builder.Query.Substring(1) + "&" : "") + "isNativeApp=true";
			return builder.Uri.ToString();
		}

		/// <summary>True where the library takes the navigation over: any address that is not http(s) opens outside.</summary>
		public bool ProcessWebviewNavigationAction(string url)
		{
			if (url.StartsWith("http://") || url.StartsWith("https://"))
				return false;
			Console.WriteLine("payactiv opens outside: " + url);
			return true;
		}

		public void ProcessWebviewMessage(string message) => Hand("processWebviewMessage", message);

		public void ProcessOnNewIntent(Android.Net.Uri data) => Hand("processOnNewIntent", data.ToString());

		public void OnRequestPermissionsResult(int requestCode, string[] permissions, int[] grantResults) => Hand("onRequestPermissionsResult", requestCode, permissions, grantResults);

		public static void WillPresentForegroundNotification(string payload) => last.Hand("willPresentForegroundNotification", payload);

		public static void DidReceiveNotificationResponse(string payload) => last.Hand("didReceiveNotificationResponse", payload);

		public static void DidReceiveRegistrationTokenFcmNotification(Context context, string token) => last.Hand("didReceiveRegistrationToken", token);

		void Hand(string name, params object[] arguments)
		{
			var script = "payactiv." + name + "(" + string.Join(",", arguments.Select(a => JsonConvert.SerializeObject(a))) + ")";
			Handed.Add(script);
			if (client != null)
				client.EvaluateJavascript(script, null);
			else
				Console.WriteLine("payactiv gets " + script);
		}
	}
}
