using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// An image at a scale: its size in points is its size in pixels divided by the scale.
	/// </summary>
	public class Image : IDisposable
	{
		public enum ResizeMode
		{
			/// <summary>
			/// The whole image, scaled to fit, on the fill colour.
			/// </summary>
			ResizeAspectFit,

			/// <summary>
			/// The image scaled to cover the whole size, the overflow cut off on the sides the gravities leave out.
			/// </summary>
			ScaleToFill
		}

		readonly BitmapSource native;

		Image(BitmapSource native)
		{
			this.native = native;
		}

		static INativeImageProvider Provider => Bootstrapper.ImageProvider;

		/// <summary>
		/// The bundled image of the given name (no extension): of its files name.png, name@2x.png, name@3x.png...,
		/// the one whose scale best fits the screen density.
		/// </summary>
		public static Image FromBundle(string name)
		{
			// Without host info the density counts as 1.
			var density = Bootstrapper.HostInfo?.ScreenDensity ?? 1f;
			string bestFile = null;
			float bestScale = 0;

			foreach (var file in Provider.GetBundledFiles(Bootstrapper.BundledImagesBasePath))
			{
				var fileName = Path.GetFileNameWithoutExtension(file);
				float scale = 1;

				if (fileName != name && !(fileName.StartsWith(name + "@", StringComparison.Ordinal) && fileName.EndsWith("x", StringComparison.Ordinal)
					&& float.TryParse(fileName.Substring(name.Length + 1, fileName.Length - name.Length - 2), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out scale)))
				{
					continue;
				}

				// The smallest scale that covers the density, else the largest there is.
				var better = bestFile == null
					|| (scale >= density ? bestScale < density || scale < bestScale : bestScale < density && scale > bestScale);
				// At density 2.5 with files at scales 1, 2 and 3, scale 3 wins. At density 4 it
				// also wins, as the largest there is.
				if (better)
				{
					bestFile = file;
					bestScale = scale;
				}
			}

			if (bestFile == null)
			{
				// Throws when no file matches; it never returns null.
				throw new FileNotFoundException($"No bundled image named '{name}' in '{Bootstrapper.BundledImagesBasePath}'.");
			}

			// The chosen scale becomes the image's DPI, so its size in points is its pixel size
			// over the scale.
			return new Image(Provider.ImageFromBundle(Path.Combine(Bootstrapper.BundledImagesBasePath, Path.GetFileName(bestFile)), bestScale));
		}

		public static Image FromData(byte[] data, float scale = 1f) => new Image(Provider.ImageFromData(data, scale));

		public static Image FromFile(FileInfo file) => new Image(Provider.ImageFromFile(file, 1f));

		public static Image FromColour(Colour colour, int width, int height) => new Image(Provider.ImageFromColour(colour, width, height, 1f));

		public float Width => Provider.GetScaledWidth(native);

		public float Height => Provider.GetScaledHeight(native);

		public int PixelWidth => Provider.GetPixelWidth(native);

		public int PixelHeight => Provider.GetPixelHeight(native);

		public float Scale => Provider.GetScale(native);

		public Image TintedImage(Colour tintColour) => new Image(Provider.TintImage(native, tintColour));

		/// <summary>
		/// This image at the given pixel size, or this image itself when it has that size already.
		/// </summary>
		public Image ResizedImage(int width, int height, ResizeMode mode, HorizontalGravity horizontalGravity, VerticalGravity verticalGravity, Colour fillColour)
		{
			var resized = Provider.ResizeImage(native, width, height, mode, horizontalGravity, verticalGravity, fillColour);
			// This is a reference check: the provider hands back the same native image when the
			// size already matches, so no new wrapper is made.
			return resized == native ? this : new Image(resized);
		}

		public void SaveAsPNG(FileInfo file)
		{
			// Creates the file, or overwrites it if it exists.
			using (var stream = file.Create())
			{
				Provider.EncodeAsPNG(native, stream);
			}
		}

		public void Dispose() => Provider.DisposeImage(native);

		public static implicit operator Image(BitmapSource source) => source == null ? null : new Image(source);
		/// <summary>
		/// This is explicit because a non-bitmap ImageSource throws InvalidCastException here.
		/// </summary>
		public static explicit operator Image(ImageSource source) => source == null ? null : new Image((BitmapSource)source);
		public static implicit operator ImageSource(Image image) => image?.native;
		public static explicit operator BitmapSource(Image image) => image?.native;
	}
}
