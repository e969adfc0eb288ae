using System;

namespace tordaVel.API.Models
{
	/// <summary>
	/// The app that is talking to the API. Each app is its own bit, so that a model property can be made visible to several.
	/// </summary>
	[Flags]
	public enum AppType
	{
		/// <summary>
		/// Each app must keep its own bit so that values can be OR-ed together; the next free one
		/// is 1 &lt;&lt; 7.
		/// </summary>
		Player = 1 << 0,
		Jukebox = 1 << 1,
		Admin = 1 << 2,
		SonosService = 1 << 3,
		PublicWebsite = 1 << 4,
		Task = 1 << 5,
		Bundler = 1 << 6,

		/// <summary>
		/// A new app has to be added here as well, or it will not count as Any.
		/// </summary>
		Any = Player | Jukebox | Admin | SonosService | PublicWebsite | Task | Bundler,

		TordaVelPlayer = Player
	}
}
