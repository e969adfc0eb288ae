using System.Windows.Media;

namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// This is used by <see cref="Font"/> to dynamically load a font from any location that's
	/// found (i.e. has the correct file extension) in a specified directory.
	///
	/// This exists as a way of abstracting away from the very different ways that the native platforms require
	/// us to add and use custom fonts.
	/// </summary>
	internal interface INativeFontProvider
	{
		/// <summary>
		/// This should load a font from the directory by looking for a font file with the 
		/// <paramref name="familyName"/> in the filename, and that contains <paramref name="face"/>.
		///
		/// e.g. a call to LoadFont(directory: "dirName", familyName: "Graphik", face: "Medium", size: 12)
		/// should find the font file "dirName/Graphik-Medium.ttf" and use it to return an <see cref="Typeface"/>.
		///
		/// You cannot assume anything about the size hints passed into it by the <paramref name="size"/>
		/// parameter, or the unit that it is represented in.
		/// </summary>
		Typeface LoadFont(string directory, string familyName, string face, FontSizeValue size);
	}
}
