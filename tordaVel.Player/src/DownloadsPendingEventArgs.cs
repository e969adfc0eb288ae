/*
 * Carries the subscription playlists for a pending-downloads event, stored as given, so a lazy
 * sequence is enumerated only when a handler reads it.
 */
using System;
using System.Collections.Generic;
using tordaVel.Player.Models;
using tordaVel.Player.Services;

namespace tordaVel.Player
{
    public class DownloadsPendingEventArgs : EventArgs
    {
        public DownloadsPendingEventArgs(IEnumerable<SubscriptionPlaylist> playlists)
        {
            Playlists = playlists;
        }

        public IEnumerable<SubscriptionPlaylist> Playlists { get; }
    }
}
