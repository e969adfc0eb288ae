using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using WelbeBex.Xplat.UI;

namespace WelbeBex.Graphics.Icons
{
	/// <summary>
	/// The solid style of Font Awesome 5 Pro, loaded from the bundled fonts, with the icons the apps use.
	/// </summary>
	public class FontAwesomeProSolid : IXIconSource
	{
		static readonly Dictionary<string, int> Codepoints = new Dictionary<string, int>
		{
			["backward"] = 0xf04a,
			["ban"] = 0xf05e,
			["chevron-left"] = 0xf053,
			["chevron-right"] = 0xf054,
			["cloud-download"] = 0xf0ed,
			["cog"] = 0xf013,
			["compact-disc"] = 0xf51f,
			["drum"] = 0xf569,
			["ellipsis-h"] = 0xf141,
			["envelope"] = 0xf0e0,
			["forward"] = 0xf04e,
			["heart-rate"] = 0xf5f8,
			["info-circle"] = 0xf05a,
			["list-alt"] = 0xf022,
			["music"] = 0xf001,
			["pause"] = 0xf04c,
			["play"] = 0xf04b,
			["plus"] = 0xf067,
			["random"] = 0xf074,
			["repeat-alt"] = 0xf364,
			["sliders-h"] = 0xf1de,
			["star"] = 0xf005,
			["trash-alt"] = 0xf2ed,
			["user-circle"] = 0xf2bd,
			["users"] = 0xf0c0,
			["volume"] = 0xf6a8,
		};

		public FontAwesomeProSolid()
		{
			var fontsFolder = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Bootstrapper.BundledFontsBasePath ?? "") + Path.DirectorySeparatorChar);
			Typeface = new Typeface(new FontFamily(fontsFolder, "./#Font Awesome 5 Pro"), FontStyles.Normal, FontWeights.Black, FontStretches.Normal);
		}

		public Typeface Typeface { get; }

		public string GetGlyph(string iconName) => Codepoints.TryGetValue(iconName, out var codepoint) ? char.ConvertFromUtf32(codepoint) : null;
	}
}
