/*
 * Carries the playlists reported as changed in the media library, keeping the sequence given to
 * the constructor as it is.
 */
using tordaVel.Player.Models;
using System;
using System.Collections.Generic;
using tordaVel.Player.Services;
using Microsoft.Extensions.Logging;
using TagLib;

namespace tordaVel.Player
{
    public class MediaLibraryChangedEventArgs : EventArgs
    {
        public MediaLibraryChangedEventArgs(IEnumerable<IPlaylist> changedPlaylists)
        {
            ChangedPlaylists = changedPlaylists;
        }

        public IEnumerable<IPlaylist> ChangedPlaylists { get; }
    }
}
