/*
 * One tag of a timeblock: a TagType, a string value and an integer order, linked back by
 * TimeblockID. TimeblockID is a non-null long, while Timeblock.ID is a nullable long.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class TimeblockTag : Model
    {
        
        [JsonProperty("timeblockID"), VisibleTo(AppType.Admin)]
        public long TimeblockID { get; set; }
        
        
        [JsonProperty("tagType"), VisibleTo(AppType.Admin)]
        public TagType TagType { get; set; }
        
        
        [JsonProperty("tagValue"), VisibleTo(AppType.Admin)]
        public string TagValue { get; set; }
        

        [JsonProperty("order"), VisibleTo(AppType.Admin)]
        public int Order { get; set; }
    }
}
