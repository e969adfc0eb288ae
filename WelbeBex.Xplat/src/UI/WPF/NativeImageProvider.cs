/*
 * Loads images from the app's bundle folder, byte arrays, files or a solid colour into frozen WPF
 * bitmaps whose DPI carries the Xplat scale, then reads sizes, tints, resizes and encodes them.
 * Most loaders route through CreateImageAtScale, which sets DPI to 96 times the scale, and
 * GetScale and the scaled size getters read that DPI back. Each new bitmap is frozen before it is
 * returned, so callers get read-only images.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WelbeBex.Xplat.UI.WPF
{
    /// <summary>
    /// Native image provider for Windows platforms
    /// </summary>
    class NativeImageProvider : INativeImageProvider
    {
        public IEnumerable<string> GetBundledFiles(string bundleBasePath)
        {
            // Paths are relative to the application base directory, not the current directory.
            // Only files directly in that folder are enumerated, not those in subfolders.
            return Directory.EnumerateFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, bundleBasePath));
        }

        public BitmapSource ImageFromBundle(String bundlePath, float scale)
        {
            var fullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, bundlePath);
            var image = new BitmapImage(new Uri(fullPath));

            // The bundle image is decoded at 96 DPI and then rebuilt so that its DPI carries the
            // requested scale.
            var resultImage = CreateImageAtScale(image, scale);
            resultImage.Freeze();
            return resultImage;
        }

        public BitmapSource ImageFromData(byte[] data, float scale = 1)
        {
            var image = new BitmapImage();
            using (MemoryStream mem = new MemoryStream(data))
            {
                image.BeginInit();
                image.CreateOptions = BitmapCreateOptions.None;
                // OnLoad decodes the whole image during EndInit, which is why the stream can be
                // disposed when the using block ends, before the image is rescaled.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = mem;
                image.EndInit();
            }
            var resultImage = CreateImageAtScale(image, scale);
            resultImage.Freeze();
            return resultImage;
        }

        public BitmapSource ImageFromFile(FileInfo file, float scale = 1)
        {
            // FullName gives an absolute path, which the single-argument Uri constructor needs.
            var image = new BitmapImage(new Uri(file.FullName));
            var resultImage = CreateImageAtScale(image, scale);
            resultImage.Freeze();
            return resultImage;
        }

        public async Task<ImageLoadResult> ImageFromURLAsync(Uri url, ImageLoadOptions options = null, CancellationTokenSource? cancellationTokenSource = null)
        {
            throw new NotImplementedException("Not yet implemented on Windows.");
        }

        public async Task<ImageLoadResult> ImageFromURLAsync(Uri url, ImageLoadOptions options = null)
        {
            throw new NotImplementedException("Not yet implemented on Windows.");
        }

        /// <summary>
        /// Purge the image bundle cache
        /// </summary>
        public void PurgeBundleCache()
        {
        }

        /// <summary>
        /// Purge the async image download cache - not currently supported on WPF
        /// </summary>
        /// <param name="cacheSource"></param>
        public void PurgeDownloadCacheSource(ImageCacheSource cacheSource)
        {

        }

        /// <summary>
        /// Returns a Bgra32 copy with identical pixels, where only the DPI changes. For example,
        /// scale 2 gives 192 DPI, so a 200-pixel-wide image measures 100 device-independent units.
        /// </summary>
        public BitmapSource CreateImageAtScale(BitmapSource sourceImage, float scale)
        {
            var dpi = 96.0 * scale;
            sourceImage = new FormatConvertedBitmap(sourceImage, PixelFormats.Bgra32, null, 0); // The copy below is of 32-bit pixels

            var width = sourceImage.PixelWidth;
            var height = sourceImage.PixelHeight;
            // After conversion every pixel is 4 bytes, so a 10 by 5 image has stride 40 and a
            // 200-byte buffer.
            var stride = width * 4;
            var pixels = new byte[stride * height];
            sourceImage.CopyPixels(pixels, stride, 0);
            return BitmapSource.Create(width, height, dpi, dpi, PixelFormats.Bgra32, null, pixels, stride);
        }

        public BitmapSource ImageFromColour(Colour colour, int width, int height, float scale)
        {
            var colors = new List<Color>();
            colors.Add((Color)colour);
            var myPalette = new BitmapPalette(colors);

            // Indexed8 uses one byte per pixel, so the stride is the width. The zeroed array
            // points every pixel at palette entry 0, the single given colour.
            var image = BitmapSource.Create(width, height, 96 * scale, 96 * scale, PixelFormats.Indexed8, myPalette, new Byte[width * height], width);
            image.Freeze();
            return image;
        }

        public float GetScaledWidth(BitmapSource image)
        {
            // Width is in device-independent units, so it equals pixel width times 96 over DpiX.
            // For example, 200 pixels at 192 DPI gives 100.
            return (float)image.Width;
        }

        public float GetScaledHeight(BitmapSource image)
        {
            return (float)image.Height;
        }

        public int GetPixelWidth(BitmapSource image)
        {
            return image.PixelWidth;
        }

        public int GetPixelHeight(BitmapSource image)
        {
            return image.PixelHeight;
        }

        public float GetScale(BitmapSource image)
        {
            // This reverses the DPI set by CreateImageAtScale, for example 192 DPI gives 2.
            return (float)(image.DpiX / 96);
        }

        public BitmapSource TintImage(BitmapSource image, Colour tintColour)
        {
            // The pixels are read as 4 bytes each in blue, green, red, alpha order, the layout
            // CreateImageAtScale produces.
            var stride = image.PixelWidth * 4;
            var pixels = new byte[image.PixelHeight * stride];
            image.CopyPixels(pixels, stride, 0);

            // Every colour channel is overwritten and alpha is kept, so the result is the image's
            // silhouette filled in the tint colour.
            for (var pixel = 0; pixel < pixels.Length; pixel++)
            {
                switch (pixel % 4)
                {
                    case 0:
                        pixels[pixel] = tintColour.B;
                        break;
                    case 1:
                        pixels[pixel] = tintColour.G;
                        break;
                    case 2:
                        pixels[pixel] = tintColour.R;
                        break;
                    case 3: // Keep the alpha
                        break;
                }
            }

            // The tinted pixels keep the source DPI, so the scale does not change.
            var writeable = new WriteableBitmap(image.PixelWidth, image.PixelHeight, image.DpiX, image.DpiY, PixelFormats.Bgra32, null);
            writeable.WritePixels(new Int32Rect(0, 0, writeable.PixelWidth, writeable.PixelHeight), pixels, stride, 0);
            writeable.Freeze();
            return writeable;
        }

        /// <summary>
        /// Sizes are in pixels. Aspect fit letterboxes the image inside the target, scale to fill
        /// crops the overflow by gravity, and any other mode throws.
        /// </summary>
        public BitmapSource ResizeImage(BitmapSource image, int width, int height, Image.ResizeMode mode, HorizontalGravity horizontalGravity, VerticalGravity verticalGravity, Colour fillColour)
        {
            // Keep ratio
            var currentSize = new Size(image.PixelWidth, image.PixelHeight);
            var desiredSize = new Size(width, height);

            // Don't scale if not needed
            if (currentSize == desiredSize)
                return image;

            // For example, a 400 by 200 image resized to 100 by 100 gives ratioX 0.25 and ratioY
            // 0.5.
            var ratioX = desiredSize.Width / (float)currentSize.Width;
            var ratioY = desiredSize.Height / (float)currentSize.Height;
            BitmapSource? result = null;
            if (mode == Image.ResizeMode.ResizeAspectFit)
            {
                // Taking the smaller ratio keeps the whole image inside the box. In the example,
                // 0.25 gives a 100 by 50 image.
                var ratio = Math.Min(ratioX, ratioY);

                var transformer = new TransformedBitmap(image, new ScaleTransform(ratio, ratio));
                var resultStride = transformer.PixelWidth * 4;
                var resultPixels = new byte[resultStride * transformer.PixelHeight];
                transformer.CopyPixels(resultPixels, resultStride, 0);

                var fillStride = desiredSize.Width * 4;
                var fillPixels = new byte[desiredSize.Height * fillStride];
                // When the fill alpha is 0, the zeroed buffer is left as transparent pixels.
                if (fillColour.A > 0)
                {
                    for (var pixel = 0; pixel < fillPixels.Length; pixel++)
                    {
                        switch (pixel % 4)
                        {
                            case 0:
                                fillPixels[pixel] = fillColour.B;
                                break;
                            case 1:
                                fillPixels[pixel] = fillColour.G;
                                break;
                            case 2:
                                fillPixels[pixel] = fillColour.R;
                                break;
                            case 3:
                                fillPixels[pixel] = fillColour.A;
                                break;
                        }
                    }
                }
                var resultFillImage = BitmapSource.Create(desiredSize.Width, desiredSize.Height, image.DpiX, image.DpiY, PixelFormats.Bgra32, null, fillPixels, fillStride);
                var writeable = new WriteableBitmap(resultFillImage);
                // This centres the scaled image. In the example, x is 0 and y is (100 - 50) / 2 =
                // 25.
                var x = (int)Math.Round((desiredSize.Width - transformer.PixelWidth) / 2f);
                var y = (int)Math.Round((desiredSize.Height - transformer.PixelHeight) / 2f);
                // The whole scaled image is copied from its origin into the fill bitmap at offset
                // x, y.
                writeable.WritePixels(new Int32Rect(0, 0, transformer.PixelWidth, transformer.PixelHeight), resultPixels, resultStride, x, y);

                result = writeable;
            }
            else if (mode == Image.ResizeMode.ScaleToFill)
            {
                // Taking the larger ratio covers the whole box. In the example, 0.5 gives 200 by
                // 100, so 100 pixels overflow horizontally.
                var ratio = Math.Max(ratioX, ratioY);
                var transformer = new TransformedBitmap(image, new ScaleTransform(ratio, ratio));

                // Keep the side of the overflow that the gravity names
                var overflowX = Math.Max(transformer.PixelWidth - desiredSize.Width, 0);
                var overflowY = Math.Max(transformer.PixelHeight - desiredSize.Height, 0);
                // With 100 pixels of overflow, Left crops from 0, Right crops from 100, and any
                // other gravity crops from 50.
                var x = horizontalGravity == HorizontalGravity.Left ? 0 : horizontalGravity == HorizontalGravity.Right ? overflowX : overflowX / 2;
                var y = verticalGravity == VerticalGravity.Top ? 0 : verticalGravity == VerticalGravity.Bottom ? overflowY : overflowY / 2;

                // Using Min keeps the crop inside the scaled bitmap if rounding leaves it slightly
                // smaller than the target.
                result = new CroppedBitmap(transformer, new Int32Rect(x, y, Math.Min(desiredSize.Width, transformer.PixelWidth), Math.Min(desiredSize.Height, transformer.PixelHeight)));
            }
            else
            {
                throw new NotImplementedException($"ResizeMode '{mode}' not yet supported in Windows.");
            }

            // The unchanged input returned early is not frozen again here.
            result?.Freeze();
            return result!;
        }

        public BitmapSource ImageWithScale(BitmapSource image, float scale)
        {
            throw new NotImplementedException();
        }

        public BitmapSource ImageWithScreenScale(BitmapSource image)
        {
            throw new NotImplementedException();
        }

        public void EncodeAsPNG(BitmapSource image, Stream stream)
        {
            var encoder = new PngBitmapEncoder();
            // The PNG holds one frame, and the alpha channel is kept.
            encoder.Frames.Add(BitmapFrame.Create(image));
            encoder.Save(stream);
        }

        public void EncodeAsJPEG(BitmapSource image, Stream stream, int quality, Colour fillColour)
        {
            var drawingVisual = new DrawingVisual();
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                var rect = new Rect(0, 0, image.PixelWidth, image.PixelHeight);
                // JPEG has no alpha channel, so the image is drawn over a rectangle of the fill
                // colour, and transparent areas take that colour.
                drawingContext.DrawRectangle((SolidColorBrush)fillColour, null, rect);
                drawingContext.DrawImage(image, rect);
            }

            // The rectangle is in pixel units and the render target is at 96 DPI, so the output
            // keeps the source's pixel dimensions whatever its scale.
            var renderBitmap = new RenderTargetBitmap(image.PixelWidth, image.PixelHeight, 96, 96, PixelFormats.Pbgra32);
            renderBitmap.Render(drawingVisual);

            var jpegBitmapEncoder = new JpegBitmapEncoder();
            // JpegBitmapEncoder accepts quality levels from 1 to 100 and throws an
            // ArgumentOutOfRangeException for values outside that range.
            jpegBitmapEncoder.QualityLevel = quality;
            jpegBitmapEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));
            jpegBitmapEncoder.Save(stream);
        }

        public void DisposeImage(BitmapSource image)
        {
        }
    }
}
