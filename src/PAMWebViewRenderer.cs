/*
 * Hosts a PAMWebView in an Android WebView that talks to page scripts through a JavaScript
 * interface named "cordova_iab". On setup the renderer enables scripts and DOM storage, installs a
 * navigation client and a bridge object, gives the native view to the plugin instance taken from
 * MainActivity, and loads the element's URL. Page messages reach JSBridge.PostMessage and
 * navigations reach PAMWebViewClientJS.ShouldOverrideUrlLoading. Both hold the renderer weakly and
 * forward work to the plugin only while its isInitialized flag is set. A message holding
 * "enddevicesession" clears that flag, as do stopWebviewProcessing and Dispose.
 */
using System;
using Android.Content;
using Java.Lang;
using Java.Interop;
using Android.Webkit;
using Android.Views;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Mobile.Views;
using Mobile;
using Com.Payactiv.Aar;

[assembly: ExportRenderer(typeof(PAMWebView), typeof(Mobile.Droid.PAMWebViewRenderer))]

namespace Mobile.Droid
{
    public class PAMWebViewRenderer : WebViewRenderer
    {
        /// <summary>
        /// Kept so Dispose can tear down the same native view that was handed to the plugin.
        /// </summary>
        Android.Webkit.WebView droidWebView;
        /// <summary>
        /// Gate read by JSBridge and PAMWebViewClientJS; while false they forward nothing to the
        /// plugin.
        /// </summary>
        public bool isInitialized = false;

        /// <summary>
        /// Shared plugin object read from a static on MainActivity, so every renderer uses the same
        /// instance.
        /// </summary>
        public JSWebviewInterface paPluginsInstance { get; private set; }

        public PAMWebViewRenderer(Context context) : base(context)
        {
            paPluginsInstance = MainActivity.payactivPluginInstance;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            

            // Detaches the interface from the outgoing element so page scripts can no longer reach
            // the old bridge.
            if (e.OldElement != null)
            {
                Control.RemoveJavascriptInterface("cordova_iab");
            }
            
            if (e.NewElement != null)
            {
                Control.Settings.JavaScriptEnabled = true;
                Control.Settings.DomStorageEnabled = true;
                Control.SetWebViewClient(new PAMWebViewClientJS(this));
                Control.AddJavascriptInterface(new JSBridge(this), "cordova_iab");
                
                // The view is registered with the plugin only when the flag is clear: on first
                // setup, or again after stopWebviewProcessing or Dispose has reset it.
                if(!isInitialized)
                {
                    isInitialized = true;
                    droidWebView = Control;
                    paPluginsInstance.SetClientWebview(droidWebView);
                }
                
                PAMWebView webViewElement = e.NewElement as PAMWebView;
                var urlWebViewSource = webViewElement.Source as UrlWebViewSource;
                if (urlWebViewSource != null)
                {
                    var url = urlWebViewSource.Url.ToString();
                    if (!string.IsNullOrEmpty(url))
                    {
                        if (url.IndexOf("isNativeApp", System.StringComparison.OrdinalIgnoreCase) < 0)
                        {
                            url = paPluginsInstance.GetNativeAppUrlWithBaseURL(url);
                        }
                        
                        Control.LoadUrl(url);
                    }
                    
                }
                
            }

        }

        /// <summary>
        /// Only clears the gate; the view stays loaded, but messages and navigations stop reaching
        /// the plugin.
        /// </summary>
        public void stopWebviewProcessing()
        {
            isInitialized = false;
        }

        /// <summary>
        /// The flag is cleared first so bridge or client callbacks that arrive during teardown are
        /// dropped. The view is then paused, emptied, detached from its parent and released before
        /// base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            isInitialized = false;
            if (droidWebView != null)
            {
                droidWebView.ClearCache(true);
                droidWebView.ClearHistory();
                droidWebView.OnPause();
                Control.RemoveJavascriptInterface("cordova_iab");
                ViewGroup parentView = (ViewGroup)droidWebView.Parent;
                if (parentView != null)
                {
                    parentView.RemoveView(droidWebView);
                }
                droidWebView.RemoveAllViews();
                droidWebView = null;
                
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Asks parent views not to intercept touches, so gestures inside the page reach the web
        /// view instead of an enclosing container.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            Parent.RequestDisallowInterceptTouchEvent(true);
            return base.DispatchTouchEvent(e);
        }
    }

    

    /// <summary>
    /// Object exposed to page scripts as "cordova_iab". The renderer is held weakly, so the bridge
    /// does not keep it alive.
    /// </summary>
    public class JSBridge : Java.Lang.Object
    {
        readonly System.WeakReference<PAMWebViewRenderer> renderer;

        public JSBridge(PAMWebViewRenderer hybridRenderer)
        {
            renderer = new System.WeakReference<PAMWebViewRenderer>(hybridRenderer);
        }

        /// <summary>
        /// These attributes make the method callable from page script as
        /// cordova_iab.postMessage(text).
        /// </summary>
        [Export("postMessage")]
        [JavascriptInterface]
        public void PostMessage(Java.Lang.String message)
        {
            try
            {
                PAMWebViewRenderer theRenderer;
                if (renderer != null && renderer.TryGetTarget(out theRenderer))
                {
                    if (theRenderer.isInitialized == false)
                    {
                        System.Console.WriteLine("Not Processing - Webview not Initialized");
                        return;
                    }
                    if (theRenderer != null)
                    {
                        if (!string.IsNullOrEmpty(message.ToString()))
                        {
                            // The text must be a JSON object. ContainsValue checks top-level
                            // values only: {"action":"enddevicesession"} matches, but a nested
                            // value does not. Text that is not a JSON object throws and ends up in
                            // the catch below.
                            var dict = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, object>>(message.ToString());
                            if (dict != null)
                            {
                                if (dict.ContainsValue("enddevicesession"))
                                {
                                    // The gate closes before the element's action runs, so later
                                    // messages and navigations are ignored.
                                    theRenderer.stopWebviewProcessing();
                                    ((PAMWebView)theRenderer.Element).InvokeAction(message.ToString());
                                }
                                else
                                {
                                    // Any other message is handed to the plugin as the raw JSON
                                    // text.
                                    theRenderer.paPluginsInstance.ProcessWebviewMessage(message.ToString());
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Errors are logged and swallowed, so the failure never propagates back to the
                // page script.
                System.Console.WriteLine("postMessage Exception: {0}", e.Message);
            }

        }

    }

    /// <summary>
    /// Re-installs the script alias after every page load and lets the plugin claim navigations.
    /// </summary>
    public class PAMWebViewClientJS : FormsWebViewClient
    {
        readonly string _javascript;
        readonly System.WeakReference<PAMWebViewRenderer> _renderer;

        public PAMWebViewClientJS(PAMWebViewRenderer renderer) : base(renderer)
        {
            // Points window.webkit.messageHandlers.cordova_iab at the injected interface, so page
            // code calling window.webkit.messageHandlers.cordova_iab.postMessage(...) reaches
            // JSBridge.
            _javascript = "window.webkit={messageHandlers:{cordova_iab:cordova_iab}}";
            _renderer = new System.WeakReference<PAMWebViewRenderer>(renderer);
        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            base.OnPageFinished(view, url);
            view.EvaluateJavascript(_javascript, null);
        }

        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, IWebResourceRequest request)
        {
            try
            {
                PAMWebViewRenderer theRenderer;
                if (_renderer != null && _renderer.TryGetTarget(out theRenderer))
                {
                    // check if the above succeeded 
                    if (theRenderer != null && theRenderer.isInitialized == true && !string.IsNullOrEmpty(request.Url.ToString()))
                    {
                        // The plugin's result must be a boxed bool, otherwise the cast throws.
                        // Returning true cancels the load in the WebView.
                        var isOverride = (bool)theRenderer.paPluginsInstance.ProcessWebviewNavigationAction(request.Url.ToString());
                        if (isOverride)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("ShouldOverrideUrlLoading Exception: {0}", e.Message);
                // When an error occurs the navigation is blocked, not left to default handling.
                return true;
            }
            // Reached when the renderer is gone, the gate is closed, or the plugin declines the
            // navigation.
            return base.ShouldOverrideUrlLoading(view, request);
        }

    }

   
}
