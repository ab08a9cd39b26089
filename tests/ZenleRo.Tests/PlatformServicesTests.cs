/*
 * Checks the platform services the Android app registers with DependencyService: test-run
 * detection with App Center start, vibration, export of a view to PNG and the gallery, contact
 * import, phone-number sign-in, and picking, cropping and uploading a profile picture. The Phone
 * and FirebaseAuth flags are static and outlive a test. Any test that turns one off restores it in
 * a finally block. Verify and Code work as a pair: Verify requests an SMS code and records which
 * callbacks fired, and Code reads the digits of the last SMS.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using AndroidHost;
using Firebase.Auth;
using Firebase.Storage;
using Microsoft.AppCenter;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using ZenleRo.Forms;
using static ZenleRo.Tests.TestPhone;

namespace ZenleRo.Tests
{
    public class PlatformServicesTests
    {
        [Fact]
        public void AppCenterStartsOnlyOutsideATestRun()
        {
            // A fresh Start sets firebase.test.lab, which makes IsTesting true and keeps App
            // Center unconfigured; removing the setting and restarting reverses both.
            Start();
            Assert.True(DependencyService.Get<ITesting>().IsTesting());
            Assert.False(AppCenter.Configured);

            Phone.SystemSettings.Remove("firebase.test.lab");
            Start(keepFiles: true);
            Assert.False(DependencyService.Get<ITesting>().IsTesting());
            Assert.True(AppCenter.Configured);
        }

        [Fact]
        public void VibrateForTheSpanDefaultAndClampedAndNotWithoutVibrator()
        {
            Start();
            var vibrate = DependencyService.Get<IVibrate>();
            Phone.Vibrations.Clear();
            // 1.9 ms becomes 1, no argument gives the 500 ms default, and a negative span is
            // clamped to 0; each call still records a vibration.
            vibrate.Vibration(TimeSpan.FromMilliseconds(1.9));
            vibrate.Vibration();
            vibrate.Vibration(TimeSpan.FromMilliseconds(-5));
            Assert.True(vibrate.CanVibrate);
            Assert.Equal(new long[] { 1, 500, 0 }, Phone.Vibrations);

            // Without a vibrator CanVibrate is false and Vibration records nothing, so the count
            // stays at the three from above.
            Phone.HasVibrator = false;
            try
            {
                Assert.False(vibrate.CanVibrate);
                vibrate.Vibration();
                Assert.Equal(3, Phone.Vibrations.Count);
            }
            finally
            {
                Phone.HasVibrator = true;
            }
        }

        [Fact]
        public void ExportGivesAPngOfTheViewAndPutsItIntoTheGallery()
        {
            Start();
            Phone.Gallery.Clear();
            var card = Find<WrapLayout>(Tabs.CurrentPage).First();
            // The card is painted red so its exported pixels can be recognised.
            card.BackgroundColor = Color.Red;
            var scroll = Find<ScrollView>(Tabs.CurrentPage).First();

            byte[] png = DependencyService.Get<IExportView>().Export(card, "Karte");
            byte[] content = DependencyService.Get<IExportView>().Export(scroll, "Tutorial");

            using (var image = SKBitmap.Decode(png))
            {
                // The PNG is three times the view's size, rounded to whole pixels: a view 120 wide
                // gives an image 360 wide.
                Assert.Equal((int)Math.Round(card.Width * 3), image.Width);
                Assert.Equal((int)Math.Round(card.Height * 3), image.Height);
                Assert.Equal(SKColors.Red, image.GetPixel(1, 1));
            }
            using (var image = SKBitmap.Decode(content))
                Assert.Equal((int)Math.Round(scroll.Content.Height * 3), image.Height);
            // The gallery key for the first export begins with the given name and carries more
            // after it; its value is the same PNG that Export returned.
            Assert.StartsWith("Karte", Phone.Gallery[0].Key);
            Assert.NotEqual("Karte", Phone.Gallery[0].Key);
            Assert.Equal(png, Phone.Gallery[0].Value);
        }

        /// <summary>
        /// Builds a contact whose first number is labelled Mobil and any further ones Privat.
        /// </summary>
        static Xamarin.Contacts.Contact Contact(string first, string display, params string[] numbers)
        {
            return new Xamarin.Contacts.Contact { FirstName = first, DisplayName = display, Phones = numbers.Select((n, i) => new Xamarin.Contacts.Phone { Number = n, Label = i == 0 ? "Mobil" : "Privat" }).ToList() };
        }

        [Fact]
        public void ContactsWithPhonesBecomeUsersWithoutRepeatedNumbers()
        {
            Start();
            // The expected users are Anna, Dora and Tom. Carl has no number, Bert's number is
            // Anna's in another form, and Tom's second number is Dora's. Erik does not appear.
            Phone.Contacts = new List<Xamarin.Contacts.Contact>
            {
                Contact("Tom", "Tom Muster", "0171 222", "+49 160 333"),
                Contact("Anna", "Anna Beispiel", "0151111"),
                Contact("Carl", "Carl Ohne"),
                Contact("Bert", "Bert Doppelt", "+49151 111"),
                Contact("Dora", "Dora Neu", "0160 333"),
                Contact("Erik", "Erik Gleich", "0160333", "0999")
            };

            // GetContacts returns a task, and the test waits until it is done before reading
            // User.Users.
            var done = DependencyService.Get<IContacts>().GetContacts();
            Until(() => done.IsCompleted);

            Assert.Equal(new[] { "Anna Beispiel:0151111", "Dora Neu:0160 333", "Tom Muster(Mobil):0171 222" },
                User.Users.Select(user => user.DisplayName + ":" + user.PhoneNumber));
        }

        /// <summary>
        /// Records the names of the verification callbacks in the order they fire; Call returns an
        /// Action that appends its name.
        /// </summary>
        class Calls
        {
            public List<string> Made = new List<string>();
            public Action Call(string name) => () => Made.Add(name);
        }

        /// <summary>
        /// Starts phone verification with one named callback per outcome, lets the main looper go
        /// idle and returns what fired.
        /// </summary>
        static Calls Verify(string number)
        {
            var calls = new Calls();
            DependencyService.Get<IFirebaseAuth>().VerifyPhoneNumber(number, calls.Call("codeSend"), calls.Call("invalidCredentials"), calls.Call("tooManyRequests"), calls.Call("failed"), calls.Call("signedIn"), calls.Call("invalidCredentialsCode"));
            Idle();
            return calls;
        }

        /// <summary>
        /// The leading digits of the newest SMS, which is the sent code.
        /// </summary>
        static string Code => new string(Phone.SmsInbox.Last().TakeWhile(char.IsDigit).ToArray());

        [Fact]
        public void PhoneSignInWithTheSentCodeSignsInAndOut()
        {
            Start();
            var auth = DependencyService.Get<IFirebaseAuth>();
            auth.SignOut();
            var calls = Verify("+49 151 2345678");
            Assert.Equal(new[] { "codeSend" }, calls.Made);

            // A code sure to differ from the sent one: 000001 if the sent code is 000000,
            // otherwise 000000. It must fire invalidCredentialsCode and sign nobody in.
            auth.SignInWithPhoneAuthCredential(Code == "000000" ? "000001" : "000000");
            Idle();
            Assert.Equal("invalidCredentialsCode", calls.Made.Last());
            Assert.Null(auth.GetCurrentUser());

            auth.SignInWithPhoneAuthCredential(Code);
            Idle();
            Assert.Equal("signedIn", calls.Made.Last());
            var user = auth.GetCurrentUser();
            // The user's number is stored without spaces, and the ID token ends with a dot and the
            // user's UID.
            Assert.Equal("+491512345678", user.PhoneNumber);
            Assert.False(string.IsNullOrEmpty(user.UID));
            Assert.EndsWith("." + user.UID, auth.GetIdToken());

            auth.SignOut();
            Assert.Null(auth.GetCurrentUser());
        }

        [Fact]
        public void VerificationFailuresReachTheirCallbacks()
        {
            Start();
            // A number with letters fails at once. A number built from the clock's ticks differs
            // between runs; five requests for it make the sixth refused with tooManyRequests. With
            // FirebaseAuth unreachable the general failure fires.
            Assert.Equal(new[] { "invalidCredentials" }, Verify("0151-abc").Made);
            string number = "+49160" + DateTime.Now.Ticks % 10000000;
            for (int i = 0; i < 5; i++)
                Verify(number);
            Assert.Equal(new[] { "tooManyRequests" }, Verify(number).Made);
            FirebaseAuth.Reachable = false;
            try
            {
                Assert.Equal(new[] { "failed" }, Verify("+491701234567").Made);
            }
            finally
            {
                FirebaseAuth.Reachable = true;
            }
        }

        [Fact]
        public void ProfilePictureIsPickedCroppedAndUploaded()
        {
            Start();
            // A signed-in user is needed, since the upload is stored under the user's Uid.
            Verify("+491712345678");
            DependencyService.Get<IFirebaseAuth>().SignInWithPhoneAuthCredential(Code);
            Idle();
            string picture = Path.Combine(Phone.FilesDir, "bild.png");
            File.WriteAllBytes(picture, new byte[] { 1, 2, 3 });
            Phone.StartedActivities.Clear();

            DependencyService.Get<IFirebaseAuth>().UploadProfilePicture();
            // The upload starts a chooser with request code 1 that wraps an ACTION_GET_CONTENT
            // intent.
            Assert.Equal(1, Phone.StartedActivities.Single().Value);
            Assert.Equal(Intent.ActionGetContent, ((Intent)Phone.StartedActivities[0].Key.Extras["android.intent.extra.INTENT"]).Action);

            // Returning a picture for request 1 starts the crop action with request code 2.
            Phone.Activity.PerformActivityResult(1, Result.Ok, new Intent { Data = Android.Net.Uri.Parse("file://" + picture) });
            Assert.Equal("com.android.camera.action.CROP", Phone.StartedActivities[1].Key.Action);
            Assert.Equal(2, Phone.StartedActivities[1].Value);

            // A cancelled crop uploads nothing and shows no success toast.
            Phone.Activity.PerformActivityResult(2, Result.Canceled, null);
            Idle();
            Assert.DoesNotContain("Uploaded Successful", Phone.Toasts);

            // An OK crop result uploads the picked file's bytes under profilepictures/ followed by
            // the user's Uid.
            Phone.Activity.PerformActivityResult(2, Result.Ok, new Intent());
            Until(() => Phone.Toasts.Contains("Uploaded Successful"));
            Assert.Equal(new byte[] { 1, 2, 3 }, FirebaseStorage.Instance.Files["profilepictures/" + FirebaseAuth.Instance.CurrentUser.Uid]);
        }

        [Fact]
        public void PickedPictureWithoutCropActivityGivesAToast()
        {
            Start();
            // Without a crop activity on the phone, a picked picture ends in this toast instead.
            Phone.HasCropActivity = false;
            try
            {
                Phone.Activity.PerformActivityResult(1, Result.Ok, new Intent { Data = Android.Net.Uri.Parse("file:///tmp/bild.png") });
                Assert.Equal("This device doesn't support the crop action!", Phone.Toasts.Single());
            }
            finally
            {
                Phone.HasCropActivity = true;
            }
        }
    }
}
