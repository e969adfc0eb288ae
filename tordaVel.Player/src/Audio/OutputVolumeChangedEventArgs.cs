/*
 * Event data for a volume change, holding the old and new values, each passed through Clamp(0, 1)
 * before storage.
 */
using System;

namespace tordaVel.Player.Audio
{
    public class OutputVolumeChangedEventArgs : EventArgs
    {
        public OutputVolumeChangedEventArgs(float oldVolume, float newVolume)
        {
            OldVolume = oldVolume.Clamp(0, 1);
            NewVolume = newVolume.Clamp(0, 1);
        }

        public float OldVolume { get; }
        public float NewVolume { get; }
    }
}
