/*
 * Starts the app: it applies the saved colour style, rebuilds the plugin list and school data from
 * persisted Properties, and builds the navigation root around MainPage. The App instance holds
 * shared state that other pages reach through GetCurrent(): AppStyle, Plugins, GeneralInformation
 * and Courses. A push handler that reacts to "update" messages reloads the targeted plugin URLs
 * and brings one of those plugins to the front. SavePlugins and SaveCourses write the dictionaries
 * back to Properties as JSON.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Newtonsoft.Json;
using System.Collections.Generic;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Push;
using System.Linq;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

namespace ZenleRo.Forms
{
	public class App : Application
	{
		/// <summary>
		/// One shared Style instance; pages bind to it, and Set copies a new style into it so that
		/// existing bindings update.
		/// </summary>
		public Style AppStyle = new Style();
		public static string AppName = "ZenleRo";

		/// <summary>
		/// Keyed by plugin name, so the constructor's ToDictionary throws if two plugins share a
		/// name.
		/// </summary>
		public Dictionary<string, Plugin> Plugins;
		public GeneralInformation GeneralInformation;

		public Dictionary<string, Course> Courses = new Dictionary<string, Course>();

		public App()
		{
			Network.Init();

			ITesting testingService = DependencyService.Get<ITesting>();
			// The null-conditional makes a missing testing service count as not testing, so
			// AppCenter starts unless IsTesting() returns true.
			if (testingService?.IsTesting() != true)
			{
				AppCenter.Start("android={android-app-secret};" + "ios={ios-app-secret};", typeof(Analytics), typeof(Crashes), typeof(Push));
			}

			Style style = Styles.Purple;

			if(Properties.ContainsKey("style"))
			{
				// A persisted style name overrides the Purple default.
				style = Styles.GetStyle((string)Properties["style"]);
			}
			DependencyService.Get<IColorManager>()?.SetBarColor(style.ColorPrimaryDark);
			AppStyle.Set(style);

			// With no saved list, two default plugins are used; otherwise the JSON written by
			// SavePlugins is read back.
			Plugins = (!Properties.ContainsKey("plugins") ? new List<Plugin>() {
				new Plugin { Name = "Stundenplan", Icon = "https://app.example/plugins/stundenplan/calendar.png", Type = Plugin.PluginType.Default },
				new Plugin { Name = "Entwickler", Icon = "https://app.example/plugins/entwickler/settings.png", Type = Plugin.PluginType.Default, Url = "https://app.example/plugins/entwickler/developer.json" }
			} : JsonConvert.DeserializeObject<List<Plugin>>((string)Properties["plugins"]))
										.ToDictionary((plugin) => plugin.Name);
			// Distinct keeps plugins that share a URL from loading it twice.
			Plugins.Select((plugin) => plugin.Value.Url).Distinct().ForEach(Network.LoadURL);
			// GeneralInformation's constructor reads and replaces Plugins through
			// App.GetCurrent(), so Plugins must already be filled here.
			GeneralInformation = new GeneralInformation(Properties.ContainsKey("generalInformation") ? (string)Properties["generalInformation"] : "");

			// The school and grade properties are sent on every start until an update push sets
			// this flag to true.
			if (!Properties.ContainsKey("pushPropertiesSet4") || !(bool)Properties["pushPropertiesSet4"])
			{
				if (CrossConnectivity.Current.IsConnected)
				{
					AppCenter.SetCustomProperties(new CustomProperties().Set("school", GeneralInformation.School).Set("grade", GeneralInformation.Grade));
				}
			}

			MainPage mainPage = new MainPage();

			NavigationPage page = new NavigationPage(mainPage);
			// The binding source is AppStyle, so the bar colour follows later AppStyle.Set calls.
			page.SetBinding(NavigationPage.BarBackgroundColorProperty, new Binding("ColorPrimary", BindingMode.Default, null, null, null, AppStyle));
			page.Popped += (sender, args) =>
			{
				if (args.Page.GetType() == typeof(PluginPage))
					((PluginPage)args.Page).PullToRefreshLayout.RefreshColor = Color.White;
			};
			MainPage = page;

			Push.PushNotificationReceived += async (sender, e) => {
				if (e.CustomData != null && e.CustomData.ContainsKey("type")) {
					if (e.CustomData["type"] == "update")
					{
						if (e.CustomData.ContainsKey("targets"))
						{
					        Properties["pushPropertiesSet4"] = true;
							SavePropertiesAsync();
							// Targets are semicolon-separated plugin names; for "A;;B" the empty
							// entry is dropped, giving ["A", "B"], and names not in Plugins are
							// skipped.
							List<Plugin> plugins = e.CustomData["targets"].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where((name) => Plugins.ContainsKey(name)).Select((name) => Plugins[name]).ToList();
					        foreach (string url in plugins.Select((p) => p.Url).Distinct())
					            Network.LoadURL(url);
							// A favorite plugin with a built page is shown in its tab; otherwise
							// the first target with a page is pushed as a new PluginPage.
							Plugin plugin = plugins.FirstOrDefault((p) => null != p.Page && p.Favorite);
							if (null != plugin)
							{
								try
								{
									await mainPage.Navigation.PopToRootAsync();
								}
								catch (Exception exception)
								{
									// If popping to the root fails, the exception message is shown
									// in a popup and the tab switch still goes ahead.
									PopupPage popupPage = new PopupPage
									{
										Content = new CardView(true)
										{
											Content = new Label()
											{
												Text = "Es ist leider ein Fehler aufgetreten.\nWir wären dir sehr dankbar, wenn du uns einen Screenshot dieser Fehlermeldung sendest ;)" + exception.Message
											},
											BackgroundColor = Color.White,
											VerticalOptions = LayoutOptions.Center
										}
									};
									mainPage.Navigation.PushPopupAsync(popupPage);
								}
								// Closes the drawer so the selected favorite tab is visible.
								mainPage.IsPresented = false;
								FavoritePage.Current.CurrentPage = plugin.Page;
								// The refresh spinner shows only while that plugin's URL is still
								// loading.
								plugin.Page.PullToRefreshLayout.IsRefreshing = Network.LoadingURLs.Contains(plugin.Url);
							}
							else if (plugins.Any((p) => null != p.Page))
								mainPage.Navigation.PushAsync(new PluginPage(plugins.First((p) => null != p.Page)));
						}
				}
			}
			};
		}

		public static int ScreenHeight { get; set; }
		public static int ScreenWidth { get; set; }

		protected override void OnResume()
		{
			base.OnResume();
			Network.LogIn();
		}

		public static App GetCurrent()
		{
			return (App)Current;
		}

		public async void SavePlugins()
		{
			Properties["plugins"] = JsonConvert.SerializeObject(Plugins.Select((plugin) => plugin.Value));
			await SavePropertiesAsync();
			NavigationDrawerPage.UpdatePlugins();
		}

		public async void SaveCourses()
		{
			// Only course names are stored; GeneralInformation's constructor maps them back to
			// Course objects through the loaded subjects.
			Properties["courses"] = JsonConvert.SerializeObject(Courses.Select((course) => course.Value.Name));
			await SavePropertiesAsync();
		}
	}
}
