/*
 * Shows one selectable course option for a subject as a card, with a null course standing for "no
 * course". The choice is stored in the app-wide Courses dictionary, keyed by subject. The
 * constructor highlights the card when it matches the stored choice. A tap clears the highlight on
 * sibling cards in the parent Grid, stores or removes the choice, rebuilds the summary in the
 * supplied cardView, closes all popups and saves the courses. For a real course, a long press
 * opens a popup with the course name and a timetable of just that course.
 */
using ZenleRo.Forms;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZenleRo.Forms
{
    public class CourseView : CardView
    {
        /// <summary>
        /// Public field holding the constructor's course; the gesture handlers use the captured
        /// parameter instead.
        /// </summary>
        public Course Course;
        public string Subject;
        public CourseView(string subject, Course course, CardView cardView) : base(true)
        {
            BackgroundColor = Color.White;
            // Highlight when the stored course has the same Name as this one, or when nothing is
            // stored and this card is the "no course" option. For example, if Courses["Math"]
            // holds a course named "M2", the "M2" card starts light gray. The empty option instead
            // uses the grey style colour.
            if (App.GetCurrent().Courses.ContainsKey(subject) && App.GetCurrent().Courses[subject].Name == course?.Name
                || !App.GetCurrent().Courses.ContainsKey(subject) && course == null)
            {
                BackgroundColor = course != null ? Color.LightGray : Styles.Grey.ColorBackground;
            }
            this.Course = course;
            Subject = subject;

            // The tap handler casts Parent to Grid, so the card must sit directly in a Grid. Every
            // sibling CourseView is reset to white first, so only the tapped card stays
            // highlighted.
            GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    ((Grid)Parent).Children.Where(child => child is CourseView).ForEach(courseView => (courseView as CourseView).BackgroundColor = Color.White);
                    if (course != null)
                    {
                        BackgroundColor = Color.LightGray;
                        // The indexer adds or replaces the subject's entry, so any earlier choice
                        // for the subject is overwritten.
                        App.GetCurrent().Courses[subject] = course;
                    }
                    else
                    {
                        // Removing the entry, rather than storing null, matches the constructor's
                        // "no key and null course" case, so the empty option is highlighted next
                        // time.
                        if (App.GetCurrent().Courses.ContainsKey(subject)) App.GetCurrent().Courses.Remove(subject);
                        BackgroundColor = Styles.Grey.ColorBackground;
                    }
                    
                    // Icons get Auto columns, and the two Star columns split the remaining width
                    // evenly between the name label and the teacher label. Content goes only into
                    // row 1.
                    var summaryGrid = new Grid()
                    {
                        ColumnDefinitions =
                        {
                            new ColumnDefinition() { Width = GridLength.Auto },
                            new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition() { Width = GridLength.Auto },
                            new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }
                        },
                        RowDefinitions =
                        {
                            new RowDefinition() { Height = GridLength.Auto },
                            new RowDefinition() { Height = GridLength.Auto },
                        }
                    };

                    if (course != null)
                    {
                        summaryGrid.Children.Add(new Image()
                        {
                            Source = ImageSource.FromFile("ic_numeric.png")
                        }, 0, 1);
                        summaryGrid.Children.Add(new Label()
                        {
                            Text = App.GetCurrent().Courses.ContainsKey(subject) ? App.GetCurrent().Courses[subject]?.Name : null,
                            Style = Device.Styles.BodyStyle
                        }, 1, 1);
                        summaryGrid.Children.Add(new Image()
                        {
                            Source = ImageSource.FromFile("ic_account_location.png")
                        }, 2, 1);
                        // Shows the Teacher of the stored course in the last column, next to the
                        // location icon.
                        summaryGrid.Children.Add(new Label()
                        {
                            Text = App.GetCurrent().Courses.ContainsKey(subject) ? App.GetCurrent().Courses[subject]?.Teacher : null,
                            Style = Device.Styles.BodyStyle
                        }, 3, 1);
                    }
                    
                    // cardView may be null. The selection is then stored and saved, but no summary
                    // card is updated.
                    if (cardView != null)
                    {
                        cardView.Content = new StackLayout { Children = {
                            new Label { Text = subject, Style = Device.Styles.SubtitleStyle },
                            summaryGrid
                        }
                        };
                        // White marks a subject with a stored course; the light primary grey marks
                        // one still without a choice.
                        cardView.BackgroundColor = App.GetCurrent().Courses.ContainsKey(subject) && App.GetCurrent().Courses[subject] != null ? Color.White : Styles.Grey.ColorPrimaryLight;
                    }

                    // Closes every open popup, then writes the Courses dictionary through
                    // SaveCourses.
                    Navigation.PopAllPopupAsync();
                    App.GetCurrent().SaveCourses();
                })
            });
            // The long-press details only exist for a real course; the "no course" option has
            // nothing to show.
            if (course != null)
                GestureRecognizers.Add(new LongPressGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        // Through the 1-unit RowSpacing, the grey grid background shows as a thin
                        // divider line between the header and the timetable.
                        var detailsGrid = new Grid()
                        {
                            RowDefinitions =
                            {
                                new RowDefinition() { Height = GridLength.Auto },
                                new RowDefinition() { Height = GridLength.Auto }
                            },
                            ColumnDefinitions =
                            {
                                new ColumnDefinition()
                            },
                            RowSpacing = 1,
                            ColumnSpacing = 0,
                            BackgroundColor = Color.FromHex("E3E3E3")
                        };
                        // The header's bottom padding of 1 leaves a matching 1-unit line under the
                        // name row.
                        var headerGrid = new Grid()
                        {
                            RowDefinitions =
                            {
                                new RowDefinition()
                            },
                            ColumnDefinitions =
                            {
                                new ColumnDefinition(),
                                new ColumnDefinition() { Width = GridLength.Auto }
                            },
                            Padding = new Thickness(0, 0, 0, 1),
                            RowSpacing = 1,
                            ColumnSpacing = 0,
                            BackgroundColor = Color.White
                        };
                        // The course name expands to the left. The caption label sits on the right
                        // in the Auto-width column.
                        headerGrid.Children.Add(new Label()
                        {
                            Text = course.Name,
                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                            FontAttributes = FontAttributes.Bold,
                            TextColor = Color.Black,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            BackgroundColor = Color.White
                        }, 0, 0);
                        headerGrid.Children.Add(new Label()
                        {
                            Text = "Hier findet der Kurs statt:",
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            FontAttributes = FontAttributes.Bold,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            BackgroundColor = Color.White
                        }, 1, 0);
                        detailsGrid.Children.Add(new ContentView()
                        {
                            Content = headerGrid,
                            BackgroundColor = Color.White,
                            Padding = 20
                        }, 0, 0);
                        // TimeTableView receives a one-item list, so the timetable shows only this
                        // course's slots.
                        detailsGrid.Children.Add(new TimeTableView(new List<Course>() { course }, false, false), 0, 1);
                        // The details card is wrapped in a CenterView, and the resulting popup
                        // page is pushed onto the popup stack.
                        Navigation.PushPopupAsync(new CenterView(new CardView(true)
                        {
                            BackgroundColor = Color.White,
                            Content = detailsGrid
                        }, 16, 32).GetPopupPage());
                    })
                });

            // Keeps the card vertically centred in its Grid cell.
            VerticalOptions = LayoutOptions.Center;
        }
    }
}
