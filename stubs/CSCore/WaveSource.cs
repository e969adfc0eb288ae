// Stand-in for CSCore's wave sources and codecs (CSCore is not served here): a source knows its length and position,
// in milliseconds, and decodes no audio. The length of a file is read from its tags with TagLibSharp.
using System;
using System.IO;

namespace CSCore
{
	/// <summary>
	/// Position and Length are milliseconds in this stub. In CSCore they count bytes, and the
	/// extensions convert them through the wave format.
	/// </summary>
	public interface IWaveSource : IDisposable
	{
		/// <summary>
		/// The playback position, in milliseconds.
		/// </summary>
		long Position { get; set; }

		/// <summary>
		/// The length of the audio, in milliseconds.
		/// </summary>
		long Length { get; }
	}

	public static class WaveSourceExtensions
	{
		public static TimeSpan GetPosition(this IWaveSource source) => TimeSpan.FromMilliseconds(source.Position);

		public static void SetPosition(this IWaveSource source, TimeSpan position) => source.Position = (long)position.TotalMilliseconds;

		public static TimeSpan GetLength(this IWaveSource source) => TimeSpan.FromMilliseconds(source.Length);
	}

	/// <summary>
	/// A source over an audio file: its length is the file's duration.
	/// </summary>
	public class FileWaveSource : IWaveSource
	{
		readonly Stream stream;
		long position;

		public FileWaveSource(Stream stream)
		{
			this.stream = stream;
			var path = (stream as FileStream)?.Name ?? throw new NotSupportedException("Only audio files can be read.");
			using (var file = TagLib.File.Create(path))
			{
				Length = (long)file.Properties.Duration.TotalMilliseconds;
			}
		}

		public long Length { get; }

		public long Position
		{
			get => position;
			set => position = Math.Min(Math.Max(value, 0), Length);
		}

		public void Dispose() => stream.Dispose();
	}
}

namespace CSCore.Codecs
{
	public class CodecFactory
	{
		public static CodecFactory Instance { get; } = new CodecFactory();

		public IWaveSource GetCodec(string filename) => new FileWaveSource(File.OpenRead(filename));
	}
}

namespace CSCore.Codecs.AAC
{
	public class AacDecoder : FileWaveSource
	{
		public AacDecoder(Stream stream) : base(stream) { }
	}
}

namespace CSCore.Codecs.MP3
{
	public class DmoMp3Decoder : FileWaveSource
	{
		public DmoMp3Decoder(Stream stream) : base(stream) { }
	}
}

namespace CSCore.DMO.Effects
{
	/// <summary>
	/// Holds a compressor's settings (attack and release in milliseconds) over a source, which it passes on unchanged.
	/// </summary>
	public class DmoCompressorEffect : IWaveSource
	{
		readonly IWaveSource source;

		public DmoCompressorEffect(IWaveSource source)
		{
			this.source = source;
		}

		public bool IsEnabled { get; set; } = true;
		public float Threshold { get; set; } = -20;
		public float Ratio { get; set; } = 3;
		public float Attack { get; set; } = 10;
		public float Release { get; set; } = 200;
		public float Gain { get; set; }

		public long Position
		{
			get => source.Position;
			set => source.Position = value;
		}

		public long Length => source.Length;

		public void Dispose() => source.Dispose();
	}
}
