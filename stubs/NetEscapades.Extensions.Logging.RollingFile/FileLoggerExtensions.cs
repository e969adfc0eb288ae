// Stand-in for NetEscapades.Extensions.Logging.RollingFile (not served here): AddFile writes the log to files named
// LogDirectory/FileName with the day and ".txt" appended, through Serilog.Extensions.Logging.File, which writes each
// line as it comes and starts a new file each day, whatever the periodicity and batching options say.
using System;
using System.IO;
using NetEscapades.Extensions.Logging.RollingFile;

namespace NetEscapades.Extensions.Logging.RollingFile
{
	/// <summary>
	/// Only None here; the library also offers periods such as Daily.
	/// </summary>
	public enum PeriodicityOptions
	{
		None
	}

	public class FileLoggerOptions
	{
		public string FileName { get; set; } = "logs-";
		public string LogDirectory { get; set; } = "Logs";
		public PeriodicityOptions Periodicity { get; set; }
		public int? BackgroundQueueSize { get; set; }
		public int? BatchSize { get; set; }
		public TimeSpan FlushPeriod { get; set; } = TimeSpan.FromSeconds(1);
	}
}

namespace Microsoft.Extensions.Logging
{
	public static class FileLoggerExtensions
	{
		public static ILoggingBuilder AddFile(this ILoggingBuilder builder, Action<FileLoggerOptions> configure)
		{
			var options = new FileLoggerOptions();
			configure(options);
			return builder.AddFile(Path.Combine(options.LogDirectory, options.FileName + ".txt"), LogLevel.Trace);
		}
	}
}
