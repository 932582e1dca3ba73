/*
 * Records for exporting recorded video: a request naming cameras and a time window, a USB
 * partition target, and the job's state.
 */
namespace Gallenia.Device.Contracts;

/// <summary>
/// An omitted Encoding becomes "auto" and an omitted PartitionUuid is null.
/// </summary>
public sealed record ExportRequest(Guid[] CameraIds, DateTimeOffset Start, DateTimeOffset End, string Mode, string Encoding = "auto", string? PartitionUuid = null);
public sealed record UsbPartition(string Uuid, string Label, string Filesystem, string Mount, long AvailableBytes, long CapacityBytes);
public sealed record ExportJob(Guid Id, string State, string Message, string[] Files, string? DestinationUuid, string Encoding = "auto");
