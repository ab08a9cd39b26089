// The phone stand-in (host's part, not Android itself): the main looper, the device state that
// Android keeps (files folder, screen, settings, vibrator, contacts, gallery, toasts, opened
// URIs, started activities) and the launch of an activity as Android would run it.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.OS;

namespace AndroidHost
{
    public static class Phone
    {
        public static string FilesDir = Path.Combine(Path.GetTempPath(), "zenlero-phone");
        public const int WidthPixels = 1080, HeightPixels = 1920;
        public const float Density = 3;

        public static BuildVersionCodes SdkInt = BuildVersionCodes.O;
        public static Dictionary<string, string> SystemSettings = new Dictionary<string, string>();
        public static bool HasVibrator = true;
        public static List<long> Vibrations = new List<long>();
        public static List<Xamarin.Contacts.Contact> Contacts = new List<Xamarin.Contacts.Contact>();
        public static List<KeyValuePair<string, byte[]>> Gallery = new List<KeyValuePair<string, byte[]>>();
        public static bool HasCropActivity = true;
        public static List<string> Toasts = new List<string>();
        public static List<Uri> OpenedUris = new List<Uri>();
        public static List<KeyValuePair<Android.Content.Intent, int>> StartedActivities = new List<KeyValuePair<Android.Content.Intent, int>>();
        /// <summary>Texts of the SMS the phone received, newest last.</summary>
        public static List<string> SmsInbox = new List<string>();

        /// <summary>Work under way off the main thread (network requests, file writes).</summary>
        public static int Busy;

        public static Activity Activity { get; private set; }

        /// <summary>
        /// Prepares the main looper on this thread, creates the activity and runs its create and
        /// start steps as Android does.
        /// </summary>
        public static T Launch<T>() where T : Activity, new()
        {
            Directory.CreateDirectory(FilesDir);
            Looper.PrepareMainLooper();
            var activity = new T();
            Activity = activity;
            activity.PerformCreate(null);
            activity.PerformStart();
            return activity;
        }

        /// <summary>The user leaves the app and comes back to it.</summary>
        public static void LeaveAndReturn()
        {
            Activity.PerformStop();
            Activity.PerformRestart();
        }

        public static void Log(string text)
        {
            Console.WriteLine(text);
        }
    }
}
