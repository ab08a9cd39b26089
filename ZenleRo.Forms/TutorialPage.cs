/*
 * Runs a step-by-step tutorial: info card on top, the current step's view in the middle, continue
 * button at the bottom. The button runs the current step's ButtonAction, which swaps views and
 * calls SetView to slide the info cards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
	public class TutorialPage : ContentPage
	{
		public Grid InfoLabelGrid;
		public Grid ContentGrid;
		public TutorialView CurrentView;
		public Button ContinueButton;

		public TutorialPage()
		{
			InfoLabelGrid = new Grid();
			ContentGrid = new Grid();
			ContinueButton = new Button()
			{
				HorizontalOptions = LayoutOptions.Fill,
				Text = "Weiter",
				Margin = 0,
				BackgroundColor = Color.White,
				TextColor = App.GetCurrent().AppStyle.ColorPrimary
			};
			// CurrentView must be set before any click; the constructor sets it through SetView.
			ContinueButton.Clicked += (sender, args) => { CurrentView.ButtonAction.Invoke(); };
			BindingContext = App.GetCurrent().AppStyle;
			this.SetBinding(ContentPage.BackgroundColorProperty, "ColorBackground");

			ScrollView scrollView = new ScrollView();

			Grid mainContent = new Grid();
			mainContent.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
			mainContent.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
			mainContent.RowDefinitions.Add(new RowDefinition() { Height = 50 });

			mainContent.Children.Add(InfoLabelGrid, 0, 0);
			mainContent.Children.Add(ContentGrid, 0, 1);
			mainContent.Children.Add(ContinueButton, 0, 2);

			scrollView.Content = mainContent;

			Content = scrollView;

			WelcomeView welcomeView = new WelcomeView(this);

			// SetView is not awaited here; with no earlier card it returns before any animation,
			// so the next lines can read the first card at once.
			SetView(welcomeView);
			((Label)((CardView)((StackLayout)InfoLabelGrid.Children.First()).Children.First()).Content).Style = Device.Styles.TitleStyle;
			((Label)((CardView)((StackLayout)InfoLabelGrid.Children.First()).Children.First()).Content).HorizontalTextAlignment = TextAlignment.Center;
			ContentGrid.Children.Add(welcomeView);
		}

		public async Task SetView(TutorialView tutorialView)
		{
			CurrentView = tutorialView;
			Title = CurrentView.Title;

			CardView cardView = new CardView()
			{
				BackgroundColor = Color.White,
				Margin = 4,
				Content = HelpMethods.Create(new Label(), CurrentView.Text)
			};

			InfoLabelGrid.Children.Add(new StackLayout() { Children = { cardView } });

			// The first card has nothing to slide out, so it appears without animation.
			if (InfoLabelGrid.Children.Count < 2) return;

			// The new card starts at the grid's right edge; its slide-in is not awaited, so it
			// runs alongside the slide-out.
			cardView.TranslationX = InfoLabelGrid.Width;
			cardView.TranslateTo(0, 0, 500, Easing.CubicInOut);

			await InfoLabelGrid.Children.First().TranslateTo(-InfoLabelGrid.Children.First().Width, 0, 500, Easing.CubicInOut);
			// Index 0 is the old card, removed once its 500 ms slide-out ends, leaving one card.
			InfoLabelGrid.Children.RemoveAt(0);
		}
	}
}
