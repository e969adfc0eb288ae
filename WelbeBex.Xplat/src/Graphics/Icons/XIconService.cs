using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WelbeBex.Xplat.UI;

namespace WelbeBex.Graphics.Icons
{
	/// <summary>
	/// Draws the icons of an icon source as images.
	/// </summary>
	public class XIconService
	{
		readonly IXIconSource source;

		public XIconService(IXIconSource source)
		{
			this.source = source;
		}

		/// <summary>
		/// The named icon drawn in the colour, centred in a square of the given size in points, at the screen's scale.
		/// </summary>
		public BitmapSource Get(string iconName, int size, XColour colour)
		{
			var glyph = source.GetGlyph(iconName) ?? throw new ArgumentException($"The icon source has no icon named '{iconName}'.", nameof(iconName));
			var scale = Bootstrapper.HostInfo?.ScreenDensity ?? 1f;
			var brush = new SolidColorBrush(Color.FromArgb(colour.A, colour.R, colour.G, colour.B));
			var text = new FormattedText(glyph, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, source.Typeface, size, brush, scale);

			var visual = new DrawingVisual();
			using (var context = visual.RenderOpen())
			{
				context.DrawText(text, new Point((size - text.Width) / 2, (size - text.Height) / 2));
			}

			var pixels = (int)Math.Ceiling(size * scale);
			var image = new RenderTargetBitmap(pixels, pixels, 96 * scale, 96 * scale, PixelFormats.Pbgra32);
			image.Render(visual);
			image.Freeze();
			return image;
		}
	}
}
