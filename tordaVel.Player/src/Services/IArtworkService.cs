using System.Threading;
using System.Threading.Tasks;
using tordaVel.Player.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// The artwork of media, as images of the given type.
    /// </summary>
    public interface IArtworkService<TImage>
    {
        Task<TImage> LoadDefaultArtworkAsync();

        Task<ArtworkLoadResult<TImage>> LoadArtworkAsync(IAudioMedia mediaItem, int squareSize, float blurRadius, bool allowMemoryCaching, CancellationToken cancellationToken);
    }
}
