/*
 * Renders a Xamarin.Forms view to a bitmap, adds it to the device image gallery and returns it as
 * PNG bytes. MainActivity sets the static ContentResolver before Export can use it.
 */
using System.IO;
using System;
using Android.Views;
using Android.Graphics;
using Android.Content;
using Android.Provider;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using ZenleRo.Forms;

[assembly: Dependency(typeof(ZenleRo.Droid.ExportView))]

namespace ZenleRo.Droid
{
	public class ExportView : IExportView
    {
		public static ContentResolver ContentResolver;
		public byte[] Export(Xamarin.Forms.View formsView, string title)
		{
			// For a ScrollView the content's renderer is drawn, so the capture has the content's
			// full size, not just the visible part.
			Android.Views.View v = (Xamarin.Forms.Platform.Android.Platform.GetRenderer ( 
				formsView.GetType () == typeof (ScrollView) 
				? (formsView as ScrollView).Content 
				: formsView)).View;
			
			var bitmap = Bitmap.CreateBitmap (v.Width,v.Height, Bitmap.Config.Argb8888);
			var c = new Canvas (bitmap);
			v.Draw (c);
			// The gallery title is the given title followed by the current date and time.
			MediaStore.Images.Media.InsertImage (ContentResolver, bitmap, title + DateTime.Now, "");

			var stream = new MemoryStream();
			// PNG is lossless, so the quality argument 0 has no effect.
			bitmap.Compress(Bitmap.CompressFormat.Png, 0, stream);
			return stream.ToArray ();
		}
    }
}
