namespace WelbeBex.Graphics
{
	/// <summary>
	/// A colour for the graphics library: alpha, red, green and blue, each 0 to 255.
	/// </summary>
	public struct XColour
	{
		public XColour(byte a, byte r, byte g, byte b)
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

		public static explicit operator XColour(Xplat.UI.Colour colour) => new XColour(colour.A, colour.R, colour.G, colour.B);
	}
}
