using System;
using System.Threading;
using System.Threading.Tasks;

namespace WelbeBex.Xplat.Location
{
	/// <summary>
	/// The base of the location providers: their options and logger, and the disposal pattern.
	/// </summary>
	internal abstract class LocationProvider : ILocationProvider
	{
		protected LocationProvider(LocationProviderOptions options)
		{
			this.Options = options;
		}

		public LocationProviderOptions Options { get; }

		protected ILogger Logger => this.Options.Logger;

		protected abstract Task<Location> RequestLocationAsync(CancellationToken cancellationToken);

		Task<Location> ILocationProvider.RequestLocationAsync(CancellationToken cancellationToken) => this.RequestLocationAsync(cancellationToken);

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
