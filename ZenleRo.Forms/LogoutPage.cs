/*
 * Shows a confirmation popup for signing out. Cancel only closes the popup. Confirming deletes the
 * stored credentials, blanks the persisted "generalInformation" property, replaces the in-memory
 * GeneralInformation, drops every School-type plugin and saves the rest. It then rebuilds the
 * favorites tabs from the remaining favorite plugins. Finally it closes the popups and pops the
 * favorites page's navigation stack on the main thread.
 */
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
    public class LogoutPage : PopupPage
    {
        public LogoutPage()
        {
            var cancelButton = new Button
            {
                Text = "Abbrechen",
                Command = new Command(() => { Navigation.PopPopupAsync(); }),
                TextColor = App.GetCurrent().AppStyle.ColorPrimary,
                BackgroundColor = Color.White
            };

            var logoutButton = new Button()
            {
                Text = "Abmelden",
                BackgroundColor = App.GetCurrent().AppStyle.ColorPrimary,
                TextColor = Color.White,
                Command = new Command(async () =>
                {
                    DependencyService.Get<ICredentialsService>().DeleteCredentials();
                    App.GetCurrent().Properties["generalInformation"] = "";

                    App.GetCurrent().GeneralInformation = new GeneralInformation();

                    // Cleared before the rebuild so that tabs of plugins removed below do not stay
                    // behind.
                    FavoritePage.Current.Children.Clear();

                    // Builds a new dictionary from the kept pairs with their keys unchanged; for
                    // example, three plugins of which one is a School plugin leave two entries.
                    App.GetCurrent().Plugins = App.GetCurrent().Plugins
                        .Where(plugin => plugin.Value.Type != Plugin.PluginType.School)
                        .ToDictionary(pair => pair.Key, pair => pair.Value);
                    App.GetCurrent().SavePlugins();

                    // Favorites are read from the filtered set, so no School plugin gets a tab
                    // again.
                    var plugins = App.GetCurrent().Plugins.Values.Where(plug => plug.Favorite);
                    foreach (var plugin in plugins)
                    {
                        FavoritePage.Current.Children.Add(new PluginPage(plugin));
                    }

                    // When no favorite is left, the tutorial page is added so the favorites page
                    // does not end up with zero children.
                    if (FavoritePage.Current?.Children?.Count == 0)
                    {
                        FavoritePage.Current.Children.Add(new FavoritePage.TutorialPage());
                    }

                    await Navigation.PopAllPopupAsync();
                    // Runs only after all popups are gone; the favorites page's pop is queued on
                    // the main thread.
                    Device.BeginInvokeOnMainThread(() => { FavoritePage.Current.Navigation.PopAsync(); });

                })
            };

            var cardView = new CardView(true)
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,

                Content = new StackLayout()
                {
                    Children =
                    {
                        HelpMethods.Create(new Label(), "Willst du dich wirklich abmelden?\nAlle deine Einstellungen werden gelöscht!", Device.Styles.SubtitleStyle),
                        new StackLayout()
                        {
                            Children =
                            {
                                cancelButton,
                                logoutButton
                            },
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.Center
                        }
                    }
                }
            };
            
            base.Content = cardView;
        }
    }
}
