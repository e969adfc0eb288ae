/*
 * Host contract giving the app version and the data, cache and resource directory paths.
 */
using System;

using tordaVel.Player.Audio;

namespace tordaVel.Player {
    public interface IApplication {
        Version Version { get; }
        string DataDirectory();
        string CacheDirectory();
        string ResourceDirectory();
    }
}
