using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
	public static class HelpMethods
	{
		/// <summary>
		/// Sets the label's text and, when given, its style, and returns the label.
		/// </summary>
		public static Label Create(Label label, string text, Xamarin.Forms.Style style = null)
		{
			label.Text = text;
			if (style != null)
				label.Style = style;
			return label;
		}

		/// <summary>
		/// Whether the date's calendar week (ISO 8601, as used in Germany) is even; the timetable's
		/// A and B weeks follow it.
		/// </summary>
		public static bool IsEven(DateTime date)
		{
			return ISOWeek.GetWeekOfYear(date) % 2 == 0;
		}

		/// <summary>
		/// Runs the action on the object and returns the object, so set-up steps can be chained.
		/// </summary>
		public static T Invoke<T>(this T obj, Action<T> action)
		{
			action(obj);
			return obj;
		}
	}
}
