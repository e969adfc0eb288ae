/*
 * Wraps the API store record and exposes its ID, time zone id and jukebox flag, with Name mapped
 * from the API's PublicName.
 */
using System;

namespace tordaVel.Player.Models
{
	public class Store : APIBackedModel<Store, API.Models.Store>
	{
		public Store(API.Models.Store apiModel) : base(apiModel)
		{
		}

		public int ID => APIModel.ID;
		public string Name => APIModel.PublicName;
		public string TimeZone => APIModel.TimeZone;
		public bool JukeboxEnabled => APIModel.JukeboxEnabled;
	}
}
