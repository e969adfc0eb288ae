/*
 * Plain JSON-mapped pair of ID and name, marked for Jukebox and Admin.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
	public class BrandCategory : Model
	{
		[JsonProperty("id"), VisibleTo(AppType.Jukebox | AppType.Admin)]
		public int ID { get; set; }

		[JsonProperty("name"), VisibleTo(AppType.Jukebox | AppType.Admin)]
		public string Name { get; set; }
	}
}
