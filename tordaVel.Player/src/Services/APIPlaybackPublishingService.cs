/*
 * Turns each play or pause event into a device ping for the API. The ping carries the device ID
 * from settings, the current local time, whether playback is running, and the media's ID. Any
 * exception from building or sending the ping is caught and logged as a warning. Publishing
 * therefore never throws to the player that reports the event.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using tordaVel.API.Models;
using tordaVel.Player.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// Publishes each play and pause to the API, as a ping of what the device plays.
    /// </summary>
    public class APIPlaybackPublishingService : IPlaybackPublishingService
    {
        public APIPlaybackPublishingService(ILogger<APIPlaybackPublishingService> log, ISettingsService settings, IAPIClient api)
        {
            Log = log;
            Settings = settings;
            API = api;
        }

        ILogger Log { get; }
        ISettingsService Settings { get; }
        IAPIClient API { get; }

        public async Task PublishEventAsync(PlaybackEventType eventType, IAudioMedia media, TimeSpan? position, TimeSpan? duration)
        {
            try
            {
                // Each ping gets its own 10-second timeout. A null media sends a null MediaID, and
                // only Play counts as playing.
                await API.UpdateDevicePingAsync(new DevicePing
                {
                    UDID = Settings.DeviceID,
                    DeviceTimestamp = DateTimeOffset.Now,
                    Playing = eventType == PlaybackEventType.Play,
                    MediaID = media?.ID,
                }, new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token);
            }
            catch (Exception ex)
            {
                // The exception stops here, so playback goes on whether or not the ping was sent.
                Log.Warning($"Couldn't publish the {eventType} of {media}.", ex);
            }
        }
    }
}
