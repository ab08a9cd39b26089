// Stand-in for Mono.Android (the Android host, not rebuilt): the Android.* and Java.* members that
// the Droid files call, over the phone stand-in's device state.
using System;
using System.Collections.Generic;
using System.IO;
using AndroidHost;
using SkiaSharp;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Dispose does nothing here; in Mono.Android it releases the Java peer.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class Exception : System.Exception
    {
        public Exception(string message = null) : base(message)
        {
        }
    }
}

namespace Java.Util.Concurrent
{
    public sealed class TimeUnit : Java.Lang.Object
    {
        public static readonly TimeUnit Seconds = new TimeUnit();
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Honeycomb = 11,
        Lollipop = 21,
        O = 26
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => Phone.SdkInt;
        }
    }

    public class Vibrator : Java.Lang.Object
    {
        public bool HasVibrator => Phone.HasVibrator;

        public void Vibrate(long milliseconds)
        {
            if (!Phone.HasVibrator) return;
            Phone.Vibrations.Add(milliseconds);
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

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public string Path => new System.Uri(uri).LocalPath;

        public override string ToString()
        {
            return uri;
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();

        /// <summary>
        /// Only "vibrator" gives a service here, and every other name gives null, where Android
        /// returns the named system service.
        /// </summary>
        public object GetSystemService(string name)
        {
            return name == "vibrator" ? new Android.OS.Vibrator() : null;
        }
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";

        public string Action { get; private set; }
        public string Type { get; private set; }
        public Android.Net.Uri Data { get; set; }
        public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            Extras[name] = value;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras["android.intent.extra.INTENT"] = target;
            chooser.Extras["android.intent.extra.TITLE"] = title;
            return chooser;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels => Phone.WidthPixels;
        public int HeightPixels => Phone.HeightPixels;
        public float Density => Phone.Density;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public static class Application
    {
        public static Android.Content.Context Context { get; } = new Android.Content.Context();
    }

    public class Activity : Android.Content.Context
    {
        public Android.Views.Window Window { get; } = new Android.Views.Window();
        /// <summary>
        /// The theme is ignored here, whereas Android applies it to the activity.
        /// </summary>
        public void SetTheme(int resId)
        {
        }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
        {
        }

        /// <summary>Records the request; the host answers it with PerformActivityResult.</summary>
        public void StartActivityForResult(Android.Content.Intent intent, int requestCode)
        {
            // Only crop intents can fail here, and only when Phone.HasCropActivity is false.
            // Android throws for any intent that no activity handles, and it starts the activity
            // rather than recording the request.
            if (intent.Action == "com.android.camera.action.CROP" && !Phone.HasCropActivity)
                throw new Android.Content.ActivityNotFoundException("No Activity found to handle " + intent.Action);
            Phone.StartedActivities.Add(new KeyValuePair<Android.Content.Intent, int>(intent, requestCode));
        }

        public void PerformCreate(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformStart() => OnStart();
        public void PerformStop() => OnStop();
        public void PerformRestart()
        {
            OnRestart();
            OnStart();
        }
        public void PerformActivityResult(int requestCode, Result resultCode, Android.Content.Intent data) => OnActivityResult(requestCode, resultCode, data);
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class System
        {
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                string value;
                return Phone.SystemSettings.TryGetValue(name, out value) ? value : null;
            }
        }
    }

    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                /// <summary>Puts the image into the gallery as a PNG and returns its content URI.</summary>
                public static string InsertImage(Android.Content.ContentResolver resolver, Android.Graphics.Bitmap source, string title, string description)
                {
                    // The description is ignored here, while Android stores it with the image.
                    var stream = new MemoryStream();
                    source.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, stream);
                    Phone.Gallery.Add(new KeyValuePair<string, byte[]>(title, stream.ToArray()));
                    return "content://media/external/images/media/" + Phone.Gallery.Count;
                }
            }
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// The context and duration are ignored; only the text is kept.
        /// </summary>
        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Phone.Toasts.Add(text);
            Phone.Log("Toast: " + text);
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public byte A, R, G, B;

        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        public sealed class Config
        {
            public static readonly Config Argb8888 = new Config();
        }

        public sealed class CompressFormat
        {
            public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);
            internal readonly SKEncodedImageFormat Format;

            CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }
        }

        internal readonly SKBitmap Pixels;

        Bitmap(SKBitmap pixels)
        {
            Pixels = pixels;
        }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentException("width and height must be > 0");
            return new Bitmap(new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul));
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(Pixels))
            using (var data = image.Encode(format.Format, quality))
                data.SaveTo(stream);
            return true;
        }
    }

    public class Canvas : Java.Lang.Object
    {
        internal readonly SKCanvas Target;

        public Canvas(Bitmap bitmap)
        {
            Target = new SKCanvas(bitmap.Pixels);
        }

        public void DrawColor(Color color)
        {
            Target.Clear(new SKColor(color.R, color.G, color.B, color.A));
            Target.Flush();
        }
    }
}

namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; private set; }

        /// <summary>
        /// Only the action is kept. The times, coordinates and meta state that Android's
        /// MotionEvent carries are dropped.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent { Action = action };
        }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        TranslucentStatus = 0x4000000,
        DrawsSystemBarBackgrounds = int.MinValue
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; } = WindowManagerFlags.TranslucentStatus;
        public Android.Graphics.Color? StatusBarColor { get; private set; }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
        }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        public void SetStatusBarColor(Android.Graphics.Color color)
        {
            StatusBarColor = color;
        }
    }

    public class View : Java.Lang.Object
    {
        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; private set; }
        }

        public View(Android.Content.Context context)
        {
            Context = context;
        }

        public Android.Content.Context Context { get; private set; }
        /// <summary>
        /// Width and Height are always 0 here, whereas on Android they give the laid-out size.
        /// </summary>
        public virtual int Width => 0;
        public virtual int Height => 0;

        public event EventHandler<TouchEventArgs> Touch;

        /// <summary>Touch listeners take the event first; without one the view handles it.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        /// <summary>
        /// Draws nothing, unlike an Android view, which renders itself onto the canvas.
        /// </summary>
        public virtual void Draw(Android.Graphics.Canvas canvas)
        {
        }
    }
}
