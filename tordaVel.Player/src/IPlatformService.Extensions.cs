using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using tordaVel.Player.Services;

namespace tordaVel.Player
{
    public static class IPlatformService_Extensions
    {
        /// <summary>
        /// How far the device's clock may be from the server's before it is set.
        /// </summary>
        public static readonly TimeSpan ClockTolerance = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Compares the device's clock with the server's time and sets it to the server's time when they differ.
        /// </summary>
        public static async Task CheckSystemClockAccuracyAsync(this IPlatformService platform, ILogger log, IAPIClient api)
        {
            // Gives up waiting for the server after 10 seconds.
            var serverTime = await api.GetServerTimestampAsync(new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token);
            // Positive when the device is ahead of the server. Duration makes the check work both
            // ways: 90 s behind is past the 60 s tolerance too.
            var difference = DateTimeOffset.Now - serverTime;

            if (difference.Duration() > ClockTolerance)
            {
                log.Warning($"The device's clock is {difference.TotalSeconds:n0} s off the server's time ({serverTime}), so setting it.");
                await platform.SetSystemClockAsync(log, serverTime);
            }
            else
            {
                log.Info($"The device's clock is within {ClockTolerance.TotalSeconds:n0} s of the server's time.");
            }
        }
    }
}
