using System;
using System.Collections.Generic;
using SQLite;

namespace tordaVel.Player.Models
{
	/// <summary>
	/// Stored with SQLite: Key, Name and SortOrder are columns, while members marked Ignore are not
	/// stored.
	/// </summary>
	public abstract class BasePlaylist : IPlaylist
    {
		public virtual String Key { get; set; }
		public virtual String Name { get; set; }
		public virtual int SortOrder { get; set; }

		[Ignore]
		public abstract MediaSource Source { get; }

		[Ignore] // Not a property on sub types. This just indicates to our UI, whether we can do these actions
		public virtual bool CanEdit => false;
		[Ignore] // Not a property on sub types. This just indicates to our UI, whether we can do these actions
		public virtual bool CanDelete => false;
		[Ignore] // Not a property on sub types. This just indicates to our UI, whether we can do these actions
		public virtual bool CanRename => false;

		[Ignore]
		public abstract bool HasItems { get; }

		[Ignore]
		public abstract List<IAudioMedia> Items { get; set; }

		/// <summary>
		/// Example: "CustomPlaylist: 'Mix' (key=k1, sortOrder=2)".
		/// </summary>
		public override string ToString()
		{
			return $"{this.GetType().Name}: '{Name}' (key={Key}, sortOrder={SortOrder})";
		}
	}
}
