/*
 * Hosts a HybridWebView in an Android WebView with JavaScript enabled. The element's HTML is
 * loaded behind a script that defines Native, and its calls cross the ZenleRoBridge interface to
 * the element's Native method. A non-null result comes back as JSON, which the script parses. A
 * WebViewClient reports finished loads to the element, and scripts raised through
 * JavaScriptInjected are evaluated in the page. The native view is made only while Control is
 * null, and each element change moves the event subscription to the new element and reloads its
 * HTML.
 */
using Android.Content;
using Android.Webkit;
using Java.Interop;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZenleRo.Forms;

[assembly: ExportRenderer(typeof(HybridWebView), typeof(ZenleRo.Droid.Renderers.HybridWebViewRenderer))]

namespace ZenleRo.Droid.Renderers
{
    /// <summary>
    /// Shows a HybridWebView's HTML in an Android WebView. The page gets Native(name, data), which
    /// goes through a JavaScript interface to the element; a native function's result comes back
    /// to the page as a parsed array.
    /// </summary>
    public class HybridWebViewRenderer : ViewRenderer<HybridWebView, Android.Webkit.WebView>
    {
        /// <summary>
        /// Sits ahead of the page's HTML so Native is defined before the page's own scripts run.
        /// Data goes over as a string or null, and a null reply never reaches JSON.parse.
        /// </summary>
        const string NativeScript = "<script>function Native(name, data) { var result = ZenleRoBridge.invoke(name, data == null ? null : String(data)); return result == null ? null : JSON.parse(result); }</script>";

        public HybridWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<HybridWebView> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                var webView = new Android.Webkit.WebView(Context);
                webView.Settings.JavaScriptEnabled = true;
                webView.SetWebViewClient(new Client(this));
                webView.AddJavascriptInterface(new Bridge(this), "ZenleRoBridge");
                SetNativeControl(webView);
            }
            // Unsubscribing first keeps a replaced element from still injecting scripts into this
            // view.
            if (e.OldElement != null)
                e.OldElement.JavaScriptInjected -= OnJavaScriptInjected;
            if (e.NewElement != null)
            {
                e.NewElement.JavaScriptInjected += OnJavaScriptInjected;
                // A source that is not an HtmlWebViewSource adds null, so only the Native script
                // is loaded.
                Control.LoadDataWithBaseURL(null, NativeScript + (e.NewElement.Source as HtmlWebViewSource)?.Html, "text/html", "UTF-8", null);
            }
        }

        void OnJavaScriptInjected(object sender, string script)
        {
            Control.EvaluateJavascript(script, null);
        }

        class Client : WebViewClient
        {
            readonly HybridWebViewRenderer renderer;

            public Client(HybridWebViewRenderer renderer)
            {
                this.renderer = renderer;
            }

            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                base.OnPageFinished(view, url);
                renderer.Element?.OnLoadFinished();
            }
        }

        class Bridge : Java.Lang.Object
        {
            readonly HybridWebViewRenderer renderer;

            public Bridge(HybridWebViewRenderer renderer)
            {
                this.renderer = renderer;
            }

            [JavascriptInterface]
            [Export("invoke")]
            public string Invoke(string name, string data)
            {
                object[] result = renderer.Element?.Native(name, data);
                return result == null ? null : JsonConvert.SerializeObject(result);
            }
        }
    }
}
