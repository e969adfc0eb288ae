namespace tordaVel.Player.Services
{
    public enum NetworkReachability
    {
        NotReachable,
        ViaWiFi,
        ViaCellular,
        /// <summary>
        /// Also given for any interface that is up and has a gateway but is of another kind.
        /// </summary>
        ViaWired
    }

    /// <summary>
    /// How the device reaches the network.
    /// </summary>
    public interface INetworkService
    {
        /// <summary>
        /// Worked out anew on each read.
        /// </summary>
        NetworkReachability Reachability { get; }
    }
}
