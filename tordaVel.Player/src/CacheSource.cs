/*
 * Where a delivered result came from: not cached, storage or memory.
 */
namespace tordaVel.Player {
    public enum CacheSource {
        Uncached,
        Storage,
        Memory
    }
}
