/*
 * Contract with one member that sets a bar colour to the given Color.
 */
using Xamarin.Forms;

namespace ZenleRo.Forms
{
	public interface IColorManager
	{
		void SetBarColor(Color c);
	}
}
