// Stand-ins for Xamarin.Essentials' Android part, the Rg popup plug-in, Acr.UserDialogs and App
// Center crash reports. No popup is ever open; the stand-in plays a physical phone.
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
	public enum DeviceType
	{
		Unknown,
		Physical,
		Virtual,
	}

	public static class DeviceInfo
	{
		public static DeviceType DeviceType => DeviceType.Physical;
	}

	public static class Platform
	{
		public static void Init(Activity activity, Bundle bundle)
		{
		}

		public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
			Console.WriteLine("essentials: permission " + requestCode + " " + string.Join(", ", grantResults));
		}
	}
}

namespace Rg.Plugins.Popup
{
	public static class Popup
	{
		public static void Init(Context context)
		{
		}

		public static bool SendBackPressed(Action backPressedHandler = null)
		{
			backPressedHandler?.Invoke();
			return false;
		}
	}
}

namespace Acr.UserDialogs
{
	public static class UserDialogs
	{
		public static void Init(Activity activity)
		{
		}
	}
}

namespace Microsoft.AppCenter.Crashes
{
	public static class Crashes
	{
		public static void TrackError(Exception exception)
		{
			Console.WriteLine("crash report: " + exception);
		}
	}
}
