/*
 * Satisfies IPlaybackPublishingService by ignoring every argument and returning an already
 * completed task, so awaiting callers go on at once.
 */
using System;
using System.Threading.Tasks;
using tordaVel.Player.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// Publishes playback to no one.
    /// </summary>
    public class NullPlaybackPublishingService : IPlaybackPublishingService
    {
        public Task PublishEventAsync(PlaybackEventType eventType, IAudioMedia media, TimeSpan? position, TimeSpan? duration) => Task.CompletedTask;
    }
}
