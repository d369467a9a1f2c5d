/*
 * Renders OsmWebview through an Android WebView that exposes a "briravan_iab" JavaScript interface
 * backed by a CustomJsBridge. After each page load, the client reads that page's cookies and
 * copies the token and refresh values into shared Constants fields. Setup errors are reported to
 * App Center Crashes, not thrown.
 */
using System;
using Mobile.Configuration;
using Microsoft.AppCenter.Crashes;
using Android.Content;
using Android.OS;
using Android.Webkit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Mobile.Views.OsmWebview), typeof(Mobile.Droid.Webview))]

namespace Mobile.Droid
{
    public class Webview : WebViewRenderer, IWebViewDelegate

    {
        public Webview(Context context) : base(context)
        {
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            
            base.OnElementChanged(e);
            try
            {

                // Removes the interface from the outgoing element before a new one is attached.
                if (e.OldElement != null)
                {
                    Control.RemoveJavascriptInterface("briravan_iab");
                }
                if (e.NewElement != null)
                {
                    Control.SetWebViewClient(new CustomWebViewClient(this));
                    Control.AddJavascriptInterface(new CustomJsBridge(this), "briravan_iab");
                }
            }
            catch (Exception exception)
            {
                // Setup failures are recorded and swallowed, leaving the view without the bridge.
                Crashes.TrackError(exception);
            }
            
        }

    }

    public class CustomWebViewClient : FormsWebViewClient

    {
        private string _javascript;
        public CustomWebViewClient(Webview renderer) : base(renderer)
        {
            _javascript = "window.webkit={messageHandlers:{briravan_iab:briravan_iab}}";
        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            string cookieString = CookieManager.Instance.GetCookie(url);
            if (cookieString != null)
            {
                // The '&' split is used only to test the first segment for "token=". For
                // "token=abc; refresh=xyz" the ';' pieces trim to "token=abc" and "refresh=xyz",
                // which sets ACCESS_TOKEN_KEY to "abc" and ACCESS_REFRESH_TOKEN_KEY to "xyz".
                string[] cookies = cookieString.Split('&');
                string[] cookieSingle = cookieString.Split(';');
                if (cookies[0].Contains("token="))
                {
                    for (int i = 0; i < cookieSingle.Length; i++)
                    {
                        cookieSingle[i] = cookieSingle[i].Trim();
                        if (cookieSingle[i].StartsWith("refresh="))
                        {
                            Constants.ACCESS_REFRESH_TOKEN_KEY = cookieSingle[i].Substring(cookieSingle[i].IndexOf('=') + 1);
                        }
                        else if (cookieSingle[i].StartsWith("token="))
                        {
                            Constants.ACCESS_TOKEN_KEY = cookieSingle[i].Substring(cookieSingle[i].IndexOf('=') + 1);
                        }
                    }
                    // Stores the whole raw cookie string, but only when the token test passed.
                    Constants.COOKIE_STRING = cookieString;
                }
            }
            base.OnPageFinished(view, url);
            // Runs after base handling, so each loaded page gets the window.webkit alias for
            // briravan_iab.
            view.EvaluateJavascript(_javascript, null);
        }
    }

}
