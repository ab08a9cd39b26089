/*
 * Extends the Android frame renderer so that a Frame with a LongPressGestureRecognizer can tell
 * taps from long presses. A one-shot 250 ms timer starts on touch down. If the timer fires first,
 * the long-press commands run and the release skips the taps. Otherwise the release stops the
 * timer and runs the tap commands. Moving the finger cancels the timer.
 */
using Android.Content;
using Android.Views;
using ZenleRo.Forms;
using System;
using System.Linq;
using System.Timers;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Frame), typeof(ZenleRo.Droid.Renderers.FrameRenderer))]

namespace ZenleRo.Droid.Renderers
{
    public class FrameRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
    {
        /// <summary>
        /// Set when the timer fires and reset on each touch down; it decides whether a release
        /// counts as a tap.
        /// </summary>
        bool longActivated = false;
        readonly Timer pressTimer = new Timer(250) { AutoReset = false };

        public FrameRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Frame> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement == null)
            {
                // With no recognizers the method returns before the timer handler is attached, so
                // touch handling is never wired.
                if (!e.NewElement.GestureRecognizers.Any())
                    return;

                // This is an exact type match, so subclasses of LongPressGestureRecognizer do not
                // enable touch handling.
                if (e.NewElement.GestureRecognizers.Any(x => x.GetType() == typeof(LongPressGestureRecognizer)))
                {
                    Touch += Control_Touch;
                }
            }

            // The handler is added with the first element only, so a renderer that gets another
            // element keeps one Elapsed handler.
            if (e.OldElement != null)
                return;

            pressTimer.Elapsed += (sender, args) =>
            {
                // Elapsed fires on a pool thread, so setting the flag, the vibration and the
                // commands are moved to the UI thread.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    longActivated = true;
                    new Vibrate().Vibration(TimeSpan.FromMilliseconds(100));

                    foreach (var item in Element.GestureRecognizers.Where(x => x is LongPressGestureRecognizer))
                    {
                        LongPressGestureRecognizer longPressGestureRecognizer =
                        (LongPressGestureRecognizer)item;
                        longPressGestureRecognizer.Command?.Execute(longPressGestureRecognizer.CommandParameter);
                    }
                });
            };
        }

        private void Control_Touch(object sender, TouchEventArgs e)
        {
            if (e.Event.Action == MotionEventActions.Down)
            {
                longActivated = false;
                pressTimer.Start();
            }

            if (e.Event.Action == MotionEventActions.Up)
            {
                pressTimer.Stop();

                // If the press is held 300 ms, the timer fired at 250 ms and set the flag, so taps
                // are skipped. If it is released at 100 ms, the taps run.
                if (!longActivated)
                {
                    foreach (var item in Element.GestureRecognizers.Where(x => x is Xamarin.Forms.TapGestureRecognizer))
                    {
                        Xamarin.Forms.TapGestureRecognizer tapGestureRecognizer =
                        (Xamarin.Forms.TapGestureRecognizer)item;
                        tapGestureRecognizer.Command?.Execute(tapGestureRecognizer.CommandParameter);
                    }
                }
            }

            if (e.Event.Action == MotionEventActions.Move)
            {
                pressTimer.Stop();
            }
        }
    }
}
