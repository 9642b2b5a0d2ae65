using System;

namespace Sharelink.Data.Abstractions.Helpers
{
	/// <summary>
	/// Geometry of the box that marks one shared item on the device's combined presentation
	/// thumbnail. The device shows at most four items: one fills the view, two sit side by side
	/// (each half wide, vertically centred), three or four fill the quadrants in the order
	/// top-left, top-right, bottom-left, bottom-right. Items are numbered from 1; 0 means none.
	/// Rectangles are proportional bounds as an AbsoluteLayout with flags All reads them: x and y
	/// place the box within the space left beside it, width and height are fractions of the view.
	/// </summary>
	public static class HighlightBox
	{
		private const int MaxItems = 4;

		/// <summary>
		/// The bounds of item index (1-based) when totalItems are shown; an empty rectangle when
		/// there is no such item.
		/// </summary>
		public static Tuple<double, double, double, double> GetHighlightBoxProportionalGeometry(int totalItems, int index)
		{
			int total = Math.Min(totalItems, MaxItems);
			if (index < 1 || index > total)
			{
				return new Tuple<double, double, double, double>(0, 0, 0, 0);
			}

			if (total == 1)
			{
				return new Tuple<double, double, double, double>(0, 0, 1, 1);
			}

			if (total == 2)
			{
				return new Tuple<double, double, double, double>(index == 1 ? 0 : 1, 0.5, 0.5, 0.5);
			}

			double x = (index - 1) % 2;
			double y = (index - 1) / 2;
			return new Tuple<double, double, double, double>(x, y, 0.5, 0.5);
		}

		/// <summary>
		/// The item (1-based) under a point given as fractions of the view's width and height, or
		/// 0 when the point is on no item.
		/// </summary>
		public static int GetSelectedMediaItemIndex(int totalItems, double x_proportional, double y_proportional)
		{
			int total = Math.Min(totalItems, MaxItems);
			for (int index = 1; index <= total; index++)
			{
				var g = GetHighlightBoxProportionalGeometry(totalItems, index);
				double left = g.Item1 * (1 - g.Item3);
				double top = g.Item2 * (1 - g.Item4);
				if (x_proportional >= left && x_proportional <= left + g.Item3 &&
					y_proportional >= top && y_proportional <= top + g.Item4)
				{
					return index;
				}
			}

			return 0;
		}

		/// <summary>
		/// The border is ratio times the short edge of one item's box, where viewShortEdgeLength is
		/// the view's short edge: a single item uses all of it, several items half of it.
		/// </summary>
		public static double GetHighlightBoxBorderWidth(int totalItems, double viewShortEdgeLength, double ratio)
		{
			if (totalItems <= 0)
			{
				return 0.0;
			}

			double itemShortEdge = totalItems == 1 ? viewShortEdgeLength : viewShortEdgeLength * 0.5;
			return itemShortEdge * ratio;
		}
	}
}
