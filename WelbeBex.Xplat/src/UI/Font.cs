using System.Windows.Media;

namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// A face of a font family at a size. A font named by family and face is loaded from the bundled fonts the first
	/// time its typeface is needed.
	/// </summary>
	public class Font
	{
		readonly string familyName;
		readonly string face;
		Typeface typeface;

		public Font(string familyName, string face, float size)
		{
			this.familyName = familyName;
			this.face = face;
			Size = size;
		}

		public Font(Typeface typeface, FontSizeValue size)
		{
			this.typeface = typeface;
			Size = size;
		}

		public FontSizeValue Size { get; }

		/// <summary>
		/// The font is loaded once and then kept. A null fonts path is passed on as empty. A font
		/// built from a typeface never loads.
		/// </summary>
		public Typeface Typeface => typeface ?? (typeface = Bootstrapper.FontProvider.LoadFont(Bootstrapper.BundledFontsBasePath ?? "", familyName, face, Size));
	}
}
