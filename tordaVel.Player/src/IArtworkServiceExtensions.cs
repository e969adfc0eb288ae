/*
 * Shorter overloads of the artwork service's load call that pass 0 for its third argument and,
 * unless the caller says otherwise, allow memory caching.
 */
using System.Threading;
using System.Threading.Tasks;
using tordaVel.Player.Models;
using tordaVel.Player.Services;

namespace tordaVel.Player
{
    public static class IArtworkServiceExtensions
    {
        public static Task<ArtworkLoadResult<TImage>> LoadArtworkAsync<TImage>(this IArtworkService<TImage> service, IAudioMedia mediaItem, int squareSize, CancellationToken cancellationToken = default)
        {
            return service.LoadArtworkAsync(mediaItem, squareSize, 0, true, cancellationToken);
        }

        /// <summary>
        /// Lets the caller turn memory caching off while still passing 0 as the third argument.
        /// </summary>
        public static Task<ArtworkLoadResult<TImage>> LoadArtworkAsync<TImage>(this IArtworkService<TImage> service, IAudioMedia mediaItem, int squareSize, bool allowMemoryCaching, CancellationToken cancellationToken = default)
        {
            return service.LoadArtworkAsync(mediaItem, squareSize, 0, allowMemoryCaching, cancellationToken);
        }
    }
}
