using System;
using System.Windows.Media;
using WelbeBex.Xplat.UI.WPF;

namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// A colour: alpha, red, green and blue, each 0 to 255.
	/// </summary>
	public struct Colour : IEquatable<Colour>
	{
		public Colour(byte a, byte r, byte g, byte b)
		{
			A = a;
			R = r;
			G = g;
			B = b;
		}

		public byte A { get; }
		public byte R { get; }
		public byte G { get; }
		public byte B { get; }

		public static Colour Transparent => FromARGB(0, 0, 0, 0);
		public static Colour White => FromRGB(255, 255, 255);
		public static Colour Black => FromRGB(0, 0, 0);
		public static Colour Red => FromRGB(255, 0, 0);

		public static Colour FromARGB(byte a, byte r, byte g, byte b) => new Colour(a, r, g, b);

		/// <summary>
		/// The byte casts keep only the low byte in an unchecked context, so 256 becomes 0 and -1
		/// becomes 255. Alpha is always 255.
		/// </summary>
		public static Colour FromRGB(int r, int g, int b) => new Colour(255, (byte)r, (byte)g, (byte)b);

		/// <summary>
		/// This colour with the given opacity, from 0 (transparent) to 1 (opaque).
		/// </summary>
		public Colour WithAlpha(double alpha) => new Colour((byte)Math.Round(Math.Min(Math.Max(alpha, 0), 1) * 255), R, G, B);

		/// <summary>
		/// This goes through the native colour type and back. Each level moves every channel by 25;
		/// see NativeColourProvider for the limits.
		/// </summary>
		public Colour LighterShade(float level) => Provider.ColourFromNative(Provider.LighterShade(Provider.NativeFromColour(this), level));

		public Colour DarkerShade(float level = 1f) => Provider.ColourFromNative(Provider.DarkerShade(Provider.NativeFromColour(this), level));

		/// <summary>
		/// An image of the given size filled with this colour.
		/// </summary>
		public Image ToImage(int width, int height) => Image.FromColour(this, width, height);

		static INativeColourProvider Provider => Bootstrapper.ColourProvider;

		public bool Equals(Colour other) => A == other.A && R == other.R && G == other.G && B == other.B;
		public override bool Equals(object obj) => obj is Colour other && Equals(other);
		/// <summary>
		/// All four bytes are packed into one int, so two different colours never share a hash.
		/// </summary>
		public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;
		public static bool operator ==(Colour left, Colour right) => left.Equals(right);
		public static bool operator !=(Colour left, Colour right) => !left.Equals(right);

		/// <summary>
		/// Alpha comes first, so opaque red prints as #FFFF0000.
		/// </summary>
		public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";

		public static implicit operator Color(Colour colour) => Color.FromArgb(colour.A, colour.R, colour.G, colour.B);
		public static implicit operator Colour(Color colour) => FromARGB(colour.A, colour.R, colour.G, colour.B);
		/// <summary>
		/// Each conversion makes a new brush.
		/// </summary>
		public static implicit operator SolidColorBrush(Colour colour) => new SolidColorBrush(colour);
	}
}
