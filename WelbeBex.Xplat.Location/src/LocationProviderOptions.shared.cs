namespace WelbeBex.Xplat.Location
{
	/// <summary>
	/// Represents options to configure a WelbeBex.Xplat.Location.LocationManager object.
	/// </summary>
	public class LocationProviderOptions
	{
		private ILogger logger = NoOpLogger.Instance;
		public ILogger Logger
		{
			get => this.logger;
			set => this.logger = value ?? NoOpLogger.Instance;
		}

		/// <summary>
		/// An Google Maps geolocation API key used as a fallback for devices that do not have
		/// any existing location data systems (e.g. desktop computers). The fallback will roughly
		/// geolocate a device based on nearby WiFi networks or its IP address.
		///
		/// This field can be empty in which case we will assume that no fallback is desired,
		/// but keep in mind that non technically savvy users might not be able to find
		/// their location at all, hence we recommend to supply a valid Google Maps
		/// geolocation API key here.
		/// </summary>
		public string GoogleGeolocationAPIKey { get; set; }

		/// <summary>
		/// The address of the Google Maps geolocation API, to which the API key is appended.
		/// </summary>
		public string GoogleGeolocationAPIURL { get; set; } = "https://www.googleapis.com/geolocation/v1/geolocate";
	}
}
