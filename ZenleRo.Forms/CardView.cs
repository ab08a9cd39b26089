/*
 * Frame styled per platform: on iOS and Android it is transparent with no outline, and shadow is
 * off on iOS.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZenleRo.Forms
{
	public class CardView : Frame
	{
		public CardView(bool shadow = true)
		{
			if (Device.RuntimePlatform == Device.iOS)
			{
				HasShadow = false;
				OutlineColor = Color.Transparent;
				BackgroundColor = Color.Transparent;
			}
			if (Device.RuntimePlatform == Device.Android)
			{
				// Only Android gets the 8-unit margin and the constructor's shadow flag.
				Margin = 8;
				HasShadow = shadow;
				OutlineColor = Color.Transparent;
				BackgroundColor = Color.Transparent;
			}
		}
	}
}
