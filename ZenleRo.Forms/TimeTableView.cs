/*
 * Lays out a five-day, ten-period timetable as a grid of LessonView cells, with day names across
 * the top and period numbers down the side. Update clears every cell and fills it from the lessons
 * whose week parity matches aktuell. It then collapses periods that are free on every day and
 * merges paired periods into double cells. Tapping the arrow image flips aktuell, reruns Update
 * with the same courses and rotates the arrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
    public class TimeTableView : Grid
    {
        /// <summary>
        /// Indexed as [day, period], with day 0–4 and period 0–9. Cell (i, j) sits at grid column
        /// i+1 and row j+1, because row 0 and column 0 hold labels.
        /// </summary>
        public LessonView[,] Table = new LessonView[5, 10];
        public List<Course> Courses;

        public TimeTableView(List<Course> courses, bool showFreePopup = true, bool showRooms = true)
        {
            Courses = courses;
            ColumnSpacing = 8;
            RowSpacing = 3;
            Margin = new Thickness(5);
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(36, GridUnitType.Absolute) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(36, GridUnitType.Absolute) });
            string[] names = { "Mo.", "Di.", "Mi.", "Do.", "Fr." };
            for (int i = 0; i < 5; i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                Children.Add(new Label { Text = names[i], HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center }, i + 1, 0);
                // Each day pass labels two period rows; i=1 puts "3." at row 3 and "4." at row 4.
                Children.Add(new Label { Text = (i * 2 + 1) + ".", HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center }, 0, i * 2 + 1);
                Children.Add(new Label { Text = ((i + 1) * 2) + ".", HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center }, 0, (i + 1) * 2);
                for (int j = 0; j < 10; j++)
                {
                    Table[i, j] = new LessonView(new Lesson(i, j), showFreePopup, showRooms);
                    Children.Add(Table[i, j], i + 1, j + 1);
                }
            }
            Image changeImage = null;
            // Declared first so the tap command can rotate this same image. aktuell's initializer
            // has already run, so the arrow starts at 90.
            changeImage = new Image { Source = "ic_arrow_right", Rotation = aktuell ? 90 : 0 }.Invoke(e => e.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>
            {
                aktuell = !aktuell;
                Update(Courses);
                changeImage.RotateTo(aktuell ? 90 : 0, 250, Easing.SinInOut);
            })}));
            // With no row or column given, the image lands in the empty corner cell (0,0).
            Children.Add(changeImage);
            // The call passes no argument, so the Courses set from the constructor parameter are
            // kept.
            Update();
        }

        private bool aktuell = true;

        public void Update(List<Course> courses = null)
        {
            if (courses != null)
                Courses = courses;
            for (int j = 0; j < 10; j++)
                for (int i = 0; i < 5; i++)
                {
                    // Heights, row spans and visibility are restored first; otherwise a period
                    // collapsed or merged by an earlier call would stay that way.
                    RowDefinitions[j + 1].Height = new GridLength(1, GridUnitType.Star);
                    SetRowSpan(Table[i, j], 1);
                    Table[i, j].Reset(new Lesson(i, j));
                    Table[i, j].IsVisible = true;
                }
            foreach (Course course in Courses)
                foreach (Lesson lesson in course.Lessons)
                    if (lesson.Even && HelpMethods.IsEven(DateTime.Now) == aktuell || lesson.Odd && HelpMethods.IsEven(DateTime.Now) == !aktuell)
                        for (int i = lesson.HourFrom; i <= lesson.HourTo; i++)
                            Table[lesson.Day, i].SetCourse(course, lesson);
            for (int j = 0; j < 10; j++)
                for (int i = 0; i < 5; i++)
                    Table[i, j].Update();
            for (int hour = 0; hour < 10; hour++)
                if (Enumerable.Range(0, 5).All(day => Table[day, hour].Free()))
                    RowDefinitions[hour + 1].Height = new GridLength(0);
            // Periods pair as 0-1, 2-3 and so on. The first cell spans both rows and the second is
            // hidden when both are free, or when both hold the same course from the same lesson.
            for (int doubleHour = 0; doubleHour < 5; doubleHour++)
                for (int day = 0; day < 5; day++)
                    if (Table[day, doubleHour * 2].Course == Table[day, doubleHour * 2 + 1].Course)
                        if (Table[day, doubleHour * 2].Course == null || Table[day, doubleHour * 2].Lesson == Table[day, doubleHour * 2 + 1].Lesson)
                        {
                            SetRowSpan(Table[day, doubleHour * 2], 2);
                            Table[day, doubleHour * 2 + 1].IsVisible = false;
                        }
        }
    }
}
