/*
 * Named compressor parameters, each pinned to an explicit index from zero to four.
 */
namespace tordaVel.Player.Audio {
    public enum CompressorSetting {
        Threshold = 0,
        Ratio = 1,
        Attack = 2,
        Release = 3,
        OutputGain = 4,
    }
}
