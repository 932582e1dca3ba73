/*
 * Holds SignalR method names for operational updates as string constants, each value spelled
 * exactly like its member name.
 */
namespace Gallenia.Device.Contracts;

/// <summary>SignalR operational update names shared by the device and control center.</summary>
public static class BodySignals
{
    /// <summary>
    /// Constants are copied into every assembly that references them, so changing a value means
    /// rebuilding the device and control center together.
    /// </summary>
    public const string DiskStatusChanged = "DiskStatusChanged";
#pragma warning disable CA1720 // SignalR names are wire contracts, not CLR types.
    public const string UsbChanged = "UsbChanged";
#pragma warning restore CA1720
    public const string RecordingChanged = "RecordingChanged";
    public const string CloudChanged = "CloudChanged";
    public const string RebootWarning = "RebootWarning";
    public const string LicenseChanged = "LicenseChanged";
    public const string AlarmChanged = "AlarmChanged";
    public const string AnalyticsEventAdded = "AnalyticsEventAdded";
    public const string StorageChanged = "StorageChanged";
    public const string NetworkChanged = "NetworkChanged";
}
