/*
 * Builds the tabbed home page, with one tab per favorite plugin and a tutorial tab when there are
 * none. The static Current field lets other code switch or replace tabs.
 */
using System;
using Xamarin.Forms;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Microsoft.AppCenter.Push;

namespace ZenleRo.Forms
{
	public class FavoritePage : TabbedPage
	{
		public static FavoritePage Current;

		public FavoritePage()
		{
			// Set first so that the App push handler and GeneralInformation.Load can reach this
			// page through FavoritePage.Current.
			Current = this;
			BindingContext = App.GetCurrent().AppStyle;
			// Barcolor
			SetBinding(BarBackgroundColorProperty, new Binding("ColorPrimary"));
			// Tint Color
			SetBinding(BarTextColorProperty, new Binding("ColorBackground"));
			SetBinding(BackgroundColorProperty, new Binding("ColorBackground"));

			// Favorites are read only here, so tabs are not rebuilt when Favorite flags change
			// later.
			foreach (Plugin plugin in App.GetCurrent().Plugins.Values.Where((plug) => plug.Favorite))
			{
				Children.Add(new PluginPage(plugin));
			}
			if(Children.Count == 0)
			{
				Children.Add(new TutorialPage());
			}
		}

		public class TutorialPage : ContentPage
		{
			public TutorialPage()
			{
				var layout = new StackLayout { Spacing = 4, Margin = 16 };
				// The text is split into lines, and each line becomes one WrapLayout row.
				string[] lines = ("Diese Applikation besteht aus mehreren Funktionen, welche du über das Menü in der ausklappbaren Leiste ic_menu.png oben links erreichen kannst.\n" +
					"Um diese Funktionen nutzen zu können musst du dich vorher in den Einstellungen ic_settings_black.png anmelden, wo du auch deine Kurse auswählen solltest.\n" +
					"Die für dich von der Schule bereitgestellten Funktionen kannst Du dann durch einfaches Tippen direkt öffnen.\n" +
					"Darüber hinaus kannst du Funktionen favorisieren ic_star.png, indem Du lange auf den Namen oder einmalig auf den jeweiligen Stern ic_star_outline.png drückst:\n" +
					"Deine Lieblingsfunktionen werden dir anschließend immer komfortabel in diesem Fenster präsentiert.")
					.Split(new[] { '\n' });
				foreach ( string line in lines )
				{
					WrapLayout infoLayout = new WrapLayout() { Orientation = StackOrientation.Horizontal, Spacing = 4, Margin = new Thickness(0, 4, 0, 4) };
					foreach (string word in line.Split(new[] { ' ' }))
					{
						// Words starting with "ic_" are image file names shown inline as 16-unit
						// icons, so "Leiste ic_menu.png oben" gives a label, an image, then a
						// label.
						if(word.StartsWith("ic_"))
						{
							infoLayout.Children.Add(new Image() { Source = word, HeightRequest = 16, VerticalOptions = LayoutOptions.End });
						}
						else
						{
							infoLayout.Children.Add(new Label() { Style = Device.Styles.SubtitleStyle, TextColor = Color.Gray, Text=word, FontSize = 16});
						}
						
					}
					layout.Children.Add(infoLayout);
				}
				Content = new ScrollView { Content = layout };
			}
		}
	}
}
