/*
 * Public entry point that asks the Google-backed provider for a location and filters the answer. A
 * missing options object is replaced by defaults.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace WelbeBex.Xplat.Location
{
	public class LocationManager
	{
		private ILocationProvider provider;

		public LocationManager(LocationProviderOptions options)
		{
			options = options ?? new LocationProviderOptions();
			this.provider = new NETStandardLocationProvider(options);
		}

		public async Task<Location> RequestLocationAsync()
		{
			return await this.RequestLocationAsync(CancellationToken.None);
		}

		public async Task<Location> RequestLocationAsync(CancellationToken cancellationToken)
		{
			try
			{
				using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
				// The five-second timeout applies only when the caller passes no token. A caller's
				// own token replaces it entirely.
				if (cancellationToken == CancellationToken.None)
				{
					cancellationToken = cts.Token;
				}

				var result = await this.provider.RequestLocationAsync(cancellationToken);
				if (result != null)
				{
					var tenMinutesAgo = DateTimeOffset.UtcNow.Subtract(TimeSpan.FromMinutes(10));
					// A location stamped more than ten minutes ago is treated as stale and gives
					// null.
					if (result.Timestamp < tenMinutesAgo)
					{
						return null;
					}
				}
				return result;
			}
			catch (OperationCanceledException)
			{
				this.provider.Options.Logger.Info("RequestLocationAsync(): operation cancelled via cancellation token.");
				return null;
			}
		}
	}
}
