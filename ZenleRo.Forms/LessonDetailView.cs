/*
 * Builds a popup card with the details of one lesson slot. When a course is given, a bordered grid
 * shows a header with the name of the subject that contains a course of the same name. Below it
 * come three icon rows for the course name, the teacher and the lesson room. Without a course, the
 * grid has only a header row of text and the card is grey. The card is exposed through CardView
 * and centred as the page content.
 */
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
	public class LessonDetailView : PopupPage
	{
		public CardView CardView;

		public LessonDetailView(Lesson lesson, Course course)
		{
			var stackLayout = new StackLayout
			{
				Padding = 6
			};

			// The grey background shows through the 1-unit row spacing, column spacing and
			// padding, drawing the lines between the white cells.
			var grid = new Grid
			{
				BackgroundColor = Color.FromHex("E3E3E3"),
				RowSpacing = 1,
				ColumnSpacing = 1,
				Padding = new Thickness(1, 1, 1, 1),
				Margin = 2,
				ColumnDefinitions =
				{ 
					new ColumnDefinition
					{
						Width = GridLength.Auto
					},
					new ColumnDefinition()
				},
				RowDefinitions =
				{
					new RowDefinition
					{
						Height = GridLength.Auto
					}
				}
			};

			// The header row always exists; three more auto-height rows for name, teacher and room
			// are added only when a course is given, so a free slot yields a one-row grid.
			if (course != null)
			{
				for (int i = 0; i < 3; i++)
					grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			}

			// Spans both columns of row 0. First throws when no subject has a course whose Name
			// equals course.Name.
			grid.Children.Add(new Label
			{
				Text = course != null ? App.GetCurrent().GeneralInformation.Subjects.Values.First(subject => subject.Courses.Any(c => c.Name == course.Name)).Name : "Diese Freunde haben mit dir frei:",
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalTextAlignment = TextAlignment.Center,
				BackgroundColor = Color.White
			}, 0, 2, 0, 1);


			if (course != null)
			{
				grid.Children.Add(new ContentView
				{
					Padding = 4,
					BackgroundColor = Color.White,
					Content = new Image
					{
						Source = "ic_numeric"
					}
				}, 0, 1);
	
				grid.Children.Add(new Label
				{
					BackgroundColor = Color.White,
					VerticalTextAlignment = TextAlignment.Center,
					Text = " " + course.Name
				}, 1, 1);

				grid.Children.Add(new ContentView
				{
					Padding = 4,
					BackgroundColor = Color.White,
					Content = new Image
					{
						BackgroundColor = Color.White,
						Source = "ic_account_location"
					}
				}, 0, 2);

				grid.Children.Add(new Label
				{
					BackgroundColor = Color.White,
					VerticalTextAlignment = TextAlignment.Center,
					Text = " " + course.Teacher
				}, 1, 2);

				grid.Children.Add(new ContentView
				{
					Padding = 4,
					BackgroundColor = Color.White,
					Content = new Image
					{
						BackgroundColor = Color.White,
						Source = "ic_map_marker"
					}
				}, 0, 3);

				grid.Children.Add(new Label
				{
					BackgroundColor = Color.White,
					VerticalTextAlignment = TextAlignment.Center,
					Text = " " + lesson.Room
				}, 1, 3);
			}

			stackLayout.Children.Add(grid);

			// AppStyle is the binding context, so the ColorPrimaryDark binding below follows the
			// app style; the free-slot branch sets a fixed grey instead.
			CardView = new CardView(true)
			{
				Content = stackLayout,
				BindingContext = App.GetCurrent().AppStyle,
			};

			if (course == null)
			{
				CardView.BackgroundColor = Styles.Grey.ColorBackground;
			}
			else
			{
				CardView.SetBinding(CardView.BackgroundColorProperty, new Binding("ColorPrimaryDark"));
			}

			Content = new CenterView(CardView, 8, 0);
		}
	}
}
