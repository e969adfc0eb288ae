using System.Collections.Generic;

namespace tordaVel.Player.Models
{
	/// <summary>
	/// Items may be loaded when first read, which can block. PlayAllPlaylist answers HasItems
	/// without loading them.
	/// </summary>
	public interface IPlaylist
	{
		/// <summary>
		/// Identifies the playlist in the library.
		/// </summary>
		string Key { get; }

		string Name { get; }

		/// <summary>
		/// Where the playlist comes from.
		/// </summary>
		MediaSource Source { get; }

		bool HasItems { get; }

		List<IAudioMedia> Items { get; }

		/// <summary>
		/// Whether the user may change its items, delete it or rename it.
		/// </summary>
		bool CanEdit { get; }
		bool CanDelete { get; }
		bool CanRename { get; }
	}
}
