using Newtonsoft.Json;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
	/// <summary>
	/// Persisted with Newtonsoft.Json; members marked JsonIgnore are rebuilt by the constructor
	/// after loading.
	/// </summary>
	public class Plugin
	{
		public string Name;
		public string Url;
		public string Icon;
		public bool Favorite;
		public PluginType Type;

		[JsonIgnore]
		public PluginPage Page;

		[JsonIgnore]
		public ScrollView PageContent;

		[JsonIgnore]
		string htmlContent;
		/// <summary>
		/// Assigning null or empty keeps the previous content but still re-renders it.
		/// </summary>
		public string HtmlContent { 
			get 
			{ 
				return htmlContent; 
			} 
			set 
			{
				if (!string.IsNullOrEmpty(value))
				{
					htmlContent = value;
				}

				Load();
			} 
		}

		public Plugin()
		{
			Type = PluginType.Custom;
			PageContent = new ScrollView
			{
				Content = new StackLayout
				{
					Children = { new HtmlEntry("Fehler", "Nicht verfügbar", "Diese Funktion ist gerade leider nicht verf&uuml;gbar.\nDies kann auch an deiner Internetverbindung liegen.").Render() }
				}
			};
			// Page exists from construction on, so Load can stop its refresh spinner.
			Page = new PluginPage(this);
		}

		/// <summary>
		/// A non-empty argument replaces and persists the content and ends the refresh; an empty
		/// one only re-renders what is stored. Content that is not a page throws here, to the
		/// caller, and the stored content stays.
		/// </summary>
		public void Load(string content = "")
		{
			if (!string.IsNullOrEmpty(content))
			{
				JsonConvert.DeserializeObject<HtmlPage>(content);
				htmlContent = content;
				App.GetCurrent().SavePlugins();
				Page.PullToRefreshLayout.IsRefreshing = false;
			}
			if (string.IsNullOrEmpty(htmlContent)) return;

			// Rendering creates views, so it runs on the UI thread.
			Device.BeginInvokeOnMainThread(() => 
			{
				PageContent.Content = JsonConvert.DeserializeObject<HtmlPage>(htmlContent).Render();
			});
		}

		public Plugin SetFavoriteAndContent(bool favorite, string content)
		{
			Favorite = favorite;
			HtmlContent = content;

			return this;
		}

		public Plugin SetSchool()
		{
			Type = PluginType.School;

			return this;
		}

		public enum PluginType
		{
			Default,
			School,
			Custom
		}
	}
}
