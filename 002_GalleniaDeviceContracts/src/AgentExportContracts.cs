/*
 * Records for USB detection, export requests and jobs, export destinations and USB partitions. A
 * few computed properties derive display text and state from the stored fields.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

public sealed record ExportRequest(DateTimeOffset From, DateTimeOffset To, Guid PartitionId, string Destination);

public sealed record UsbEvent(int Id, string State, string DeviceId, string MountPath, string Filesystem,
    long TotalBytes, string Vendor, string Model, string UsbPath, DateTimeOffset DetectedAtUtc)
{
    /// <summary>
    /// Returns everything before the last slash: "/a/b/c" gives "/a/b". A null path or one with no
    /// slash gives an empty string.
    /// </summary>
    public string ParentPath => UsbPath is null || UsbPath.LastIndexOf('/') < 0 ? string.Empty : UsbPath[..UsbPath.LastIndexOf('/')];

    /// <summary>
    /// A blank Model falls back to Vendor, and a blank Vendor as well gives "USB Disk"; otherwise
    /// vendor and model are joined with a space.
    /// </summary>
    public string DisplayName => string.IsNullOrWhiteSpace(Model) ? (string.IsNullOrWhiteSpace(Vendor) ? "USB Disk" : Vendor) : $"{Vendor} {Model}";
}

public sealed record ExportJob(Guid Id, Guid PartitionId, string Destination, DateTimeOffset From, DateTimeOffset To,
    string State, int SegmentCount, int ProcessedCount, long ProcessedBytes,
    string Error, DateTimeOffset CreatedAt)
{
    /// <summary>
    /// Match is exact and case-sensitive. Any other State, including null or "completed" in lower
    /// case, leaves CanCancel true.
    /// </summary>
    static readonly string[] TerminalStates = ["Completed", "Failed", "Cancelled"];
    public bool CanCancel => !TerminalStates.Contains(State);
}

public sealed record ExportDestination(Guid Id, string Label, string DriveLetter, int SegmentCount, long TotalBytes, DateTimeOffset FirstUtc, DateTimeOffset LastUtc);

public sealed record UsbPartition(Guid Id, bool Enabled, bool? NoLetter = false)
{
    /// <summary>
    /// True when NoLetter is false or null; only an explicit true means no letter.
    /// </summary>
    public bool HasLetter => NoLetter is not true;
    public string Header => "DISABLED";
    public string ToggleText => "USB";
}
