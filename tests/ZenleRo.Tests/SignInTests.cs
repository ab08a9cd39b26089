/*
 * Checks signing in to the school portal from the settings screen and what that leaves behind:
 * school data, school plugins, stored credentials and the courses page. It also covers logout and
 * the inputs that must change nothing. Credentials are read through ICredentialsService. A
 * Start(keepFiles: true) shows what a restart finds in the saved files. Logins go through LogIn,
 * which opens Einstellungen, fills Benutzername and Passwort and taps Anmelden.
 */
using System.Linq;
using AndroidHost;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using ZenleRo.Forms;
using static ZenleRo.Tests.TestPhone;

namespace ZenleRo.Tests
{
    public class SignInTests
    {
        /// <summary>
        /// Looked up from DependencyService on each use instead of being kept in a field.
        /// </summary>
        static ICredentialsService Credentials => DependencyService.Get<ICredentialsService>();

        [Fact]
        public void LoginLoadsSchoolAndPluginsAndClosesSettings()
        {
            Start();
            LogIn();

            // A successful login closes the login popup and the settings page, leaving Main
            // current.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.Same(Main, ((NavigationPage)CurrentApp.MainPage).CurrentPage);
            Assert.Equal("Beispielgymnasium", CurrentApp.GeneralInformation.SchoolName);
            Assert.Equal("Q1", CurrentApp.GeneralInformation.Grade);
            Assert.Contains("Deutsch", CurrentApp.GeneralInformation.Subjects.Keys);
            Assert.Equal(ZenleRo.Forms.Plugin.PluginType.School, CurrentApp.Plugins["Vertretungsplan"].Type);
            Assert.NotNull(Text("Kontakt", Main.Master));
            // General information is saved as a string in Properties, so a restart can read it.
            Assert.Contains("Beispielgymnasium", (string)CurrentApp.Properties["generalInformation"]);
            Assert.Equal("max.beispiel", Credentials.UserName);
        }

        [Theory]
        [InlineData(" @school.example", "Sommer2017")]
        [InlineData("max.beispiel", "")]
        public void LoginWithAnEmptyFieldDoesNothing(string userName, string password)
        {
            Start();
            LogIn(userName, password);

            Assert.IsType<LoginPage>(PopupNavigation.Instance.PopupStack.Single());
            Assert.Null(Credentials.UserName);
            Assert.Equal("", CurrentApp.GeneralInformation.SchoolName);
        }

        [Fact]
        public void WrongPasswordShowsTheRefusal()
        {
            Start();
            LogIn("max.beispiel", "falsch");

            // The refusal is the only popup, and the settings page stays under it.
            var error = PopupNavigation.Instance.PopupStack.Single();
            Assert.Contains("Benutzername oder Passwort falsch", Find<Label>(error).Single().Text);
            Assert.Equal("", CurrentApp.GeneralInformation.SchoolName);
            Assert.IsType<SettingsPage>(((NavigationPage)CurrentApp.MainPage).CurrentPage);
        }

        [Fact]
        public void CredentialsSurviveARestartAndBlankOnesClearThem()
        {
            Start();
            Credentials.SaveCredentials("max.beispiel", "Sommer2017");
            Start(keepFiles: true);
            Assert.Equal("max.beispiel", Credentials.UserName);
            Assert.Equal("Sommer2017", Credentials.Password);

            // A blank password clears the stored credentials, so UserName reads null.
            Credentials.SaveCredentials("max.beispiel", " ");
            Assert.Null(Credentials.UserName);
        }

        [Fact]
        public void ARestartSignsInSoCoursesUpdateReloadsTheSubjects()
        {
            Start();
            LogIn();
            // The restart signs in again with the saved credentials, which lets the update on the
            // courses page reload the subjects.
            Start(keepFiles: true);
            ToolbarTap(Tabs, "Einstellungen");
            Tap("Kurse");
            var page = (CoursesPage)Top;
            var stored = CurrentApp.GeneralInformation;

            ToolbarTap(page, "update");
            Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
            Idle();

            // A new GeneralInformation object shows the update replaced the stored one; each of
            // the four subjects gets one subtitle label, and the card grid has two rows.
            Assert.NotSame(stored, CurrentApp.GeneralInformation);
            Assert.Equal(4, CurrentApp.GeneralInformation.Subjects.Count);
            Assert.Equal(4, Find<Label>(page).Count(l => l.Style == Device.Styles.SubtitleStyle));
            Assert.Equal(2, ((Grid)((ScrollView)page.Content).Content).RowDefinitions.Count);

            // Offline, the spinner gives way to the error and the cards stay.
            Offline(() => ToolbarTap(page, "update"));
            // The error names the portal host that could not be reached.
            Assert.Contains("portal.school.example", Find<Label>(PopupNavigation.Instance.PopupStack.Single()).Single().Text);
            Assert.Equal(4, Find<Label>(page).Count(l => l.Style == Device.Styles.SubtitleStyle));
        }

        [Fact]
        public void ResumeSignsInWithTheStoredCredentials()
        {
            Start();
            Credentials.SaveCredentials("max.beispiel", "Sommer2017");

            // Leaving and returning signs in with the stored credentials, so the portal page
            // downloaded afterwards has its entry content.
            Phone.LeaveAndReturn();
            var page = Network.Download("https://portal.school.example/portal/Index/1280089/");
            Until(() => page.IsCompleted);
            Assert.Contains("entry description", page.Result);
        }

        [Fact]
        public void SettingsShowLoginOrLogoutAndCoursesOnlyWithSubjects()
        {
            Start();
            ToolbarTap(Tabs, "Einstellungen");
            // Each setting's visibility is held by the element two parents above its label; before
            // login only Anmelden is shown.
            Assert.True(Text("Anmelden").IsVisible && ((VisualElement)Text("Anmelden").Parent.Parent).IsVisible);
            Assert.False(((VisualElement)Text("Abmelden").Parent.Parent).IsVisible);
            Assert.False(((VisualElement)Text("Kurse").Parent.Parent).IsVisible);

            Tap("Anmelden");
            Type("Benutzername", "max.beispiel");
            Type("Passwort", "Sommer2017");
            Tap("Anmelden");
            ToolbarTap(Tabs, "Einstellungen");
            Assert.False(((VisualElement)Text("Anmelden").Parent.Parent).IsVisible);
            Assert.True(((VisualElement)Text("Abmelden").Parent.Parent).IsVisible);
            // After login the settings show the user name, school and grade, and the Kurse row
            // appears because subjects are loaded.
            Assert.NotNull(Text("max.beispiel"));
            Assert.NotNull(Text("Beispielgymnasium"));
            Assert.NotNull(Text("Q1"));
            Assert.True(((VisualElement)Text("Kurse").Parent.Parent).IsVisible);
        }

        [Fact]
        public void LogoutClearsSchoolDataAndCancelLeavesIt()
        {
            Start();
            LogIn();
            ToolbarTap(Tabs, "Einstellungen");
            Tap("Abmelden");
            // Abbrechen closes the confirmation popup and keeps the school data.
            Tap("Abbrechen");
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.Equal("Q1", CurrentApp.GeneralInformation.Grade);

            Tap("Abmelden");
            // The popup's confirm button is also labelled Abmelden, so the search is limited to
            // the popup.
            Tap("Abmelden", PopupNavigation.Instance.PopupStack.Single());

            // Logout clears the credentials and grade, blanks the saved general information, drops
            // the school plugins and leaves only the TutorialPage tab.
            Assert.Null(Credentials.UserName);
            Assert.Equal("", CurrentApp.GeneralInformation.Grade);
            Assert.Equal("", CurrentApp.Properties["generalInformation"]);
            Assert.DoesNotContain("Vertretungsplan", CurrentApp.Plugins.Keys);
            Assert.IsType<FavoritePage.TutorialPage>(Tabs.Children.Single());
            Assert.Same(Main, ((NavigationPage)CurrentApp.MainPage).CurrentPage);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }
    }
}
