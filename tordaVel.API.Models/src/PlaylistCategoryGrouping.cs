/*
 * Groups playlist counts by category for the admin app. Each grouping has a category name and ID
 * plus twelve per-month entries that hold client, licence and extras counts.
 */
namespace tordaVel.API.Models
{
	public class PlaylistCategoryGroupingMonth : Model
	{
		[Newtonsoft.Json.JsonProperty("month")]
		[VisibleTo(AppType.Admin)]
		public int Month { get; set; }

		/// <summary>
		/// Null means no count was set for that month, which is different from zero.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("clientCount")]
		[VisibleTo(AppType.Admin)]
		public int? ClientCount { get; set; }

		[Newtonsoft.Json.JsonProperty("licenseCount")]
		[VisibleTo(AppType.Admin)]
		public int? LicenseCount { get; set; }

		[Newtonsoft.Json.JsonProperty("extrasCount")]
		[VisibleTo(AppType.Admin)]
		public int? ExtrasCount { get; set; }
	}

	public class PlaylistCategoryGrouping : Model
	{
		/// <summary>
		/// Pre-fills one entry for each month number from 1 to 12, with all counts null. Array
		/// index 0 therefore holds month 1, until the setter replaces the array.
		/// </summary>
		public PlaylistCategoryGrouping()
		{
			this.Months = new PlaylistCategoryGroupingMonth[]
			{
				new PlaylistCategoryGroupingMonth { Month = 1 },
				new PlaylistCategoryGroupingMonth { Month = 2 },
				new PlaylistCategoryGroupingMonth { Month = 3 },
				new PlaylistCategoryGroupingMonth { Month = 4 },
				new PlaylistCategoryGroupingMonth { Month = 5 },
				new PlaylistCategoryGroupingMonth { Month = 6 },
				new PlaylistCategoryGroupingMonth { Month = 7 },
				new PlaylistCategoryGroupingMonth { Month = 8 },
				new PlaylistCategoryGroupingMonth { Month = 9 },
				new PlaylistCategoryGroupingMonth { Month = 10 },
				new PlaylistCategoryGroupingMonth { Month = 11 },
				new PlaylistCategoryGroupingMonth { Month = 12 },
			};
		}

		[Newtonsoft.Json.JsonProperty("categoryGrouping")]
		[VisibleTo(AppType.Admin)]
		public string CategoryGrouping { get; set; }

		[Newtonsoft.Json.JsonProperty("categoryID")]
		[VisibleTo(AppType.Admin)]
		public int CategoryID { get; set; }

		[Newtonsoft.Json.JsonProperty("name")]
		[VisibleTo(AppType.Admin)]
		public string Name { get; set; }

		[Newtonsoft.Json.JsonProperty("months")]
		[VisibleTo(AppType.Admin)]
		public PlaylistCategoryGroupingMonth[] Months { get; set; }
	}
}
