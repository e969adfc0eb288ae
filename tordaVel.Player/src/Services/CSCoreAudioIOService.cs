/*
 * Keeps one WASAPI render endpoint, through CSCore, as the current output, and reads and sets its
 * master volume. InitialiseAsync picks the default multimedia output, SetCurrentOutputDeviceAsync
 * swaps in another active output by ID, and CreateSoundOut builds sound outs on whichever device
 * is current at that moment. Enumerating devices runs on the thread pool. When no device is found,
 * the two setters report it through the Error event instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CSCore;
using CSCore.CoreAudioAPI;
using CSCore.SoundOut;
using Microsoft.Extensions.Logging;
using tordaVel.Player.Audio;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// The device's audio outputs through CSCore (WASAPI): which one the player plays out of, and its volume.
    /// </summary>
    public class CSCoreAudioIOService : IAudioIOService
    {
        /// <summary>
        /// Null until InitialiseAsync finds an output; until then the volume getter gives 0 and the
        /// setter does nothing.
        /// </summary>
        MMDevice currentDevice;

        public CSCoreAudioIOService(ILogger<CSCoreAudioIOService> log)
        {
            Log = log;
        }

        ILogger Log { get; }

        public async Task InitialiseAsync()
        {
            await Task.Run(() =>
            {
                try
                {
                    // The enumerator is disposed once it has returned the device.
                    using (var enumerator = new MMDeviceEnumerator())
                    {
                        currentDevice = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
                    }
                    Log.Info($"Audio output: {currentDevice.FriendlyName}.");
                }
                catch (Exception ex)
                {
                    Log.Error("Couldn't find the default audio output.", ex);
                    // On failure currentDevice keeps its earlier value (null on the first call),
                    // and the call completes without throwing.
                    Error?.Invoke(this, new ErrorEventArgs(Strings.PlaybackNoAudioOutputsAvailable, ex));
                }
            });
        }

        public async Task<IEnumerable<IOutputDevice>> GetOutputDevicesAsync()
        {
            return await Task.Run(() =>
            {
                using (var enumerator = new MMDeviceEnumerator())
                {
                    // ToList runs inside the using block, so enumeration finishes before the
                    // enumerator is disposed; only active render endpoints are listed.
                    return enumerator.EnumAudioEndpoints(DataFlow.Render, DeviceState.Active).Select(device => (IOutputDevice)new OutputDevice(device)).ToList();
                }
            });
        }

        public Task<IOutputDevice> GetCurrentOutputDeviceAsync()
        {
            // Each call wraps the device in a new OutputDevice.
            return Task.FromResult<IOutputDevice>(currentDevice == null ? null : new OutputDevice(currentDevice));
        }

        public async Task SetCurrentOutputDeviceAsync(IOutputDevice outputDevice)
        {
            // Null, or the device already in use, does nothing and raises no event.
            if (outputDevice == null || outputDevice.ID == currentDevice?.DeviceID)
                return;

            // The ID is matched against a fresh list, so an output that is no longer active is not
            // found.
            var device = (await GetOutputDevicesAsync()).OfType<OutputDevice>().FirstOrDefault(d => d.ID == outputDevice.ID)?.Device;
            if (device == null)
            {
                Error?.Invoke(this, new ErrorEventArgs(Strings.PlaybackNoAudioOutputsAvailable));
                return;
            }

            currentDevice = device;
            Log.Info($"Audio output changed to {device.FriendlyName}.");
            OutputDeviceChanged?.Invoke(this, new OutputDeviceChangedEventArgs(new OutputDevice(device)));
        }

        public Task<float> GetOutputVolumeAsync()
        {
            return Task.FromResult(currentDevice == null ? 0f : AudioEndpointVolume.FromDevice(currentDevice).MasterVolumeLevelScalar);
        }

        public Task SetOutputVolumeAsync(float volume)
        {
            if (currentDevice != null)
            {
                var endpointVolume = AudioEndpointVolume.FromDevice(currentDevice);
                var oldVolume = endpointVolume.MasterVolumeLevelScalar;
                // Out-of-range levels are clamped: 1.5 becomes 1 and -0.2 becomes 0; the level is
                // set and the event raised only when IsSameVolume finds the old and new levels
                // differ.
                var newVolume = volume.Clamp(0f, 1f);
                if (!oldVolume.IsSameVolume(newVolume))
                {
                    endpointVolume.MasterVolumeLevelScalar = newVolume;
                    OutputVolumeChanged?.Invoke(this, new OutputVolumeChangedEventArgs(oldVolume, newVolume));
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// A sound out that plays the source out of the current output.
        /// </summary>
        public ISoundOut CreateSoundOut(IWaveSource source)
        {
            // The device is read when the sound out is made, so a later change of output does not
            // move sound outs made earlier.
            var soundOut = new WasapiOut { Device = currentDevice };
            soundOut.Initialize(source);
            return soundOut;
        }

        public event EventHandler<OutputVolumeChangedEventArgs> OutputVolumeChanged;
        public event EventHandler<OutputDeviceChangedEventArgs> OutputDeviceChanged;
        public event EventHandler<ErrorEventArgs> Error;

        /// <summary>
        /// Wraps an MMDevice; its ID is the endpoint's DeviceID, which SetCurrentOutputDeviceAsync
        /// matches on.
        /// </summary>
        class OutputDevice : IOutputDevice
        {
            public OutputDevice(MMDevice device)
            {
                Device = device;
            }

            public MMDevice Device { get; }

            public string ID => Device.DeviceID;

            public string Name => Device.FriendlyName;

            public override string ToString() => Name + " <" + ID + ">";
        }
    }
}
