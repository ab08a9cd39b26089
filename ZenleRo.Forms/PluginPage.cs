/*
 * Shows one plugin inside a pull-to-refresh layout coloured from AppStyle. The plugin named
 * "Stundenplan" gets a timetable built from the app's courses, and refreshing redraws it from the
 * current courses and stops the spinner at once. Any other plugin shows its PageContent, and
 * refreshing asks Network to load its Url. The spinner then keeps running until something ends it,
 * such as Plugin.Load with new content.
 */
using System.Linq;
using Refractored.XamForms.PullToRefresh;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
	public class PluginPage : ContentPage
	{
		public PullToRefreshLayout PullToRefreshLayout;
		public Plugin Plugin;

		public PluginPage(Plugin plugin)
		{
			Padding = 4;
			AnchorY = 0;
			BindingContext = App.GetCurrent().AppStyle;
			SetBinding(BackgroundColorProperty, new Binding("ColorBackground"));

			Title = plugin.Name;
			Plugin = plugin;

			// Starts in the refreshing state when the plugin's Url is already in
			// Network.LoadingURLs.
			PullToRefreshLayout = new PullToRefreshLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BindingContext = App.GetCurrent().AppStyle,
				IsRefreshing = Network.LoadingURLs.Contains(plugin.Url)
			};
			PullToRefreshLayout.SetBinding(PullToRefreshLayout.RefreshColorProperty, new Binding("ColorPrimary"));

			if (plugin.Name == "Stundenplan")
			{
				PullToRefreshLayout.IsRefreshing = false;

				var timeTableView = new TimeTableView(App.GetCurrent().Courses.Values.ToList(), true, true);
				PullToRefreshLayout.Content = new StackLayout
				{
					Children =
					{
						new CardView (true)
						{
							Content = timeTableView,
							BackgroundColor = Color.White,
							Padding = 4,
							VerticalOptions = LayoutOptions.FillAndExpand
						}
					},
					VerticalOptions = LayoutOptions.FillAndExpand
				};

				PullToRefreshLayout.RefreshCommand = new Command(() =>
				{
					timeTableView.Update(App.GetCurrent().Courses.Values.ToList());

					PullToRefreshLayout.IsRefreshing = false;
				});
			}
			else
			{
				PullToRefreshLayout.Content = plugin.PageContent; 

				PullToRefreshLayout.RefreshCommand = new Command(() =>
				{
					Network.LoadURL(plugin.Url);
				});
			}

			Content = PullToRefreshLayout;

			// Makes this page the plugin's Page, replacing any earlier one, so Plugin.Load stops
			// this page's spinner.
			plugin.Page = this;
		}
	}
}
