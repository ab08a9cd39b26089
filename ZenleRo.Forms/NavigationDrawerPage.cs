/*
 * A tabbed page whose single "Funktionen" tab lists every app plugin in a grid, each row holding
 * an optional icon, the name and a star. Each row is followed by a thin separator. Tapping a row
 * opens the plugin: favourites are selected in the FavoritePage passed in, and others are pushed
 * as a new PluginPage. Long press or the star toggles Favorite, saves the plugins and adds or
 * removes the plugin's tab in the FavoritePage. A TutorialPage is inserted when that page empties
 * and removed when a favourite arrives.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
	public class NavigationDrawerPage : TabbedPage
	{
		public FavoritePage DetailPage;
		/// <summary>
		/// Holds the most recently constructed instance so the static UpdatePlugins can rebuild its
		/// list; before any instance exists UpdatePlugins does nothing, as the constructor builds it.
		/// </summary>
		static NavigationDrawerPage navigationDrawerPage;

		public NavigationDrawerPage(FavoritePage detailPage)
		{
			Title = "-";
			BackgroundColor = Color.White;
			// The bar colours are bound to the AppStyle ColorPrimary and ColorBackground
			// properties, so they change with the style.
			SetBinding(BarBackgroundColorProperty, new Binding("ColorPrimary", source: App.GetCurrent().AppStyle));
			SetBinding(BarTextColorProperty, new Binding("ColorBackground", source: App.GetCurrent().AppStyle));
			DetailPage = detailPage;
			updatePlugins();
			navigationDrawerPage = this;
		}

		void updatePlugins()
		{
			var grid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition
					{
						Width = GridLength.Auto
					},
					new ColumnDefinition
					{
						Width = GridLength.Star
					},
					new ColumnDefinition
					{
						Width = GridLength.Auto
					}
				}
			};

			// Plugin i uses grid rows i*2 for its content and i*2+1 for its separator; for example
			// the third plugin (i = 2) takes rows 4 and 5, and rows are added in that order so the
			// indices line up.
			for (var i = 0; i < App.GetCurrent().Plugins.Count; i++)
			{
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(36) });

				// The plugin is captured per iteration, so every command created below acts on its
				// own plugin.
				var plugin = App.GetCurrent().Plugins.Values.ToArray()[i];

				// Closes the drawer by casting Parent to MasterDetailPage, so this page must be
				// hosted as that page's master or the cast throws.
				var tapGestureRecognizer = new TapGestureRecognizer
				{
					Command = new Command(() =>
					{
						((MasterDetailPage)Parent).IsPresented = false;

						if (plugin.Page != null)
						{
							if (plugin.Favorite)
							{
								DetailPage.CurrentPage = plugin.Page;
							}
							else
							{
								// Any favourites tab titled like the plugin is removed before a
								// new PluginPage is pushed; that new page becomes plugin.Page.
								if (DetailPage.Children.Any(page => page.Title == plugin.Name))
									DetailPage.Children.Remove(DetailPage.Children.First(page => page.Title == plugin.Name));

								Navigation.PushAsync(new PluginPage(plugin));
							}
						}
					})
				};
				var longPressGestureRecognizer = new LongPressGestureRecognizer
				{
					Command = new Command(() =>
					{
						((MasterDetailPage)Parent).IsPresented = false;

						plugin.Favorite = !plugin.Favorite;
						App.GetCurrent().SavePlugins();

						if (plugin.Page != null)
						{
							if (plugin.Favorite)
							{
								// The tutorial placeholder is removed only when exactly one is
								// present.
								if (DetailPage.Children.OfType<FavoritePage.TutorialPage>().Count() == 1)
								{
									DetailPage.Children.Remove(DetailPage.Children.OfType<FavoritePage.TutorialPage>().First());
								}

								if (DetailPage.Children.Any(page => page.Title == plugin.Name))
								{
									DetailPage.Children.Remove(DetailPage.Children.First(page => page.Title == plugin.Name));
								}

								// The new PluginPage sets itself as plugin.Page, so the next line
								// selects the tab just added.
								DetailPage.Children.Add(new PluginPage(plugin));
								DetailPage.CurrentPage = plugin.Page;
							}
							else
							{
								plugin.Page.PullToRefreshLayout.RefreshColor = Color.White;
								DetailPage.Children.Remove(plugin.Page);

								if (!DetailPage.Children.Any())
								{
									DetailPage.Children.Add(new FavoritePage.TutorialPage());
								}
							}
						}

						// Rebuilds the whole list so the star in this row shows the toggled state.
						UpdatePlugins();
					})
				};

				if (!string.IsNullOrEmpty(plugin.Icon))
				{
					grid.Children.Add(new CardView(false)
					{
						Padding = new Thickness(12, 4, 4, 4),
						Margin = 0,
						GestureRecognizers =
						{
							longPressGestureRecognizer,
							tapGestureRecognizer
						},
						Content = new Image
						{
							Source = new UriImageSource
							{
								Uri = new Uri(plugin.Icon),
								CachingEnabled = true,
								CacheValidity = TimeSpan.FromDays(365)
							}
						}
					}, 0, i * 2);
				}

				grid.Children.Add(new CardView(true)
				{
					Padding = 0,
					HasShadow = false,
					Margin = 0,
					GestureRecognizers =
					{
						longPressGestureRecognizer,
						tapGestureRecognizer
					},
					Content = new Label
					{
						Text = plugin.Name,
						VerticalTextAlignment = TextAlignment.Center
					}
				}, 1, i * 2);

				// Filled star for favourites, outline star otherwise.
				ImageSource starImageSource = plugin.Favorite ? "ic_star" : "ic_star_outline";

				// The star's own tap toggles Favorite and the tab like a long press does, but it
				// does not close the drawer or select the added tab.
				grid.Children.Add(new CardView(true)
				{
					Padding = new Thickness(4, 4, 12, 4),
					HasShadow = false,
					Margin = 0,
					GestureRecognizers =
					{
						new TapGestureRecognizer
						{
							Command = new Command(() =>
							{
								plugin.Favorite = !plugin.Favorite;

								starImageSource = plugin.Favorite ? "ic_star" : "ic_star_outline";

								if (plugin.Page != null)
								{
									if (plugin.Favorite)
									{
										if (DetailPage.Children.OfType<FavoritePage.TutorialPage>().Count() == 1)
										{
											DetailPage.Children.Remove(DetailPage.Children.OfType<FavoritePage.TutorialPage>().First());
										}

										if (DetailPage.Children.Any(page => page.Title == plugin.Name))
										{
											DetailPage.Children.Remove(DetailPage.Children.First(page => page.Title == plugin.Name));
										}

										DetailPage.Children.Add(new PluginPage(plugin));
									}
									else
									{
										plugin.Page.PullToRefreshLayout.RefreshColor = Color.White;
										DetailPage.Children.Remove(plugin.Page);

										if (!DetailPage.Children.Any())
										{
											DetailPage.Children.Add(new FavoritePage.TutorialPage());
										}
									}
								}

								App.GetCurrent().SavePlugins();
							})
						}
					},
					Content = new Image
					{
						Source = starImageSource
					}
				}, 2, i * 2);

				// A 1-unit separator row spanning all three columns follows each plugin row.
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
				var separator = new BoxView { BackgroundColor = Color.FromHex("E3E3E3") };
				grid.Children.Add(separator, 0, i * 2 + 1);
				Grid.SetColumnSpan(separator, 3);
			}

			// Clears the existing tabs so every rebuild leaves exactly one tab.
			Children.Clear();
			Children.Add(new ContentPage
			{
				Content = new ScrollView
				{
					Content = grid
				},
				Title = "Funktionen"
			});
		}

		public static void UpdatePlugins()
		{
			navigationDrawerPage?.updatePlugins();
		}
	}
}
