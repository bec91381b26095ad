/*
 * Exposes fixed version and build-date strings for the build.
 */
using UnityEngine;

public static class CurrentBundleVersion
{
    public static readonly string Version = "1.0.2";
    public static readonly string BuildDate = "2017-12-08";
}
