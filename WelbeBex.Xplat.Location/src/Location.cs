/*
 * Immutable location value holding a coordinate, horizontal and vertical accuracy in metres, and a
 * timestamp. Every constructor chains to the four-argument one. The shorter forms default both
 * accuracies to -1 and the timestamp to the current UTC time.
 */
using System;
using System.Net.Http;

namespace WelbeBex.Xplat.Location
{
	/// <summary>
	/// A geographic location.
	/// </summary>
	public class Location
	{
		//
		// Constructors
		//
		public Location(double latitude, double longitude)
			: this(new Coordinate(latitude, longitude))
		{
		}

		public Location(double latitude, double longitude, double horizontalAccuracy, double verticalAccuracy, DateTimeOffset timestamp)
			: this(new Coordinate(latitude, longitude), horizontalAccuracy, verticalAccuracy, timestamp)
		{
		}

		public Location(Coordinate coordinate)
			: this(coordinate, -1, -1, DateTimeOffset.UtcNow)
		{
		}

		public Location(Coordinate coordinate, double horizontalAccuracy, double verticalAccuracy, DateTimeOffset timestamp)
		{
			this.Coordinate = coordinate;
			this.HorizontalAccuracy = horizontalAccuracy;
			this.VerticalAccuracy = verticalAccuracy;
			this.Timestamp = timestamp;
		}

		public Coordinate Coordinate { get; }

		public double HorizontalAccuracy { get; }

		public double VerticalAccuracy { get; }

		public DateTimeOffset Timestamp { get; }

		public override string ToString()
		{
			// DateTimeOffset.MinValue prints as "unknown". Other times are converted to UTC and
			// printed in sortable form with a trailing Z. Accuracies are rounded to whole numbers,
			// so 12.6 shows as ±13m and an unknown -1 as ±-1m.
			var timestampStr = this.Timestamp == DateTimeOffset.MinValue
				? "unknown"
				: this.Timestamp.ToUniversalTime().ToString("s") + "Z";
			return $"{this.Coordinate.Latitude}, {this.Coordinate.Longitude} (±{this.HorizontalAccuracy.ToString("n0")}m horizontal, ±{this.VerticalAccuracy.ToString("n0")}m vertical, timestamp {timestampStr})";
		}
	}
}
