/*
 * Fixed RGB palette for the player UI: brand accents, greys, text shades, keylines and a
 * background. Each property builds a new Colour on every read.
 */
using WelbeBex.Xplat.UI;

namespace tordaVel.Player.UI
{
	static class BrandColour
	{
		public static Colour Blue => Colour.FromRGB(56, 189, 255);
		public static Colour Green => Colour.FromRGB(196, 212, 55);
		public static Colour Pink => Colour.FromRGB(224, 14, 128);

		public static Colour DarkGrey => Colour.FromRGB(51, 51, 51);
		public static Colour MediumGrey => Colour.FromRGB(90, 90, 90);
		/// <summary>
		/// The greys lighten from Dark to Light, going 51, 90 and 153 on every channel.
		/// </summary>
		public static Colour LightGrey => Colour.FromRGB(153, 153, 153);

		public static Colour DarkText => Colour.FromRGB(30, 30, 30);
		public static Colour MediumText => Colour.FromRGB(138, 138, 138);
		public static Colour LightText => Colour.FromRGB(161, 161, 161);

		public static Colour MediumKeyline => Colour.FromRGB(219, 219, 219);
		public static Colour LightKeyline => Colour.FromRGB(246, 246, 246);

		public static Colour LightGreyBackground => Colour.FromRGB(240, 240, 240);
	}
}
