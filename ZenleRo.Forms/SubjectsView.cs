/*
 * Builds the course overview step of the tutorial as a two-column grid of cards, one for each
 * subject in the app's loaded general information. When the app's course map has an entry for a
 * subject, its card also shows that course's name and teacher. Update rebuilds the whole grid from
 * this app state; it is called by the constructor and again after a successful refresh. Show adds
 * a toolbar action that reloads the general information behind a spinner popup, relabels the
 * continue button and returns the same view so the call can be chained. Tapping a card opens a
 * popup holding a ChangeCoursePage for that subject, which is given the card itself.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

namespace ZenleRo.Forms
{
    public class SubjectsView : TutorialView
    {
        /// <summary>
        /// Set by Update to the card whose subject is exactly "Deutsch"; it stays null until Update
        /// finds such a subject.
        /// </summary>
        public CardView GermanCardView;
        /// <summary>
        /// Holds the subject cards in two equal star-width columns; Update adds one row for every
        /// two cards.
        /// </summary>
        public Grid ContentGrid;

        public SubjectsView(TutorialPage tutorialPage) : base(tutorialPage)
        {
            ContentGrid = new Grid()
            {
                ColumnDefinitions = {
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star
                    }
                 }
            };

            Title = "Kursauswahl";
            Text = @"Nun kannst du deine weiteren Kurse auswählen.
Tippe einfach auf das jeweilige Fach, um zu der bereits kennengelernten Kursauswahl zu gelangen.
Sollte sich dein Stundenplan später noch einmal ändern, kannst du in den Einstelungen deine Kurse ändern.
Falls es Fehler geben sollte, kannst du zunächst versuchen, die Kursinformationen auf deinem Gerät zu aktualisieren (oben rechts).
Sollte sich dein Problem dadurch nicht beheben, schreib uns doch bitte eine Nachricht (Entwickler-Funktion)";
            // The step's button action pops the current page off the navigation stack.
            ButtonAction = () => Navigation.PopAsync();

            Content = ContentGrid;

            // Update runs here, so the app's general information must already be loaded before
            // this view is built, because Update reads its subject list.
            Update();
        }

        /// <summary>
        /// Adds a refresh toolbar item to the tutorial page and sets the continue button text; each
        /// call adds another toolbar item.
        /// </summary>
        public SubjectsView Show()
        {
            TutorialPage.ToolbarItems.Add(new ToolbarItem(
                "update",
                "ic_refresh.png",
                new Action(async () =>
                {
                    // The spinner blocks background taps while the course information reloads. It
                    // is only removed after loading finishes, or replaced by an error popup.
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
                        // A successful reload replaces the app's general information and then
                        // rebuilds the cards; a failure leaves both the information and the cards
                        // as they were.
                        App.GetCurrent().GeneralInformation = await GeneralInformation.Load("https://portal.school.example/portal/Index/1280089/");
                        await Navigation.PopPopupAsync();
                        Update();
                    }
                    catch (Exception e)
                    {
                        await Navigation.PopPopupAsync();
                        await Navigation.PushPopupAsync(new PopupPage
                        {
                            Content = new CardView(true)
                            {
                                Content = new Label { Text = e.Message },
                                BackgroundColor = Color.White,
                                VerticalOptions = LayoutOptions.Center
                            }
                        });
                    }
                })
            ));
            // The continue button is relabelled to finish the tutorial, matching the button action
            // set in the constructor.
            TutorialPage.ContinueButton.Text = "Tutorial abschließen";
            return this;
        }

        public void Update()
        {
            // Cards and rows are cleared first so that a refresh does not place a second set of
            // cards.
            ContentGrid.Children.Clear();
            ContentGrid.RowDefinitions.Clear();
            // The course map is keyed by subject name; subjects without an entry still get a card,
            // but only with a title.
            var courses = App.GetCurrent().Courses;
            // Counts the cards placed so far and gives each card its grid position.
            int index = 0;
            foreach (var subject in App.GetCurrent().GeneralInformation.Subjects.Keys)
            {
                // Each card's inner grid has auto-width icon columns next to star-width text
                // columns, one pair for the course name and one for the teacher; only its second
                // row is filled.
                var subjectGrid = new Grid
                {
                    ColumnDefinitions = {
                        new ColumnDefinition
                        {
                            Width = GridLength.Auto
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Star)
                        },
                        new ColumnDefinition
                        {
                            Width = GridLength.Auto
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Star)
                        },
                    },
                    RowDefinitions = {
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        },
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        }
                   }
                };
                // An entry that maps to null still gets the icons, but its course and teacher
                // labels have no text.
                if (courses.ContainsKey(subject))
                {
                    subjectGrid.Children.Add(
                        new Image()
                        {
                            Source = ImageSource.FromFile("ic_numeric.png")
                        },
                        0,
                        1
                    );
                    subjectGrid.Children.Add(
                        new Label
                        {
                            Text = courses.ContainsKey(subject) ? courses[subject]?.Name : null,
                            Style = Device.Styles.BodyStyle
                        },
                        1,
                        1
                    );
                    subjectGrid.Children.Add(
                        new Image()
                        {
                            Source = ImageSource.FromFile("ic_account_location.png")
                        },
                        2,
                        1
                    );
                    subjectGrid.Children.Add(
                        new Label
                        {
                            Text = courses.ContainsKey(subject) ? courses[subject]?.Teacher : null,
                            Style = Device.Styles.BodyStyle
                        },
                        3,
                        1
                    );

                }
                // The card is white only when the subject has a non-null course entry, and grey
                // otherwise, so missing choices stand out.
                var cardView = new CardView(true)
                {
                    Margin = 4,
                    BackgroundColor = courses.ContainsKey(subject) && courses[subject] != null
                        ? Color.White
                        : Styles.Grey.ColorPrimaryLight,
                    Content = new StackLayout
                    {
                        Children =
                        {
                            new Label {
                                Text = subject,
                                Style = Device.Styles.SubtitleStyle,
                                HorizontalOptions = LayoutOptions.Center
                            },
                            subjectGrid
                        }
                    }
                };
                // The tap handler captures this subject and card, so each card opens the
                // course-change popup for its own subject.
                cardView.GestureRecognizers.Add(
                    new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            await Navigation.PushPopupAsync(new CenterView(new ChangeCoursePage(subject, cardView), 16, 0).GetPopupPage());
                        })
                    }
                );
                if (subject == "Deutsch")
                    GermanCardView = cardView;
                // A new row is added at each even index, before its first card is placed; five
                // subjects give three rows, with the last holding one card.
                if (index % 2 == 0)
                    ContentGrid.RowDefinitions.Add(
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        }
                    );
                // The column alternates with the index and the row is the index halved; for
                // example, index 3 goes to column 1 of row 1.
                ContentGrid.Children.Add(cardView, index % 2, index / 2);
                index++;
            }
        }
    }
}
