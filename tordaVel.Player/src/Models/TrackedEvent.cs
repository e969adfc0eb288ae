/*
 * Records an app event for reporting. The constructor creates a new API event and sets its type,
 * data and the current UTC time. Each property reads and writes straight through to the API model.
 */
using System;

namespace tordaVel.Player.Models
{
	public class TrackedEvent : APIBackedModel<TrackedEvent, API.Models.TrackedEvent>
	{
		public enum EventType
		{
			Unknown = 0,
			MediaPlayed = 1,
			SongFavourited = 2,
			SongBlocked = 3,
			SongPlaybackFailed = 4,
		}

		public TrackedEvent(EventType type, string data) : base(new API.Models.TrackedEvent())
		{
			Type = type;
			Data = data;
			Timestamp = DateTimeOffset.UtcNow;
		}

		/// <summary>
		/// The conversion casts by numeric value, so this enum and the API's enum must keep
		/// matching numbers.
		/// </summary>
		public EventType Type { get => (EventType)APIModel.Type; set => APIModel.Type = (API.Models.TrackedEvent.EventType)value; }
		public string Data { get => APIModel.Data; set => APIModel.Data = value; }
		public DateTimeOffset Timestamp { get => APIModel.Timestamp; set => APIModel.Timestamp = value; }
	}
}
