using System;
using System.Windows.Media;

namespace WelbeBex.Xplat.UI.WPF
{
    /// <summary>
    /// Native colour methods for WPF
    /// </summary>
    public struct NativeColourProvider : INativeColourProvider
    {
        /// <summary>
        /// Get a lighter shade (alpha kept, R, G, B increased) of the specified colour by the given amount
        /// </summary>
        /// <param name="color"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public Color LighterShade(Color color, float level)
        {
            // A level of zero or below returns the colour unchanged. Levels above 10 count as 10.
            if (level <= 0)
                return color;
            if (level > 10)
                level = 10; 
            // Each level adds 25, with at least 15 and at most 250: level 0.2 gives 15, level 2
            // gives 50, and level 12 gives 250.
            var multiplier = (byte)Math.Min(Math.Max(level * 25, 15), 255);
            var red = color.R;
            var green = color.G;
            var blue = color.B;
            // Channels stop at 255 and alpha is kept: 240 at level 2 becomes 255.
            return Color.FromArgb(color.A, (byte)Math.Min(red + multiplier, 255), (byte)Math.Min(green + multiplier, 255), (byte)Math.Min(blue + multiplier, 255));
        }

        /// <summary>
        /// Get a darker shade (alpha kept, R, G, B decreased) of the specified colour by the given amount
        /// </summary>
        /// <param name="color"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public Color DarkerShade(Color color, float level)
        {
            if (level <= 0)
                return color;
            if (level > 10)
                level = 10;
            var multiplier = (byte)Math.Min(Math.Max(level * 25, 15), 255);
            var red = color.R;
            var green = color.G;
            var blue = color.B;
            // Channels stop at 0: 40 at level 2 becomes 0.
            return Color.FromArgb(color.A, (byte)Math.Max(red - multiplier, 0), (byte)Math.Max(green - multiplier, 0), (byte)Math.Max(blue - multiplier, 0));
        }

        /// <summary>
        /// Get a contrasting colour (black or white) for a specified colour
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public Color ContrastingBlackOrWhite(Color color)
        {
            var red = color.R / 255f;
            var green = color.G / 255f;
            var blue = color.B / 255f;
            // Perceived luminance with weights 0.299, 0.587 and 0.114, inverted. Mid grey 128
            // gives about 0.498, so black is returned.
            var bright = 1 - (0.299 * red + 0.587 * green + 0.114 * blue);
            if (bright < 0.5)
                return Colors.Black;
            else
                return Colors.White;
        }

        /// <summary>
        /// Convert Xplat colour to a native colour
        /// </summary>
        public Color NativeFromColour(Colour colour)
        {
            return Color.FromArgb(colour.A, colour.R, colour.G, colour.B);
        }

        /// <summary>
        /// Convert native colour to an Xplat colour
        /// </summary>
        public Colour ColourFromNative(Color colour)
        {
            return Colour.FromARGB(colour.A, colour.R, colour.G, colour.B);
        }
    }
}
