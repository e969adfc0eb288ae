/*
 * Lists nearby WiFi access points on Linux by running "iw dev <name> scan" through sudo for every
 * non-loopback interface and parsing its text output. Each line starting with "BSS " opens a new
 * network, and the SSID, primary channel and signal lines after it fill that network in. A failing
 * interface is logged and skipped, so networks from the other interfaces are still returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace WelbeBex.Xplat.Location
{
	internal class LinuxWiFiScanner : IWiFiScanner
	{

		public async Task<List<WiFiNetwork>> ScanAsync(ILogger logger, CancellationToken cancellationToken)
		{
			return await Task.Run<List<WiFiNetwork>>(() =>
			{
				var networks = new List<WiFiNetwork>();

				// Retrieve all network interfaces except loopback.
				string wifiInterfaces = null;
				try
				{
					// The names are joined into one string and split again below. If this fails,
					// the string stays null and the scan returns no networks.
					wifiInterfaces = string.Join(Environment.NewLine,
						NetworkInterface.GetAllNetworkInterfaces()
						.Where((i) => i.NetworkInterfaceType != NetworkInterfaceType.Loopback)
						.Select((i) => i.Name)
					);
				}
				catch (Exception error)
				{
					logger.Error("Failed to get WiFi interface list.", error);
				}

				// Scan networks with each interface.
				if (wifiInterfaces != null)
				{
					foreach (var wifiInterface in wifiInterfaces.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select((line) => line.Trim()))
					{
						WiFiNetwork network = null;

						try
						{
							// Quotes are removed from the name so it cannot close the quoted
							// argument. Each scan is capped at ten seconds.
							var output = Shell.Execute("sudo", $"iw dev \"{wifiInterface.Replace("\"", "")}\" scan", TimeSpan.FromSeconds(10), logger);
							foreach (var rawLine in output.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
							{
								var line = rawLine.Trim();
								if (rawLine.StartsWith("BSS ", StringComparison.OrdinalIgnoreCase))
								{
									network = new WiFiNetwork();
									networks.Add(network);

									// For a header like "BSS aa:bb:cc:dd:ee:ff(on wlan0)",
									// splitting on ':' gives six tokens whose last is "ff(on
									// wlan0)". Keeping its first two characters yields
									// "aa:bb:cc:dd:ee:ff".
									var tokens = rawLine.Substring("BSS ".Length).Split(':').Take(6).ToArray();
									tokens[5] = tokens[5].Substring(0, 2);
									network.BSSID = string.Join(":", tokens);
								}
								else if (network != null)
								{
									if (line.StartsWith("SSID:", StringComparison.OrdinalIgnoreCase))
									{
										network.SSID = line.Substring("SSID:".Length).Trim();
									}
									else if (line.StartsWith("* primary channel:", StringComparison.OrdinalIgnoreCase))
									{
										var value = line.Substring("* primary channel:".Length).Trim();
										if (int.TryParse(value, out var channel))
										{
											network.Channel = channel;
										}
									}
									else if (line.LastIndexOf("signal:", StringComparison.OrdinalIgnoreCase) >= 0)
									{
										// The trimmed line is taken to begin with "signal:", so
										// "signal: -67.00 dBm" parses to -67.0 and rounds to an
										// RSSI of -67.
										var value = line.Substring("signal:".Length).Replace("dBm", "").Trim();
										if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var signal))
										{
											network.RSSI = (int)Math.Round(signal);
										}
									}
								}
							}
						}
						catch (Exception error)
						{
							logger.Warning("Failed to parse scan result.", error);
						}
					}
				}

				return networks;
			});
		}
	}
}
