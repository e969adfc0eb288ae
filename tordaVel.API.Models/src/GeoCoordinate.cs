/*
 * Stores a latitude/longitude pair that only the constructor can set. A static helper gives the
 * great-circle distance in meters using the haversine formula.
 */
using System;

namespace tordaVel.API.Models
{
    public struct GeoCoordinate
    {
        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }

        /// <summary>
        /// Takes raw degrees rather than GeoCoordinate values. Example: from (0,0) to (0,1),
        /// dLongitude is about 0.017453 rad, a is about 7.615e-5 and c is about 0.017453, which
        /// gives about 111,195 m.
        /// </summary>
        public static double GetDistance(double fromLatitude, double fromLongitude, double toLatitude, double toLongitude)
        {
            Func<double, double> toRadians = degrees =>
                (Math.PI / 180) * degrees;
            // 6371 km is the usual mean Earth radius; multiplying by 1000 makes the result come
            // out in meters.
            var radius = 6371.0 * 1000; // meters
            var dLatitude = toRadians(toLatitude - fromLatitude);
            var dLongitude = toRadians(toLongitude - fromLongitude);
            var a =
                Math.Sin(dLatitude / 2) * Math.Sin(dLatitude / 2) +
                Math.Cos(toRadians(fromLatitude)) * Math.Cos(toRadians(toLatitude)) *
                Math.Sin(dLongitude / 2) * Math.Sin(dLongitude / 2);
            var c = 2 * Math.Asin(Math.Sqrt(a));
            return radius * c;
        }
    }
}
