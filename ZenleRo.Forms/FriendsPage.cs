/*
 * Shows a page with a single under-construction image, and holds a plain user record with a static
 * shared list.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
	public class FriendsPage : ContentPage
	{
		public FriendsPage()
		{
			Title = "Deine Freunde";
			BackgroundColor = App.GetCurrent().AppStyle.ColorBackground;
			StackLayout mainLayout = new StackLayout();
			mainLayout.Children.Add(new Image { Source = "underConstruction.png"});

			Content = mainLayout;
		}
	}

	public class User
	{
		public string DisplayName;
		public string UID;
		public string PhoneNumber;
		/// <summary>
		/// Static, so one list is shared by all users of the type.
		/// </summary>
		public static List<User> Users;
	}
}
