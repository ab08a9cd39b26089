/*
 * Tests how general information loaded from a portal index page changes the app on the simulated
 * phone, and how the courses settings page behaves. The loading tests check that server plugins
 * are merged with the stored favourite kept and a stored plugin the server no longer lists
 * dropped, that stored course names are mapped to subjects, that a page without an entry leaves
 * stored data alone, and that the timetable tab gets a new page on login. The course tests choose,
 * clear and long-press a course in a popup, and check that a choice survives a restart that keeps
 * files. Each test calls Start first.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using ZenleRo.Forms;
using static ZenleRo.Tests.TestPhone;

namespace ZenleRo.Tests
{
    public class CoursesTests
    {
        /// <summary>
        /// Blocks until the load task has completed, then calls Idle before reading the result, so
        /// the assertions run after any work the app queued while loading.
        /// </summary>
        static GeneralInformation Load(string url)
        {
            var load = GeneralInformation.Load(url);
            Until(() => load.IsCompleted);
            Idle();
            return load.Result;
        }

        [Fact]
        public void LoadMergesPluginsAndMapsStoredCourseNames()
        {
            // Vertretungsplan is made a favourite before the load to check that the flag survives
            // the merge, and Alt is a stored plugin that the server no longer lists. Of the two
            // stored course names, only D_LK1 is expected to map to a subject (Deutsch), so XY_GK9
            // is dropped.
            Start();
            LogIn();
            CurrentApp.Plugins["Vertretungsplan"].Favorite = true;
            CurrentApp.Plugins["Alt"] = new ZenleRo.Forms.Plugin { Name = "Alt", Url = "https://app.example/plugins/alt.json" }.SetSchool();
            CurrentApp.Properties["courses"] = JsonConvert.SerializeObject(new[] { "D_LK1", "XY_GK9" });

            var information = Load("https://portal.school.example/portal/Index/1280089/");

            Assert.True(CurrentApp.Plugins["Vertretungsplan"].Favorite);
            Assert.DoesNotContain("Alt", CurrentApp.Plugins.Keys);
            Assert.Contains("Entwickler", CurrentApp.Plugins.Keys);
            Assert.DoesNotContain("Alt", (string)CurrentApp.Properties["plugins"]);
            Assert.Equal(4, information.Subjects.Count);
            Assert.Equal("D_LK1", CurrentApp.Courses.Single().Value.Name);
            Assert.Equal("Deutsch", CurrentApp.Courses.Single().Key);
        }

        [Fact]
        public void PageWithoutSchoolEntryGivesEmptyInformationAndKeepsStoredData()
        {
            // Index 1000000 is expected to give a page without a school entry. The load must then
            // return empty information and leave the stored generalInformation property unchanged.
            Start();
            LogIn();
            var stored = CurrentApp.Properties["generalInformation"];

            var information = Load("https://portal.school.example/portal/Index/1000000/");

            Assert.Equal("", information.School);
            Assert.Empty(information.Subjects);
            Assert.Equal(stored, CurrentApp.Properties["generalInformation"]);
            Assert.Contains("Vertretungsplan", CurrentApp.Plugins.Keys);
        }

        [Fact]
        public void TimetableTabIsRebuiltWhenTheGradeChanges()
        {
            Start();
            // The long press on the Stundenplan item opens that plugin's page as a tab, and its
            // page object is kept. After LogIn, the plugin must have a different page object, and
            // that page must still be the current tab.
            LongPress(Text("Stundenplan", Main.Master).Parent as VisualElement);
            var before = CurrentApp.Plugins["Stundenplan"].Page;

            LogIn();

            Assert.NotSame(before, CurrentApp.Plugins["Stundenplan"].Page);
            Assert.Same(CurrentApp.Plugins["Stundenplan"].Page, Tabs.CurrentPage);
        }

        static void OpenCourses()
        {
            Start();
            LogIn();
            ToolbarTap(Tabs, "Einstellungen");
            Tap("Kurse");
        }

        [Fact]
        public void ChoosingACourseUpdatesTheCardAndIsRestoredAtTheNextStart()
        {
            OpenCourses();
            var page = Assert.IsType<CoursesPage>(Top);
            // Only the subject headers use the subtitle style, so this picks out the four subjects
            // in the order the page shows them.
            Assert.Equal(new[] { "Deutsch", "Mathematik", "Englisch", "Physik" }, Find<Label>(page).Where(l => l.Style == Device.Styles.SubtitleStyle).Select(l => l.Text));

            Tap("Deutsch");
            // The course is tapped inside the one open popup. The popup must close, the choice
            // must be stored under Deutsch, and the page must show Fr. Beispiel.
            Tap("D_GK1", PopupNavigation.Instance.PopupStack.Single());

            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.Equal("D_GK1", CurrentApp.Courses["Deutsch"].Name);
            Assert.NotNull(Text("Fr. Beispiel", page));
            // Waits until the saved courses property holds the choice. Then the restart with
            // keepFiles can only find D_GK1 by reading it back from storage.
            Until(() => ((string)CurrentApp.Properties["courses"]).Contains("D_GK1"));

            Start(keepFiles: true);
            Assert.Equal("D_GK1", CurrentApp.Courses["Deutsch"].Name);
        }

        [Fact]
        public void NoCourseRemovesTheChoice()
        {
            OpenCourses();
            Tap("Deutsch");
            Tap("D_GK1", PopupNavigation.Instance.PopupStack.Single());
            Tap("Deutsch");
            // The second popup offers Kein Kurs, which must remove the Deutsch key and the D_GK1
            // label from the page.
            Tap("Kein Kurs", PopupNavigation.Instance.PopupStack.Single());

            Assert.False(CurrentApp.Courses.ContainsKey("Deutsch"));
            Assert.DoesNotContain(Find<Label>(Top), l => l.Text == "D_GK1");
        }

        [Fact]
        public void LongPressOnACourseShowsItsTimetable()
        {
            OpenCourses();
            Tap("Deutsch");
            // Course?.Name skips views in the popup that have no course.
            var course = Find<CourseView>(PopupNavigation.Instance.PopupStack.Single()).First(c => c.Course?.Name == "D_GK1");

            LongPress(course);

            // The long press stacks a second popup over the course list, and Last picks it. The
            // course in cell 0,0 must be D_GK1, and showing its timetable must not choose it.
            var popup = PopupNavigation.Instance.PopupStack.Last();
            Assert.NotNull(Text("Hier findet der Kurs statt:", popup));
            var table = Find<TimeTableView>(popup).Single();
            Assert.Equal("D_GK1", table.Table[0, 0].Course.Name);
            Assert.False(CurrentApp.Courses.ContainsKey("Deutsch"));
        }
    }
}
