// Stand-in for Android.Webkit and Java.Interop's Export (part of the Android host): a web view
// that loads a page (finished on the main looper) and runs its scripts in Jint, with the
// JavaScript interfaces added to it. There is no HTML layout: a page has only
// document.body.scrollHeight, its text's height laid out plainly, and window.scrollTo, which keeps
// the offset.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.OS;
using AndroidHost;
using Jint;
using Jint.Native;
using Jint.Runtime.Interop;

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}

namespace Java.Lang
{
    public sealed class String : Object
    {
        readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }
    }
}

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public class JavascriptInterfaceAttribute : Attribute
    {
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class WebView : Android.Views.View
    {
        Engine engine = new Engine();
        WebViewClient client = new WebViewClient();
        readonly System.Collections.Generic.Dictionary<string, Java.Lang.Object> interfaces = new System.Collections.Generic.Dictionary<string, Java.Lang.Object>();

        public WebView(Android.Content.Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public void SetWebViewClient(WebViewClient client)
        {
            this.client = client;
        }

        /// <summary>Exposes the object's methods marked JavascriptInterface to the next page, under their Export names.</summary>
        public void AddJavascriptInterface(Java.Lang.Object obj, string name)
        {
            interfaces[name] = obj;
        }

        /// <summary>Loads the page: its scripts run in order, then the client hears that it finished.</summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Looper.MainLooper.Post(() =>
            {
                engine = new Engine();
                foreach (var pair in interfaces)
                {
                    var target = new Jint.Native.JsObject(engine);
                    foreach (MethodInfo method in pair.Value.GetType().GetMethods().Where(m => m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null))
                    {
                        Java.Lang.Object obj = pair.Value;
                        MethodInfo called = method;
                        target.Set(method.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name ?? method.Name, new ClrFunction(engine, method.Name, (self, arguments) =>
                            JsValue.FromObject(engine, called.Invoke(obj, called.GetParameters().Select((p, i) => i < arguments.Length ? arguments[i].ToObject() : null).ToArray()))));
                    }
                    engine.SetValue(pair.Key, target);
                }
                engine.Execute("var document = { body: { scrollHeight: " + ScrollHeight(data ?? "") + " } };"
                    + "var window = { scrollX: 0, scrollY: 0, scrollTo: function (x, y) { window.scrollX = x; window.scrollY = y; } };");
                if (Settings.JavaScriptEnabled)
                    foreach (Match script in Regex.Matches(data ?? "", @"<script[^>]*>(.*?)</script>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                        Run(script.Groups[1].Value);
                client.OnPageFinished(this, baseUrl ?? "about:blank");
            });
        }

        /// <summary>
        /// The height of the page's text without scripts, styles and tags: a block end starts a new
        /// line, and each line wraps at the screen's width (the native view is never laid out here),
        /// measured roughly as the platform measures labels, at font size 16.
        /// </summary>
        int ScrollHeight(string html)
        {
            double width = Phone.WidthPixels / Phone.Density, charWidth = 16 * 0.5, lineHeight = 16 * 1.2;
            string text = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(Regex.Replace(text, @"\s+", " "), @"</(p|div|li|tr|h[1-6])>|<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            int lines = Regex.Replace(text, "<[^>]*>", "").Split('\n').Select(line => line.Trim()).Sum(line => (int)Math.Ceiling(line.Length * charWidth / width));
            return (int)Math.Ceiling(lines * lineHeight);
        }

        /// <summary>Runs the script in the page; the callback gets its result as JSON.</summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            Looper.MainLooper.Post(() =>
            {
                string result = Run(script);
                resultCallback?.OnReceiveValue(new Java.Lang.String(result));
            });
        }

        string Run(string script)
        {
            if (!Settings.JavaScriptEnabled) return "null";
            try
            {
                JsValue value = engine.Evaluate(script);
                return value.IsUndefined() ? "null" : new Jint.Native.Json.JsonSerializer(engine).Serialize(value).ToString();
            }
            catch (Exception e)
            {
                Phone.Log("WebView: Uncaught " + e.Message);
                return "null";
            }
        }
    }
}
