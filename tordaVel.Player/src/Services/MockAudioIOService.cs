/*
 * Simulates audio output in memory: initialisation creates two fake devices and selects the first,
 * while the current device and volume live in fields that the interface methods read and replace.
 * Each setter raises its change event only when the stored value really changes. InitialiseAsync
 * has to run before the device methods, or they return null entries and a null current device.
 * Every method finishes synchronously behind an already completed task.
 */
using tordaVel.Player.Audio;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace tordaVel.Player.Services
{
    public class MockAudioIOService : IAudioIOService
    {
        async Task IAudioIOService.InitialiseAsync()
        {
            await Task.CompletedTask;

            // The same two instances are returned on every later listing, so callers can pass them
            // back and match by reference.
            outputDevice1 = new MockOutputDevice { ID = "1", Name = "Mock audio output #1" };
            outputDevice2 = new MockOutputDevice { ID = "2", Name = "Mock audio output #2" };
            currentOutputDevice = outputDevice1;
        }

        async Task<IEnumerable<IOutputDevice>> IAudioIOService.GetOutputDevicesAsync()
        {
            await Task.CompletedTask;
            return new[] { outputDevice1, outputDevice2 };
        }

        async Task<IOutputDevice> IAudioIOService.GetCurrentOutputDeviceAsync()
        {
            await Task.CompletedTask;
            return currentOutputDevice;
        }


        async Task IAudioIOService.SetCurrentOutputDeviceAsync(IOutputDevice outputDevice)
        {
            await Task.CompletedTask;

            // The interface type has no operator overload, so this is reference equality: passing
            // the already current instance raises no event, while any other object, null included,
            // is stored and reported.
            if (outputDevice != currentOutputDevice)
            {
                currentOutputDevice = outputDevice;
                OutputDeviceChanged?.Invoke(this, new OutputDeviceChangedEventArgs(outputDevice));
            }
        }

        async Task<float> IAudioIOService.GetOutputVolumeAsync()
        {
            await Task.CompletedTask;
            return outputVolume;
        }

        async Task IAudioIOService.SetOutputVolumeAsync(float volume)
        {
            await Task.CompletedTask;

            var oldVolume = outputVolume;
            // The comparison below uses the clamped value, so a request that clamps to the current
            // volume, such as 1.5 while already at 1, raises nothing.
            outputVolume = volume.Clamp(0f, 1f);

            if (oldVolume != outputVolume)
            {
                OutputVolumeChanged?.Invoke(this, new OutputVolumeChangedEventArgs(oldVolume, outputVolume));
            }
        }

        public event EventHandler<OutputVolumeChangedEventArgs> OutputVolumeChanged;
        public event EventHandler<OutputDeviceChangedEventArgs> OutputDeviceChanged;
        public event EventHandler<ErrorEventArgs> Error;

        /// <summary>
        /// Starts at full volume, the top of the clamp range.
        /// </summary>
        private float outputVolume = 1;

        private IOutputDevice outputDevice1;
        private IOutputDevice outputDevice2;
        private IOutputDevice currentOutputDevice;


        private class MockOutputDevice : IOutputDevice
        {
            public string ID { get; set; }
            public string Name { get; set; }


            public override string ToString()
            {
                // Device "1" named "Mock audio output #1" prints as "Mock audio output #1 <1>".
                return Name + " <" + ID + ">";
            }
        }
    }
}
