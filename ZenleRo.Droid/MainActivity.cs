/*
 * Starts the app: hands the window and content resolver to the statics that ColorManager and
 * ExportView read, records screen size in density-independent units, initialises plugins,
 * Xamarin.Forms and Firebase, then loads the shared App. It also runs a profile-picture flow:
 * ChangeProfilePicture opens an image chooser (request 1), its result starts a square crop
 * (request 2), and a successful crop uploads the first chosen file to Firebase Storage under the
 * user's ID, with OnSuccess showing a toast.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Provider;
using Android.Widget;
using Android.Net;
using Android.Gms.Tasks;
using Android.OS;
using Android.Runtime;
using Refractored.XamForms.PullToRefresh.Droid;
using Rg.Plugins.Popup;
using Firebase;
using Firebase.Storage;
using Firebase.Auth;
using Xamarin.Forms.Platform.Android;
using ZenleRo.Forms;

namespace ZenleRo.Droid
{
	[Activity (
		Label = "ZenleRo", Icon = "@drawable/icon", Theme = "@style/splashscreen", MainLauncher = true,
		ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class MainActivity : FormsAppCompatActivity, IOnSuccessListener
	{
		/// <summary>
		/// Set in OnCreate; gives other code access to the running activity.
		/// </summary>
		public static MainActivity mainActivity;
		/// <summary>
		/// Image chosen in request 1, kept for the upload after request 2.
		/// </summary>
		Android.Net.Uri filePath;
        protected override void OnCreate (Bundle bundle)
		{
			mainActivity = this;
			// Replaces the splash theme from the Activity attribute before the base OnCreate
			// builds the UI.
			SetTheme(Resource.Style.MainTheme);
			TabLayoutResource = Resource.Layout.Tabbar;
			ToolbarResource = Resource.Layout.Toolbar;
			ColorManager.Window = Window;
			ExportView.ContentResolver = ContentResolver;
			// Pixels divided by density give dp, e.g. 1920 px at density 3 gives 640.
			App.ScreenHeight = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
			App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);

			PullToRefreshLayoutRenderer.Init ();
			Popup.Init (this, bundle);

			base.OnCreate (bundle);

			global::Xamarin.Forms.Forms.Init (this, bundle);
			try
			{
				LoadApplication (new App ());
				FirebaseApp.InitializeApp (Android.App.Application.Context);
			}
			catch (System.Exception e)
			{
				System.Console.WriteLine (e);
				// Logs and rethrows, so a startup failure still propagates.
				throw;
			}
		}

		public void ChangeProfilePicture()
        {
			Intent intent = new Intent();
			intent.SetType("image/*");
			intent.SetAction(Intent.ActionGetContent);
			StartActivityForResult(Intent.CreateChooser(intent, "Wähle ein Bild aus"), 1);
		}

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
			// Request 1 is the chooser; a cancelled pick or missing URI is ignored.
			if (requestCode == 1 && resultCode == Result.Ok && data != null && data.Data != null) {
				filePath = data.Data;
				try
				{
					Intent intent = new Intent("com.android.camera.action.CROP");
					intent.SetDataAndType(filePath, "image/*");
					intent.PutExtra("crop", "true");
					intent.PutExtra("aspectX", 1);
					intent.PutExtra("aspectY", 1);
					intent.PutExtra("outputX", 256);
					intent.PutExtra("outputY", 256);
					// Asks the cropper for a 256 by 256 image returned in the intent; the upload
					// below reads filePath, not this returned image.
					intent.PutExtra("return-data", true);
					StartActivityForResult(intent, 2);
				}
				catch (ActivityNotFoundException)
				{
					// Without a crop handler the flow stops here and nothing is uploaded.
					Toast.MakeText(this, "This device doesn't support the crop action!", ToastLength.Long).Show();
				}
			}
            else if (requestCode == 2 && resultCode == Result.Ok) {
                // The object name is the signed-in user's UID, so each new upload goes to the same
                // path for that user.
                var storageRef = FirebaseStorage.Instance.GetReferenceFromUrl("gs://YOUR_FIREBASE_STORAGE_BUCKET").Child("profilepictures/" + FirebaseAuth.Instance.CurrentUser.Uid);
                storageRef.PutFile(filePath).AddOnSuccessListener(this);
            }
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            Toast.MakeText(this, "Uploaded Successful", ToastLength.Short).Show();
        }
    }
}
