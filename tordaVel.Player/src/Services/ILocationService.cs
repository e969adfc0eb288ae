using System.Threading;
using System.Threading.Tasks;
using Location = WelbeBex.Xplat.Location.Location;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// The device's location, which needs the user's authorisation.
    /// </summary>
    public interface ILocationService
    {
        /// <summary>
        /// Monitoring runs between these two calls, so pair each start with a stop.
        /// </summary>
        void StartMonitoringLocation();
        void StopMonitoringLocation();

        Task<AuthorisationStatus> RequestAuthorisationAsync(IAuthorisationRequestHandler requestHandler);
        /// <summary>
        /// The token ends the wait for a location.
        /// </summary>
        Task<Location> RequestLocationAsync(CancellationToken cancellationToken);

        AuthorisationStatus AuthorisationStatus { get; }

        /// <summary>
        /// What to tell the user when location services are off, if anything.
        /// </summary>
        string LocationServicesDisabledMessage { get; }

        Location CurrentLocation { get; }
    }
}
