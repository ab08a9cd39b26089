/*
 * Shows a popup login form whose submit button drives the whole sign-in sequence. It saves the
 * credentials, shows a spinner popup, logs in over the network and loads the general information
 * into the app. It then tags analytics with school and grade, resets a stored flag and persists
 * properties. Finally it closes all popups and pops the favorites page. Any exception closes the
 * popups and shows its message in a new popup card.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
    public class LoginPage : PopupPage
    {
        public LoginPage()
        {
            // Prefills the username saved by the credentials service, falling back to an empty
            // string so the Replace call on submit has text to work on.
            var usernameEntry = new Entry { Placeholder = "Benutzername", Text = DependencyService.Get<ICredentialsService>().UserName ?? "" };
            var passwordEntry = new Entry { Placeholder = "Passwort", IsPassword = true };
            var cancelButton = new Button()
            {
                Text = "Abbrechen",
                Command = new Command(() => Navigation.PopPopupAsync()),
                TextColor = App.GetCurrent().AppStyle.ColorPrimary,
                BackgroundColor = Color.White
            };
            var submitButton = new Button
            {
                Text = "Anmelden",
                BackgroundColor = App.GetCurrent().AppStyle.ColorPrimary,
                TextColor = Color.White,
                AutomationId = "submit"
            };
            submitButton.Command = new Command(async () =>
            {
                // The school domain suffix and surrounding spaces are stripped before the check. A
                // username that is only the suffix, or a missing password, ends the command
                // silently.
                if (string.IsNullOrEmpty(usernameEntry.Text.Replace("@school.example", "").Trim()) || string.IsNullOrEmpty(passwordEntry.Text)) return;
                
                // The cleaned name is saved before the login attempt, and the catch block does not
                // clear it, so it stays saved even if login fails.
                DependencyService.Get<ICredentialsService>().SaveCredentials(usernameEntry.Text.Replace("@school.example", "").Trim(), passwordEntry.Text);
                // The spinner is a quarter of the screen wide. The user cannot close it by tapping
                // the background while login runs.
                await Navigation.PushPopupAsync(new PopupPage
                {
                    CloseWhenBackgroundIsClicked = false,
                    Content = new ActivityIndicator
                    {
                        IsRunning = true,
                        Color = App.GetCurrent().AppStyle.ColorPrimary,
                        WidthRequest = App.ScreenWidth / 4,
                        HorizontalOptions = LayoutOptions.Center
                    }
                });
                try
                {
                    // LogIn is called without await; any exception it throws goes to the catch
                    // below.
                    Network.LogIn();
                    App.GetCurrent().GeneralInformation = await GeneralInformation.Load("https://portal.school.example/portal/Index/1280089/");

                    // Sets the school and grade as App Center custom properties.
                    Microsoft.AppCenter.AppCenter.SetCustomProperties(new Microsoft.AppCenter.CustomProperties().Set("school", App.GetCurrent().GeneralInformation.School).Set("grade", App.GetCurrent().GeneralInformation.Grade));

                    // Resets this stored flag to false on each successful login.
                    App.GetCurrent().Properties["pushPropertiesSet4"] = false;

                    App.GetCurrent().SavePropertiesAsync();

                    // Pops both the spinner and the login popup.
                    await Navigation.PopAllPopupAsync();
                    
                    // Runs on the main thread so the favorites page's navigation pops its current
                    // page there.
                    Device.BeginInvokeOnMainThread(() => FavoritePage.Current.Navigation.PopAsync());
                }
                catch (Exception e)
                {
                    // Clears the spinner and the login form first, so the error card is the only
                    // popup left showing.
                    await Navigation.PopAllPopupAsync();
                    var popupPage = new PopupPage
                    {
                        Content = new CardView(true)
                        {
                            Content = new Label()
                            {
                                Text = e.Message
                            },
                            BackgroundColor = Color.White,
                            VerticalOptions = LayoutOptions.Center
                        }
                    };
                    await Navigation.PushPopupAsync(popupPage);
                }
            });

            Content = new CardView(true)
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        usernameEntry,
                        passwordEntry,
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children =
                            {
                                cancelButton,
                                submitButton
                            },
                            HorizontalOptions = LayoutOptions.Center,
                        }
                    }
                },
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
        }
        
    }
}
