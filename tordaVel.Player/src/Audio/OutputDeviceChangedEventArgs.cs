/*
 * Event data carrying a single output device, fixed at construction.
 */
using System;

namespace tordaVel.Player.Audio
{
    public class OutputDeviceChangedEventArgs : EventArgs
    {
        public OutputDeviceChangedEventArgs(IOutputDevice outputDevice) => OutputDevice = outputDevice;

        public IOutputDevice OutputDevice { get; }
    }
}
