/*
 * In-memory playlist holding a mutable list copied from the constructor's items. It adds items,
 * removes them by ID and clears them. Subclasses override Items to load lazily, and these methods
 * reach the list through that override.
 */
using System.Collections.Generic;
using System.Linq;

namespace tordaVel.Player.Models
{
	public class DynamicPlaylist : BasePlaylist, ISearchable
	{
		public DynamicPlaylist(string key, string name, IEnumerable<IAudioMedia> items)
		{
			Key = key;
			Name = name;
			Items = items == null ? new List<IAudioMedia>() : new List<IAudioMedia>(items);
		}

		public virtual void AddItems(IEnumerable<IAudioMedia> items)
		{
			Items.AddRange(items);
		}

		/// <summary>
		/// Every entry whose ID equals the ID of any given item is removed, even when it is a
		/// different instance. Matches are collected first and removed afterwards, so Items is not
		/// changed while it is being enumerated. Returns true only if at least one entry was
		/// removed.
		/// </summary>
		public virtual bool RemoveItems(IEnumerable<IAudioMedia> items)
		{
			var itemsToRemove = new List<IAudioMedia>();
			foreach (var item in Items)
			{				
				foreach (var itemToRemove in items)
				{
					if (item.ID == itemToRemove.ID)
					{
						itemsToRemove.Add(item);
						break;
					}
				}
			}
			
			if(itemsToRemove.Count > 0)
            {
				Items.RemoveAll(item => itemsToRemove.Contains(item));
                return true;
            }

			return false;
		}

		public void ClearItems()
		{
			// Passes Items itself to RemoveItems. In a subclass that overrides RemoveItems,
			// clearing goes through that override, including any save it performs.
			RemoveItems(Items);
		}

		public override MediaSource Source => MediaSource.Unknown;
		public override bool HasItems => Items.Count > 0;
		public override List<IAudioMedia> Items { get; set; }

        string ISearchable.Title => Name;
        string ISearchable.Description => null;
        bool ISearchable.HasThumbnail => false;
    }
}
