/*
 * Builds the settings screen as a scrollable column of cards. A sign-in card and an account card
 * exclude each other, since both depend on whether GeneralInformation holds a school name; the
 * courses card depends on the subject count. These visibility values are plain assignments read
 * once during construction, so they reflect the state at the moment the page is built. Tapping a
 * card opens its target: the login or logout popup, the courses, tutorial or color-theme page, or
 * a popup that shows license text.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
    public class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            Title = "Einstellungen";
            Icon = "ic_settings.png";
            // Unlike the direct color assignments elsewhere, this binding can follow later changes
            // that the style object reports for ColorBackground.
            SetBinding(BackgroundColorProperty, new Binding("ColorBackground", source:App.GetCurrent().AppStyle));

            var scrollView = new ScrollView();
            var stackLayout = new StackLayout()
            {
                Children =
                {
                    new CardView(true)
                    {
                        // Sign-in card: it is visible only while GeneralInformation has no school
                        // name, the reverse of the account card below it.
                        BackgroundColor = Color.White,

                        Content = new Grid()
                        {
                            ColumnDefinitions =
                            {
                                new ColumnDefinition {Width = GridLength.Auto},
                                new ColumnDefinition {Width = GridLength.Auto}
                            },
                            Children =
                            {
                                {new Label(){Text = "Anmelden", Style = Device.Styles.SubtitleStyle}, 0,0},
                                {new Label(){Text = "Die Anmeldung wird benötigt, um deine Informationen (Stufe, etc.) zu erkennen und um den Vertretungsplan herunterzuladen", Style = Device.Styles.BodyStyle},1,0},
                            }
                        },
                        GestureRecognizers =
                        {
                            new TapGestureRecognizer()
                            {
                                Command = new Command(() =>
                                {
                                    // Opens the login popup without awaiting it.
                                    Navigation.PushPopupAsync(new LoginPage());
                                })
                            }
                        },

                        Margin = 5,
                        IsVisible = string.IsNullOrEmpty(App.GetCurrent().GeneralInformation.SchoolName)
                    },

                    new CardView(true)
                    {
                        BackgroundColor = Color.White,

                        Content = new Grid()
                        {
                            ColumnDefinitions =
                            {
                                new ColumnDefinition {Width = GridLength.Auto},
                                new ColumnDefinition {Width = GridLength.Auto}
                            },

                            RowDefinitions =
                            {
                                new RowDefinition(){Height = GridLength.Auto},
                                new RowDefinition(){Height = GridLength.Auto},
                                new RowDefinition(){Height = GridLength.Auto},
                                new RowDefinition(){Height = GridLength.Auto}
                            },

                            Children =
                            {
                                {new Label() {Text = "Abmelden", Style = Device.Styles.SubtitleStyle}, 0,0},
                                {new Label() {Text = "Die Anmeldung wird benötigt, um deine Informationen (Stufe, etc.) zu erkennen und um den Vertretungsplan herunterzuladen", Style = Device.Styles.BodyStyle},1,0 },

                                {new Label() {Text = "Benutzername:", IsVisible = !string.IsNullOrEmpty(DependencyService.Get<ICredentialsService>().UserName)},0,1 },
                                {new Label() {Text = DependencyService.Get<ICredentialsService>().UserName, BackgroundColor = App.GetCurrent().AppStyle.ColorBackground, IsVisible = !string.IsNullOrEmpty(DependencyService.Get<ICredentialsService>().UserName)},1,1 },

                                {new Label() {Text = "Schule:", IsVisible = !string.IsNullOrEmpty(App.GetCurrent().GeneralInformation.SchoolName)},0,2 },
                                {new Label() {Text = App.GetCurrent().GeneralInformation.SchoolName, BackgroundColor = App.GetCurrent().AppStyle.ColorBackground, IsVisible = !string.IsNullOrEmpty(App.GetCurrent().GeneralInformation.SchoolName)},1,2 },

                                {new Label() {Text = "Stufe:", IsVisible = !string.IsNullOrEmpty(App.GetCurrent().GeneralInformation.Grade)},0,3},
                                {new Label() {Text = App.GetCurrent().GeneralInformation.Grade, BackgroundColor = App.GetCurrent().AppStyle.ColorBackground, IsVisible = !string.IsNullOrEmpty(App.GetCurrent().GeneralInformation.Grade)},1,3 },
                            }
                        },
                        GestureRecognizers =
                        {
                            new TapGestureRecognizer()
                            {
                                // Account card: its rows show user name, school and grade, and
                                // each row is hidden while its value is null or empty. The card as
                                // a whole appears only once a school name is set. Tapping it opens
                                // the logout confirmation.
                                Command = new Command(() =>
                                {
                                    Navigation.PushPopupAsync(new LogoutPage());
                                })
                            }
                        },

                        Margin = 5,
                        IsVisible = !string.IsNullOrEmpty(App.GetCurrent().GeneralInformation.SchoolName)
                    },

                    new SettingView
                    (
                        "Kurse",
                        "Hier kannst du deine Kurse auswählen",
                        Styles.Grey.ColorPrimary,
                        new TapGestureRecognizer()
                        {
                            Command = new Command(() => { Navigation.PushAsync(new CoursesPage()); })
                        })
                    {
                        // Shown only when at least one subject is known; because the count is read
                        // once, subjects added later are not reflected on this instance.
                        IsVisible = App.GetCurrent().GeneralInformation.Subjects.Count > 0
                    },

                    new SettingView
                    (
                        "Tutorial",
                        "Hier kannst du das vollständige Tutorial wiederholen",
                        Styles.Grey.ColorPrimary,
                        new TapGestureRecognizer()
                        {
                            Command = new Command(async () =>
                            {
                                // Awaited so that the tutorial is already on the stack before this
                                // page is removed; going back from the tutorial then skips the
                                // settings page.
                                await Navigation.PushAsync(new TutorialPage());
                                Navigation.RemovePage(this);
                            })
                        }),

                    new SettingView
                    (
                        "Farbthema",
                        "Ändere das farbliche Erscheinungsbild der App",
                        App.GetCurrent().AppStyle.ColorPrimary,
                        new TapGestureRecognizer()
                        {
                            Command = new Command(() =>
                            {
                                // Opens the style page; unlike the grey titles of the other cards,
                                // this card's title uses the current primary color.
                                Navigation.PushAsync(new StylePage());
                            })
                        }),

                    new SettingView
                    (
                        "Lizenzhinweise",
                        "Hier kannst du die Lizenzen einsehen",
                        Styles.Grey.ColorPrimary,
                        new TapGestureRecognizer()
                        {
                            Command = new Command(async () =>
                            {
                                // The license text is HTML supplied by the platform's ILicenses
                                // service and loaded directly into the web view.
                                var webView = new WebView() {Source = new HtmlWebViewSource() {Html = DependencyService.Get<ILicenses>().Html()}};

                                // Every navigation the web view attempts is canceled and its URL
                                // is handed to Device.OpenUri, so links open outside the popup
                                // instead of inside it.
                                webView.Navigating += (sender, args) =>
                                {
                                    Device.OpenUri(new System.Uri(args.Url));

                                    args.Cancel = true;
                                };

                                // The card is wrapped in a CenterView and turned into a popup
                                // page; the push is awaited inside the async command.
                                await Navigation.PushPopupAsync(new CenterView(new CardView(true)
                                    {
                                        BackgroundColor = Color.White,
                                        Padding = 8,
                                        Content = webView,
                                        HeightRequest = 10000
                                    }, 16, 32).GetPopupPage()
                                );

                            })
                        })
                }
            };

            // The stack is placed in a scroll view so that cards stay reachable when the list is
            // taller than the screen.
            scrollView.Content = stackLayout;
            Content = scrollView;
        }
    }
}
