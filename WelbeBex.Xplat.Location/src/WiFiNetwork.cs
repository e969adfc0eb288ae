/*
 * Mutable record of one scanned access point; the Google provider sends its BSSID, channel, RSSI
 * and signal-to-noise values.
 */
namespace WelbeBex.Xplat.Location
{
	internal class WiFiNetwork
	{
		public string SSID
		{
			get;
			set;
		}

		public string BSSID
		{
			get;
			set;
		}

		public int Channel
		{
			get;
			set;
		}

		public int RSSI
		{
			get;
			set;
		}

		public int SignalToNoise
		{
			get;
			set;
		}

		public override string ToString()
		{
			return $"BSSID={BSSID} SSID='{SSID}', channel={Channel}, RSSI={RSSI}dBm, SNR={SignalToNoise}dBm";
		}
	}
}
