using System;
using System.Threading.Tasks;
using tordaVel.Player.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// Tells others what the player plays.
    /// </summary>
    public interface IPlaybackPublishingService
    {
        /// <summary>
        /// Position and duration are nullable; pass null when there is none to give.
        /// </summary>
        Task PublishEventAsync(PlaybackEventType eventType, IAudioMedia media, TimeSpan? position, TimeSpan? duration);
    }
}
