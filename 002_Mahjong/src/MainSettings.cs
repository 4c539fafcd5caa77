using UnityEngine;

/// <summary>
/// The device's id and the build's version, as the web and online code send them.
/// </summary>
public static class MainSettings
{
    public static string DeviceUID { get { return SystemInfo.deviceUniqueIdentifier; } }
    public static string BundleVersion { get { return Application.version; } }
}
