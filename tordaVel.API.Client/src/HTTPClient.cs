using System;
using System.Net;
using System.Net.Http;

namespace tordaVel.API.Client
{
    /// <summary>
    /// An HttpClient bound to the API's base URL. Without a message handler of the caller's, it makes its own,
    /// which goes through the given proxy (or the system's, when none is given).
    /// </summary>
    public class HTTPClient : HttpClient
    {
        /// <summary>
        /// The handler is disposed with the client only when this class made it. A caller's handler
        /// outlives the client, so V2Client can hand one handler to both of its clients.
        /// </summary>
        public HTTPClient(Uri baseURL, HttpMessageHandler messageHandler = null, IWebProxy proxy = null)
            : base(messageHandler ?? new HttpClientHandler { Proxy = proxy }, messageHandler == null)
        {
            this.BaseAddress = baseURL;
        }
    }
}
