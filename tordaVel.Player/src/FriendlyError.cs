using System;

namespace tordaVel.Player
{
    /// <summary>
    /// An error whose message is written for the user to read.
    /// </summary>
    public class FriendlyError : Exception
    {
        /// <summary>
        /// Give a message the user can read as it stands.
        /// </summary>
        public FriendlyError(string message) : base(message)
        {
        }
    }
}
