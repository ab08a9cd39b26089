/*
 * Sets the Android status bar colour for shared code, using the activity window that MainActivity
 * stores in the static Window field before this runs.
 */
using Android.OS;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZenleRo.Forms;

[assembly: Dependency(typeof(ZenleRo.Droid.ColorManager))]

namespace ZenleRo.Droid
{
	public class ColorManager : IColorManager
	{
		public static Window Window;
		public void SetBarColor(Color c)
		{
			// Below Lollipop the call does nothing; the window must draw system bar backgrounds
			// for the colour to show.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
				Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
				Window.SetStatusBarColor(c.ToAndroid());
			}
		}
	}
}
