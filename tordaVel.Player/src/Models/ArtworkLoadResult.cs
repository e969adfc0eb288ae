/*
 * Pairs a loaded artwork image of any type with the cache source it came from; both are set once.
 */
namespace tordaVel.Player.Models
{
	public class ArtworkLoadResult<TImage>
	{
		public ArtworkLoadResult(TImage artwork, CacheSource cacheSource)
		{
			Artwork = artwork;
			CacheSource = cacheSource;
		}

		public TImage Artwork { get; }
		public CacheSource CacheSource { get; }
	}
}
