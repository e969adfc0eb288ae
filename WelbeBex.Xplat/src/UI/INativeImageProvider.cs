/*
 * Declares what a platform backend supplies for images, all as WPF BitmapSource values. It covers
 * loading from bundle paths, bytes, files, URLs or a solid colour, reading scaled and pixel sizes
 * plus the scale, producing tinted, resized or rescaled images, encoding to PNG or JPEG streams,
 * and disposing images and purging caches. Only the URL loader is asynchronous, returning a Task
 * of ImageLoadResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using WelbeBex.Xplat.UI;

namespace WelbeBex.Xplat.UI
{
    /// <summary>
    /// No access modifier is given, so the interface is internal to its assembly.
    /// </summary>
    interface INativeImageProvider
    {
        IEnumerable<String> GetBundledFiles(String bundleBasePath);

        BitmapSource ImageFromBundle(String bundlePath, float scale);
        BitmapSource ImageFromData(byte[] data, float scale);
        BitmapSource ImageFromFile(FileInfo file, float scale);
        Task<ImageLoadResult> ImageFromURLAsync(Uri url, ImageLoadOptions options = null);
        BitmapSource ImageFromColour(Colour colour, int width, int height, float scale);

        float GetScaledWidth(BitmapSource image);
        float GetScaledHeight(BitmapSource image);

        int GetPixelWidth(BitmapSource image);
        int GetPixelHeight(BitmapSource image);

        float GetScale(BitmapSource image);

        BitmapSource TintImage(BitmapSource image, Colour tintColour);
        BitmapSource ResizeImage(BitmapSource image, int width, int height, Xplat.UI.Image.ResizeMode mode, HorizontalGravity horizontalGravity, VerticalGravity verticalGravity, Colour fillColour);
        BitmapSource ImageWithScale(BitmapSource image, float scale);
        BitmapSource ImageWithScreenScale(BitmapSource image);

        void EncodeAsPNG(BitmapSource image, Stream stream);
        void EncodeAsJPEG(BitmapSource image, Stream stream, int quality, Colour fillColour);

        void DisposeImage(BitmapSource image);
        void PurgeBundleCache();
        void PurgeDownloadCacheSource(ImageCacheSource cacheSource);
    }
}
