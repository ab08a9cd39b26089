/*
 * Renders one timetable cell as a card. Without a course it is grey and empty. With a course it
 * uses the style's ColorPrimaryDark and shows the course name, with the room when showRooms is
 * set. Tapping opens a LessonDetailView popup, whose card brightens from this cell's luminosity to
 * white.
 */
using System;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
    public class SingleLessonView : CardView
    {
        public SingleLessonView(Lesson lesson, bool multiline, Course course = null, bool showFreePopup = true, bool showRooms = true) : base(true)
        {
            BindingContext = App.GetCurrent().AppStyle;
            if (course == null)
            {
                BackgroundColor = Styles.Grey.ColorBackground;
            }
            else
            {
                // Binds to the AppStyle object set as BindingContext above, while the no-course
                // case uses a fixed grey.
                SetBinding(BackgroundColorProperty, new Binding("ColorPrimaryDark"));
            }
            Margin = new Thickness(0);
            Padding = new Thickness(3);
            if (course != null)
            {
                Content = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Styles.Red.ColorBackground,
                    Text = course.Name.Split('_')[0]
                }.Invoke(e => e.SetBinding(Label.TextColorProperty, new Binding("ColorBackground")))
                 .Invoke(e => { if (showRooms) e.Text += "\n" + lesson.Room; });
            }
            // Cells with a course always get the tap; free cells get it only when showFreePopup is
            // true.
            if (showFreePopup || course != null)
                GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>
                {
                    LessonDetailView lessonDetailView;
                    Navigation.PushPopupAsync(lessonDetailView = new LessonDetailView(lesson, course) { Animation = new ScaleAnimation(MoveAnimationOptions.Center, MoveAnimationOptions.Center) { DurationIn = 250 } });
                    // Luminosity is animated from this cell's background up to white's over 400 ms
                    // in 16 ms steps. The finish callback then sets plain White, because
                    // WithLuminosity alone keeps the original hue and saturation.
                    new Animation(l => lessonDetailView.CardView.BackgroundColor = lessonDetailView.CardView.BackgroundColor.WithLuminosity(l), BackgroundColor.Luminosity, Color.White.Luminosity).Commit(this, "Animation", 16, 400, Easing.CubicOut, (v, c) => lessonDetailView.CardView.BackgroundColor = Color.White);
                })});
        }
    }
}
