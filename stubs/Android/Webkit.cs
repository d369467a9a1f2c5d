// Stand-in for Android's system web view and cookie store. The web view loads nothing itself: it
// keeps and prints the URL it loads and the scripts it runs, and the phone (stubs/Device) plays
// what a page does through PageFinished, Navigate and PostMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Views;
using Java.Interop;

namespace Android.Webkit
{
	[AttributeUsage(AttributeTargets.Method)]
	public class JavascriptInterfaceAttribute : Attribute
	{
	}

	public interface IValueCallback
	{
	}

	public interface IWebResourceRequest
	{
		Android.Net.Uri Url { get; }
	}

	public class WebSettings
	{
		public bool JavaScriptEnabled { get; set; }
		public bool DomStorageEnabled { get; set; }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual void OnPageFinished(WebView view, string url)
		{
		}

		public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
	}

	public class CookieManager
	{
		readonly Dictionary<string, Dictionary<string, string>> cookies = new Dictionary<string, Dictionary<string, string>>();

		public static CookieManager Instance { get; } = new CookieManager();

		/// <summary>
		/// Only the name and value before the first ';' are kept, per host; Android's store also
		/// honours attributes such as Path and Expires.
		/// </summary>
		public void SetCookie(string url, string value)
		{
			var host = new Uri(url).Host;
			if (!cookies.ContainsKey(host))
				cookies[host] = new Dictionary<string, string>();
			var pair = value.Split(';')[0].Split('=', 2);
			cookies[host][pair[0].Trim()] = pair.Length > 1 ? pair[1].Trim() : "";
		}

		public string GetCookie(string url)
		{
			if (!cookies.TryGetValue(new Uri(url).Host, out var set) || set.Count == 0)
				return null;
			return string.Join("; ", set.Select(c => c.Key + "=" + c.Value));
		}
	}

	public class WebView : ViewGroup
	{
		WebViewClient client = new WebViewClient();

		public WebSettings Settings { get; } = new WebSettings();
		public Dictionary<string, Java.Lang.Object> JavascriptInterfaces { get; } = new Dictionary<string, Java.Lang.Object>();
		public string Url { get; private set; }
		public List<string> Scripts { get; } = new List<string>();
		public bool Paused { get; private set; }

		public void SetWebViewClient(WebViewClient client) => this.client = client;

		public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => JavascriptInterfaces[interfaceName] = obj;

		public void RemoveJavascriptInterface(string name) => JavascriptInterfaces.Remove(name);

		/// <summary>
		/// This only records the address, while Android's WebView fetches the page and then calls
		/// the client's OnPageFinished.
		/// </summary>
		public void LoadUrl(string url)
		{
			Url = url;
			Console.WriteLine("page loads " + url);
		}

		/// <summary>
		/// The script is only recorded and the callback never runs; Android runs the script in the
		/// page and passes its result to the callback.
		/// </summary>
		public void EvaluateJavascript(string script, IValueCallback resultCallback)
		{
			Scripts.Add(script);
			Console.WriteLine("page runs " + script);
		}

		public void ClearCache(bool includeDiskFiles)
		{
		}

		public void ClearHistory()
		{
		}

		public void OnPause() => Paused = true;

		/// <summary>The page on screen finishes loading.</summary>
		public void PageFinished() => client.OnPageFinished(this, Url);

		/// <summary>The page navigates to url: the client may take it over, else it loads.</summary>
		public void Navigate(string url)
		{
			if (!client.ShouldOverrideUrlLoading(this, new Request { Url = Android.Net.Uri.Parse(url) }))
				LoadUrl(url);
		}

		/// <summary>The page calls name.postMessage(text).</summary>
		public void PostMessage(string name, string text)
		{
			if (!JavascriptInterfaces.TryGetValue(name, out var bridge))
			{
				Console.WriteLine("page error: " + name + " is not defined");
				return;
			}
			var method = bridge.GetType().GetMethods().First(m => m.GetCustomAttribute<ExportAttribute>()?.Name == "postMessage");
			var argument = method.GetParameters()[0].ParameterType == typeof(string) ? (object)text : new Java.Lang.String(text);
			method.Invoke(bridge, new[] { argument });
		}

		class Request : IWebResourceRequest
		{
			public Android.Net.Uri Url { get; set; }
		}
	}
}
