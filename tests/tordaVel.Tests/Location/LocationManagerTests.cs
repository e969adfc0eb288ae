/*
 * Tests how a location request turns a wireless scan into a geolocation query, and turns the
 * answer into a location. Each test writes shell scripts named sudo and iw into its own temporary
 * directory and puts that directory on PATH, so the code under test runs these scripts as its scan
 * tools. A LoopbackResponder answers as the geolocation service. Dispose puts PATH back and
 * deletes the directory, so PATH is as before once a test ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WelbeBex.Xplat.Location;
using Xunit;

namespace tordaVel.Tests.Location
{
	public class LocationManagerTests : IDisposable
	{
		/// <summary>
		/// Shaped like iw scan output: one BSS block whose MAC, signal and primary channel are the
		/// values the first test expects in the request.
		/// </summary>
		const string ScanOutput = @"BSS 0a:1b:2c:3d:4e:5f(on wlan0)
	TSF: 1234 usec
	freq: 2437
	signal: -54.00 dBm
	SSID: Corner Cafe
	HT operation:
		 * primary channel: 6";

		readonly string originalPath = Environment.GetEnvironmentVariable("PATH");
		readonly string tools = Directory.CreateTempSubdirectory("location-tools").FullName;

		/// <summary>
		/// Puts a <c>sudo</c> that runs its arguments, and an <c>iw</c> that prints the given scan output, first on PATH;
		/// without them, neither program is found.
		/// </summary>
		void UseScanTools(string scanOutput)
		{
			// With null, PATH holds only the empty tools directory, so neither sudo nor iw can be
			// found anywhere and the scan cannot run.
			if (scanOutput == null)
			{
				Environment.SetEnvironmentVariable("PATH", tools);
				return;
			}

			// The sudo script execs its arguments unchanged, so a command given to sudo runs the
			// iw script directly.
			Script("sudo", "exec \"$@\"");
			// The quoted END delimiter stops the shell expanding anything in the scan text; an
			// empty string makes iw print a single blank line.
			Script("iw", "cat <<'END'\n" + scanOutput + "\nEND");
			// Put first, so these scripts are found before any real tools further along PATH.
			Environment.SetEnvironmentVariable("PATH", tools + Path.PathSeparator + originalPath);
		}

		void Script(string name, string body)
		{
			var path = Path.Combine(tools, name);
			File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
			// Windows has no Unix file modes; elsewhere the script needs the execute bit to be run
			// by name.
			if (!OperatingSystem.IsWindows())
				File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("PATH", originalPath);
			Directory.Delete(tools, true);
		}

		/// <summary>
		/// The key ends up as the key query parameter on this geolocate URL, as the first test
		/// checks.
		/// </summary>
		static LocationManager Manager(LoopbackResponder geolocation) => new LocationManager(new LocationProviderOptions
		{
			GoogleGeolocationAPIKey = "test-key",
			GoogleGeolocationAPIURL = geolocation.BaseURL.AbsoluteUri + "geolocate"
		});

		[Fact]
		public async Task TheNetworksAScanFindsAreSentAndTheAnswerBecomesALocation()
		{
			UseScanTools(ScanOutput);
			using var geolocation = new LoopbackResponder(_ => "{\"location\":{\"lat\":-37.81,\"lng\":144.96},\"accuracy\":25.0}");

			var location = await Manager(geolocation).RequestLocationAsync();

			Assert.Equal(-37.81, location.Coordinate.Latitude);
			Assert.Equal(144.96, location.Coordinate.Longitude);
			Assert.Equal(25.0, location.HorizontalAccuracy);
			var request = geolocation.Requests.Single();
			Assert.Equal("POST", request.Method);
			Assert.Equal("/geolocate?key=test-key", request.URL.PathAndQuery);
			// The BSS line gives the MAC without its "(on wlan0)" suffix, "signal: -54.00 dBm"
			// becomes -54, and the channel comes from the primary channel line.
			var accessPoint = JObject.Parse(request.Text)["wifiAccessPoints"].First();
			Assert.Equal("0a:1b:2c:3d:4e:5f", (string)accessPoint["macAddress"]);
			Assert.Equal(6, (int)accessPoint["channel"]);
			Assert.Equal(-54, (int)accessPoint["signalStrength"]);
		}

		[Fact]
		public async Task AScanToolThatHangsIsStoppedAtItsMaximumTime()
		{
			// Shell.Execute blocks, so it runs on the thread pool and the outer ten-second wait
			// fails the test instead of hanging it; the echo printed before the sleep is still
			// what comes back after the 500 ms limit.
			var output = await Task.Run(() => Shell.Execute("/bin/sh", "-c \"echo BSS; /usr/bin/sleep 30\"", TimeSpan.FromMilliseconds(500))).WaitAsync(TimeSpan.FromSeconds(10));

			Assert.Equal("BSS", output);
		}

		[Fact]
		public async Task AScanThatCannotRunStillAsksByIPAddress()
		{
			UseScanTools(null);
			using var geolocation = new LoopbackResponder(_ => "{\"location\":{\"lat\":1.5,\"lng\":2.5},\"accuracy\":5000}");

			var location = await Manager(geolocation).RequestLocationAsync();

			Assert.Equal(1.5, location.Coordinate.Latitude);
			// With no scan there are no access points, and the body is an empty JSON object.
			Assert.Equal("{}", geolocation.Requests.Single().Text);
		}

		[Fact]
		public async Task AnAnswerWithoutALocationGivesNone()
		{
			// An empty scan still sends one request, and an answer holding an error but no
			// location gives null rather than an exception.
			UseScanTools("");
			using var geolocation = new LoopbackResponder(_ => "{\"error\":{\"code\":404,\"message\":\"Not Found\"}}");

			Assert.Null(await Manager(geolocation).RequestLocationAsync());
			Assert.Single(geolocation.Requests);
		}
	}
}
