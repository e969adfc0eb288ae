/*
 * Wraps an API active schedule and decides whether a moment falls inside the active window for its
 * day, or inside one of that day's timeblocks. A window may run past midnight, so both today's and
 * yesterday's items are tested against the moment. IsActive works entirely in device local time.
 * GetActiveTimeblock first moves the moment into the store's time zone and returns the matching
 * timeblock with its start and end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace tordaVel.Player.Models
{
	using API = tordaVel.API.Models;

	public class ActiveSchedule : APIBackedModel<ActiveSchedule, API.ActiveSchedule>
	{
		public ActiveSchedule(API.ActiveSchedule apiModel) : base(apiModel)
		{
		}

		public static ActiveSchedule EveryDay(int from, int to)
        {
			return new ActiveSchedule(API.ActiveSchedule.EveryDay(from, to));
		}

		public static ActiveSchedule EveryDay(TimeSpan from, TimeSpan to)
		{
			return new ActiveSchedule(API.ActiveSchedule.EveryDay(from, to));
		}

		/// <summary>
		/// Returns true if dateTime falls in a window running from the day's midnight plus From to
		/// midnight plus To, with a day added when To &lt;= From. Example: a Monday item from 22:00
		/// to 02:00, checked at Tuesday 01:00, spans Monday 22:00 to Tuesday 02:00 and matches
		/// through yesterday's entry.
		/// </summary>
		public bool IsActive(DateTimeOffset dateTime, ILogger log = null)
		{
			// All time handled in local device timezone. State, timezone delineation does not apply within device context.
			dateTime = dateTime.ToLocalTime();

			DateTime localDate = dateTime.Date;
			// The Date of a converted local value has no kind, so this cast applies the device's
			// local offset and today is local midnight.
			var today = (DateTimeOffset)localDate;

			// Only the first item for a day of week is used; any later duplicates are ignored.
			var todaysSchedule = APIModel.Items.Where((i) => i.DayOfWeek == today.DayOfWeek)
													 .FirstOrDefault();

			// Sunday is 0 in DayOfWeek, so the day before Sunday wraps to Saturday.
			var yesterdayDayOfWeek = today.DayOfWeek - 1 >= 0 ? today.DayOfWeek - 1 : DayOfWeek.Saturday;
			var yesterdaysSchedule = APIModel.Items.Where((i) => i.DayOfWeek == yesterdayDayOfWeek)
																 .FirstOrDefault();

			var toCheck = new List<(DateTimeOffset dayDate,API.ActiveSchedule.Item dayItem)>();
			if (todaysSchedule != null)
			{
				toCheck.Add((today, todaysSchedule));
			}
			if (yesterdaysSchedule != null)
			{
				toCheck.Add((today.AddDays(-1), yesterdaysSchedule));
			}

			foreach (var check in toCheck)
			{
				DateTimeOffset fromDateTime = check.dayDate.Add(check.dayItem.From);
				DateTimeOffset toDateTime = check.dayDate.Add(check.dayItem.To);
				// When To equals From, the window covers a full 24 hours, for example 10:00 to
				// 10:00 the next day.
				if(check.dayItem.To <= check.dayItem.From) // Include to tomorrow if 'To' is before 'From'
                {
					toDateTime = toDateTime.AddDays(1);
                }

				// The start is inclusive and the end is exclusive.
				if(dateTime >= fromDateTime && dateTime < toDateTime)
				{
					if(log != null)
                    {
						log.Info($"Schedule is active for {dateTime}, as it falls within <{fromDateTime} to {toDateTime}>.");
                    }
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Uses the same window test as IsActive, but in store time. Inside a matching window it
		/// returns the first timeblock that contains dateTime, along with that block's start and
		/// end. It returns null when no window or timeblock matches.
		/// </summary>
		public (API.ActiveSchedule.TimeblockItem Timeblock, DateTimeOffset TimeblockStart, DateTimeOffset TimeblockEnd)? GetActiveTimeblock(DateTimeOffset dateTime, string storeTimeZoneString, ILogger log = null)
        {
			TimeZoneInfo localTimeZone = TimeZoneInfo.Local;
			// Both offsets are taken at the current UTC instant rather than at dateTime.
			TimeSpan currentTimezoneOffset = localTimeZone.GetUtcOffset(DateTimeOffset.UtcNow);

			// Get this store's timezone to accurately determine when timed content is playable.
			TimeZoneInfo storeTimeZone;
			if (string.IsNullOrWhiteSpace(storeTimeZoneString))
			{
				if (log != null)
				{
					log.Info($"No store timezone supplied. Falling back to local device timezone '{localTimeZone.Id}'.");
				}
				storeTimeZone = localTimeZone;
			}
			else
			{
				try
				{
					storeTimeZone = TimeZoneInfo.FindSystemTimeZoneById(storeTimeZoneString);
				}
				catch (TimeZoneNotFoundException ex)
				{
					if (log != null)
					{
						log.Warning($"TimeZoneInfo with Id '{storeTimeZoneString}' could not be found. Falling back to local device timezone '{localTimeZone.Id}'.");
					}
					storeTimeZone = localTimeZone;
				}
			}
			TimeSpan storeTimezoneOffset = storeTimeZone.GetUtcOffset(DateTimeOffset.UtcNow);

			DateTime localDate = dateTime.LocalDateTime.Date;
			var today = ((DateTimeOffset)localDate).ToOffset(storeTimezoneOffset);
			dateTime = dateTime.ToOffset(storeTimezoneOffset);
			//Account for difference when converting to store timezone
			if (currentTimezoneOffset != storeTimezoneOffset)
            {
				// Example: device at +10 and store at +8. Local midnight at +10 becomes 22:00 the
				// previous day at +8, and diff is -2h, so adding 2h gives 00:00 at +8 on the
				// device's calendar date.
				TimeSpan diff = storeTimezoneOffset - currentTimezoneOffset;
				today = today.Add(-diff);
			}

			var todaysSchedule = APIModel.Items.Where((i) => i.DayOfWeek == today.DayOfWeek)
													 .FirstOrDefault();

			// The same Sunday-to-Saturday wrap as in IsActive.
			var yesterdayDayOfWeek = today.DayOfWeek - 1 >= 0 ? today.DayOfWeek - 1 : DayOfWeek.Saturday;
			var yesterdaysSchedule = APIModel.Items.Where((i) => i.DayOfWeek == yesterdayDayOfWeek)
																 .FirstOrDefault();

			var toCheck = new List<(DateTimeOffset dayDate, API.ActiveSchedule.Item dayItem)>();
			if (todaysSchedule != null)
			{
				toCheck.Add((today, todaysSchedule));
			}
			if (yesterdaysSchedule != null)
			{
				toCheck.Add((today.AddDays(-1), yesterdaysSchedule));
			}

			foreach (var check in toCheck)
			{
				DateTimeOffset fromDateTime = check.dayDate.Add(check.dayItem.From);
				DateTimeOffset toDateTime = check.dayDate.Add(check.dayItem.To);
				if (check.dayItem.To <= check.dayItem.From) // Include to tomorrow if 'To' is before 'From'
				{
					toDateTime = toDateTime.AddDays(1);
				}

				if (dateTime >= fromDateTime && dateTime < toDateTime)
				{
					// An item with no timeblocks gives no result even when its window matches; the
					// loop goes on to yesterday's item.
					if(check.dayItem.TimeblockItems != null)
                    {
						foreach (API.ActiveSchedule.TimeblockItem timeblock in check.dayItem.TimeblockItems)
                        {
							// Timeblocks are not extended past midnight like item windows, so a
							// block matches only when its From is before its To on the same day.
							DateTimeOffset timeblockFromDateTime = check.dayDate.Add(timeblock.From);
							DateTimeOffset timeblockToDateTime = check.dayDate.Add(timeblock.To);
							if(dateTime >= timeblockFromDateTime && dateTime < timeblockToDateTime)
                            {
								return (timeblock, timeblockFromDateTime, timeblockToDateTime);
                            }
                        }
                    }
				}
			}

			return null;
		}

		void IsItemActive(DateTimeOffset dateTime, API.ActiveSchedule.Item item)
        {
        }

		public override string ToString()
		{
			return APIModel.ToString();
		}

		public static ActiveSchedule Always { get; } = Once<ActiveSchedule>.Get(() => new ActiveSchedule(API.ActiveSchedule.Always));
	}
}
