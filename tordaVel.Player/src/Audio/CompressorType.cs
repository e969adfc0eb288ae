/*
 * Compressor choices; None is first, so it is the enum's default value.
 */
namespace tordaVel.Player.Audio {
    public enum CompressorType {
        None,
        Superpowered,
        CSCore
    }
}
