using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;

namespace WelbeBex.Xplat.UI.WPF
{
    /// <summary>
    /// Native font loading on WPF
    /// 
    /// Fonts are loaded from a folder relative to the current directory
    /// </summary>
    public class NativeFontProvider : INativeFontProvider
    {
        /// <summary>
        /// Shared by every instance. The size is not part of the key, so one cached typeface serves
        /// all sizes.
        /// </summary>
        static readonly Dictionary<string, Typeface> cache = new Dictionary<string, Typeface>();

        /// <summary>
        /// Load a font face of the given family from the font files in the given directory, falling back to Arial
        /// </summary>
        public Typeface LoadFont(String directory, String familyName, String face, FontSizeValue size)
        {
            // Check the cache first in case the caller is calling repeatedly
            var cacheKey = $"{familyName.Replace(" ", "")}-{face}";
            // Only fonts found on disk are cached. A fallback result is not, so later calls for it
            // scan the directory again.
            if(!cache.TryGetValue(cacheKey, out Typeface font))
            {
                // Any exception, such as a missing directory or an unreadable file, leads to the
                // Arial fallback below.
                try
                {
                    // We don't have the font names so we need to find them so we can query the fonts
                    var foundFonts = new List<FontFamily>();
                    foreach (var file in Directory.EnumerateFiles(Path.Combine(Environment.CurrentDirectory, directory.Replace("/", "\\")))) // Deal with different slash types for platforms
                    {
                        // Ignore any directories - we don't examine folders within font folders
                        var glyphTypeFace = new GlyphTypeface(new Uri(file)).FamilyNames.Values;
                        var fontFamilyName = String.Join(" ", glyphTypeFace.ToArray());
                        // The folder URI plus "#" and the family name lets FontFamily find the
                        // family among that folder's files.
                        var fontFamilyLocation = $"{new Uri(file.Replace(Path.GetFileName(file), ""), UriKind.RelativeOrAbsolute).AbsoluteUri}/#{fontFamilyName}";
                        var fontFamily = new FontFamily(fontFamilyLocation);
                        foundFonts.Add(fontFamily);
                    }

                    // Once we know the family name, we can query for the font
                    foreach (var foundFont in foundFonts)
                    {
                        foreach (var foundFace in foundFont.GetTypefaces())
                        {
                            // This exact, case-sensitive match uses familyName as passed, spaces
                            // included, while the cache key drops spaces.
                            if (foundFont.FamilyNames.First().Value == familyName)
                            {
                                if (foundFace.FaceNames.First().Value == face)
                                {
                                    font = foundFace;
                                    cache.Add(cacheKey, font);
                                    break;
                                }
                            }
                        }

                        if (font != null)
                            break;
                    }
                }
                catch
                {
                }

                // In case the font can't be loaded on a platform (eg. missing or different paths), fall back to an ok font
                if (font == null)
                {
                    familyName = "Arial"; // Commonly available fallback font
                    // The face is added to the family, e.g. "Arial Bold".
                    font = new Typeface($"{familyName} {face}");
                }
            }

            return font;
        }
    }
}
