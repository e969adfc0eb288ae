using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TagLib;
using WelbeBex;
using WelbeBex.Xplat;
using WelbeBex.Xplat.UI;

using tordaVel.Player.Models;
using tordaVel.Player.Services;
using File = TagLib.File;
using Image = WelbeBex.Xplat.UI.Image;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// Lookup order is memory cache, disk cache, native library, embedded tags, client logo for
    /// adverts, then the default. The result is then resized, optionally blurred, and cached.
    /// Subclasses supply the blur, and the other hooks return null here.
    /// </summary>
    public abstract class XplatImageArtworkService : IArtworkService<WelbeBex.Xplat.UI.Image>
    {
        #region Member Variables
        /// <summary>
        /// This image is shared by every result that falls back to the default, so it is never
        /// disposed here.
        /// </summary>
        private WelbeBex.Xplat.UI.Image defaultArtwork;
        #endregion


        #region Computed Properties
        /// <summary>
        /// Artwork memory cache shared by all instances of this class.
        /// </summary>
        private static readonly MemoryCache memoryCache = new MemoryCache();

        /// <summary>
        /// App logger
        /// </summary>
        protected Microsoft.Extensions.Logging.ILogger Log => Once<Microsoft.Extensions.Logging.ILogger>.Get(() => (Microsoft.Extensions.Logging.ILogger)App.ServiceProvider.GetService(typeof(Microsoft.Extensions.Logging.ILogger)));

        /// <summary>
        /// App interface service
        /// </summary>
        private IApplication Application => Once<IApplication>.Get(() => (IApplication)App.ServiceProvider.GetService(typeof(IApplication)));
        private IAccountService Account => Once<IAccountService>.Get(() => (IAccountService)App.ServiceProvider.GetService(typeof(IAccountService)));
        #endregion


        #region Methods

        /// <summary>
        /// Loads & returns the default artwork image.
        /// </summary>
        ///
        /// <returns>
        /// Default artwork image.
        /// </returns>
        public async Task<WelbeBex.Xplat.UI.Image> LoadDefaultArtworkAsync()
        {
            if (defaultArtwork != null)
            {
                return defaultArtwork;
            }

            // The bundle is loaded off the caller's thread and kept for later calls.
            return await Task.Run(() =>
            {
                defaultArtwork = WelbeBex.Xplat.UI.Image.FromBundle("default_artwork");
                return defaultArtwork;
            });
        }

        /// <summary>
        /// Asynchronously loads the artwork image for the media item provided at the
        /// size provided.
        /// </summary>
        ///
        /// <param name="mediaItem">
        /// Media item for which to load artwork.  Can be <c>null</c> to load default
        /// artwork.
        /// </param>
        /// <param name="squareSize">
        /// Size (in points) of the square to render; the longest edge of the source
        /// artwork image is resized to <c>squareSize</c>x<c>squareSize</c> then center
        /// cropped.
        /// </param>
        /// <param name="blurRadius">
        /// Desired blur radius.
        /// </param>
        /// <param name="allowMemoryCaching">
        /// <para>Whether or not the media player should memory cache the artwork image
        /// (<c>true</c>) or not (<c>false</c>).</para>
        /// <para>If <c>true</c>, memory cache will be checked first for the requested
        /// artwork image and, if it isn't available, a memory cached copy will be put
        /// in the cache when it becomes available (either through being decoded from
        /// embedded artwork or file cache).  If <c>false</c>, the memory cache won't be
        /// checked first and cached artwork images are purged as soon as they are no
        /// longer needed.</para>
        /// <para>Either way, requested artwork images remain in the file cache so
        /// artwork doesn't need to be deconstructed again in the future unless it is
        /// being manually purged.</para>
        /// </param>
        /// <param name="cancellationToken">
        /// Cancellation token.
        /// </param>
        ///
        /// <returns>
        /// Loaded artwork image, or the default artwork image if no artwork exists for
        /// the item provided.
        /// </returns>
        public async Task<ArtworkLoadResult<WelbeBex.Xplat.UI.Image>> LoadArtworkAsync(IAudioMedia mediaItem, int squareSize, float blurRadius, bool allowMemoryCaching, CancellationToken cancellationToken)
        {
            // Negative radii mean no blur, so they share the unblurred cache key.
            if (blurRadius < 0)
            {
                blurRadius = 0;
            }

            // For example, item 42 at 300 gives 42_300x300 or 42_300x300_blurred. The radius
            // itself is not in the key, so different radii share one entry. The size here is taken
            // before clamping, so requests for 1000 and 750 are stored separately although both
            // hold 750 px images. The key also names the disk cache file.
            string cacheKey = $"{(mediaItem != null ? mediaItem.ID : "default")}_{squareSize}x{squareSize}{(blurRadius > 0 ? "_blurred" : "")}";


            // First try the memory cache.
            WelbeBex.Xplat.UI.Image cachedImage = memoryCache.Get(cacheKey);
            if (cachedImage != null)
            {
                Log.Debug($"[Artwork {cacheKey}] Mem cache hit. Image size: {cachedImage.PixelWidth}x{cachedImage.PixelHeight} (pixels), {cachedImage.Width}x{cachedImage.Height} (scaled), Scale: {cachedImage.Scale}");
                return new ArtworkLoadResult<WelbeBex.Xplat.UI.Image>(cachedImage, CacheSource.Memory);
            }

            Log.Debug("[Artwork " + cacheKey + "] Mem cache miss.");


            // Everything past the memory cache runs on the thread pool.
            return await Task.Run(async () =>
            {
                WelbeBex.Xplat.UI.Image image = null;
                WelbeBex.Xplat.UI.Image defaultImage = await LoadDefaultArtworkAsync();

                CacheSource source = CacheSource.Uncached;

                try
                {
                    // For example, 0 becomes 1 and 2000 becomes 750.
                    squareSize = squareSize.Clamp(1, 750); // Don't go too big & don't allow 0 or -ve.


                    // Try loading the requested image from the disk cache.
                    var cachedImagePath = new FileInfo(Path.Combine(Application.CacheDirectory(), $"{cacheKey}.png"));
                    if (cachedImagePath.Exists)
                    {
                        try
                        {
                            image = WelbeBex.Xplat.UI.Image.FromFile(cachedImagePath);
                            // Cancellation is checked after each slow step. The catch filters let
                            // OperationCanceledException through, and the outer handler rethrows
                            // it.
                            cancellationToken.ThrowIfCancellationRequested();

                            if (image != null)
                            {
                                Log.Debug($"[Artwork {cacheKey}] Disk cache hit. Image size: {image.PixelWidth}x{image.PixelHeight} (pixels), {image.Width}x{image.Height} (scaled), Scale: {image.Scale}");

                                if (allowMemoryCaching)
                                {
                                    memoryCache.Put(cacheKey, image);
                                }

                                source = CacheSource.Storage;
                            }
                        }
                        catch (Exception ex) when (!(ex is OperationCanceledException))
                        {
                            Log.Error("[Artwork " + cacheKey + "] Couldn't decode artwork from disk cache file. Going to try & delete it.", ex);

                            try
                            {
                                cachedImagePath.Delete();
                                cancellationToken.ThrowIfCancellationRequested();
                            }
                            catch (Exception ex2)
                            {
                                Log.Warning("[Artwork " + cacheKey + "] Failed to delete disk cache file.", ex2);
                            }
                        }
                    }


                    // As a last resort, if the requested image wasn't in the memory or disk caches try & decode if from the back of
                    // the appropriate source.
                    if (image == null)
                    {
                        Log.Debug("[Artwork " + cacheKey + "] Mem & disk cache miss.");

                        if (mediaItem != null)
                        {
                            // If it's a local file, first attempt to grab it from the native media library, or meta data, if we can & if the file hasn't been
                            // deleted by the user.
                            image = await LoadNativeMediaArtworkAsync(mediaItem, cancellationToken);
                            cancellationToken.ThrowIfCancellationRequested();
                            // Tags are read only for file URLs, because the tag reader opens the
                            // local path.
                            if (image == null && mediaItem.URL.IsFile)
                            {
                                byte[] artworkData = null;

                                try
                                {
                                    var file = File.Create(new TagLibFileUriAbstraction(mediaItem.URL));
                                    cancellationToken.ThrowIfCancellationRequested();


                                    var pictures = file.Tag.Pictures;
                                    // The front cover is preferred; otherwise the first picture of
                                    // any type is used.
                                    artworkData = pictures.Filter(i => i.Type == PictureType.FrontCover).FirstOrDefault()?.Data.Data;
                                    if (artworkData == null)
                                    {
                                        artworkData = pictures.FirstOrDefault()?.Data.Data;
                                    }
                                }
                                catch (Exception ex) when (!(ex is OperationCanceledException))
                                {
                                    Log.Error("[Artwork " + cacheKey + "] Couldn't extract artwork from metadata.", ex);
                                }


                                // Attempt to decode artwork best suiting a square of the size provided.
                                if (artworkData != null)
                                {
                                    try
                                    {
                                        image = await DecodeImageAtBestSizeAsync(artworkData, squareSize, cancellationToken);
                                        cancellationToken.ThrowIfCancellationRequested();
                                    }
                                    catch (Exception ex) when (!(ex is OperationCanceledException))
                                    {
                                        Log.Error("[Artwork " + cacheKey + "] Couldn't decode artwork extracted from metadata.", ex);
                                    }


                                    // Fall back to ignoring size setting.
                                    if (image == null)
                                    {
                                        // If sized decoding fails or returns null, as the base
                                        // hook always does, the full image is decoded at its own
                                        // size.
                                        image = WelbeBex.Xplat.UI.Image.FromData(artworkData);
                                        cancellationToken.ThrowIfCancellationRequested();
                                    }
                                }
                            }

                            // If that failed, for advertisements display the tordaVel configured client logo.
                            if (image == null && mediaItem.IsAdvertisement && Account.ClientLogoImage != null)
                            {
                                try
                                {
                                    image = await GenerateClientLogoImageAsync(Account.ClientLogoImage, squareSize, cancellationToken);
                                    cancellationToken.ThrowIfCancellationRequested();
                                }
                                catch (Exception ex)
                                {
                                    Log.Error("Failed to generate artwork image from client logo.", ex);
                                }
                            }
                        }
                    }


                    // If that failed too, then we fall back to the default artwork.
                    if (image == null)
                    {
                        image = defaultImage;
                        cancellationToken.ThrowIfCancellationRequested();
                    }


                    // Resize the image if necessary.
                    var scaledImage = image.ResizedImage(squareSize, squareSize, WelbeBex.Xplat.UI.Image.ResizeMode.ScaleToFill, HorizontalGravity.Centre, VerticalGravity.Middle, Colour.Transparent);
                    cancellationToken.ThrowIfCancellationRequested();


                    // Replace the original if we had to scale it.
                    if (scaledImage != image)
                    {
                        // The shared default image must stay undisposed, because later calls and
                        // other results still use it.
                        if (image != defaultImage)
                        {
                            image.Dispose();
                        }

                        image = scaledImage;
                    }


                    // Blur, unless it's the blurred image from the disk cache.
                    if (blurRadius > 0 && source != CacheSource.Storage)
                    {
                        var blurredImage = await BlurImageAsync(image, blurRadius, cancellationToken);
                        if (blurredImage != image)
                        {

                            if (image != defaultImage)
                            {
                                image.Dispose();
                            }

                            image = blurredImage;
                        }

                        cancellationToken.ThrowIfCancellationRequested();
                    }


                    if (allowMemoryCaching)
                    {
                        memoryCache.Put(cacheKey, image);
                    }

                    // Only newly built images are written, and the save is not awaited.
                    // Default-artwork results are saved under the item key too, so later loads for
                    // that key come from disk without retrying the sources.
                    if (source != CacheSource.Storage)
                    {
                        // Save.
                        Task.Run(() =>
                        {
                            Log.Debug("[Artwork " + cacheKey + "] Saving to storage.");
                            try
                            {
                                image.SaveAsPNG(cachedImagePath);
                            }
                            catch (Exception ex)
                            {
                                Log.Warning("[Artwork " + cacheKey + "] Failed to save PNG.", ex);
                            }
                        });
                    }
                }
                catch (OperationCanceledException)
                {
                    Log.Debug("Artwork load cancelled. Calling code to handle.");
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Warning("Failed to load artwork.", ex);

                    image = defaultImage;
                    source = CacheSource.Uncached;
                }

                return new ArtworkLoadResult<WelbeBex.Xplat.UI.Image>(image, source);
            });
        }

        /// <summary>
        /// Asynchronously purges cached artwork for a given source.
        /// </summary>
        ///
        /// <param name="cacheSource">
        /// Cache(s) to purge.
        /// </param>
        public async Task PurgeCacheAsync(CacheSource cacheSource)
        {
            // Memory eviction clears every entry, because the cache is shared by all instances.
            if (cacheSource == CacheSource.Memory)
            {
                memoryCache.EvictAll();
            }
            else if (cacheSource == CacheSource.Storage)
            {
                throw new NotImplementedException("TODO: implement PurgeCacheAsync for storage.");
            }

            await Task.CompletedTask;
        }


        /// <summary>
        /// Asynchronously attempts to load the artwork image for the media item
        /// provided from the native media library, if possible.  May return
        /// <c>null</c>.
        /// </summary>
        /// 
        /// <param name="mediaItem">
        /// Media item for which to load artwork.  Can be any type of media source.
        /// </param>
        /// <param name="cancellationToken">
        /// For cancellation token.
        /// </param>
        ///
        /// <returns>
        /// Artwork image, or <c>null</c> if native media is not available on the
        /// current platform and/or if native media does not have artwork for the item
        /// provided.
        /// </returns>
        protected virtual async Task<WelbeBex.Xplat.UI.Image> LoadNativeMediaArtworkAsync(IAudioMedia mediaItem, CancellationToken cancellationToken)
        {
            // Returning null here moves loading on to embedded tags.
            await Task.CompletedTask;
            return null;
        }

        protected virtual async Task<WelbeBex.Xplat.UI.Image> DecodeImageAtBestSizeAsync(byte[] imageData, int squareSize, CancellationToken cancellationToken)
        {
            await Task.CompletedTask;
            return null;
        }

        protected abstract Task<WelbeBex.Xplat.UI.Image> BlurImageAsync(WelbeBex.Xplat.UI.Image sourceImage, float blurRadius, CancellationToken cancellationToken);

        protected virtual async Task<WelbeBex.Xplat.UI.Image> GenerateClientLogoImageAsync(byte[] clientLogoPNGData, int squareSize, CancellationToken cancellationToken)
        {
            await Task.CompletedTask;
            return null;
        }


        /// <summary>
        /// Media artwork memory cache.
        /// </summary>
        class MemoryCache : LruCache<string, WelbeBex.Xplat.UI.Image>
        {
            /// <summary>
            /// The budget is 10,485,760 bytes, i.e. 10 MiB.
            /// </summary>
            public MemoryCache() : base(10485760)
            {
            }

            protected override int SizeOf(string key, WelbeBex.Xplat.UI.Image value)
            {
                // Size is estimated at 4 bytes per pixel of the scaled Width and Height. For
                // example, 300x300 counts 360,000 bytes, so about 29 such images fit.
                return (int)(value.Width * value.Height * 4);
            }
        }


        /// <summary>
        /// Taglib-sharp requires a custom IFileAbstraction to read from a file
        /// referenced via URI instead of a name/path.
        /// </summary>
        class TagLibFileUriAbstraction : File.IFileAbstraction
        {
            public TagLibFileUriAbstraction(Uri fileURI)
            {
                // Non-file URIs are rejected up front because ReadStream opens LocalPath.
                if (!fileURI.IsFile)
                {
                    throw new ArgumentException($"{nameof(fileURI)} must be a valid file URI (i.e. {nameof(fileURI.IsFile)} = true).", nameof(fileURI));
                }


                FileURI = fileURI;
            }


            /// <summary>
            /// File URI to read.
            /// </summary>
            private Uri FileURI { get; }


            /// <summary>
            /// File name.  File URI must be a valid file URI.
            /// </summary>
            public string Name => Path.GetFileName(FileURI.AbsolutePath);


            /// <summary>
            /// Stream to use for reading.
            /// </summary>
            public Stream ReadStream => System.IO.File.OpenRead(FileURI.LocalPath);


            /// <summary>
            /// Not implemented.
            /// </summary>
            public Stream WriteStream => throw new NotSupportedException();


            /// <summary>
            /// Closes the stream provided.
            /// </summary>
            /// 
            /// <param name="stream">
            /// Stream to close.
            /// </param>
            public void CloseStream(Stream stream)
            {
                try
                {
                    // Close errors are ignored so a failing close can't abort tag reading.
                    stream.Close();
                }
                catch { }
            }
        }
        #endregion
    }
}
