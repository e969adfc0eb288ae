using System;
using System.IO;

namespace tordaVel.API.Models
{
	public static class UtilitiesAndExtensions
	{
		/// <summary>
		/// Throws FormatException on input that is not valid Base64.
		/// </summary>
		public static byte[] BytesFromBase64String(string base64String)
		{
			return Convert.FromBase64String(base64String);
		}

		/// <summary>
		/// The path of a media item's playback file, relative to the media store: one folder per bit rate,
		/// with the streaming variants in their own folder.
		/// </summary>
		public static string GetCanonicalPlaybackFileRelativePath(string audioMediaID, SongBitRate bitRate, bool forStreaming)
		{
			// The folder name is the bit rate's int value. For example, ("abc", BitRate256, true)
			// gives streaming/256/abc.m4a, using the platform's separator.
			var folder = forStreaming ? Path.Combine("streaming", ((int)bitRate).ToString()) : ((int)bitRate).ToString();

			return Path.Combine(folder, audioMediaID + ".m4a");
		}

		public static string GetResolvedPlaybackFileFullPath(string playbackMediaDirectoryBasePath, string audioMediaID, SongBitRate bitRate, bool forStreaming)
		{
			// GetFullPath normalises the result and resolves a relative base path against the
			// current directory.
			return Path.GetFullPath(Path.Combine(playbackMediaDirectoryBasePath, GetCanonicalPlaybackFileRelativePath(audioMediaID, bitRate, forStreaming)));
		}
	}
}
