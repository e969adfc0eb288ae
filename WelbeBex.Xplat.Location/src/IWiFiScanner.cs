/*
 * Contract for platform scanners that list nearby WiFi access points, logging through the given
 * logger.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace WelbeBex.Xplat.Location
{
	internal interface IWiFiScanner
	{
		Task<List<WiFiNetwork>> ScanAsync(ILogger logger, CancellationToken cancellationToken);
	}
}
