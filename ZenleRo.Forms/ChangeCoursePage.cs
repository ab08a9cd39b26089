/*
 * Builds a course picker for one subject, shown as a card. The top row holds the subject name.
 * Below it is a two-column table of tappable CourseView cells: a leading entry with a null course,
 * then one cell per course listed for that subject in App's GeneralInformation. Each cell receives
 * the subject, its course or null, and the card passed in, so CourseView can act on the card that
 * opened this page.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
    public class ChangeCoursePage : CardView
    {
        public ChangeCoursePage(string subject, CardView cardView) : base(true)
        {
            BackgroundColor = Color.White;
            // RowSpacing of 1 over the grey grid background leaves a thin grey line between the
            // header and the table, because both children are white.
            Grid grid = new Grid { RowSpacing = 1, ColumnSpacing = 0 };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.BackgroundColor = Color.FromHex("E3E3E3");
            grid.Children.Add(new ContentView { Content = new Label { Text = subject, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), FontAttributes = FontAttributes.Bold, TextColor = Color.Black, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = Color.White }, BackgroundColor = Color.White, Padding = new Thickness(20) }, 0, 0);
            // Course cells are collected first and placed afterwards, so the table's rows can be
            // added as the cells are laid out in pairs.
            List<CourseView> items = new List<CourseView>();
            foreach (Course course in App.GetCurrent().GeneralInformation.Subjects[subject].Courses)
            {
                Grid courseGrid = new Grid()
                    .Invoke(e => e.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }))
                    .Invoke(e => e.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }))
                    .Invoke(e => e.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto }))
                    .Invoke(e => e.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto }));
                courseGrid.HorizontalOptions = LayoutOptions.Center;
                courseGrid.Children.Add(new Image { Source = ImageSource.FromFile("ic_numeric.png") }, 0, 0);
                courseGrid.Children.Add(new ContentView
                {
                    Content = new Label { Text = course.Name }
                }, 1, 0);
                courseGrid.Children.Add(new Image { Source = ImageSource.FromFile("ic_account_location.png") }, 0, 1);
                courseGrid.Children.Add(new ContentView
                {
                    Content = new Label { Text = course.Teacher }
                }, 1, 1);
                // Each cell shows the course name and the teacher, each beside an icon, in a
                // centred grid.
                items.Add(new CourseView(subject, course, cardView) { Content = courseGrid });
            }
            Grid courseTable = new Grid();
            courseTable.BackgroundColor = Color.White;
            courseTable.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            courseTable.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            courseTable.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The null-course entry spans columns 0 to 2 of row 0, so real courses start at row 1.
            courseTable.Children.Add(new CourseView(subject, null, cardView) { Content = new Label { Text = "Kein Kurs", HorizontalTextAlignment = TextAlignment.Center } }, 0, 2, 0, 1);
            for (int i = 0; i < items.Count; i++)
            {
                // Two courses share a row, so only even indexes add one. With three courses, i=0
                // adds row 1 at (0,1), i=1 goes to (1,1), and i=2 adds row 2 at (0,2).
                if (i % 2 == 0)
                    courseTable.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                courseTable.Children.Add(items[i], i % 2, i / 2 + 1);
            }
            grid.Children.Add(courseTable, 0, 1);
            Content = grid;
        }
    }
}
