/*
 * Converts between Colour and the WPF Color type, and derives lighter, darker and contrasting
 * black-or-white shades.
 */
using System.Windows.Media;

namespace WelbeBex.Xplat.UI
{
	public interface INativeColourProvider
	{
		Color LighterShade(Color colour, float level);
		Color DarkerShade(Color colour, float level);
		Color ContrastingBlackOrWhite(Color colour);

		Color NativeFromColour(Colour colour);
		Colour ColourFromNative(Color colour);
	}
}
