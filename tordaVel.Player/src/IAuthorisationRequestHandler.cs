/*
 * Asks asynchronously for a permission of a given kind, with a reason string, and yields the
 * resulting status.
 */
using System.Threading.Tasks;

namespace tordaVel.Player {
    public interface IAuthorisationRequestHandler {
        Task<AuthorisationStatus> RequestAuthorisationAsync(AuthorisationKind kind, string reason);
    }
}
