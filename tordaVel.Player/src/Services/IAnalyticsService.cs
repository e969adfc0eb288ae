using System.Threading.Tasks;
using tordaVel.Player.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// Records what happens to media, and sends the records to the API in batches.
    /// </summary>
    public interface IAnalyticsService
    {
        /// <summary>
        /// These only queue an event; nothing reaches the API until UploadTrackedEventsBatchAsync.
        /// </summary>
        void TrackMediaPlayback(IAudioMedia media);
        void TrackFailedPlayback(IAudioMedia media);
        void TrackSongFavourite(ISong song);
        void TrackSongBlock(ISong song);

        Task UploadTrackedEventsBatchAsync();
    }
}
