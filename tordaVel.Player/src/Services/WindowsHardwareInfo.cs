using WelbeBex.Xplat.Windows;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// The Windows device the player runs on.
    /// </summary>
    public class WindowsHardwareInfo : WindowsHostInfo, IHardwareInfo
    {
    }
}
