/*
 * Forwards strings that page script sends through the exported postMessage method to the Forms
 * element of a weakly held web view.
 */
using System;
using Java.Interop;
using Android.Webkit;
using Microsoft.AppCenter.Crashes;
using Android.Content.PM;

namespace Mobile.Droid
{
	public class CustomJsBridge : Java.Lang.Object
	{
		private readonly WeakReference<Webview> HybridWebViewMainRenderer;

		public CustomJsBridge(Webview webView)
		{
			HybridWebViewMainRenderer = new WeakReference<Webview>(webView);
		}

		[JavascriptInterface]
		[Export("postMessage")]
		public void PostMessage(string data)
		{
			Webview hybridWebViewRenderer;

			// When the web view has already been collected, the message is silently dropped.
			if (HybridWebViewMainRenderer != null && HybridWebViewMainRenderer.TryGetTarget(out hybridWebViewRenderer))
			{
				var element = (Views.OsmWebview)hybridWebViewRenderer.Element;

				element.InvokeAction(data);
			}
		}
	}
}
