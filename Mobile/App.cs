using System;
using Mobile.Configuration;
using Mobile.Views;
using Xamarin.Forms;

namespace Mobile
{
	public class App : Application
	{
		public App()
		{
			var portal = new OsmWebview { Source = Constants.PORTAL_URL };
			var navigation = new NavigationPage(new ContentPage { Content = portal });

			// A portal message that is an http(s) address opens the Payactiv page on it, which
			// closes again when it ends its session.
			portal.RegisterAction(data =>
			{
				if (!Uri.TryCreate(data, UriKind.Absolute, out var address) || (address.Scheme != Uri.UriSchemeHttp && address.Scheme != Uri.UriSchemeHttps))
					return;
				var payactiv = new PAMWebView { Source = data };
				payactiv.RegisterAction(message => Device.BeginInvokeOnMainThread(() => navigation.PopAsync()));
				Device.BeginInvokeOnMainThread(() => navigation.PushAsync(new ContentPage { Content = payactiv }));
			});
			MainPage = navigation;
		}
	}
}
