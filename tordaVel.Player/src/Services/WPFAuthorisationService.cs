/*
 * Reports every authorisation kind as authorised, both for status checks and for requests, without
 * consulting the request handler.
 */
using WelbeBex.Xplat.UI;
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Net.Sockets;
using System.Web;

namespace tordaVel.Player.Services
{
    class WPFAuthorisationService : IAuthorisationService
    {
        public AuthorisationStatus GetStatus(AuthorisationKind kind) => AuthorisationStatus.Authorised;
        
        public async Task<AuthorisationStatus> RequestAuthorisationAsync(AuthorisationKind kind, IAuthorisationRequestHandler requestHandler)
        {
            await Task.CompletedTask;
            return AuthorisationStatus.Authorised;
        }
    }
}
