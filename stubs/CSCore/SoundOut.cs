// Stand-in for CSCore's sound output and the Windows audio devices behind it (CSCore is not served here): one output
// device, whose volume is kept, and a sound out that moves through its source in real time, silently, and stops at
// its end.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace CSCore.SoundOut
{
	public enum PlaybackState
	{
		Stopped,
		Playing,
		Paused
	}

	public class PlaybackStoppedEventArgs : EventArgs
	{
		public PlaybackStoppedEventArgs(Exception exception = null)
		{
			Exception = exception;
		}

		/// <summary>
		/// What stopped the playback, when it was a failure rather than its end or Stop.
		/// </summary>
		public Exception Exception { get; }

		public bool HasError => Exception != null;
	}

	public interface ISoundOut : IDisposable
	{
		PlaybackState PlaybackState { get; }

		/// <summary>
		/// From 0 to 1.
		/// </summary>
		float Volume { get; set; }

		void Play();
		void Pause();
		void Stop();

		event EventHandler<PlaybackStoppedEventArgs> Stopped;
	}

	public class WasapiOut : ISoundOut
	{
		readonly object stateLock = new object();
		readonly Stopwatch clock = new Stopwatch();
		Timer timer;
		IWaveSource source;
		long startPosition;

		public CoreAudioAPI.MMDevice Device { get; set; }

		public PlaybackState PlaybackState { get; private set; }

		public float Volume { get; set; } = 1;

		public event EventHandler<PlaybackStoppedEventArgs> Stopped;

		public void Initialize(IWaveSource source)
		{
			this.source = source;
			timer = new Timer(_ => Advance(), null, Timeout.Infinite, Timeout.Infinite);
		}

		public void Play()
		{
			lock (stateLock)
			{
				if (PlaybackState == PlaybackState.Playing)
					return;
				startPosition = source.Position;
				clock.Restart();
				PlaybackState = PlaybackState.Playing;
				timer.Change(0, 50);
			}
		}

		public void Pause()
		{
			lock (stateLock)
			{
				if (PlaybackState != PlaybackState.Playing)
					return;
				Advance();
				timer.Change(Timeout.Infinite, Timeout.Infinite);
				PlaybackState = PlaybackState.Paused;
			}
		}

		public void Stop()
		{
			lock (stateLock)
			{
				if (PlaybackState == PlaybackState.Stopped)
					return;
				timer.Change(Timeout.Infinite, Timeout.Infinite);
				PlaybackState = PlaybackState.Stopped;
			}
			Stopped?.Invoke(this, new PlaybackStoppedEventArgs());
		}

		void Advance()
		{
			bool finished;
			lock (stateLock)
			{
				if (PlaybackState != PlaybackState.Playing)
					return;

				// A position set from outside while playing restarts the clock from there.
				var expected = startPosition + clock.ElapsedMilliseconds;
				if (Math.Abs(source.Position - expected) > 200)
				{
					startPosition = source.Position;
					clock.Restart();
				}
				source.Position = startPosition + clock.ElapsedMilliseconds;
				finished = source.Position >= source.Length;
			}
			if (finished)
				Stop();
		}

		public void Dispose()
		{
			timer?.Dispose();
			PlaybackState = PlaybackState.Stopped;
		}
	}
}

namespace CSCore.CoreAudioAPI
{
	public enum DataFlow
	{
		Render
	}

	public enum DeviceState
	{
		Active = 1
	}

	public enum Role
	{
		Multimedia
	}

	public class MMDevice
	{
		internal MMDevice(string deviceID, string friendlyName)
		{
			DeviceID = deviceID;
			FriendlyName = friendlyName;
		}

		public string DeviceID { get; }

		public string FriendlyName { get; }
	}

	public class MMDeviceEnumerator : IDisposable
	{
		static readonly MMDevice StandInOutput = new MMDevice("stand-in-output", "Audio output (stand-in, no sound)");

		public IEnumerable<MMDevice> EnumAudioEndpoints(DataFlow dataFlow, DeviceState stateMask) => new[] { StandInOutput };

		public MMDevice GetDefaultAudioEndpoint(DataFlow dataFlow, Role role) => StandInOutput;

		public void Dispose() { }
	}

	public class AudioEndpointVolume
	{
		static readonly Dictionary<string, AudioEndpointVolume> volumes = new Dictionary<string, AudioEndpointVolume>();

		public static AudioEndpointVolume FromDevice(MMDevice device)
		{
			lock (volumes)
			{
				if (!volumes.TryGetValue(device.DeviceID, out var volume))
					volumes[device.DeviceID] = volume = new AudioEndpointVolume();
				return volume;
			}
		}

		/// <summary>
		/// From 0 to 1.
		/// </summary>
		public float MasterVolumeLevelScalar { get; set; } = 1;
	}
}
