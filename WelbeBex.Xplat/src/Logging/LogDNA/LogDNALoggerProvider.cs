using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace WelbeBex.Logging.LogDNA
{
	public static class LogDNALoggingBuilderExtensions
	{
		public static ILoggingBuilder AddLogDNA(this ILoggingBuilder builder, LogDNAOptions options)
		{
			// Made by the container, so that the container disposes it, which sends the last lines.
			builder.Services.AddSingleton<ILoggerProvider>(_ => new LogDNALoggerProvider(options));
			return builder;
		}
	}

	/// <summary>
	/// Collects log lines and posts them to LogDNA's ingestion endpoint in batches: every few seconds, and when the
	/// provider is disposed.
	/// </summary>
	public sealed class LogDNALoggerProvider : ILoggerProvider
	{
		static readonly TimeSpan FlushInterval = TimeSpan.FromSeconds(5);

		readonly LogDNAOptions options;
		readonly HttpClient httpClient = new HttpClient();
		readonly List<object> pending = new List<object>();
		readonly Timer timer;

		public LogDNALoggerProvider(LogDNAOptions options)
		{
			this.options = options;
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(options.IngestionKey + ":")));
			timer = new Timer(_ => Flush(), null, FlushInterval, FlushInterval);
		}

		public ILogger CreateLogger(string categoryName)
		{
			var prefix = options.RemoveCategoryPrefixes?.FirstOrDefault(p => categoryName.StartsWith(p, StringComparison.Ordinal));
			return new Logger(this, prefix == null ? categoryName : categoryName.Substring(prefix.Length));
		}

		void Add(LogLevel level, string line)
		{
			lock (pending)
			{
				pending.Add(new Dictionary<string, object>
				{
					["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
					["line"] = line,
					["app"] = options.AppName,
					["level"] = LevelName(level),
					["meta"] = options.Metadata,
				});
			}
		}

		/// <summary>
		/// Posts the lines collected so far. A batch that cannot be posted is dropped.
		/// </summary>
		void Flush()
		{
			object[] lines;
			lock (pending)
			{
				if (pending.Count == 0)
					return;
				lines = pending.ToArray();
				pending.Clear();
			}

			try
			{
				var url = $"{options.IngestionEndpoint}?hostname={Uri.EscapeDataString(options.HostName ?? "")}&now={DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()}";
				var body = JsonSerializer.Serialize(new Dictionary<string, object> { ["lines"] = lines });
				using (var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(body, Encoding.UTF8, "application/json") })
				{
					httpClient.Send(request).Dispose();
				}
			}
			catch (Exception)
			{
			}
		}

		static string LevelName(LogLevel level)
		{
			switch (level)
			{
				case LogLevel.Trace: return "TRACE";
				case LogLevel.Debug: return "DEBUG";
				case LogLevel.Information: return "INFO";
				case LogLevel.Warning: return "WARN";
				case LogLevel.Error: return "ERROR";
				default: return "FATAL";
			}
		}

		public void Dispose()
		{
			timer.Dispose();
			Flush();
			httpClient.Dispose();
		}

		class Logger : ILogger
		{
			readonly LogDNALoggerProvider provider;
			readonly string category;

			public Logger(LogDNALoggerProvider provider, string category)
			{
				this.provider = provider;
				this.category = category;
			}

			public IDisposable BeginScope<TState>(TState state) => null;

			public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None && logLevel >= provider.options.MinimumLogLevel;

			public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
			{
				if (!IsEnabled(logLevel))
					return;

				var line = $"[{category}] {formatter(state, exception)}";
				if (exception != null)
					line += Environment.NewLine + exception;

				provider.Add(logLevel, line);
			}
		}
	}
}
