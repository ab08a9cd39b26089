/*
 * Builds a course from a JSON array laid out as [name, teacher, [lesson arrays]], turning each
 * inner array into a Lesson.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace ZenleRo.Forms
{
	public class Course
	{
		public string Name;
		public string Teacher;
		public List<Lesson> Lessons;

		public Course(JArray jArray)
		{
			Name = jArray[0].Value<string>();
			Teacher = jArray[1].Value<string>();
			Lessons = jArray[2].Children<JArray>().Select((JArray lesson) => new Lesson(lesson)).ToList();
		}
	}
}
