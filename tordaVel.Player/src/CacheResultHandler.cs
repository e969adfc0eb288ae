/*
 * Callback taking a loaded result and its CacheSource; the in modifier lets a base-type handler
 * accept derived results.
 */
namespace tordaVel.Player {
    public delegate void CacheResultHandler<in T>(T result, CacheSource source);
}
