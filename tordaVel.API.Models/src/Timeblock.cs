/*
 * Describes one block of a schedule: a weekday number, integer start and end times, its tags and a
 * song count, all tagged Admin only. ID and ScheduleID are nullable, and the JSON names day and
 * tags differ from the property names DayOfWeek and TimeblockTags.
 */
using Newtonsoft.Json;
using System;

namespace tordaVel.API.Models
{
    public class Timeblock : Model
    {
        
        [JsonProperty("id"), VisibleTo(AppType.Admin)]
        public long? ID { get; set; }
        
        
        [JsonProperty("scheduleID"), VisibleTo(AppType.Admin)]
        public int? ScheduleID { get; set; }
        
        
        [JsonProperty("day"), VisibleTo(AppType.Admin)]
        public int DayOfWeek { get; set; }
        
        
        [JsonProperty("startTime"), VisibleTo(AppType.Admin)]
        public int StartTime { get; set; }
        
        
        [JsonProperty("endTime"), VisibleTo(AppType.Admin)]
        public int EndTime { get; set; }


        [JsonProperty("tags"), VisibleTo(AppType.Admin)]
        public TimeblockTag[] TimeblockTags { get; set; }

        [JsonProperty("songCount"), VisibleTo(AppType.Admin)]
        public int SongCount { get; set; }
    }
}
