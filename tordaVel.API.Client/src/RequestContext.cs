using System.Threading;

namespace tordaVel.API.Client
{
    /// <summary>
    /// What goes with a single API call.
    /// </summary>
    public class RequestContext
    {
        /// <summary>
        /// When null or left at default, calls send with CancellationToken.None. The token reaches
        /// the send only, not the reading of the response body.
        /// </summary>
        public CancellationToken CancellationToken { get; set; }
    }
}
