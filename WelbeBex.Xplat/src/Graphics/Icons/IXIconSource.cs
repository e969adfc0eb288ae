using System.Windows.Media;

namespace WelbeBex.Graphics.Icons
{
	/// <summary>
	/// An icon font: the typeface that draws its icons, and the glyph of each icon by name.
	/// </summary>
	public interface IXIconSource
	{
		Typeface Typeface { get; }

		/// <summary>
		/// The text that draws the named icon in the <see cref="Typeface"/>, or null when the font has no such icon.
		/// </summary>
		string GetGlyph(string iconName);
	}
}
