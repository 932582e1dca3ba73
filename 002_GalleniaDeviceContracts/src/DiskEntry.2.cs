/*
 * Holds one disk's figures in init-only properties, so each entry is fixed once built;
 * DiskMonitorSnapshot carries these entries, and BandwidthJson serializes that snapshot with
 * camel-case property names.
 */
namespace Gallenia.Device.Contracts;

public sealed class DiskEntry
{
    /// <summary>
    /// Strings and arrays start as empty values rather than null, so readers can skip null checks
    /// unless incoming JSON sets null explicitly.
    /// </summary>
    public string Key { get; init; } = "";
    public string Name { get; init; } = "";
    public string Kind { get; init; } = "";
    public string Role { get; init; } = "";
    /// <summary>
    /// Nullable members stay null when no value is present.
    /// </summary>
    public string? Model { get; init; }
    public string? Device { get; init; }
    public string State { get; init; } = "";
    public bool Measured { get; init; }
    public long TotalBytes { get; init; }
    public long UsedBytes { get; init; }
    public double ReadBps { get; init; }
    public double WriteBps { get; init; }
    public double? BusyPercent { get; init; }
    public int? TemperatureC { get; init; }
    public int? HealthPercent { get; init; }
    public string? HealthLevel { get; init; }
    public long? PowerOnHours { get; init; }
    public double[] ReadHistory { get; init; } = [];
    public double[] WriteHistory { get; init; } = [];
    public long TodayReadBytes { get; init; }
    public long TodayWriteBytes { get; init; }
    public long[] HourReadBytes { get; init; } = [];
    public long[] HourWriteBytes { get; init; } = [];
    public DiskWriter[] Writers { get; init; } = [];
}
