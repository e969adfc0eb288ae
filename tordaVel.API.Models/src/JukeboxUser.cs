/*
 * Represents a jukebox account that implements IAPIUser, with a UserType value. Its identity and
 * profile fields are tagged for both Jukebox and Admin.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class JukeboxUser : Model, IAPIUser
    {
        [JsonProperty("id"), VisibleTo(AppType.Jukebox | AppType.Admin)]
        public int ID { get; set; }

        [JsonProperty("type"), VisibleTo(AppType.Jukebox | AppType.Admin)]
        public UserType Type { get; set; }

        [JsonProperty("username"), VisibleTo(AppType.Jukebox | AppType.Admin)]
        public string Username { get; set; }

        /// <summary>
        /// Password is the one property tagged for Jukebox without Admin.
        /// </summary>
        [JsonProperty("password"), VisibleTo(AppType.Jukebox)]
        public string Password { get; set; }

        [JsonProperty("name"), VisibleTo(AppType.Jukebox | AppType.Admin)]
        public string Name { get; set; }

        [JsonProperty("email"), VisibleTo(AppType.Jukebox | AppType.Admin)]
        public string Email { get; set; }

        [JsonProperty("avatarURL"), VisibleTo(AppType.Jukebox | AppType.Admin)]
        public string AvatarURL { get; set; }

        /// <summary>
        /// Numbering starts at 1, so an unset Type reads as 0, which matches no named member.
        /// </summary>
        public enum UserType
        {
            Email = 1,
            Facebook = 2,
            Spotify = 3
        }
    }
}
