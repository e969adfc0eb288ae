using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace WelbeBex.Logging.LogDNA
{
	/// <summary>
	/// Where and how log lines are sent to LogDNA.
	/// </summary>
	public class LogDNAOptions
	{
		public LogDNAOptions(string ingestionKey, string appName)
		{
			IngestionKey = ingestionKey;
			AppName = appName;
		}

		public string IngestionKey { get; }

		public string AppName { get; }

		/// <summary>
		/// The address lines are posted to.
		/// </summary>
		public string IngestionEndpoint { get; set; } = "https://logs.logdna.com/logs/ingest";

		public string HostName { get; set; } = Environment.MachineName;

		/// <summary>
		/// Lines below this level are not sent.
		/// </summary>
		public LogLevel MinimumLogLevel { get; set; } = LogLevel.Information;

		/// <summary>
		/// Category prefixes left out of each line: the first that a category starts with.
		/// </summary>
		public string[] RemoveCategoryPrefixes { get; set; } = new string[0];

		/// <summary>
		/// Sent with every line.
		/// </summary>
		public Dictionary<string, object> Metadata { get; } = new Dictionary<string, object>();
	}
}
