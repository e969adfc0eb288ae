using System;
using tordaVel.API.Models;

namespace tordaVel.Player.Models.Extensions
{
    /// <summary>
    /// Example: version 2.1 against "2.0" is true, and so is any version against "abc" or null.
    /// </summary>
    public static class AccountExtensions
    {
        /// <summary>
        /// The user agent string, parsed.
        /// </summary>
        public static UserAgent Parse(this string userAgent) => UserAgent.Parse(userAgent);

        /// <summary>
        /// Whether the version is the given one or later; any version is, when none is given.
        /// </summary>
        public static bool IsGreaterOrEqualTo(this Version version, string otherVersion) => !Version.TryParse(otherVersion, out var other) || version >= other;
    }
}
