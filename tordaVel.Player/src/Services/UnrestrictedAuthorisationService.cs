using System;
using System.Threading.Tasks;
using WelbeBex;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// Used to set always-authorised state for all services that require authorisation.
    /// </summary>
    public class UnrestrictedAuthorisationService : IAuthorisationService
    {
        /// <summary>
        /// Every kind is reported as authorised, so callers never see a denied or pending status
        /// from this class.
        /// </summary>
        public AuthorisationStatus GetStatus(AuthorisationKind kind)
        {
            // Always authorise
            return AuthorisationStatus.Authorised;
        }

        /// <summary>
        /// The request handler is never invoked, and the returned task is already complete.
        /// </summary>
        public async Task<AuthorisationStatus> RequestAuthorisationAsync(AuthorisationKind kind, IAuthorisationRequestHandler requestHandler)
        {
            await Task.CompletedTask;

            // Always authorise
            return AuthorisationStatus.Authorised;
        }
    }
}
