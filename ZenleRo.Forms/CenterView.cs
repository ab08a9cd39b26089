/*
 * Grid that centres one view in the middle cell of a 3x3 layout, and can wrap itself in a popup
 * page that closes when tapped.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
	public class CenterView : Grid
	{
		public CenterView(View view, int marginSides = 0, int marginTopBottom = 0)
		{
			// A positive margin fixes the outer rows at that size and lets the middle row stretch.
			// With zero or a negative value, the outer rows share the leftover space and the
			// middle row fits the view, which centres it.
			RowDefinitions.Add(new RowDefinition() { Height = marginTopBottom > 0 ? new GridLength(marginTopBottom) : GridLength.Star });
			RowDefinitions.Add(new RowDefinition() { Height = marginTopBottom > 0 ? GridLength.Star : GridLength.Auto });
			RowDefinitions.Add(new RowDefinition() { Height = marginTopBottom > 0 ? new GridLength(marginTopBottom) : GridLength.Star });

			ColumnDefinitions.Add(new ColumnDefinition() { Width = marginSides > 0 ? new GridLength(marginSides) : GridLength.Star });
			ColumnDefinitions.Add(new ColumnDefinition() { Width = marginSides > 0 ? GridLength.Star : GridLength.Auto });
			ColumnDefinitions.Add(new ColumnDefinition() { Width = marginSides > 0 ? new GridLength(marginSides) : GridLength.Star });

			Children.Add(view, 1, 1);

			VerticalOptions = LayoutOptions.Center;
		}
		public PopupPage GetPopupPage()
		{
			// Both a tap on the grid itself and a tap on the popup background pop the popup.
			GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(() =>
				{
					Navigation.PopPopupAsync();
				})
			});
			PopupPage popupPage = new PopupPage()
			{
				Content = this
			};
			popupPage.BackgroundClicked += (sender, args) =>
			{
				Navigation.PopPopupAsync();
			};
			return popupPage;
		}
	}
}
