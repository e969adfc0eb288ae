/*
 * Adds writable song tags to audio media; Genres has no setter, but its list's contents can still
 * be changed.
 */
using System.Collections.Generic;

namespace tordaVel.Player.Models
{
	public interface ISong : IAudioMedia
	{
		string Artist { get; set; }
		string Album { get; set; }
		int AlbumTrack { get; set; }
		int Year { get; set; }
		string Composers { get; set; }
		int BeatsPerMinute { get; set; }
		bool IsCompilation { get; set; }
		List<string> Genres { get; }
	}
}
