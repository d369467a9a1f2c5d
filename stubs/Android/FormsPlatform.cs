// Stand-in for Xamarin.Forms' Android platform over the real Xamarin.Forms core. Forms.Init gives
// the core its platform services (main-thread calls run at once) and registers the exported
// renderers; FormsAppCompatActivity renders the views that have a renderer, on the first page and
// on pages pushed later, and disposes the renderers of pages that are removed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
		{
		}
	}

	public static class Forms
	{
		public static void Init(Context activity, Bundle bundle)
		{
			Device.PlatformServices = new PlatformServices();
			DependencyService.Register<ISystemResourcesProvider, SystemResources>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
		}

		class SystemResources : ISystemResourcesProvider
		{
			/// <summary>
			/// This dictionary is empty here; the Android platform fills it with its system styles.
			/// </summary>
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		class PlatformServices : IPlatformServices
		{
			public bool IsInvokeRequired => false;
			public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
			public string RuntimePlatform => Device.Android;

			/// <summary>
			/// The action runs at once on the calling thread, while Xamarin.Forms posts it to
			/// Android's main thread to run later.
			/// </summary>
			public void BeginInvokeOnMainThread(Action action) => action();

			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

			/// <summary>
			/// These members throw here, while the Android platform implements them.
			/// </summary>
			public Ticker CreateTicker() => throw new NotSupportedException();
			public string GetHash(string input) => throw new NotSupportedException();
			public string GetMD5Hash(string input) => throw new NotSupportedException();
			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
			public Color GetNamedColor(string name) => throw new NotSupportedException();
			public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
			public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
			public void OpenUriAction(Uri uri) => throw new NotSupportedException();
			public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
			public void QuitApplication() => throw new NotSupportedException();
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }
		public TElement NewElement { get; }
	}

	public interface IVisualElementRenderer : IDisposable
	{
		VisualElement Element { get; }

		void SetElement(VisualElement element);
	}

	public class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
	{
		public VisualElementRenderer(Context context)
		{
		}

		public TElement Element { get; private set; }

		VisualElement IVisualElementRenderer.Element => Element;

		public void SetElement(VisualElement element)
		{
			var oldElement = Element;
			Element = (TElement)element;
			OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
		{
		}
	}

	public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
	{
		public ViewRenderer(Context context) : base(context)
		{
		}

		public TNativeView Control { get; private set; }

		protected void SetNativeControl(TNativeView control)
		{
			Control = control;
			AddView(control);
		}
	}

	public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>, IWebViewDelegate
	{
		public WebViewRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement == null)
				return;
			if (Control == null)
			{
				SetNativeControl(new global::Android.Webkit.WebView());
				Control.SetWebViewClient(new FormsWebViewClient(this));
			}
			e.NewElement.Source?.Load(this);
		}

		/// <summary>
		/// This throws here, while the Android renderer loads the HTML.
		/// </summary>
		public void LoadHtml(string html, string baseUrl) => throw new NotSupportedException();

		public void LoadUrl(string url) => Control.LoadUrl(url);
	}

	public class FormsWebViewClient : global::Android.Webkit.WebViewClient
	{
		public FormsWebViewClient(WebViewRenderer renderer)
		{
		}
	}

	public class FormsAppCompatActivity : Activity
	{
		Application application;

		/// <summary>The live renderers, oldest first: the last is on the topmost page.</summary>
		public List<IVisualElementRenderer> Renderers { get; } = new List<IVisualElementRenderer>();

		protected void LoadApplication(Application application)
		{
			this.application = application;
			application.DescendantAdded += (sender, e) => Render(e.Element);
			application.DescendantRemoved += (sender, e) =>
			{
				foreach (var renderer in Renderers.Where(r => r.Element == e.Element).ToList())
				{
					Renderers.Remove(renderer);
					renderer.Dispose();
				}
			};
			foreach (var element in application.MainPage.Descendants())
				Render(element);
		}

		void Render(Element element)
		{
			// Elements with no registered renderer are skipped here, while Xamarin.Forms gives
			// them default renderers.
			var type = Registrar.Registered.GetHandlerTypeForObject(element);
			if (type == null)
				return;
			var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, this);
			renderer.SetElement((VisualElement)element);
			Renderers.Add(renderer);
		}

		public override void OnBackPressed()
		{
			if (!application.MainPage.SendBackButtonPressed())
				Finish();
		}
	}
}
