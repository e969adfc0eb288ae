using System.Threading;
using System.Threading.Tasks;

namespace WelbeBex.Xplat.Location
{
	/// <summary>
	/// With .NET Standard, we can only provide a fallback option.
	/// This fallback implementation attempts to get a location via WiFi triangulation first and via IP address if that fails.
	/// </summary>
	internal class NETStandardLocationProvider : LocationProvider
	{
		private ILocationProvider nativeProvider;

		/// <summary>
		/// The base class and the delegate share the same options instance.
		/// </summary>
		public NETStandardLocationProvider(LocationProviderOptions options) : base(options)
		{
			this.nativeProvider = new GoogleLocationProvider(options);
		}

		/// <summary>
		/// Every request goes straight to GoogleLocationProvider, with no extra handling here.
		/// </summary>
		protected override Task<Location> RequestLocationAsync(CancellationToken cancellationToken)
		{
			return this.nativeProvider.RequestLocationAsync(cancellationToken);
		}
	}
}
