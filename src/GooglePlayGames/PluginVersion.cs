/*
 * Compile-time version data for the games-services plugin: a series of version key strings, the
 * current version as both a string and an integer, and the minimum GMS Core and Play Services
 * versions it requires.
 */
using UnityEngine;

namespace GooglePlayGames
{
    public class PluginVersion
    {
        /// <summary>
        /// Being const, each value is copied into any assembly that reads it, so callers must be
        /// rebuilt after a change.
        /// </summary>
        public const string VersionKeyCPP = "00911";
        public const string VersionKeyU5 = "00915";
        public const string VersionKey27Patch = "00927a";
        public const string VersionKeyJarResolver = "00928";
        public const string VersionKeyNativeCRM = "00930";
        public const string VersionKeyJNIStats = "00934";
        public const string VersionKeyJarResolverDLL = "00935";

        public const int VersionInt = 2358;

        public const string VersionString = "0.9.36";
        public const string VersionKey = "00936";

        /// <summary>
        /// Minimum Gms Core version code mandated by the plugin, currently
        /// rendered as 8487000.
        /// </summary>
        public const int MinGmsCoreVersionCode = 8487000;

        /// <summary>
        /// Minimum Play Services version mandated by the plugin, currently
        /// rendered as "10.0.1".
        /// </summary>
        public const string PlayServicesVersionConstraint = "10.0.1";
    }
}
