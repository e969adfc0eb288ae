using System;

using tordaVel.API.Models.JSONRPC;

namespace tordaVel.API.Client
{
    /// <summary>
    /// The error that the API answered a call with.
    /// </summary>
    public class APIException : Exception
    {
        /// <summary>
        /// Message and code both come from the API's error. The code stays an ErrorCode so callers
        /// can branch on it, as GenerateClientUserAuthenticationTokenAsync does.
        /// </summary>
        public APIException(Error error) : base(error.Message)
        {
            this.Code = error.Code;
        }

        public ErrorCode Code { get; }
    }
}
