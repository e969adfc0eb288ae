using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using tordaVel.Player.Audio;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// The device's audio outputs and their volume.
    /// </summary>
    public interface IAudioIOService
    {
        /// <summary>
        /// In CSCoreAudioIOService this picks the default output and reports a failure through
        /// Error rather than throwing.
        /// </summary>
        Task InitialiseAsync();

        Task<IEnumerable<IOutputDevice>> GetOutputDevicesAsync();
        Task<IOutputDevice> GetCurrentOutputDeviceAsync();
        Task SetCurrentOutputDeviceAsync(IOutputDevice outputDevice);

        /// <summary>
        /// The volume of the current output, from 0 to 1.
        /// </summary>
        Task<float> GetOutputVolumeAsync();
        /// <summary>
        /// CSCoreAudioIOService keeps the value within 0 to 1 and raises no event when the volume
        /// stays the same.
        /// </summary>
        Task SetOutputVolumeAsync(float volume);

        event EventHandler<OutputVolumeChangedEventArgs> OutputVolumeChanged;
        event EventHandler<OutputDeviceChangedEventArgs> OutputDeviceChanged;
        event EventHandler<ErrorEventArgs> Error;
    }
}
