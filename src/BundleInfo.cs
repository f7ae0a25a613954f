/*
 * Static read-only build metadata: product name, version string, build number and built-in data
 * versions.
 */
using UnityEngine;
using System.Security.Cryptography;

public static class BundleInfo
{
    public static readonly string productName = "削削达人";
    public static readonly string version = "1.0.0";
    public static readonly int buildNumber = 1;
    /// <summary>
    /// Versions of the level data and game settings shipped within the build.
    /// </summary>
    public static readonly int builtInLevelDataVersion = 19;
    public static readonly int builtInGameSettingsVersion = 33;
}
