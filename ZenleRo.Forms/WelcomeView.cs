/*
 * First tutorial step: shows the icon and two name labels with animations, and sets the continue
 * action that picks the next step.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZenleRo.Forms
{
	public class WelcomeView : TutorialView
	{
		public WelcomeView(TutorialPage tutorialPage) : base(tutorialPage)
		{
			Title = "Herzlich Willkommen";
			Text = "Herzlich Willkommen!\nWir empfehlen dir, die standartmäßige Schriftgröße deines Gerätes auf 'klein' zu stellen, damit du alles übersichtlich lesen kannst";

			// Square icon a third of the screen width wide; it starts invisible so FadeTo can
			// reveal it.
			Image image = new Image() { Source = "icon.png", WidthRequest = App.ScreenWidth / 3, HeightRequest = App.ScreenWidth / 3, Aspect = Aspect.AspectFit, Opacity = 0 };

			Label label1 = HelpMethods.Create(new Label(), "Max Beispiel", Device.Styles.SubtitleStyle);

			Label label2 = HelpMethods.Create(new Label(), "Tom Muster", Device.Styles.SubtitleStyle);

			ButtonAction = new Action(() =>
			{
				TutorialView tutorialView;
				// A non-empty Grade leads to course selection; otherwise the next step is login.
				if (!string.IsNullOrEmpty(App.GetCurrent().GeneralInformation.Grade))
					tutorialView = new CourseSelectionTutorialView(tutorialPage);
				else
					tutorialView = new LoginTutorialView(tutorialPage);

				// Swaps the step view in ContentGrid, then SetView brings in the new info card
				// without being awaited.
				tutorialPage.ContentGrid.Children.Remove(this);
				tutorialPage.ContentGrid.Children.Add(tutorialView);
				tutorialPage.SetView(tutorialView);
			});
			Content = new StackLayout
			{
				VerticalOptions = LayoutOptions.Center,
				Children =
				{
					image,

					new StackLayout {
						Orientation = StackOrientation.Horizontal,
						HorizontalOptions = LayoutOptions.Center,
						Children =  { label1, label2}
					}
				}
			};
			// Animations start in the constructor and are not awaited; the labels turn in opposite
			// directions over 1000 ms.
			image.RotateTo(360, 500, Easing.CubicOut);
			image.FadeTo(1, 500, Easing.Linear);
			label1.RelRotateTo(360, 1000, Easing.CubicOut);
			label2.RelRotateTo(-360, 1000, Easing.CubicOut);
		}
	}
}
