/*
 * Export data records: a request naming cameras, a time range, a mode and formats; job progress; a
 * destination with credentials; and USB events and partitions.
 */
namespace Gallenia.Device.Contracts;

public record ExportRequest(
    int[] Cameras,
    DateTimeOffset From,
    DateTimeOffset To,
    string Mode, // media, canvas
    bool IncludeAudio,
    bool Password,
    string[] Format);

public record UsbEvent(
    string Event,
    string Display);

public record ExportJob(
    Guid Id,
    string State,
    string Phase,
    double Percent,
    string? Error,
    string? OutputPath,
    string? OutputFileName,
    double? Speed);

/// <summary>
/// TcpPort is 0 unless a caller supplies it.
/// </summary>
public record ExportDestination(
    string Uri,
    string Username,
    string Password,
    int TcpPort = 0);

public record UsbPartition(
    string Label,
    string FileSystem,
    string Volume);
