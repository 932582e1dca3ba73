/*
 * Export contracts: a request for camera footage over a time range, possible destinations, job
 * progress, and USB partition and event records.
 */
namespace Gallenia.Device.Contracts;

/// <summary>
/// DestinationId is nullable, so a request can leave the destination unchosen.
/// </summary>
public sealed record ExportRequest(
    Guid[] CameraIds,
    DateTimeOffset From,
    DateTimeOffset To,
    Guid? DestinationId);
public sealed record UsbEvent(long Event, string Kind, string Token, string Text, long Id, string Reason);
public sealed record ExportDestination(Guid Id, string Disk, string FileSystem, string Format, long BytesAvailable, long BytesTotal, bool Ready, bool Removable, bool Active, string Message);
/// <summary>
/// Progress comes from BytesDone against BytesTotal; for example 250 of 1000 bytes is 25 percent.
/// Started and Finished stay null until set.
/// </summary>
public sealed record ExportJob(Guid Id, Guid[] CameraIds, DateTimeOffset From, DateTimeOffset To, string State, string Message, long BytesTotal, long BytesDone, string File, string Sha256, string ProviderReference, DateTimeOffset Requested, DateTimeOffset? Started, DateTimeOffset? Finished, Guid? DestinationId, string DestinationDisk, string DestinationPath, string DestinationFileSystem);
public sealed record UsbPartition(string Disk, string Token, string Path, string FileSystem, long Size, string Label);
