/*
 * Holds a linked social account tagged for Jukebox: a string ID, the provider type, name, email,
 * avatar URL, and access and refresh token strings.
 */
using Newtonsoft.Json;
using System;

namespace tordaVel.API.Models
{
    public class JukeboxSocialProfile : Model
    {
        [JsonProperty("id"), VisibleTo(AppType.Jukebox)]
        public string ID { get; set; }

        [JsonProperty("type"), VisibleTo(AppType.Jukebox)]
        public ProviderType Type { get; set; }

        [JsonProperty("name"), VisibleTo(AppType.Jukebox)]
        public string Name { get; set; }

        [JsonProperty("email"), VisibleTo(AppType.Jukebox)]
        public string Email { get; set; }

        [JsonProperty("avatarURL"), VisibleTo(AppType.Jukebox)]
        public string AvatarURL { get; set; }

        [JsonProperty("accessToken"), VisibleTo(AppType.Jukebox)]
        public string AccessToken { get; set; }

        [JsonProperty("refreshToken"), VisibleTo(AppType.Jukebox)]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Values start at 0, so an unset Type reads as Facebook. JukeboxUser.UserType instead
        /// numbers Facebook as 2.
        /// </summary>
        public enum ProviderType
        {
            Facebook = 0,
            Spotify = 1
        }
    }
}
