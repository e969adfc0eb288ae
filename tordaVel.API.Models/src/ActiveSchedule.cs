using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Newtonsoft.Json;

namespace tordaVel.API.Models
{
	/// <summary>
	/// A weekly schedule held as per-day time windows; an empty list means inactive, as ToString
	/// reports.
	/// </summary>
	public class ActiveSchedule : Model
	{
		[JsonProperty("items"), VisibleTo(AppType.Player | AppType.Admin)]
		public IList<Item> Items
		{
			get => items;
			// Copies into a new list and turns null into an empty one, so Items is never null
			// after assignment and later edits to the caller's list do not show up here.
			set => items = value?.ToList() ?? new List<Item>();
		}

		/// <summary>
		/// Represents a schedule that is active all times of the week.
		/// </summary>
		public static ActiveSchedule Always => new Lazy<ActiveSchedule>(() => EveryDay(TimeSpan.Zero, TimeSpan.FromDays(1).Add(TimeSpan.FromTicks(-1)))).Value;

		/// <summary>
		/// Generates a schedule that is active daily from specified (optional) from time until (optional) to time.
		/// </summary>
		/// <param name="from">The time of day when the schedule should be activated.</param>
		/// <param name="to">The time of day when the schedule should be deactivated.</param>
		/// <returns></returns>
		public static ActiveSchedule EveryDay(TimeSpan from, TimeSpan to)
		{
			ActiveSchedule schedule = new ActiveSchedule();

			// Enum.GetValues yields all seven days, Sunday to Saturday, so the schedule gets one
			// item per day.
			foreach (DayOfWeek dayOfWeek in Enum.GetValues(typeof(DayOfWeek)))
			{
				schedule.Items.Add(new Item(dayOfWeek, from, to));
			}

			return schedule;
		}

		/// <summary>
		/// Generates a schedule that is active daily from specified from hour until specified to hour.
		/// </summary>
		/// <param name="from">The hour of day when the schedule should be activated.</param>
		/// <param name="to">The hour of day when the schedule should be deactivated.</param>
		/// <returns></returns>
		public static ActiveSchedule EveryDay(int from, int to) => EveryDay(TimeSpan.FromHours(from), TimeSpan.FromHours(to));

		public override string ToString()
		{
			if (Items.Count > 0)
			{
				StringBuilder builder = new StringBuilder();
				builder.Append("Schedule is active on:");
				foreach (Item item in Items)
				{
					builder.Append($"\n - {item}");
				}
				return builder.ToString();
			}

			return "Schedule is empty/inactive.";
		}

		private List<Item> items = new List<Item>();

		public class Item : Model
		{
			public Item(DayOfWeek dayOfWeek, TimeSpan from, TimeSpan to)
			{
				// Account for overflow past Saturday
				int dayOfWeekInt = (int)dayOfWeek;
				// Whole days in from push the item to a later weekday; Saturday (6) with from =
				// 1.02:00 gives 7 % 7 = 0, Sunday from 02:00.
				dayOfWeekInt += from.Days;
				DayOfWeek = (DayOfWeek)(dayOfWeekInt % 7);

				From = new TimeSpan(days: 0, hours: from.Hours, minutes: from.Minutes, seconds: from.Seconds, milliseconds: from.Milliseconds);
				// Days in to are discarded and both times keep whole milliseconds only: Always
				// passes 23:59:59.9999999 as to, stored as 23:59:59.999.
				To = new TimeSpan(days: 0, hours: to.Hours, minutes: to.Minutes, seconds: to.Seconds, milliseconds: to.Milliseconds);
			}

			[JsonProperty("dayOfWeek"), VisibleTo(AppType.Player | AppType.Admin)]
			public DayOfWeek DayOfWeek { get; set; }

			/// <summary>
			/// Time of day 
			/// </summary>
			[JsonProperty("from"), VisibleTo(AppType.Player | AppType.Admin)]
			public TimeSpan From { get; set; }
			[JsonProperty("to"), VisibleTo(AppType.Player | AppType.Admin)]
			public TimeSpan To { get; set; }

			[JsonProperty("timeblockItems"), VisibleTo(AppType.Player | AppType.Admin)]
			public IList<TimeblockItem> TimeblockItems { get; set; }

			public override string ToString() => $"{DayOfWeek} from {From} to {To}";
		}

		/// <summary>
		/// Extension to ActiveSchedule.Item defining that if it is active, songs will play.
		/// </summary>
		public class TimeblockItem : Item
		{
			public TimeblockItem(DayOfWeek dayOfWeek, TimeSpan from, TimeSpan to) : base(dayOfWeek, from, to) { }

			[JsonProperty("songs"), VisibleTo(AppType.Player | AppType.Admin)]
			public IEnumerable<string> Songs { get; set; }
			
			/// <summary>
			/// Equality uses DayOfWeek, From and To only; Songs and TimeblockItems are ignored, so
			/// blocks with different songs compare equal. A plain Item never equals one, since the
			/// cast yields null.
			/// </summary>
			public override bool Equals(object obj) => Equals(obj as TimeblockItem);
			public bool Equals(TimeblockItem other)
			{
				if (other is null)
					return false;
				return DayOfWeek == other.DayOfWeek && From == other.From && To == other.To;
			}

			/// <summary>
			/// Hashes the same three fields as Equals, so equal blocks share a hash.
			/// </summary>
			public override int GetHashCode() => (DayOfWeek, From, To).GetHashCode();

			public static bool operator ==(TimeblockItem lhs, TimeblockItem rhs)
			{
				// The null check comes first because lhs.Equals would throw on a null lhs; two
				// nulls are equal.
				if (lhs is null)
				{
					if (rhs is null)
					{
						return true;
					}

					// Only the left side is null.
					return false;
				}

				return lhs.Equals(rhs);
			}

			public static bool operator !=(TimeblockItem lhs, TimeblockItem rhs) => !(lhs == rhs);
		}
	}
}
