/*
 * Lists nearby WiFi access points on macOS by running the airport tool with -s and matching its
 * output line by line with a regular expression.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace WelbeBex.Xplat.Location
{
	internal class MacWifiScanner : IWiFiScanner
	{
		private const string ssidGroupName = "SSID";
		private const string bssidGroupName = "BSSID";
		private const string rssiGroupName = "RSSI";
		private const string channelGroupName = "Channel";

		public async Task<List<WiFiNetwork>> ScanAsync(ILogger logger, CancellationToken cancellationToken)
		{
			return await Task.Run<List<WiFiNetwork>>(() =>
				{
					var networks = new List<WiFiNetwork>();

					var output = Shell.Execute("/System/Library/PrivateFrameworks/Apple80211.framework/Versions/Current/Resources/airport", "-s", TimeSpan.FromSeconds(10), logger);
					// The SSID group takes word characters, hyphens and spaces up to where a
					// two-digit hex pair starts the BSSID. After it come a negative RSSI and a
					// channel of one to three digits. Lines that do not fit this shape are
					// skipped.
					var regex = new Regex(@"^\s*(?<SSID>[\w-\s]+(?=[0-9a-f]{2}))(?<BSSID>(?:[0-9a-f]{2}[:-]){5}(?:[0-9a-f]{2}))\s*(?<RSSI>\-\d{1,3})\s*(?<Channel>\d{1,3})", RegexOptions.Multiline | RegexOptions.IgnoreCase);
					foreach (Match match in regex.Matches(output))
					{
						networks.Add(
							new WiFiNetwork()
							{
								SSID = match.Groups[ssidGroupName].Value.Trim(),
								BSSID = match.Groups[bssidGroupName].Value.Trim(),
								RSSI = int.Parse(match.Groups[rssiGroupName].Value.Trim()),
								Channel = int.Parse(match.Groups[channelGroupName].Value.Trim())
							});
					}
					return networks;
				});
		}
	}
}
