namespace tordaVel.Player.Audio
{
    /// <summary>
    /// A device that audio can be played out of.
    /// </summary>
    public interface IOutputDevice
    {
        /// <summary>
        /// Identifies the device, apart from its Name.
        /// </summary>
        string ID { get; }
        string Name { get; }
    }
}
