/*
 * Builds the login step of the tutorial as a card with username and password fields and cancel and
 * login buttons, prefilling the username from the stored credentials. Login saves the trimmed
 * credentials, shows a spinner popup, logs in and loads the general information. On success it
 * replaces itself in the tutorial page's content grid with the course selection step and shows the
 * continue button again, which stays hidden while this step is active. Any exception closes the
 * spinner and shows its message in a popup, leaving the user on this step to retry.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

namespace ZenleRo.Forms
{
    public class LoginTutorialView : TutorialView
    {
        public LoginTutorialView(TutorialPage tutorialPage) : base(tutorialPage)
        {
            Title = "Anmeldung";
            Text = "Du musst dich mit deinem Schulkonto anmelden, um die App benutzen zu können.\nDie eingegebenen Daten werden nur zur Kommunikation mit dem Schulserver benutzt. Falls du nicht vom Beispielgymnasium bist, wird die App also leider nicht funktionieren.\nSpäter kannst du dich auch in den Einstellungen wieder abmelden bzw. anmelden.";

            // The continue button is hidden so this step can only be left by a successful login or
            // by cancelling; the success path sets it visible again.
            tutorialPage.ContinueButton.IsVisible = false;

            // The stored user name is used when there is one; the fallback to an empty string
            // keeps the field's text non-null when nothing is stored.
            Entry usernameEntry = new Entry()
            {
                Placeholder = "Benutzername",
                Text = DependencyService.Get<ICredentialsService>().UserName ?? ""
            };
            Entry passwordEntry = new Entry()
            {
                Placeholder = "Passwort",
                IsPassword = true
            };
            // Cancelling pops the navigation stack back to its root page, leaving the tutorial
            // without logging in.
            var cancelButton = new Button()
            {
                Text = "Abbrechen",
                Command = new Command(() => Navigation.PopToRootAsync()),
                BackgroundColor = Color.White,
                TextColor = App.GetCurrent().AppStyle.ColorPrimary
            };
            var loginButton = new Button()
            {
                Text = "Anmelden",
                BackgroundColor = App.GetCurrent().AppStyle.ColorPrimary,
                TextColor = Color.White,
                AutomationId = "submit",
            };
            // Nothing happens when the cleaned username or the password is empty; otherwise each
            // press saves the credentials and makes a new login attempt.
            loginButton.Command = new Command(async () =>
            {
                // The fixed domain suffix is removed and whitespace trimmed before the check, so
                // input that is only the suffix or spaces counts as empty; for example " abc "
                // becomes "abc".
                if (string.IsNullOrEmpty(usernameEntry.Text.Replace("@school.example", "").Trim()) ||
                    string.IsNullOrEmpty(passwordEntry.Text)) return;
                // The credentials are saved before the login is tried, so they stay stored even
                // when the attempt below fails.
                DependencyService.Get<ICredentialsService>().SaveCredentials(usernameEntry.Text.Replace("@school.example", "").Trim(), passwordEntry.Text);
                // The spinner cannot be closed by tapping the background; it stays until the
                // success or failure path pops it.
                await Navigation.PushPopupAsync(new PopupPage
                {
                    CloseWhenBackgroundIsClicked = false,
                    Content = new ActivityIndicator()
                    {
                        IsRunning = true,
                        Color = App.GetCurrent().AppStyle.ColorPrimary,
                        WidthRequest = App.ScreenWidth / 4,
                        HorizontalOptions = LayoutOptions.Center
                    }
                });
                try
                {
                    // The login call is not awaited, so it must finish or throw before the general
                    // information is loaded; an exception from either step is handled by the catch
                    // below.
                    Network.LogIn();
                    // The loaded information is stored on the app object, where the later course
                    // views read the subject list from it.
                    App.GetCurrent().GeneralInformation = await GeneralInformation.Load("https://portal.school.example/portal/Index/1280089/");
                    await Navigation.PopPopupAsync();
                    tutorialPage.ContinueButton.IsVisible = true;
                    CourseSelectionTutorialView courseSelectionTutorialView = new CourseSelectionTutorialView(tutorialPage);
                    // This view is removed from the grid before the next step is added, so only
                    // the course selection view remains, and SetView then makes it the active
                    // step.
                    tutorialPage.ContentGrid.Children.Remove(this);
                    tutorialPage.ContentGrid.Children.Add(courseSelectionTutorialView);
                    tutorialPage.SetView(courseSelectionTutorialView);
                }
                catch (Exception e)
                {
                    // The spinner is popped first so the error popup is not stacked on top of it.
                    await Navigation.PopPopupAsync();
                    var page = new PopupPage
                    {
                        Content = new CardView(true)
                        {

                            Content = new Label { Text = e.Message },
                            BackgroundColor = Color.White,
                            VerticalOptions = LayoutOptions.Center,
                        }
                    };
                    await Navigation.PushPopupAsync(page);
                }
            });
            Content = new StackLayout
            {
                Children =
                {
                    new CardView (true)
                    {
                        BackgroundColor = Color.White,
                        Margin =  new Thickness (8, 2, 8, 4),
                        Content = new StackLayout
                        {
                            Children =
                            {
                                usernameEntry,
                                passwordEntry,
                                new StackLayout
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    HorizontalOptions = LayoutOptions.Center,
                                    Children =
                                    {
                                        cancelButton,
                                        loginButton,
                                    }
                                }
                            },
                            BackgroundColor = Color.White,
                            VerticalOptions = LayoutOptions.Center
                        }
                    }
                }
            };

        }
    }
}
