using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.OS;
using Android.Views;
using AndroidHost;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZenleRo.Droid;
using ZenleRo.Forms;
using ZenleRo.Portal;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZenleRo.Tests
{
    /// <summary>
    /// Starts the app on the phone stand-in with the portal stand-in in-process, and does what a
    /// user does on the screen.
    /// </summary>
    public static class TestPhone
    {
        static PortalServer portal;

        public static App CurrentApp => App.GetCurrent();

        /// <summary>A first start on a new phone (nothing saved), or a restart keeping its files.</summary>
        public static MainActivity Start(bool keepFiles = false)
        {
            // The earlier app's work is finished first, as a user waits for it.
            Looper.MainLooper?.RunUntilIdle(TimeSpan.FromMilliseconds(300), TimeSpan.FromSeconds(20));
            if (portal == null)
            {
                portal = new PortalServer();
                portal.Start();
                Environment.SetEnvironmentVariable("ZENLERO_HOSTS", portal.Hosts);
            }
            if (!keepFiles)
            {
                if (Phone.FilesDir.Contains("zenlero-test-") && Directory.Exists(Phone.FilesDir))
                    Directory.Delete(Phone.FilesDir, true);
                Phone.FilesDir = Path.Combine(Path.GetTempPath(), "zenlero-test-" + Guid.NewGuid().ToString("N"));
                Phone.SystemSettings["firebase.test.lab"] = "true";
            }
            foreach (var popup in PopupNavigation.Instance.PopupStack)
                PopupNavigation.Instance.RemovePageAsync(popup);
            Network.LoadingURLs.Clear();
            // One app at a time: the push handler of an earlier test's app goes with it.
            typeof(Microsoft.AppCenter.Push.Push).GetField("PushNotificationReceived", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            Phone.Toasts.Clear();
            Phone.OpenedUris.Clear();
            typeof(Microsoft.AppCenter.AppCenter).GetProperty("Configured").SetValue(null, false);
            var activity = Phone.Launch<MainActivity>();
            Idle();
            return activity;
        }

        public static void Idle()
        {
            Looper.MainLooper.RunUntilIdle(TimeSpan.FromMilliseconds(300), TimeSpan.FromSeconds(20));
        }

        public static void Until(Func<bool> condition)
        {
            Xunit.Assert.True(Looper.MainLooper.RunUntil(condition, TimeSpan.FromSeconds(20)), "timed out");
        }

        public static MasterDetailPage Main => (MasterDetailPage)((NavigationPage)CurrentApp.MainPage).RootPage;
        public static FavoritePage Tabs => (FavoritePage)Main.Detail;
        public static Page Top => PopupNavigation.Instance.PopupStack.Count > 0 ? PopupNavigation.Instance.PopupStack.Last() : ((NavigationPage)CurrentApp.MainPage).CurrentPage;

        public static IEnumerable<T> Find<T>(Element root) where T : Element
        {
            return new[] { root }.Concat(root.Descendants()).OfType<T>();
        }

        /// <summary>The label with this text on the given page (or the top page), as the user sees it.</summary>
        public static Label Text(string text, Element root = null)
        {
            return Find<Label>(root ?? Top).First(label => label.Text == text);
        }

        public static void Touch(VisualElement element, params MotionEventActions[] actions)
        {
            Idle();
            Android.Views.View view = Platform.GetRenderer(element).View;
            foreach (var action in actions)
                view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, action, 0, 0, 0));
            Idle();
        }

        /// <summary>Taps the element, or the nearest one up the tree that takes taps.</summary>
        public static void Tap(Element element)
        {
            while (!(element is Button) && !(element is Xamarin.Forms.View view && view.GestureRecognizers.Any()))
                element = element.Parent;
            Touch((VisualElement)element, MotionEventActions.Down, MotionEventActions.Up);
        }

        public static void Tap(string text, Element root = null)
        {
            Element target = Find<Button>(root ?? Top).FirstOrDefault(button => button.Text == text);
            Tap(target ?? Text(text, root));
        }

        public static void ToolbarTap(Page page, string text)
        {
            ((IMenuItemController)page.ToolbarItems.First(item => item.Text == text)).Activate();
            Idle();
        }

        public static void Type(string placeholder, string text)
        {
            Find<Entry>(Top).First(entry => entry.Placeholder == placeholder).Text = text;
        }

        /// <summary>Does this with the phone's network off: no host can be reached.</summary>
        public static void Offline(Action action)
        {
            string hosts = Environment.GetEnvironmentVariable("ZENLERO_HOSTS");
            Environment.SetEnvironmentVariable("ZENLERO_HOSTS", "");
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable("ZENLERO_HOSTS", hosts);
            }
        }

        /// <summary>Settings → Anmelden with these credentials.</summary>
        public static void LogIn(string userName = "max.beispiel", string password = "Sommer2017")
        {
            ToolbarTap(Tabs, "Einstellungen");
            Tap("Anmelden");
            Type("Benutzername", userName);
            Type("Passwort", password);
            Tap("Anmelden");
        }

        /// <summary>The drawer row of a plugin: its icon, name and star cards.</summary>
        public static Frame[] DrawerRow(string name)
        {
            var label = Text(name, Main.Master);
            var grid = (Grid)label.Parent.Parent;
            int row = Grid.GetRow((BindableObject)label.Parent);
            return grid.Children.OfType<Frame>().Where(card => Grid.GetRow(card) == row).OrderBy(card => Grid.GetColumn(card)).ToArray();
        }

        public static void LongPress(VisualElement element)
        {
            Idle();
            Android.Views.View view = Platform.GetRenderer(element).View;
            int vibrations = Phone.Vibrations.Count;
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 0, 0, 0));
            // Held until the phone buzzes, as a user does.
            Until(() => Phone.Vibrations.Count > vibrations);
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, 0, 0, 0));
            Idle();
        }
    }
}
