/*
 * Checks that the LogDNA provider filters lines by its own minimum level, strips category
 * prefixes, and posts the lines in one request carrying the key, host name, app and metadata.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using WelbeBex.Logging.LogDNA;
using Xunit;

namespace tordaVel.Tests.WelbeBex
{
	public class LogDNATests
	{
		[Fact]
		public void LinesArePostedInABatchWithTheKeyHostAndMetadataWithoutTheirPrefixesOrTheLevelsBelowTheMinimum()
		{
			using var ingestion = new LoopbackResponder(_ => "{\"status\":\"ok\"}");
			var options = new LogDNAOptions("ingestion-key", "tordaVel.Player")
			{
				IngestionEndpoint = ingestion.BaseURL.AbsoluteUri + "logs/ingest",
				HostName = "shop-pc",
				MinimumLogLevel = LogLevel.Information,
				RemoveCategoryPrefixes = new[] { "tordaVel.Player.Services.", "tordaVel.Player." },
			};
			options.Metadata.Add("udid", "device-1");
			options.Metadata.Add("appRevision", 42);

			// The factory's minimum is Trace, so any filtering seen here comes from the LogDNA
			// options. The request is read only after the factory is disposed, and exactly one is
			// expected by then.
			using (var factory = LoggerFactory.Create(logging => logging.SetMinimumLevel(LogLevel.Trace).AddLogDNA(options)))
			{
				// Both prefixes match, and the result "[AccountService]" shows the longer one is
				// removed.
				factory.CreateLogger("tordaVel.Player.Services.AccountService").LogInformation("Logged in.");
				// Debug is below the Information minimum, so this line must be absent and only
				// three lines remain.
				factory.CreateLogger("tordaVel.Player.Services.AccountService").LogDebug("Token refreshed.");
				factory.CreateLogger("tordaVel.Player.App").LogWarning("Clock is off.");
				// This category matches no prefix and so keeps its full name; the exception's
				// message also ends up in the line.
				factory.CreateLogger("Other.Category").LogError(new InvalidOperationException("Broken"), "Failed.");
			}

			var request = ingestion.Requests.Single();
			Assert.Equal("POST", request.Method);
			Assert.Equal("/logs/ingest", request.URL.AbsolutePath);
			Assert.Contains("hostname=shop-pc", request.URL.Query);
			// The key is the Basic user name with an empty password, hence the trailing colon.
			Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("ingestion-key:")), request.Headers["Authorization"]);

			var lines = JObject.Parse(request.Text)["lines"].ToArray();
			Assert.Equal(new[] { "[AccountService] Logged in.", "[App] Clock is off." }, lines.Take(2).Select(line => (string)line["line"]));
			Assert.StartsWith("[Other.Category] Failed.", (string)lines[2]["line"]);
			Assert.Contains("Broken", (string)lines[2]["line"]);
			// Information, Warning and Error arrive as INFO, WARN and ERROR.
			Assert.Equal(new[] { "INFO", "WARN", "ERROR" }, lines.Select(line => (string)line["level"]));
			Assert.All(lines, line => Assert.Equal("tordaVel.Player", (string)line["app"]));
			Assert.Equal("device-1", (string)lines[0]["meta"]["udid"]);
			Assert.Equal(42, (int)lines[0]["meta"]["appRevision"]);
		}
	}
}
