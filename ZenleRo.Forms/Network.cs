using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
	/// <summary>
	/// The one HttpClient of the app, over the platform's handler (no redirects, its own cookies),
	/// and the sign-in to the school portal that its downloads rely on, started as the app starts.
	/// </summary>
	public static class Network
	{
		const string Portal = "https://portal.school.example/portal/";
		static HttpClient client;
		static Task logIn = Task.CompletedTask;
		public static List<string> LoadingURLs = new List<string>();

		public static void Init()
		{
			client = new HttpClient((HttpMessageHandler)DependencyService.Get<IClient>().GetHttpClientHandler());
			LogIn();
		}

		/// <summary>
		/// Starts signing in with the stored credentials; without any, nothing happens. The portal
		/// answers a sign-in with a redirect and the session cookie, a refusal with the form again.
		/// </summary>
		public static void LogIn()
		{
			ICredentialsService credentials = DependencyService.Get<ICredentialsService>();
			string userName = credentials.UserName, password = credentials.Password;
			if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password)) return;

			logIn = SignIn(userName, password);
		}

		static async Task SignIn(string userName, string password)
		{
			var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "username", userName }, { "password", password } });
			using (HttpResponseMessage response = await client.PostAsync(Portal + "Login/", form))
			{
				if ((int)response.StatusCode / 100 != 3)
					throw new Exception("Die Anmeldung ist fehlgeschlagen: Benutzername oder Passwort falsch.");
			}
		}

		/// <summary>
		/// Waits for a sign-in under way, whose failure is thrown here, then returns the page's text.
		/// Portal pages need the session, so their downloads also see a sign-in that has failed.
		/// </summary>
		public static async Task<string> Download(string url)
		{
			if (!logIn.IsCompleted || url.StartsWith(Portal))
				await logIn;
			return await client.GetStringAsync(url);
		}

		/// <summary>
		/// Downloads the url and hands its text to every plugin with that Url; while it loads, the
		/// url is listed in LoadingURLs.
		/// </summary>
		public static async void LoadURL(string url)
		{
			if (string.IsNullOrEmpty(url)) return;
			LoadingURLs.Add(url);
			try
			{
				string content = await Download(url);
				foreach (Plugin plugin in App.GetCurrent().Plugins.Values.Where((plugin) => plugin.Url == url).ToList())
					plugin.Load(content);
			}
			catch (Exception e)
			{
				Console.WriteLine("Download of " + url + " failed: " + e.Message);
			}
			finally
			{
				LoadingURLs.Remove(url);
			}
		}
	}
}
