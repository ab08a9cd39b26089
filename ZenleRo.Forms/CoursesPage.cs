/*
 * Shows one card per subject in App's GeneralInformation, two per row, each with the chosen
 * course's name and teacher taken from App's Courses map. Tapping a card opens a ChangeCoursePage
 * popup for that subject. The refresh toolbar item loads GeneralInformation again behind a spinner
 * popup and then rebuilds the cards through Update; Reload holds the same steps as a method. The
 * constructor calls Update, so GeneralInformation must already be set when the page is built.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
    public class CoursesPage : ContentPage
    {
        /// <summary>
        /// The outer two-column grid, kept as a field so Update can clear and refill it in place
        /// inside the ScrollView.
        /// </summary>
        private readonly Grid grid;

        public CoursesPage()
        {
            grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Title = "Kursauswahl";
            // Background taps don't close the spinner popup, so input stays blocked while loading.
            // The popup is removed once Load returns; if Load throws, an error popup replaces it.
            ToolbarItems.Add(new ToolbarItem("update", "ic_refresh.png", async () =>
            {
                await Navigation.PushPopupAsync(new PopupPage { CloseWhenBackgroundIsClicked = false, Content = new ActivityIndicator { IsRunning = true, WidthRequest = App.ScreenWidth / 4, Color = App.GetCurrent().AppStyle.ColorPrimary, HorizontalOptions = LayoutOptions.Center } });
                try
                {
                    // App's GeneralInformation is replaced only when Load succeeds; on failure the
                    // previous value stays and Update is not run.
                    App.GetCurrent().GeneralInformation = await GeneralInformation.Load("https://portal.school.example/portal/Index/1280089/");
                    await Navigation.PopPopupAsync();
                    Update();
                }
                catch (Exception e)
                {
                    // The spinner is popped first, so the error card is the only popup left.
                    // CloseWhenBackgroundIsClicked is not set to false here, unlike on the
                    // spinner.
                    await Navigation.PopPopupAsync();
                    await Navigation.PushPopupAsync(new PopupPage { Content = new CardView(true) { Content = new Label { Text = e.Message }, BackgroundColor = Color.White, VerticalOptions = LayoutOptions.Center } });
                }
            }));
            BindingContext = App.GetCurrent().AppStyle;
            // The page background is bound to ColorBackground of the AppStyle object set as
            // BindingContext just above, rather than copied from it once.
            SetBinding(BackgroundColorProperty, new Binding("ColorBackground"));
            Content = new ScrollView { Content = grid };
            Update();
        }

        public void Update()
        {
            // A subject that is a key with a null value gets icons with empty labels and a grey
            // card. A subject missing from the map gets no icons and a grey card.
            var courses = App.GetCurrent().Courses;
            // Both children and rows are cleared, so repeated calls don't stack old cards or leave
            // surplus rows.
            this.grid.Children.Clear();
            this.grid.RowDefinitions.Clear();
            int i = 0;
            foreach (var subject in App.GetCurrent().GeneralInformation.Subjects.Keys)
            {
                // Four columns hold icon, name, icon and teacher. Row 0 stays empty, and
                // everything goes in row 1, only when the subject is a key in courses.
                Grid grid = new Grid()
                    .Invoke(e => e.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto }))
                    .Invoke(e => e.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }))
                    .Invoke(e => e.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto }))
                    .Invoke(e => e.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }))
                    .Invoke(e => e.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }))
                    .Invoke(e => e.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }))
                    .Invoke(e => { if (courses.ContainsKey(subject)) { e.Children.Add(new Image { Source = ImageSource.FromFile("ic_numeric.png") }, 0, 1); e.Children.Add(new Label { Text = courses.ContainsKey(subject) ? courses[subject]?.Name : null, Style = Device.Styles.BodyStyle }, 1, 1); e.Children.Add(new Image { Source = ImageSource.FromFile("ic_account_location.png") }, 2, 1); e.Children.Add(new Label { Text = courses.ContainsKey(subject) ? courses[subject]?.Teacher : null, Style = Device.Styles.BodyStyle }, 3, 1); } });
                // Declared as null first so the tap command's lambda can capture the variable and
                // hand the finished card to ChangeCoursePage.
                CardView cardView = null;
                cardView = new CardView(true)
                {
                    Content = new StackLayout
                    {
                        Children =
                        {
                            new Label { Text = subject, Style = Device.Styles.SubtitleStyle, HorizontalOptions = LayoutOptions.Center },
                            grid
                        }
                    },
                    Margin = new Thickness(5),
                    BackgroundColor = courses.ContainsKey(subject) && courses[subject] != null ? Color.White : Styles.Grey.ColorPrimaryLight
                }.Invoke(e => e.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () =>
                {
                    await Navigation.PushPopupAsync(new CenterView(new ChangeCoursePage(subject, cardView), 16, 0).GetPopupPage());
                })}));
                // Same pairing as the course table: even indexes start a row. The fifth subject,
                // i=4, adds row 2 and lands at (0,2).
                if (i % 2 == 0)
                    this.grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                this.grid.Children.Add(cardView, i % 2, i / 2);
                i++;
            }
        }

        /// <summary>
        /// async void: an exception from Load is shown in a popup, not returned to any caller.
        /// </summary>
        private async void Reload()
        {
            await Navigation.PushPopupAsync(new PopupPage { CloseWhenBackgroundIsClicked = false, Content = new ActivityIndicator { IsRunning = true, WidthRequest = App.ScreenWidth / 4, Color = App.GetCurrent().AppStyle.ColorPrimary, HorizontalOptions = LayoutOptions.Center } });
            try
            {
                App.GetCurrent().GeneralInformation = await GeneralInformation.Load("https://portal.school.example/portal/Index/1280089/");
                await Navigation.PopPopupAsync();
                Update();
            }
            catch (Exception e)
            {
                await Navigation.PopPopupAsync();
                await Navigation.PushPopupAsync(new PopupPage { Content = new CardView(true) { Content = new Label { Text = e.Message }, BackgroundColor = Color.White, VerticalOptions = LayoutOptions.Center } });
            }
        }
    }
}
