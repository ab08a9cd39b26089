using System.Windows.Input;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
	/// <summary>
	/// Marks a view for long presses; the platform's renderer (the Droid FrameRenderer) runs the
	/// command.
	/// </summary>
	public class LongPressGestureRecognizer : GestureRecognizer
	{
		public ICommand Command { get; set; }
		public object CommandParameter { get; set; }
	}
}
