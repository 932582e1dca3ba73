/*
 * Records for exporting a camera's footage. ExportRequest names the camera, time span and
 * destination, and ExportJob repeats those fields and adds state, progress and output details.
 * ExportDestination and UsbPartition describe where output can go, and AgentJson lists all four
 * plus arrays of ExportJob and UsbPartition.
 */
namespace Gallenia.Device.Contracts;

public sealed record ExportRequest(
    Guid CameraId,
    DateTimeOffset StartAt,
    DateTimeOffset EndAt,
    string Destination);

/// <summary>
/// Percent is an int, so progress reaches the client in whole steps.
/// </summary>
public sealed record ExportJob(
    Guid Id,
    Guid CameraId,
    string CameraName,
    DateTimeOffset StartAt,
    DateTimeOffset EndAt,
    string Destination,
    string State,
    string Reason,
    int Percent,
    string OutputPath,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt,
    string CurrentStep,
    string OutputContainer,
    string VerificationMode,
    string TransferProfile,
    long OutputBytes,
    TimeSpan CoveredDuration);

public sealed record ExportDestination(
    string Type,
    string DeviceLabel,
    string Label,
    bool Available,
    string Path,
    string[] Files,
    long TotalBytes,
    long FreeBytes,
    bool Network,
    bool ReadOnly,
    bool System,
    string FileSystem,
    string Transport);

public sealed record UsbPartition(
    string Path,
    string Label,
    string FileSystem,
    long TotalBytes,
    long UsedBytes,
    long FreeBytes,
    bool Mounted,
    bool ReadOnly,
    bool System);
