using System;
using Java.Interop;
using Android.Webkit;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms.Platform.Android;
using WebView = Xamarin.Forms.WebView;
using Android.Content.PM;
using static Android.Provider.Settings;

namespace Mobile.Droid
{
	public class CustomJsBridge : Java.Lang.Object
	{
		/// <summary>
		/// Held weakly so the bridge does not keep the renderer alive after its page is gone.
		/// </summary>
		private readonly WeakReference<Webview> HybridWebViewMainRenderer;

		public CustomJsBridge(Webview webView)
		{
			HybridWebViewMainRenderer = new WeakReference<Webview>(webView);
		}

		/// <summary>
		/// Exposed to page scripts as postMessage. Messages that arrive after the renderer has been
		/// collected are dropped.
		/// </summary>
		[JavascriptInterface]
		[Export("postMessage")]
		public void PostMessage(string data)
		{
			Webview hybridWebViewRenderer;

			if (HybridWebViewMainRenderer != null && HybridWebViewMainRenderer.TryGetTarget(out hybridWebViewRenderer))
			{
				var msg = data;

				var enhybridWebViewRenderer = ((VisualElementRenderer<WebView>)hybridWebViewRenderer);

				var element = (Views.OsmWebview)enhybridWebViewRenderer.Element;

				element.InvokeAction(msg);
			}
		}
	}
}
