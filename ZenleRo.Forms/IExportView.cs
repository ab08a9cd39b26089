namespace ZenleRo.Forms
{
	/// <summary>
	/// Platform hook that saves a laid-out view as an image in the gallery and returns its PNG.
	/// </summary>
	public interface IExportView
	{
		byte[] Export(Xamarin.Forms.View formsView, string title);
	}
}
