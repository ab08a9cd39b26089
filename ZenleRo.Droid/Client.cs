/*
 * Gives shared code, through the Xamarin.Forms dependency service, an Android HTTP handler that
 * keeps cookies in its own new container and does not follow redirects.
 */
using System.Net;
using Android.OS;
using Android.Graphics;
using Firebase.Auth;
using Firebase.Storage;
using ZenleRo.Forms;
using Xamarin.Auth;
using Xamarin.Android.Net;

[assembly: Xamarin.Forms.Dependency(typeof(ZenleRo.Droid.Client))]

namespace ZenleRo.Droid
{
	public class Client : IClient
	{
		public object GetHttpClientHandler()
		{
			AndroidClientHandler handler = new AndroidClientHandler();
			// Redirect responses reach the caller as they are, with status and headers intact.
			handler.AllowAutoRedirect = false;
			handler.UseCookies = true;
			handler.CookieContainer = new CookieContainer();
			return handler;
		}
	}
}
