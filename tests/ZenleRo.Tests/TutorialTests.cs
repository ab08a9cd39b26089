/*
 * Drives the tutorial through the phone helpers. One test opens it from the settings toolbar, logs
 * in, picks a German course and edits a subject's course, then finishes back on the main page. The
 * other test shows that cancelling from the login step returns to the main page, and that once a
 * grade is known the login step is skipped. Each test calls Start first, and the assertions read
 * state from CurrentApp, the navigation stack and the popup stack.
 */
using System.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using ZenleRo.Forms;
using static ZenleRo.Tests.TestPhone;

namespace ZenleRo.Tests
{
    public class TutorialTests
    {
        /// <summary>
        /// Taps the settings toolbar item and then the tutorial entry. Assert.IsType fails the test
        /// unless the top page is then a TutorialPage, which it returns.
        /// </summary>
        static TutorialPage OpenTutorial()
        {
            ToolbarTap(Tabs, "Einstellungen");
            Tap("Tutorial");
            return Assert.IsType<TutorialPage>(Top);
        }

        [Fact]
        public void TutorialLogsInChoosesGermanAndFinishes()
        {
            Start();
            var tutorial = OpenTutorial();
            Assert.Equal("Herzlich Willkommen", tutorial.Title);
            Assert.DoesNotContain(((NavigationPage)CurrentApp.MainPage).Navigation.NavigationStack, page => page is SettingsPage);

            Tap("Weiter");
            Assert.IsType<LoginTutorialView>(tutorial.CurrentView);
            // The continue button stays hidden on the login step, so only Anmelden moves on. It is
            // visible again on the course step.
            Assert.False(tutorial.ContinueButton.IsVisible);
            Type("Benutzername", "max.beispiel");
            Type("Passwort", "Sommer2017");
            Tap("Anmelden");

            Assert.IsType<CourseSelectionTutorialView>(tutorial.CurrentView);
            Assert.True(tutorial.ContinueButton.IsVisible);
            Tap("D_GK1");
            Assert.Equal("D_GK1", CurrentApp.Courses["Deutsch"].Name);

            Tap("Weiter");
            var subjects = Assert.IsType<SubjectsView>(tutorial.CurrentView);
            Assert.Equal("Tutorial abschließen", tutorial.ContinueButton.Text);
            // Counts only cards whose parent is the content grid itself, not cards nested deeper
            // inside the subjects view.
            Assert.Equal(4, Find<CardView>(subjects).Count(card => card.Parent == subjects.ContentGrid));
            Tap("Mathematik", subjects);
            Assert.IsType<ChangeCoursePage>(Find<ChangeCoursePage>(PopupNavigation.Instance.PopupStack.Single()).Single());
            Tap("Kein Kurs", PopupNavigation.Instance.PopupStack.Single());
            // The update is tapped while offline, so the popup that follows is expected to name
            // the portal host.
            Offline(() => ToolbarTap(tutorial, "update"));
            Assert.Contains("portal.school.example", Find<Label>(PopupNavigation.Instance.PopupStack.Single()).Single().Text);
            PopupNavigation.Instance.PopAsync();

            Tap("Tutorial abschließen");
            Assert.Same(Main, ((NavigationPage)CurrentApp.MainPage).CurrentPage);
        }

        [Fact]
        public void KnownGradeSkipsLoginAndCancelLeavesTheLoginStep()
        {
            Start();
            var tutorial = OpenTutorial();
            Tap("Weiter");
            Tap("Abbrechen");
            Assert.Same(Main, ((NavigationPage)CurrentApp.MainPage).CurrentPage);

            // After LogIn, Weiter goes straight from the welcome step to course selection.
            LogIn();
            tutorial = OpenTutorial();
            Tap("Weiter");
            Assert.IsType<CourseSelectionTutorialView>(tutorial.CurrentView);
        }
    }
}
