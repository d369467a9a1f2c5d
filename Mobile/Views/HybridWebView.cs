using System;
using Xamarin.Forms;

namespace Mobile.Views
{
	/// <summary>
	/// A web view whose page messages, handed in by its renderer, go to one registered action.
	/// </summary>
	public class HybridWebView : WebView
	{
		Action<string> action;

		public void RegisterAction(Action<string> callback)
		{
			action = callback;
		}

		public void InvokeAction(string data)
		{
			if (action == null || data == null)
				return;
			action.Invoke(data);
		}
	}

	public class OsmWebview : HybridWebView
	{
	}

	public class PAMWebView : HybridWebView
	{
	}
}
