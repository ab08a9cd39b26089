/*
 * Vibrates the device for shared code. Both members get the vibrator system service from the
 * application context and dispose it after use. From Honeycomb on they check HasVibrator; on
 * earlier versions a vibrator is assumed to be present.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.OS;
using Android.App;
using ZenleRo.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ZenleRo.Droid.Vibrate))]

namespace ZenleRo.Droid
{
    public class Vibrate : IVibrate
    {
        public bool CanVibrate
        {
            get
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                {
                    bool hasVibrator;
                    using (var vibrator = (Vibrator)Application.Context.GetSystemService("vibrator"))
                        hasVibrator = vibrator.HasVibrator;
                    return hasVibrator;
                }
                return true;
            }
        }

        public void Vibration(TimeSpan? vibrateSpan = null)
        {
            // With no span given, the vibration lasts 500 ms.
            var vibrateMilliseconds = vibrateSpan.HasValue ? vibrateSpan.Value.TotalMilliseconds : 500;

            using (var vibrator = (Vibrator)Application.Context.GetSystemService("vibrator"))
            {
                // Without a vibrator the call only logs and returns.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb && !vibrator.HasVibrator)
                {
                    System.Console.WriteLine("Android device does not have vibrator.");
                }
                else
                {
                    // Negative spans are clamped, e.g. -200 ms becomes 0.
                    if (vibrateMilliseconds < 0)
                        vibrateMilliseconds = 0;

                    try
                    {
                        // The cast drops fractional milliseconds, e.g. 1.9 ms gives 1.
                        vibrator.Vibrate((int)vibrateMilliseconds);
                    }
                    catch (Exception)
                    {
                        // Any failure, such as a missing VIBRATE permission, is logged and not
                        // passed to the caller.
                        System.Console.WriteLine("Unable to vibrate Android device, ensure VIBRATE permission is set.");
                    }
                }
            }
        }
    }
}
