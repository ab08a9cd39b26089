/*
 * Drives the running app through the TestPhone helpers to check the main screen: the plugin
 * drawer, favourite tabs, saved and refreshed plugin content, the timetable grid, theme and status
 * bar, licences, the friends page and push handling. Each test begins with Start, which launches
 * the app on new files unless keepFiles is set. A later Start(keepFiles: true) is therefore a
 * restart that reads what the earlier run saved in CurrentApp.Properties. State is read through
 * Main, Tabs and Top. Loads and saves finish on the main looper after a tap returns, so tests wait
 * with Idle or Until before they assert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidHost;
using Microsoft.AppCenter.Push;
using Newtonsoft.Json.Linq;
using Refractored.XamForms.PullToRefresh;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZenleRo.Forms;
using static ZenleRo.Tests.TestPhone;

namespace ZenleRo.Tests
{
    public class MainScreenTests
    {
        /// <summary>
        /// Collects the titles of every HtmlEntry under the plugin's PageContent, in tree order, so
        /// a plugin's rendered entries can be compared as a plain list of strings.
        /// </summary>
        static List<string> EntryTitles(ZenleRo.Forms.Plugin plugin)
        {
            return Find<HtmlEntry>(plugin.PageContent).Select(entry => entry.Title).ToList();
        }

        [Fact]
        public void DrawerTapPushesAPluginOrShowsAFavouriteTab()
        {
            Start();
            // A tap on a plugin that isn't a favourite pushes its PluginPage over Main.
            Tap(Text("Entwickler", Main.Master));
            var page = Assert.IsType<PluginPage>(Top);
            Assert.Equal("Entwickler", page.Title);
            Assert.Contains("Über uns", Find<Label>(page).Select(label => label.Text));

            // A fresh start, so the favourites made below don't depend on the first part.
            Start();
            LongPress(DrawerRow("Entwickler")[1]);
            Tabs.CurrentPage = Tabs.Children.First();
            // Long-pressing Stundenplan leaves that tab current, so the tap below has to switch to
            // the Entwickler tab and keep Main on top instead of pushing a PluginPage.
            LongPress(DrawerRow("Stundenplan")[1]);
            Tap(Text("Entwickler", Main.Master));
            Assert.Same(Main, Top);
            Assert.Equal("Entwickler", Tabs.CurrentPage.Title);
        }

        [Fact]
        public void LongPressTogglesTheFavouriteTabAndShortTapOnlyTaps()
        {
            Start();
            // Its renderer gets the element again, as a reused cell's does; one press still acts once.
            Platform.GetRenderer(DrawerRow("Entwickler")[1]).SetElement(DrawerRow("Entwickler")[1]);
            Phone.Vibrations.Clear();
            LongPress(DrawerRow("Entwickler")[1]);

            Assert.True(CurrentApp.Plugins["Entwickler"].Favorite);
            Assert.Equal(new[] { "Entwickler" }, Tabs.Children.Select(tab => tab.Title));
            Assert.Equal("Entwickler", Tabs.CurrentPage.Title);
            // The vibration list was cleared just before, so exactly one 100 ms buzz means the
            // long press acted once.
            Assert.Equal(new long[] { 100 }, Phone.Vibrations);
            Assert.Same(Main, Top);
            // The save runs after the press returns, so the test waits until the serialized
            // plugins property holds the favourite flag.
            Until(() => ((string)CurrentApp.Properties["plugins"]).Contains("\"Favorite\":true"));
            // The star card in column 2 shows ic_star once the plugin is a favourite.
            Assert.Equal("ic_star", ((FileImageSource)((Image)DrawerRow("Entwickler")[2].Content).Source).File);

            // A long press on the icon card in column 0 turns the favourite off again; with no
            // favourite left, the tabs fall back to the single TutorialPage.
            LongPress(DrawerRow("Entwickler")[0]);
            Assert.False(CurrentApp.Plugins["Entwickler"].Favorite);
            Assert.IsType<FavoritePage.TutorialPage>(Tabs.Children.Single());

            // Down then Up without waiting for the buzz is a short tap: it opens the PluginPage
            // and leaves Favorite unchanged.
            Touch(DrawerRow("Entwickler")[1], Android.Views.MotionEventActions.Down, Android.Views.MotionEventActions.Up);
            Assert.False(CurrentApp.Plugins["Entwickler"].Favorite);
            Assert.IsType<PluginPage>(Top);
        }

        [Fact]
        public void StarTogglesTheFavouriteWithoutShowingIt()
        {
            Start();
            // A tap on the star card toggles Favorite and adds the tab without a long press.
            Tap(DrawerRow("Stundenplan")[2]);

            Assert.True(CurrentApp.Plugins["Stundenplan"].Favorite);
            Assert.Equal(new[] { "Stundenplan" }, Tabs.Children.Select(tab => tab.Title));
            Assert.Equal("ic_star", ((FileImageSource)((Image)DrawerRow("Stundenplan")[2].Content).Source).File);

            // The tab is rebuilt from the saved plugins at restart; a second star tap removes it,
            // which leaves only the TutorialPage.
            Start(keepFiles: true);
            Assert.Equal(new[] { "Stundenplan" }, Tabs.Children.Select(tab => tab.Title));
            Tap(DrawerRow("Stundenplan")[2]);
            Assert.IsType<FavoritePage.TutorialPage>(Tabs.Children.Single());
        }

        [Fact]
        public void PluginContentIsSavedShownAtTheNextStartAndRefreshedByAPull()
        {
            Start();
            // Waits until the downloaded Entwickler content is stored in the plugins property, so
            // the offline restart below has something to read.
            Until(() => CurrentApp.Properties.ContainsKey("plugins") && ((string)CurrentApp.Properties["plugins"]).Contains("Über uns"));

            Offline(() =>
            {
                // With ZENLERO_HOSTS blanked no host can be reached, so these three entries can
                // only come from the saved content.
                Start(keepFiles: true);
                Assert.Equal(new[] { "Über uns", "Feedback", "Version" }, EntryTitles(CurrentApp.Plugins["Entwickler"]));
            });

            var plugin = CurrentApp.Plugins["Entwickler"];
            // The content is emptied first, so the three entries counted at the end must come from
            // the reload that the pull starts.
            plugin.PageContent.Content = new StackLayout();
            plugin.Page.PullToRefreshLayout.Pull();
            // IsRefreshing turns true as soon as Pull is called and false when loading ends; Idle
            // then lets the redraw settle before counting.
            Assert.True(plugin.Page.PullToRefreshLayout.IsRefreshing);
            Until(() => !plugin.Page.PullToRefreshLayout.IsRefreshing);
            Idle();
            Assert.Equal(3, EntryTitles(plugin).Count);
        }

        [Fact]
        public void UnreachablePluginKeepsTheUnavailableCard()
        {
            Start();
            // A plugin with a URL the app cannot load; after the attempt its content is the single
            // Fehler entry with a Nicht verfügbar label.
            var plugin = new ZenleRo.Forms.Plugin { Name = "Weg", Url = "https://app.example/plugins/weg.json" };
            CurrentApp.Plugins["Weg"] = plugin;
            Network.LoadURL(plugin.Url);
            // The URL stays in LoadingURLs while its load runs, so waiting for it to go marks the
            // end of the attempt.
            Until(() => !Network.LoadingURLs.Contains(plugin.Url));
            Idle();

            Assert.Equal(new[] { "Fehler" }, EntryTitles(plugin));
            Assert.Contains("Nicht verfügbar", Find<Label>(plugin.PageContent).Select(label => label.Text));

            // A web page instead of the plugin's content leaves what is stored and shown.
            var entwickler = CurrentApp.Plugins["Entwickler"];
            // The current content is kept so the test can check that a portal login page loaded in
            // its place doesn't replace it.
            string content = entwickler.HtmlContent;
            entwickler.Url = "https://portal.school.example/portal/Login/";
            Network.LoadURL(entwickler.Url);
            Until(() => !Network.LoadingURLs.Contains(entwickler.Url));
            Idle();
            Assert.Equal(content, entwickler.HtmlContent);
            Assert.Equal(3, EntryTitles(entwickler).Count);
        }

        /// <summary>
        /// Logs in, picks D_GK1 and M_GK1 from the loaded subjects as chosen courses, and only then
        /// opens Stundenplan, so the table is drawn with them. Returns the only TimeTableView on
        /// the top page.
        /// </summary>
        static TimeTableView OpenTimetable()
        {
            Start();
            LogIn();
            var subjects = CurrentApp.GeneralInformation.Subjects;
            CurrentApp.Courses["Deutsch"] = subjects["Deutsch"].Courses.First(c => c.Name == "D_GK1");
            CurrentApp.Courses["Mathematik"] = subjects["Mathematik"].Courses.First(c => c.Name == "M_GK1");
            Tap(Text("Stundenplan", Main.Master));
            return Find<TimeTableView>(Top).Single();
        }

        [Fact]
        public void TimetableShowsThisWeeksLessonsMergedAndCollapsedAndSwitchesWeeks()
        {
            var table = OpenTimetable();
            // Some lessons fall only in even or only in odd weeks, so the expectations for cells
            // [3,4] and [4,0] depend on the current week.
            bool even = HelpMethods.IsEven(DateTime.Now);

            // The first index is the day and the second the period: [0,0] spans two rows, so the
            // cell under it, [0,1], is hidden.
            Assert.Equal("D_GK1", table.Table[0, 0].Course.Name);
            Assert.Equal(2, Grid.GetRowSpan(table.Table[0, 0]));
            Assert.False(table.Table[0, 1].IsVisible);
            // Row 10 has no lesson in either course and collapses to zero height.
            Assert.Equal(0, table.RowDefinitions[10].Height.Value);
            Assert.Equal(even, table.Table[3, 4].Course != null);
            Assert.Equal(!even, table.Table[4, 0].Course != null);

            // The right arrow shows the next week, which swaps the even/odd result for both cells.
            Tap(Find<Image>(table).Single(image => ((FileImageSource)image.Source).File == "ic_arrow_right"));
            Assert.Equal(!even, table.Table[3, 4].Course != null);
            Assert.Equal(even, table.Table[4, 0].Course != null);

            // A lesson over three periods merges its first pair and fills the third.
            CurrentApp.Courses["Physik"] = new Course(JArray.Parse("[\"PH_GK1\", \"Hr. Muster\", [[2, 0, 2, \"C101\"]]]"));
            // The pull redraws the table, picking up the Physik course added just before.
            Find<PullToRefreshLayout>(Top).Single().Pull();
            Assert.Equal(2, Grid.GetRowSpan(table.Table[2, 0]));
            Assert.False(table.Table[2, 1].IsVisible);
            Assert.Equal("PH_GK1", table.Table[2, 2].Course.Name);
        }

        [Fact]
        public void TimetableCellsOpenLessonOrFreePopupAndPullRedraws()
        {
            var table = OpenTimetable();
            // Tapping a lesson label opens LessonDetailView with subject, course, teacher and
            // room; the leading spaces are part of the label texts.
            Tap(Find<Label>(table.Table[0, 0]).Single());
            var popup = Assert.IsType<LessonDetailView>(PopupNavigation.Instance.PopupStack.Single());
            Assert.Equal(new[] { "Deutsch", " D_GK1", " Fr. Beispiel", " A101" }, Find<Label>(popup).Select(label => label.Text));
            PopupNavigation.Instance.PopAsync();

            // A cell without a lesson opens the free-period popup instead.
            Tap(table.Table[1, 0].Content);
            Assert.NotNull(Text("Diese Freunde haben mit dir frei:", PopupNavigation.Instance.PopupStack.Single()));
            PopupNavigation.Instance.PopAsync();

            CurrentApp.Courses.Remove("Deutsch");
            var layout = Find<PullToRefreshLayout>(Top).Single();
            // The redraw is finished by the time Pull returns, so IsRefreshing is already false
            // and cell [0,0] has lost its course.
            layout.Pull();
            Assert.False(layout.IsRefreshing);
            Assert.Null(table.Table[0, 0].Course);
        }

        [Fact]
        public void ThemeIsAppliedSavedAndRestored()
        {
            Start();
            ToolbarTap(Tabs, "Einstellungen");
            Tap("Farbthema");
            ((ListView)((ContentPage)Top).Content).SelectedItem = Styles.Green;
            Idle();

            Assert.Equal(Styles.Green.ColorPrimary, CurrentApp.AppStyle.ColorPrimary);
            Assert.Equal(Styles.Green.ColorPrimary, Tabs.BarBackgroundColor);
            Assert.Same(Main, Top);
            Assert.Equal(Styles.Green.ColorPrimaryDark.ToAndroid().ToString(), Phone.Activity.Window.StatusBarColor.ToString());

            // After a restart the saved style is found again by its name, Grün, and the status bar
            // is coloured before any tap.
            Start(keepFiles: true);
            Assert.Equal("Grün", CurrentApp.AppStyle.Name);
            Assert.Equal(Styles.Green.ColorPrimaryDark.ToAndroid().ToString(), Phone.Activity.Window.StatusBarColor.ToString());
        }

        [Fact]
        public void StatusBarStaysBelowApi21()
        {
            // Honeycomb is below API 21, and there the status bar colour stays null. The finally
            // resets the static Phone to O for the tests that follow.
            Phone.SdkInt = Android.OS.BuildVersionCodes.Honeycomb;
            try
            {
                Start();
                Assert.Null(Phone.Activity.Window.StatusBarColor);
            }
            finally
            {
                Phone.SdkInt = Android.OS.BuildVersionCodes.O;
            }
        }

        [Fact]
        public void LicencesShowTheHtmlAndOpenLinksInTheBrowser()
        {
            Start();
            ToolbarTap(Tabs, "Einstellungen");
            Tap("Lizenzhinweise");
            var webView = Find<WebView>(PopupNavigation.Instance.PopupStack.Single()).Single();
            var renderer = (WebViewRenderer)Platform.GetRenderer(webView);
            Assert.Contains("<h2>Lizenzhinweise</h2>", renderer.Html);

            // Following a link hands it to the browser, recorded in OpenedUris, and leaves the
            // licence HTML loaded in the web view.
            renderer.FollowLink("https://github.com/rotorgames/Rg.Plugins.Popup/blob/master/LICENSE.md");

            Assert.Equal("https://github.com/rotorgames/Rg.Plugins.Popup/blob/master/LICENSE.md", Phone.OpenedUris.Single().ToString());
            Assert.Contains("<h2>Lizenzhinweise</h2>", renderer.Html);
        }

        [Fact]
        public void FriendsPageOpensFromTheToolbar()
        {
            Start();
            ToolbarTap(Tabs, "Freunde");
            Assert.Equal("Deine Freunde", Assert.IsType<FriendsPage>(Top).Title);
        }

        /// <summary>
        /// Raises a push whose custom data holds the type and, when targets isn't null, a
        /// semicolon-separated targets entry, then waits until the app's handler has run.
        /// </summary>
        static void Deliver(string type, string targets)
        {
            var data = new Dictionary<string, string> { { "type", type } };
            if (targets != null) data["targets"] = targets;
            Push.Deliver(new PushNotificationReceivedEventArgs { CustomData = data });
            Idle();
        }

        [Fact]
        public void UpdatePushShowsAFavouriteTargetInItsTab()
        {
            Start();
            // Entwickler becomes a favourite and the theme list is pushed on top, so the push has
            // to return to Main and select the Entwickler tab.
            LongPress(DrawerRow("Entwickler")[1]);
            ToolbarTap(Tabs, "Einstellungen");
            Tap("Farbthema");

            // Unbekannt matches no plugin and is passed over in favour of Entwickler.
            Deliver("update", "Unbekannt;Entwickler");

            // Only an update push writes the pushPropertiesSet4 flag.
            Assert.True((bool)CurrentApp.Properties["pushPropertiesSet4"]);
            Assert.Same(Main, Top);
            Assert.Equal("Entwickler", Tabs.CurrentPage.Title);
        }

        [Fact]
        public void UpdatePushPushesTheFirstTargetAndOtherPushesAreIgnored()
        {
            Start();
            // A news push leaves Main on top and writes no flag.
            Deliver("news", "Entwickler");
            Assert.Same(Main, Top);
            Assert.False(CurrentApp.Properties.ContainsKey("pushPropertiesSet4"));

            // Entwickler is not a favourite here, so the first known target is pushed as a
            // PluginPage and Stundenplan is ignored.
            Deliver("update", "Unbekannt;Entwickler;Stundenplan");
            Assert.Equal("Entwickler", Assert.IsType<PluginPage>(Top).Title);
        }
    }
}
