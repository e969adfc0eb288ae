/*
 * Serializable snapshot of a playlist. It records the source's full type name, key, name, source
 * kind and edit flags, and wraps each item in a song or plain media copy. HasItems is computed
 * from the copied list, not read from the source's HasItems. SortOrder is not taken from the
 * source and starts at 0.
 */
using System;
using System.Collections.Generic;

namespace tordaVel.Player.Models
{
    [Serializable]
    public class SerializablePlaylist : IPlaylist
    {
        public SerializablePlaylist(IPlaylist sourcePlaylist)
        {
            SourcePlaylistType = sourcePlaylist.GetType().FullName;
            Key = sourcePlaylist.Key;
            Name = sourcePlaylist.Name;
            Source = sourcePlaylist.Source;            
            CanEdit = sourcePlaylist.CanEdit;
            CanDelete = sourcePlaylist.CanDelete;
            CanRename = sourcePlaylist.CanRename;

            // Reading Items on a lazily loading playlist, such as favourites or blocked songs, can
            // trigger a blocking database load here.
            var sourceItems = sourcePlaylist.Items;
            var items = new List<IAudioMedia>(sourceItems.Count);
            foreach(var item in sourceItems)
            {
                // Songs keep their song metadata through SerializableSong; any other media keeps
                // only the base media fields.
                if(item is ISong)
                {
                    items.Add(new SerializableSong((ISong)item));
                }
                else
                {
                    items.Add(new SerializableAudioMedia(item));
                }
            }
            Items = items;
            HasItems = items.Count > 0;
        }

        #region Props
        public string SourcePlaylistType { get; private set; }

        public string Key { get; set; }
        public string Name { get; set; }
        public MediaSource Source { get; set; }
        public bool HasItems { get; set; }
        public List<IAudioMedia> Items { get; set; }        
        public int SortOrder { get; set; }
        public bool CanEdit { get; set; }
        public bool CanDelete { get; set; }
        public bool CanRename { get; set; }
        #endregion
    }
}
