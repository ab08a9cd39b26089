/*
 * Places visible children left to right and starts a new row when one would cross the width.
 * Measuring and layout share a single pass, which positions children only when asked to.
 */
using System;
using Xamarin.Forms;

namespace ZenleRo.Forms
{
	/// <summary>
	/// Lays its children out in a row and starts a new row where the next child does not fit.
	/// </summary>
	public class WrapLayout : Layout<View>
	{
		public StackOrientation Orientation { get; set; }
		public double Spacing { get; set; }

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			return new SizeRequest(Arrange(0, 0, widthConstraint, false));
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			Arrange(x, y, width, true);
		}

		Size Arrange(double x, double y, double width, bool layout)
		{
			double left = 0, top = 0, rowHeight = 0, usedWidth = 0;
			foreach (View child in Children)
			{
				if (!child.IsVisible) continue;
				Size size = child.Measure(width, double.PositiveInfinity).Request;
				// With left > 0, a child wider than the whole row stays at its row's start instead
				// of opening an empty row. For example, with width 100, Spacing 0 and children 60
				// and 50 wide, 60 + 50 > 100, so the second child starts a new row.
				if (left > 0 && left + size.Width > width)
				{
					top += rowHeight + Spacing;
					left = rowHeight = 0;
				}
				if (layout)
					LayoutChildIntoBoundingRegion(child, new Rectangle(x + left, y + top, size.Width, size.Height));
				usedWidth = Math.Max(usedWidth, left + size.Width);
				left += size.Width + Spacing;
				rowHeight = Math.Max(rowHeight, size.Height);
			}
			return new Size(usedWidth, top + rowHeight);
		}
	}
}
