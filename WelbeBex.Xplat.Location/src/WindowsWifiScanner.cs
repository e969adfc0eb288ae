/*
 * Lists nearby WiFi access points on Windows by parsing the output of "netsh wlan show networks
 * mode=bssid". An unindented line starting with SSID opens a network, and the indented BSSID,
 * Signal and Channel lines after it fill that network in.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace WelbeBex.Xplat.Location
{
	internal class WindowsWifiScanner : IWiFiScanner
	{

		public async Task<List<WiFiNetwork>> ScanAsync(ILogger logger, CancellationToken cancellationToken)
		{
			return await Task.Run<List<WiFiNetwork>>(() =>
			{
				var networks = new List<WiFiNetwork>();

				var output = Shell.Execute("netsh", "wlan show networks mode=bssid", TimeSpan.FromSeconds(5), logger);
				// Splitting only on '\n' leaves a trailing '\r' on each line, which the trims
				// below and in ParseLine remove.
				var lines = output.Split(new char[] { '\n' });
				WiFiNetwork network = null;
				foreach (var rawLine in lines)
				{
					if (rawLine.StartsWith("SSID", StringComparison.OrdinalIgnoreCase))
					{
						network = new WiFiNetwork();
						network.SSID = this.ParseLine(rawLine).value;
						networks.Add(network);
					}

					if (network != null)
					{
						if (rawLine.Trim().StartsWith("BSSID", StringComparison.OrdinalIgnoreCase))
						{
							// Each access point of the name is a network of its own.
							if (network.BSSID != null)
							{
								network = new WiFiNetwork { SSID = network.SSID };
								networks.Add(network);
							}
							network.BSSID = this.ParseLine(rawLine).value;
						}
						else if (rawLine.Trim().StartsWith("Signal", StringComparison.OrdinalIgnoreCase))
						{
							string value = this.ParseLine(rawLine).value;
							// For example, 80% gives 80 / 2 - 100 = -60 dBm, and integer division
							// makes 75% give -63.
							if (int.TryParse(value?.TrimEnd('%'), out var signal))
							{
								// Signal strength is given as a percentage and is mapped linearly
								// to the dBm range of -100 to -50.
								network.RSSI = signal / 2 - 100;
							}
						}
						else if (rawLine.Trim().StartsWith("Channel", StringComparison.OrdinalIgnoreCase))
						{
							var value = this.ParseLine(rawLine).value;
							if (int.TryParse(value, out var channel))
							{
								network.Channel = channel;
							}
						}
					}
				}
				return networks;
			});
		}

		private (string key, string value) ParseLine(string line)
		{
			// Splitting on ": " keeps the colons inside a BSSID. A line with no such separator, or
			// more than one, gives a null key and value.
			var tokens = line.Split(new[] { ": " }, StringSplitOptions.None);
			return tokens.Length == 2
				? (key: tokens[0].Trim(), value: tokens[1].Trim())
				: (key: null, value: null);
		}
	}
}
