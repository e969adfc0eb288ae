/*
 * Event data holding one playback position, set at construction and read-only outside the class.
 */
using System;

namespace tordaVel.Player.Audio
{
    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(TimeSpan position) => Position = position;

        public TimeSpan Position { get; private set; }
    }
}
