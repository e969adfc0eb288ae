using System.Threading;
using System.Threading.Tasks;
using tordaVel.Player.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// The account the player is logged in to, and what the API holds for this device under it.
    /// </summary>
    public interface IAccountService
    {
        /// <summary>
        /// User and Client can be null; AnalyticsService then sends 0 for their IDs.
        /// </summary>
        User User { get; }
        Client Client { get; }
        Subscription Subscription { get; }
        License License { get; }
        Store Store { get; }
        PlayerConfiguration Configuration { get; }
        byte[] ClientLogoImage { get; }
        string AuthenticationToken { get; }

        /// <summary>
        /// Logs in with the username and password and loads the account, from the API or, where it can't be reached, as
        /// last stored.
        /// </summary>
        Task<AccountLoadResult> LoadAsync(ISettingsService settings, string appUsername, string appPassword, CancellationToken cancellationToken, int logoWidth = 0, int logoHeight = 0);

        /// <summary>
        /// Logs out: forgets the account and the stored credentials.
        /// </summary>
        Task UnloadAsync(ISettingsService settings);

        Task RefreshPlayerConfigurationAsync(string deviceID);
    }
}
