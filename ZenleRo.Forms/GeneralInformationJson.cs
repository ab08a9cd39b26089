/*
 * Parses the school data, a JSON array [school, school name, grade, plugins, optional subjects],
 * and merges it into the App's plugins and courses. Load scrapes that JSON from a portal page;
 * building a GeneralInformation from it replaces the app's School-type plugins and saves Plugins
 * and Courses. Lesson and Subject parse the nested arrays.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using HtmlAgilityPack;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.AppCenter;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZenleRo.Forms
{
	public class GeneralInformation
	{
		public string School = "";
		public string SchoolName = "";
		public string Grade = "";
		public Dictionary<string, Subject> Subjects = new Dictionary<string, Subject>();

		/// <summary>
		/// Builds an empty instance that leaves App state untouched; Load returns one when no data
		/// is found.
		/// </summary>
		public GeneralInformation() { }

		public GeneralInformation(string json)
		{
			// Empty input drops all School-type plugins and clears the saved courses.
			if (string.IsNullOrEmpty(json))
			{
				App.GetCurrent().Plugins = App.GetCurrent().Plugins
				                            .Where((plugin) => plugin.Value.Type != Plugin.PluginType.School)
				                            .ToDictionary((plugin) => plugin.Key, (plugin) => plugin.Value);
				App.GetCurrent().SavePlugins();
				App.GetCurrent().Courses = new Dictionary<string, Course>();
				App.GetCurrent().SaveCourses();
			}
			else
			{
				JArray jArray = JArray.Parse(json);
				School = jArray[0].Value<string>();
				SchoolName = jArray[1].Value<string>();
				Grade = jArray[2].Value<string>();

				// Each incoming plugin keeps the Favorite flag and HtmlContent of the existing
				// plugin with the same name, or false and "" when none exists.
				List<Plugin> plugins = jArray[3].ToObject<List<Plugin>>().Select((plugin) => {
					return plugin.SetFavoriteAndContent(App.GetCurrent().Plugins.ContainsKey(plugin.Name) && App.GetCurrent().Plugins[plugin.Name].Favorite,
					                             App.GetCurrent().Plugins.ContainsKey(plugin.Name) ? App.GetCurrent().Plugins[plugin.Name].HtmlContent : "");
				}).ToList();

				// School-type plugins are dropped first so that ones no longer sent are removed,
				// while default plugins remain.
				App.GetCurrent().Plugins = App.GetCurrent().Plugins
											.Where((plugin) => plugin.Value.Type != Plugin.PluginType.School)
				                            .ToDictionary((plugin) => plugin.Key, (plugin) => plugin.Value);
				foreach (Plugin plugin in plugins)
				{
					App.GetCurrent().Plugins[plugin.Name] = plugin.SetSchool();
				}
				App.GetCurrent().SavePlugins();

				// The subjects element is optional and is read only when the array has more than
				// four items.
				if (jArray.Count > 4)
					Subjects = jArray[4].Children<JArray>().Select((JArray subject) => new Subject(subject)).ToDictionary((subject) => subject.Name);

				if (App.GetCurrent().Properties.ContainsKey("courses"))
				{
					// Each saved name becomes a key of the first subject holding a course with
					// that name, or "_"+name if none does; "_" keys are then removed. Saved
					// ["M1","X9"] with subject "Mathe" holding M1 gives {"Mathe": M1}. Two saved
					// names in one subject would produce the same key, and ToDictionary throws on
					// that.
					App.GetCurrent().Courses = JsonConvert.DeserializeObject<List<string>>((string)App.GetCurrent().Properties["courses"])
					                                      .ToDictionary((name) => Subjects.Values.Where((subject) => subject.Courses.Any((course) => course.Name == name)).Select((subject) => subject.Name).DefaultIfEmpty("_" + name).First(),
					                                                    (name) => Subjects.Values.SelectMany((subject) => subject.Courses).Where((course) => course.Name == name).DefaultIfEmpty(null).First())
					                                      .Where((pair) => pair.Key[0] != '_').ToDictionary((pair) => pair.Key, (pair) => pair.Value);
					App.GetCurrent().SaveCourses();
				}
			}
		}

		/// <summary>
		/// Gets the general information from the school website async.
		/// </summary>
		/// <returns>General information.</returns>
		public async static Task<GeneralInformation> Load(string url = "https://portal.example/portal/Index/1280089/")
		{
			HtmlDocument document = new HtmlDocument();
			string html = await Network.Download(url);
			document.LoadHtml(html);

			// Finds the div with class "entry description" whose parent has an onclick starting
			// with "window.open(" and whose text is over 30 characters; the decoded text is taken
			// as the JSON.
			List<string> json = document.DocumentNode.Descendants("div")
			                            .Where((div) => div.Attributes.Contains("class") && div.ParentNode.Attributes.Contains("onclick")
										&& div.Attributes["class"].Value == "entry description" && div.ParentNode.Attributes["onclick"].Value.StartsWith("window.open(")
										&& div.InnerText.Length > 30)
							 .Select((node) => WebUtility.HtmlDecode(node.InnerText))
										.ToList();
			if (json.Count > 0)
			{
				string info = json[0].Trim();
				// Constructing this already rewrites App.Plugins and Courses, so the preload below
				// sees the new School plugins.
				GeneralInformation generalInformation = new GeneralInformation(info);
				// Preload Plugin Urls
				App.GetCurrent().Plugins.Values.Where((plugin) => plugin.Type == Plugin.PluginType.School).Select((plugin) => plugin.Url).Distinct().ForEach(Network.LoadURL);
				// Save data
				App.GetCurrent().Properties["generalInformation"] = info;
				await App.GetCurrent().SavePropertiesAsync();

				// Compared with the App's current grade; on a change the favorite Stundenplan tab
				// is rebuilt so that it shows the new data.
				if (generalInformation.Grade != App.GetCurrent().GeneralInformation.Grade)
				{
					if (App.GetCurrent().Plugins["Stundenplan"].Favorite)
					{
						try
						{
							Plugin stundenplan = App.GetCurrent().Plugins["Stundenplan"];
							stundenplan.Page.PullToRefreshLayout.RefreshColor = Color.White;
							FavoritePage.Current.Children.Remove(stundenplan.Page);
							FavoritePage.Current.Children.Add(new PluginPage(stundenplan));
							FavoritePage.Current.CurrentPage = stundenplan.Page;
						}
						catch (Exception) { }
					}
				}
				AppCenter.SetCustomProperties(new CustomProperties().Set("school", generalInformation.School).Set("grade", generalInformation.Grade));

				return generalInformation;
			}
			// With no matching div, the custom properties are cleared and an empty instance is
			// returned.
			AppCenter.SetCustomProperties(new CustomProperties());
			return new GeneralInformation();
		}
	}

	public class Lesson
	{
		public int Day;
		public int HourFrom;
		public int HourTo;
		public string Room;
		public bool Even = true;
		public bool Odd = true;

		/// <summary>
		/// Parses [day, hourFrom, hourTo, room, optional flag]; a true flag clears Odd and a false
		/// one clears Even, and without it both stay true.
		/// </summary>
		public Lesson(JArray jArray)
		{
			Day = jArray[0].Value<int>();
			HourFrom = jArray[1].Value<int>();
			HourTo = jArray[2].Value<int>();
			Room = jArray[3].Value<string>();
			if (jArray.Count > 4)
			{
				if (jArray[4].Value<bool>()) Odd = false;
				else Even = false;
			}
		}

		/// <summary>
		/// Builds a one-hour lesson with no room, where HourFrom equals HourTo.
		/// </summary>
		public Lesson(int day, int hour)
		{
			Day = day;
			HourFrom = hour;
			HourTo = hour;
		}
	}

	public class Subject
	{
		public string Name;
		public List<Course> Courses;

		/// <summary>
		/// Parses [name, [course arrays]].
		/// </summary>
		public Subject(JArray jArray)
		{
			Name = jArray[0].Value<string>();
			Courses = jArray[1].Children<JArray>().Select((JArray course) => new Course(course)).ToList();
		}
	}
}
