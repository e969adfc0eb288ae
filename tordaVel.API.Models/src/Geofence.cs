/*
 * Describes a named circle by its centre latitude and longitude and an int radius, all tagged for
 * Admin only. Because the radius is an int, fractional values cannot be stored.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class Geofence : Model
    {
        [JsonProperty("id"), VisibleTo(AppType.Admin)]
        public int ID { get; set; }

        [JsonProperty("name"), VisibleTo(AppType.Admin)]
        public string Name { get; set; }

        [JsonProperty("latitude"), VisibleTo(AppType.Admin)]
        public double Latitude { get; set; }

        [JsonProperty("longitude"), VisibleTo(AppType.Admin)]
        public double Longitude { get; set; }

        [JsonProperty("radius"), VisibleTo(AppType.Admin)]
        public int Radius { get; set; }
    }
}
