/*
 * Carries a contact event of a TordaVelContactEventType for one email address, with free-form
 * string properties in a dictionary; every field is tagged for PublicWebsite and Admin.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace tordaVel.API.Models
{
    public class TordaVelContactEvent : Model
    {
        [JsonProperty("eventType"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public TordaVelContactEventType EventType { get; set; }


        [JsonProperty("emailAddress"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public string EmailAddress { get; set; }


        [JsonProperty("properties"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public Dictionary<string, string> Properties { get; set; }
    }
}
