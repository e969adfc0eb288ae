/*
 * Gets a location from the Google Geolocation API over HTTP. A request picks a WiFi scanner for
 * the current operating system, turns the scanned access points into a JSON body, posts it with
 * the configured API key appended to the URL, and reads latitude, longitude and accuracy from the
 * reply. When no scanner applies or no network is found, the body has no access points. Failures
 * are logged and give null, while cancellation propagates to the caller. The HttpClient lives as
 * long as the provider and is released in Dispose.
 */
using System;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace WelbeBex.Xplat.Location
{
	internal class GoogleLocationProvider : LocationProvider
	{
		private HttpClient httpClient;
		private bool disposed;

		public GoogleLocationProvider(LocationProviderOptions options) : base(options)
		{
			this.httpClient = new HttpClient();
		}

		protected override Task<Location> RequestLocationAsync(CancellationToken cancellationToken)
		{
			// Without a key no request is made, and the result is a completed task holding null.
			if (string.IsNullOrWhiteSpace(this.Options.GoogleGeolocationAPIKey))
			{
				this.Logger.Error($"No GoogleGeolocationAPIKey option has been provided.");
				return Task.FromResult<Location>(null);
			}

			return Task.Run<Location>(async () =>
			{
				IWiFiScanner scanner = null;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					scanner = new WindowsWifiScanner();
				}
				else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
				{
					scanner = new LinuxWiFiScanner();
				}
				else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
				{
					scanner = new MacWifiScanner();
				}

				// On platforms without a scanner, the body stays the empty object {}.
				var bodyJSON = new JObject();
				if (scanner != null)
				{
					this.Logger.Info("WiFi scanning supported via " + scanner.GetType().Name
						+ ". Starting scan…");

					var wifiAccessPointsJSON = new JArray();

					var wifiNetworks = await scanner.ScanAsync(this.Logger, cancellationToken);
					if (wifiNetworks.Count > 0)
					{
						foreach (var network in wifiNetworks)
						{
							this.Logger.Debug($"Found WiFi network ({network})");

							var wifiAccessPointJSON = new JObject();
							wifiAccessPointJSON["macAddress"] = network.BSSID;
							wifiAccessPointJSON["channel"] = network.Channel;
							wifiAccessPointJSON["signalStrength"] = network.RSSI;
							wifiAccessPointJSON["signalToNoiseRatio"] = network.SignalToNoise;

							wifiAccessPointsJSON.Add(wifiAccessPointJSON);
						}

						bodyJSON["wifiAccessPoints"] = wifiAccessPointsJSON;
					}
					else
					{
						this.Logger.Info("No WiFi networks found. Location will be derived via external IP address only.");
					}

					this.Logger.Info("WiFi scanning complete.");
				}

				var body = new System.Net.Http.StringContent(bodyJSON.ToString(), Encoding.UTF8, "application/json");

				var request = new System.Net.Http.HttpRequestMessage(HttpMethod.Post, this.Options.GoogleGeolocationAPIURL + "?key=" + this.Options.GoogleGeolocationAPIKey);
				request.Content = body;

				this.Logger.Info("Getting location via Google Geolocation API…");
				// Any other exception, including a failed parse, is logged and ends in null. The
				// catch filter lets OperationCanceledException through to the caller.
				try
				{
					var response = await this.httpClient.SendAsync(request, cancellationToken);
					var obj = JObject.Parse(await response.Content.ReadAsStringAsync());
					if (obj.ContainsKey("location") && obj.ContainsKey("accuracy"))
					{
						double latitude = (double)obj["location"]["lat"];
						double longitude = (double)obj["location"]["lng"];
						double accuracy = (double)obj["accuracy"];

						// Vertical accuracy is not reported, so -1 marks it unknown. The timestamp
						// is the local time of receipt.
						var location = new Location(latitude, longitude, accuracy, -1, DateTimeOffset.Now);
						this.Logger.Info($"Successfully got location via Google Geolocation API. All done.");
						return location;
					}
					else
					{
						this.Logger.Error($"Failed to load location via Google Geolocation API. Response: {obj}");
					}
				}
				catch (Exception e) when (!(e is OperationCanceledException))
				{
					this.Logger.Error($"Failed to load location via Google Geolocation API. Check exception.", e);
				}
				return null;
			});
		}

		protected override void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls harmless.
			if (!this.disposed)
			{
				if (disposing)
				{
					this.httpClient.Dispose();
				}
				this.disposed = true;
			}
		}
	}
}
