using WelbeBex.Xplat;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// The device the player runs on and its screen.
    /// </summary>
    public interface IHardwareInfo : IHostInfo
    {
    }
}
