/*
 * Sets up the drawer page: the favorites tabs are the detail with Friends and Settings toolbar
 * buttons, and a NavigationDrawerPage wired to the same FavoritePage is the master.
 */
using Xamarin.Forms;

namespace ZenleRo.Forms
{
	public class MainPage : MasterDetailPage
	{
		public MainPage()
		{
			Detail = new FavoritePage
			{
				ToolbarItems =
				{
					new ToolbarItem("Freunde", "ic_friends.png", () => {
						// Pushes without animation and closes the drawer.
						Navigation.PushAsync(new FriendsPage(), false);
						IsPresented = false;
					}, ToolbarItemOrder.Primary),
					new ToolbarItem("Einstellungen", "ic_settings.png", () => {
						Navigation.PushAsync(new SettingsPage(), false);
						IsPresented = false;
					}, ToolbarItemOrder.Primary)
				}
			};
			Master = new NavigationDrawerPage((FavoritePage)Detail);

		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true consumes the back button, so pressing back here does nothing.
			return true;
		}
	}
}
