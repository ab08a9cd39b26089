/*
 * Exercises the bridge between plugin pages and HybridWebView content on an Android host. It
 * covers plugin scripts adding entries and contact cards, entry heights and the splitting of long
 * text, the isOwnCourse native call, and a contact card's mail and WhatsApp links. InPage runs
 * JavaScript in a rendered web view through its renderer and waits for the callback, so tests can
 * read page state as strings. OpenPlugin taps a drawer item and returns the pushed PluginPage.
 * EntryWebView returns the first web view inside the entry with the given title on the top page.
 */
using System.Linq;
using Android.Webkit;
using AndroidHost;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZenleRo.Droid.Renderers;
using ZenleRo.Forms;
using static ZenleRo.Tests.TestPhone;

namespace ZenleRo.Tests
{
    public class WebBridgeTests
    {
        /// <summary>
        /// Receives the EvaluateJavascript result; Value stays null until the callback runs, and
        /// InPage polls for that.
        /// </summary>
        class Result : Java.Lang.Object, IValueCallback
        {
            public string Value;

            public void OnReceiveValue(Java.Lang.Object value)
            {
                // The value arrives as JSON text, so a JavaScript string comes back wrapped in
                // quotes, as the isOwnCourse asserts expect.
                Value = value.ToString();
            }
        }

        /// <summary>Runs a script in the page of the web view, as the page itself would.</summary>
        static string InPage(HybridWebView webView, string script)
        {
            var result = new Result();
            ((HybridWebViewRenderer)Platform.GetRenderer(webView)).Control.EvaluateJavascript(script, result);
            // Waits for the callback, then lets pending UI work settle before returning the value.
            Until(() => result.Value != null);
            Idle();
            return result.Value;
        }

        static PluginPage OpenPlugin(string name)
        {
            Tap(Text(name, Main.Master));
            return Assert.IsType<PluginPage>(Top);
        }

        [Fact]
        public void PluginScriptAddsAnEntryAndAContactCard()
        {
            Start();
            LogIn();

            var page = OpenPlugin("Vertretungsplan");
            // Entries are added by the plugin's script after the page opens, so the test waits for
            // Heute before checking the order Hinweis, Heute.
            Until(() => Find<HtmlEntry>(page).Any(entry => entry.Title == "Heute"));
            Assert.Equal(new[] { "Hinweis", "Heute" }, Find<HtmlEntry>(page).Select(entry => entry.Title));

            Navigation().PopAsync();
            page = OpenPlugin("Kontakt");
            Until(() => Find<JSContactView>(page).Any());
            // The contact card is expected as the first child of the plugin's page stack.
            var stack = (StackLayout)CurrentApp.Plugins["Kontakt"].PageContent.Content;
            Assert.IsType<JSContactView>(stack.Children.First());
        }

        static INavigation Navigation()
        {
            return ((NavigationPage)CurrentApp.MainPage).Navigation;
        }

        static HybridWebView EntryWebView(string title)
        {
            var entry = Find<HtmlEntry>(Top).First(e => e.Title == title);
            return Find<HybridWebView>(entry).First();
        }

        [Fact]
        public void EntriesTakeTheirTextsHeightAndALongOneIsSplit()
        {
            Start();
            OpenPlugin("Entwickler");

            Assert.Equal(20, EntryWebView("Feedback").HeightRequest);
            var views = ((Grid)EntryWebView("Über uns").Parent).Children.OfType<HybridWebView>().ToList();
            // The long Über uns text is split across two web views, 360 and 44 high. The second
            // one reads a scrollY of 360, the first part's height, so it shows the rest of the
            // text.
            Assert.Equal(new double[] { 360, 44 }, views.Select(view => view.HeightRequest));
            Assert.Equal("360", InPage(views.Last(), "window.scrollY"));
        }

        [Fact]
        public void IsOwnCourseAnswersTrueOnlyForTheGradeAndAChosenCourse()
        {
            Start();
            LogIn();
            // Makes D_GK1 the chosen German course so that isOwnCourse has a course to match.
            CurrentApp.Courses["Deutsch"] = CurrentApp.GeneralInformation.Subjects["Deutsch"].Courses.First(c => c.Name == "D_GK1");
            OpenPlugin("Entwickler");
            var webView = EntryWebView("Feedback");

            // The argument is grade;course. Only Q1;D_GK1 is true: Q2 differs in grade, and D_LK1
            // is not the chosen course.
            Assert.Equal("\"true\"", InPage(webView, "Native('isOwnCourse', 'Q1;D_GK1')[0]"));
            Assert.Equal("\"false\"", InPage(webView, "Native('isOwnCourse', 'Q2;D_GK1')[0]"));
            Assert.Equal("\"false\"", InPage(webView, "Native('isOwnCourse', 'Q1;D_LK1')[0]"));
        }

        [Fact]
        public void ContactCardSendsByMailOrWhatsAppAndTogglesItsText()
        {
            Start();
            LogIn();
            var page = OpenPlugin("Kontakt");
            Until(() => Find<JSContactView>(page).Any());
            var card = Find<JSContactView>(page).Single();
            // A second card with an empty first argument and only a phone number. At the end of
            // the test, its mail icon's container is asserted hidden.
            var other = new JSContactView("", "4915112345678");
            ((StackLayout)card.Parent).Children.Add(other);
            Idle();

            var editor = Find<Editor>(card).Single();
            var scroll = (ScrollView)editor.Parent;
            Assert.False(scroll.IsVisible);
            // The editor's scroll view starts hidden, and tapping the chevron shows it.
            Tap(Find<Image>(card).Single(i => ((FileImageSource)i.Source).File == "ic_chevron_down"));
            Assert.True(scroll.IsVisible);

            Find<Entry>(card).Single().Text = "Krankmeldung";
            editor.Text = "Max ist heute krank.";
            Tap(Find<Image>(card).Single(i => ((FileImageSource)i.Source).File == "ic_gmail"));
            Tap(Find<Image>(card).Single(i => ((FileImageSource)i.Source).File == "ic_whatsapp"));

            // The URIs are opened in tap order. The mail link encodes spaces as %20, while the
            // WhatsApp link uses plus signs and puts %0A%0A between subject and body.
            Assert.Equal("mailto:sekretariat@school.example?subject=Krankmeldung&body=Max%20ist%20heute%20krank.", Phone.OpenedUris[0].OriginalString);
            Assert.Equal("https://api.whatsapp.com/send?phone=4915112345678&text=Krankmeldung%0A%0AMax+ist+heute+krank.", Phone.OpenedUris[1].OriginalString);
            Assert.False(((VisualElement)Find<Image>(other).Single(i => ((FileImageSource)i.Source).File == "ic_gmail").Parent).IsVisible);
        }
    }
}
