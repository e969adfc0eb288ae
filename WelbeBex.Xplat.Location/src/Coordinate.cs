namespace WelbeBex.Xplat.Location
{
	/// <summary>
	/// Represents a location using ISO coordinates.
	/// </summary>
	public struct Coordinate
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Coordinate"/> structure.
		/// </summary>
		/// <param name="latitude">The latitude value.</param>
		/// <param name="longitude">The longitude value.</param>
		public Coordinate(double latitude, double longitude)
		{
			// Assigns the fields directly, so the constructor keeps out-of-range values as given.
			// Only the property setters clamp.
			this.latitude = latitude;
			this.longitude = longitude;
		}

		private double latitude;

		/// <summary>
		/// Gets or sets the latitude value.
		/// </summary>
		public double Latitude
		{
			get { return this.latitude; }
			set
			{
				// Out-of-range values are clamped, not rejected: -95 becomes -90. NaN fails both
				// checks and is stored.
				if (value < -90)
				{
					value = -90;
				}

				if (value > 90)
				{
					value = 90;
				}

				this.latitude = value;
			}
		}

		private double longitude;

		/// <summary>
		/// Gets or sets the longitude value.
		/// </summary>
		public double Longitude
		{
			get { return this.longitude; }
			set
			{
				if (value < -180)
				{
					value = -180;
				}

				if (value > 180)
				{
					value = 180;
				}

				this.longitude = value;
			}
		}

		/// <summary>
		/// True only when both are exactly 0, as in a default Coordinate.
		/// </summary>
		public bool IsZero => this.Latitude == 0 && this.Longitude == 0;
	}
}
