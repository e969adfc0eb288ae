/*
 * Produces a blurred copy of artwork by rendering the image as a blurred, slightly enlarged canvas
 * background into a bitmap with the source's pixel size and DPI. The work runs on a dedicated STA
 * thread, as WPF visuals require. Its result or exception comes back through a
 * TaskCompletionSource.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using WelbeBex.Xplat.UI;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Image = WelbeBex.Xplat.UI.Image;

namespace tordaVel.Player.Services
{
    public class WPFArtworkService : XplatImageArtworkService
    {
        protected override async Task<Image> BlurImageAsync(Image sourceImage, float blurRadius, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<Image>();
            var thread = new Thread(() =>
            {
                try
                {
                    var source = (BitmapSource)sourceImage;

                    // Scaling by 1.1 about the centre means the fixed-size render target keeps the
                    // middle of the blurred image and drops a band around its edges.
                    var canvas = new Canvas
                    {
                        Background = new ImageBrush { ImageSource = source },
                        Effect = new BlurEffect { Radius = blurRadius },
                        RenderTransform = new ScaleTransform(1.1, 1.1, source.PixelWidth / 2, source.PixelHeight / 2)
                    };

                    System.Windows.Size size = new System.Windows.Size(source.PixelWidth, source.PixelHeight);
                    // Measure and Arrange give the off-screen canvas its layout size, which it
                    // needs before it can be rendered.
                    canvas.Measure(size);
                    canvas.Arrange(new Rect(size));

                    var renderedBackground = new RenderTargetBitmap(source.PixelWidth, source.PixelHeight, source.DpiX, source.DpiY, PixelFormats.Pbgra32);

                    renderedBackground.Render(canvas);
                    // Freezing makes the bitmap usable from threads other than the one that
                    // created it; this thread ends after setting the result.
                    renderedBackground.Freeze();
                    
                    tcs.TrySetResult(renderedBackground);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return await tcs.Task;
        }
    }
}
