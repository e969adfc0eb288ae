using System.Threading.Tasks;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// Whether the user lets the player use what needs their permission, such as the device's location.
    /// </summary>
    public interface IAuthorisationService
    {
        AuthorisationStatus GetStatus(AuthorisationKind kind);

        Task<AuthorisationStatus> RequestAuthorisationAsync(AuthorisationKind kind, IAuthorisationRequestHandler requestHandler);
    }
}
