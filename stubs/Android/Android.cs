// Stand-in for Mono.Android: the activity as the system drives it, intents, permissions, views and
// the version of Android the phone runs. The phone (stubs/Device) calls the Perform* methods and
// AnswerPermissions as the system would.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
		}
	}
}

namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public class GeneratedEnumAttribute : Attribute
	{
	}

	public static class ResourceIdManager
	{
		public static void UpdateIdValues()
		{
		}
	}
}

namespace Android.OS
{
	public class Bundle
	{
	}

	public enum BuildVersionCodes
	{
		Lollipop = 21,
		S = 31,
		Tiramisu = 33,
	}

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// This value can be set here and is Tiramisu unless changed; on Android it is
			/// read-only and reports the phone's version.
			/// </summary>
			public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
		}
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string uri;

		Uri(string uri)
		{
			this.uri = uri;
		}

		public static Uri Parse(string uriString) => new Uri(uriString);

		public override string ToString() => uri;
	}
}

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
	}

	[Flags]
	public enum ActivityFlags
	{
		ClearTop = 0x4000000,
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
		public const string CategoryDefault = "android.intent.category.DEFAULT";

		public Intent(Context packageContext, Type type)
		{
		}

		/// <summary>
		/// The action is dropped here; only the data address is kept.
		/// </summary>
		public Intent(string action, Android.Net.Uri uri)
		{
			Data = uri;
		}

		public Android.Net.Uri Data { get; }

		/// <summary>
		/// The flags are dropped here, while Android's Intent keeps them.
		/// </summary>
		public Intent AddFlags(ActivityFlags flags) => this;
	}
}

namespace Android.Content.PM
{
	public enum Permission
	{
		Granted = 0,
		Denied = -1,
	}

	public enum LaunchMode
	{
		SingleTask = 2,
	}

	[Flags]
	public enum ConfigChanges
	{
		Orientation = 0x80,
		ScreenSize = 0x400,
	}
}

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public bool Exported { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
		}

		public string[] Categories { get; set; }
		public string DataScheme { get; set; }
		public string DataHost { get; set; }
		public string DataPathPrefix { get; set; }
		public bool AutoVerify { get; set; }
	}

	public class Activity : Context
	{
		readonly HashSet<string> granted = new HashSet<string>();
		string[] requested;
		int requestCode;

		public bool IsFinishing { get; private set; }

		public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

		public void PerformStart() => OnStart();

		public void PerformNewIntent(Intent intent) => OnNewIntent(intent);

		/// <summary>The person answers the pending permission request.</summary>
		public void AnswerPermissions(bool allow)
		{
			if (requested == null)
			{
				Console.WriteLine("no permission asked");
				return;
			}
			var permissions = requested;
			requested = null;
			if (allow)
				granted.UnionWith(permissions);
			OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => allow ? Permission.Granted : Permission.Denied).ToArray());
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnNewIntent(Intent intent)
		{
		}

		public virtual void OnBackPressed() => Finish();

		public void Finish()
		{
			IsFinishing = true;
			Console.WriteLine("app closed");
			// OnDestroy runs at once here, with no OnPause or OnStop before it; Android runs those
			// steps later.
			OnDestroy();
		}

		protected virtual void OnDestroy()
		{
		}

		public Permission CheckSelfPermission(string permission) => granted.Contains(permission) ? Permission.Granted : Permission.Denied;

		public void RequestPermissions(string[] permissions, int requestCode)
		{
			requested = permissions;
			this.requestCode = requestCode;
			Console.WriteLine("asks permission: " + string.Join(", ", permissions));
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
		}
	}

	[Flags]
	public enum PendingIntentFlags
	{
		UpdateCurrent = 0x8000000,
		Immutable = 0x4000000,
	}

	public class PendingIntent : Java.Lang.Object
	{
		public Intent Intent { get; private set; }

		/// <summary>
		/// The request code and flags are ignored here.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { Intent = intent };
	}

	public class Notification : Java.Lang.Object
	{
		public string Title { get; set; }
		public string Text { get; set; }
		public int Icon { get; set; }
		public PendingIntent Intent { get; set; }
	}
}

namespace Android.Views
{
	public interface IViewParent
	{
		void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
	}

	public class MotionEvent : Java.Lang.Object
	{
	}

	public class View : Java.Lang.Object
	{
		public IViewParent Parent { get; private set; }

		public virtual bool DispatchTouchEvent(MotionEvent e) => false;

		internal void SetParent(IViewParent parent) => Parent = parent;
	}

	public class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View>();

		public void AddView(View child)
		{
			children.Add(child);
			child.SetParent(this);
		}

		public void RemoveView(View view)
		{
			if (children.Remove(view))
				view.SetParent(null);
		}

		public void RemoveAllViews()
		{
			foreach (var child in children)
				child.SetParent(null);
			children.Clear();
		}

		public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) => Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
	}
}
