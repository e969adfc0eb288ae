using System.Windows;

namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// Distances in from each edge of a rectangle.
	/// </summary>
	public struct EdgeInsets
	{
		public EdgeInsets(int top, int left, int bottom, int right)
		{
			Top = top;
			Left = left;
			Bottom = bottom;
			Right = right;
		}

		public int Top { get; set; }
		public int Left { get; set; }
		public int Bottom { get; set; }
		public int Right { get; set; }

		/// <summary>
		/// The casts to int truncate toward zero: a thickness of 1.7 becomes 1, and -0.5 becomes 0.
		/// </summary>
		public static implicit operator EdgeInsets(Thickness thickness) => new EdgeInsets((int)thickness.Top, (int)thickness.Left, (int)thickness.Bottom, (int)thickness.Right);
	}
}
