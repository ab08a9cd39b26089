/*
 * Shows one lesson slot and rebuilds it lazily: Reset and SetCourse only stage a lesson and a
 * pending course. Update then replaces Content, unless the pending course equals the non-null one
 * shown. Free reports on the shown course, not the pending one.
 */
using Xamarin.Forms;

namespace ZenleRo.Forms
{
	public class LessonView : ContentView
	{
		public Lesson Lesson;

		public Course Course;
		Course newCourse;

		public bool ShowFreePopup;
		public bool ShowRooms;

		public LessonView(Lesson lesson, bool showFreePopup, bool showRooms)
		{
			Lesson = lesson;
			ShowFreePopup = showFreePopup;
			ShowRooms = showRooms;
		}

		public void Reset(Lesson lesson)
		{
			Lesson = lesson;
			newCourse = null;
		}

		public void SetCourse(Course course, Lesson lesson)
		{
			newCourse = course;
			Lesson = lesson;
		}

		public bool Free()
		{
			return Course == null;
		}

		public void Update()
		{
			if (newCourse == Course && Course != null) return;

			Course = newCourse;

			Content = new SingleLessonView(Lesson, true, Course, ShowFreePopup, ShowRooms);
		}
	}
}
