using System.Threading.Tasks;
using tordaVel.Player.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// ProcessUpdateAsync takes what CheckForUpdateAsync returned, and only when that is not null.
    /// </summary>
    public interface IUpdateService
    {
        /// <summary>
        /// The update the API has for this device and app revision, or null when there is none.
        /// </summary>
        Task<IUpdateInfo> CheckForUpdateAsync(string deviceID, int currentRevision);

        /// <summary>
        /// Offers the update; true when it must be installed before the player goes on.
        /// </summary>
        Task<bool> ProcessUpdateAsync(IUpdateInfo updateInfo);
    }
}
