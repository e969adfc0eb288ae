/*
 * Polls a player's Position on a thread-pool timer, every 500 ms by default, with the first tick
 * one interval after construction. Each tick raises PositionChanged with the player as sender. A
 * null player disposes the timer on its first tick.
 */
using System;
using System.Threading;

namespace tordaVel.Player.Audio
{
    public class PlaybackPositionTracker : IDisposable
    {
        private readonly Timer timer;

        public event EventHandler<PositionChangedEventArgs> PositionChanged;

        public PlaybackPositionTracker(IAudioPlayer player, int intervalMilliseconds = 500)
        {
            timer = new Timer(TimerFired, player, TimeSpan.FromMilliseconds(intervalMilliseconds), TimeSpan.FromMilliseconds(intervalMilliseconds));
        }

        private void TimerFired(object state)
        {
            var player = state as IAudioPlayer;

            if (player?.Position is TimeSpan position)
            {
                PositionChanged?.Invoke(state, new PositionChangedEventArgs(position));
            }
            else
            {
                timer.Dispose();
            }
        }

        public void Dispose()
        {
            timer?.Dispose();
        }
    }
}
