/*
 * Contract for a disposable source that resolves a location asynchronously using its options.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace WelbeBex.Xplat.Location
{
	internal interface ILocationProvider : IDisposable
	{
		LocationProviderOptions Options { get; }

		Task<Location> RequestLocationAsync(CancellationToken cancellationToken);
	}
}
