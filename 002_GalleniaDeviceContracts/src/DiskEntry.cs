namespace Gallenia.Device.Contracts;

/// <summary>An attached disk, with measured speed and the processes writing to it.</summary>
public sealed record DiskEntry(
    string Key,
    string Name,
    string Kind,
    string Role,
    string Model,
    string Device,
    string State,
    bool Measured,
    long TotalBytes,
    long UsedBytes,
    double ReadBps,
    double WriteBps,
    double? BusyPercent,
    int? TemperatureC,
    int? HealthPercent,
    string HealthLevel,
    long? PowerOnHours,
    double[] ReadHistory,
    double[] WriteHistory,
    long TodayReadBytes,
    long TodayWriteBytes,
    long[] HourReadBytes,
    long[] HourWriteBytes,
    DiskWriter[] Writers);

/// <summary>A process currently writing to a disk.</summary>
public sealed record DiskWriter(int Channel, string Name, double Bps);
