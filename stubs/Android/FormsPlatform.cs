// Stand-in for Xamarin.Forms.Platform.Android (part of the Android host, not rebuilt): Forms.Init,
// FormsAppCompatActivity, the renderers of what is on screen, and the platform services that the
// shared Forms code runs on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using AndroidHost;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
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
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone in this stub, unlike Xamarin.Forms on Android, which picks
            // it from the device's smallest screen width.
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(new AndroidTicker());
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResources>();
            DependencyService.Register<IDeserializer, AndroidDeserializer>();
            Registrar.Registered.Register(typeof(WebView), typeof(WebViewRenderer));
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
        /// <summary>
        /// Always Light in this stub, unlike Xamarin.Forms on Android, which reads the night mode
        /// of the current configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            Looper.MainLooper.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new AndroidTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            return string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Header: return 96;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var client = new HttpClient(new Xamarin.Android.Net.AndroidClientHandler());
            return await client.GetStreamAsync(uri, cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new AndroidStorage();
        }

        public void OpenUriAction(Uri uri)
        {
            Phone.OpenedUris.Add(uri);
            Phone.Log("Open URI: " + uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Action tick = null;
            tick = () =>
            {
                if (callback())
                    Looper.MainLooper.Post(tick, interval);
            };
            Looper.MainLooper.Post(tick, interval);
        }

        public void QuitApplication()
        {
        }

        /// <summary>
        /// A rough text measure: each character is about half the font size wide, a line 1.2 times
        /// its height; other views have a fixed size.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = null;
            double fontSize = 14, padding = 0;
            if (view is Label label)
            {
                text = label.Text ?? label.FormattedText?.ToString();
                fontSize = label.FontSize;
            }
            else if (view is Button button)
            {
                text = button.Text;
                fontSize = button.FontSize;
                padding = 16;
            }
            else if (view is Entry entry)
            {
                text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder ?? "" : entry.Text;
                fontSize = entry.FontSize;
                padding = 12;
            }
            else if (view is Editor)
                return new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? 200 : widthConstraint, 48));
            else if (view is WebView)
                return new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? 0 : widthConstraint, 0));
            else
                return new SizeRequest(new Size(24, 24));
            // The size comes from text length, not from measuring a native view as Xamarin.Forms
            // does. A Label "Hello" at size 14 has 7 per character, so it is 5 × 7 = 35 wide and
            // 14 × 1.2 = 16.8 high. A Button "OK" at size 14 adds 16 on each side, so it is 14 +
            // 32 = 46 wide and 16.8 + 32 = 48.8 high.
            double charWidth = fontSize * 0.5, lineHeight = fontSize * 1.2;
            double maxWidth = Math.Max(charWidth, (double.IsInfinity(widthConstraint) ? double.MaxValue : widthConstraint) - 2 * padding);
            double width = 0;
            int lines = 0;
            foreach (string line in (text ?? "").Split('\n'))
            {
                double lineWidth = line.Length * charWidth;
                // A line wider than the room wraps. For example, 30 characters at size 14 are 210
                // wide; with 100 of room that gives Math.Ceiling(2.1) = 3 lines, and the width is
                // capped at 100.
                int count = Math.Max(1, (int)Math.Ceiling(lineWidth / maxWidth));
                lines += count;
                width = Math.Max(width, Math.Min(lineWidth, maxWidth));
            }
            return new SizeRequest(new Size(width + 2 * padding, lines * lineHeight + 2 * padding));
        }
    }

    /// <summary>The app's own storage (the image cache): a folder in the app's files folder.</summary>
    class AndroidStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Phone.FilesDir, "storage", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult((Stream)new FileStream(Full(path), mode, access, share));
    }

    class AndroidDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Phone.WidthPixels, Phone.HeightPixels);
        public override Size ScaledScreenSize => new Size(Phone.WidthPixels / Phone.Density, Phone.HeightPixels / Phone.Density);
        public override double ScalingFactor => Phone.Density;
    }

    /// <summary>Android's animator duration scale is 0: animations finish at once with their end values.</summary>
    class AndroidTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    class AndroidSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = LabelStyle(24);
            resources[Device.Styles.SubtitleStyleKey] = LabelStyle(16);
            resources[Device.Styles.BodyStyleKey] = LabelStyle(14);
            resources[Device.Styles.CaptionStyleKey] = LabelStyle(12);
            resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(16);
            resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14);
            return resources;
        }

        static Style LabelStyle(double fontSize)
        {
            return new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } } };
        }
    }

    /// <summary>
    /// The Properties store: a file in the app's files folder. Writes go off the main thread, as
    /// Android's do.
    /// </summary>
    class AndroidDeserializer : IDeserializer
    {
        static readonly object fileLock = new object();
        static string FilePath => Path.Combine(Phone.FilesDir, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (fileLock)
            {
                IDictionary<string, object> properties = File.Exists(FilePath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                    : null;
                return Task.FromResult(properties);
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            // The properties go through Json.NET in this stub, unlike Xamarin.Forms, which uses
            // DataContractSerializer. When they are read back into Dictionary<string, object>, a
            // whole number comes back as a long and a nested object as a JObject, whatever type
            // was stored.
            string json = JsonConvert.SerializeObject(properties), path = FilePath;
            Interlocked.Increment(ref Phone.Busy);
            return Task.Run(() =>
            {
                try
                {
                    lock (fileLock)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        File.WriteAllText(path, json);
                    }
                }
                finally
                {
                    Interlocked.Decrement(ref Phone.Busy);
                }
            });
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        global::Android.Views.View View { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; private set; }
        public TElement NewElement { get; private set; }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            return new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
        }
    }

    /// <summary>
    /// Base of the renderers: an Android view of the element's laid-out size in pixels, which draws
    /// the element's background and, without touch listeners, taps it on touch up.
    /// </summary>
    public abstract class VisualElementRenderer<TElement> : global::Android.Views.View, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        public global::Android.Views.View View => this;
        public override int Width => (int)Math.Round(Math.Max(0, Element.Width) * Phone.Density);
        public override int Height => (int)Math.Round(Math.Max(0, Element.Height) * Phone.Density);

        public void SetElement(VisualElement element)
        {
            TElement oldElement = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        public override bool OnTouchEvent(global::Android.Views.MotionEvent e)
        {
            if (e.Action != global::Android.Views.MotionEventActions.Up) return true;
            if (Element is Button button)
                ((IButtonController)button).SendClicked();
            if (Element is View view)
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    tap.SendTapped(view);
            return true;
        }

        public override void Draw(global::Android.Graphics.Canvas canvas)
        {
            if (Element.BackgroundColor != Color.Default)
                canvas.DrawColor(Element.BackgroundColor.ToAndroid());
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }
    }

    public class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// The web view of a Forms WebView: it shows the element's page; a link the user follows is
    /// first offered to the element's Navigating, which may cancel it.
    /// </summary>
    public class WebViewRenderer : VisualElementRenderer<WebView>
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }

        public string Html { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            // Only an HtmlWebViewSource is shown in this stub. A URL source leaves Html null and
            // loads nothing, unlike Xamarin.Forms, whose renderer loads the page in an Android
            // WebView.
            Html = (e.NewElement.Source as HtmlWebViewSource)?.Html;
        }

        public void FollowLink(string url)
        {
            var source = new UrlWebViewSource { Url = url };
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
            Element.SendNavigating(navigating);
            if (navigating.Cancel) return;
            // No page is fetched here: Html is cleared and Navigated reports Success at once.
            Html = null;
            Element.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
        }
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Looper.MainLooper.Frame -= Platform.Frame;
            Looper.MainLooper.Frame += Platform.Frame;
        }

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.SetCurrentApplication(application);
            PopupNavigation.Instance.Changed -= Platform.PopupsChanged;
            PopupNavigation.Instance.Changed += Platform.PopupsChanged;
            Platform.Frame();
        }

        bool started;

        protected override void OnStart()
        {
            if (!started)
                application?.SendStart();
            else
                application?.SendResume();
            started = true;
        }

        protected override void OnStop()
        {
            application?.SendSleep();
        }

        public virtual void OnBackPressed()
        {
            // The bool that SendBackButtonPressed returns is dropped, so when no page handles back
            // nothing closes. Xamarin.Forms instead passes back on to the activity.
            application?.MainPage?.SendBackButtonPressed();
        }
    }

    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            IVisualElementRenderer renderer;
            return element != null && renderers.TryGetValue(element, out renderer) ? renderer : null;
        }

        /// <summary>The app's main page and the open popups, bottom first.</summary>
        public static IEnumerable<Page> Screen
        {
            get
            {
                if (Application.Current?.MainPage != null)
                    yield return Application.Current.MainPage;
                foreach (var popup in PopupNavigation.Instance.PopupStack)
                    yield return popup;
            }
        }

        /// <summary>
        /// What Android does after the queued work: lays the shown pages out at the screen size and
        /// gives each element on screen its renderer.
        /// </summary>
        public static void Frame()
        {
            var screen = new Rectangle(0, 0, Phone.WidthPixels / Phone.Density, Phone.HeightPixels / Phone.Density);
            foreach (Page root in Screen.ToList())
            {
                foreach (var element in new Element[] { root }.Concat(root.Descendants()).OfType<VisualElement>().ToList())
                    if (GetRenderer(element) == null)
                        CreateRenderer(element);
                if (root.Bounds != screen)
                    root.Layout(screen);
                // A drawer page leaves the layout of its detail (full size) and drawer to the platform.
                foreach (MasterDetailPage drawer in new Element[] { root }.Concat(root.Descendants()).OfType<MasterDetailPage>().Where(d => d.Width > 0).ToList())
                {
                    if (drawer.Detail.Bounds != new Rectangle(Point.Zero, drawer.Bounds.Size))
                        drawer.Detail.Layout(new Rectangle(Point.Zero, drawer.Bounds.Size));
                    if (drawer.Master.Bounds != new Rectangle(0, 0, Math.Min(drawer.Width - 56, 320), drawer.Height))
                        drawer.Master.Layout(new Rectangle(0, 0, Math.Min(drawer.Width - 56, 320), drawer.Height));
                }
                foreach (var page in root.Descendants().OfType<Page>().Where(p => p.Width <= 0 && p.Parent is Page).ToList())
                    ((Page)page.Parent).ForceLayout();
            }
        }

        internal static void PopupsChanged(object sender, EventArgs e)
        {
            Frame();
        }

        static void CreateRenderer(VisualElement element)
        {
            Type type = Registrar.Registered.GetHandlerTypeForObject(element);
            var renderer = type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type)
                ? (IVisualElementRenderer)Activator.CreateInstance(type, Forms.Context)
                : new DefaultRenderer(Forms.Context);
            renderers.Add(element, renderer);
            renderer.SetElement(element);
            element.IsPlatformEnabled = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>
    /// This stub draws only the background, through the base renderer; unlike the Xamarin.Forms
    /// FrameRenderer, it draws no border, corner radius or shadow.
    /// </summary>
    public class FrameRenderer : VisualElementRenderer<Frame>
    {
        public FrameRenderer(Context context) : base(context)
        {
        }
    }
}
