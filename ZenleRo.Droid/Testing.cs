/*
 * Reports whether the app runs in Firebase Test Lab, which sets the system setting
 * firebase.test.lab to "true".
 */
using Android.App;
using Android.Provider;
using ZenleRo.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ZenleRo.Droid.Testing))]

namespace ZenleRo.Droid
{
	public class Testing : ITesting
	{
		public bool IsTesting()
		{
			return Settings.System.GetString(Application.Context.ContentResolver, "firebase.test.lab") == "true";
		}
	}
}
