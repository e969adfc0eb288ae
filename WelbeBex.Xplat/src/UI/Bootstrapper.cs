using WelbeBex.Xplat.UI.WPF;

namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// The one place that tells the library what it runs on and where its bundled images and fonts are, and that
	/// holds the native providers behind <see cref="Colour"/>, <see cref="Image"/> and <see cref="Font"/>.
	/// </summary>
	public static class Bootstrapper
	{
		public class Configuration
		{
			public IHostInfo HostInfo { get; set; }

			/// <summary>
			/// The folder of the bundled images, relative to the app's folder.
			/// </summary>
			public string BundledImagesBasePath { get; set; }

			/// <summary>
			/// The folder of the bundled fonts, relative to the app's folder.
			/// </summary>
			public string BundledFontsBasePath { get; set; }
		}

		/// <summary>
		/// Init only copies these settings. Call it before any bundled image or font is loaded,
		/// since both read these paths.
		/// </summary>
		public static void Init(Configuration configuration)
		{
			HostInfo = configuration.HostInfo;
			BundledImagesBasePath = configuration.BundledImagesBasePath;
			BundledFontsBasePath = configuration.BundledFontsBasePath;
		}

		/// <summary>
		/// These stay null until Init runs. Image then takes the screen density as 1.
		/// </summary>
		internal static IHostInfo HostInfo { get; private set; }
		internal static string BundledImagesBasePath { get; private set; }
		internal static string BundledFontsBasePath { get; private set; }

		/// <summary>
		/// The providers are built with the class, not by Init, so colour methods work before Init
		/// is called.
		/// </summary>
		internal static INativeColourProvider ColourProvider { get; } = new NativeColourProvider();
		internal static INativeImageProvider ImageProvider { get; } = new NativeImageProvider();
		internal static INativeFontProvider FontProvider { get; } = new NativeFontProvider();
	}
}
