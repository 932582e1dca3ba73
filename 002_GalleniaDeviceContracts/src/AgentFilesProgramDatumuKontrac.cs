/*
 * Records for bulk camera actions, camera IP changes, and storage, license and recording-policy
 * summaries. They hold data only.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

public sealed record BulkCameraRequest(IReadOnlyList<Guid> CameraIds, string Action);
/// <summary>
/// PreferReachable defaults to false when omitted.
/// </summary>
public sealed record CameraIpRequest(string IpAddress, int Port, bool PreferReachable = false);

public sealed record StorageSummary(
    int DesiredCameras,
    int ActualCameras,
    int HealthyCameras,
    long CapacityBytes,
    long UsedBytes);

public sealed record LicenseSummary(
    string PlanName,
    int CameraLimit,
    int ActiveCameraCount,
    bool Valid,
    bool Activated = false);

/// <summary>
/// The day count is required, while event and continuous retention are text values defaulting to
/// "90d" and "14d".
/// </summary>
public sealed record RecordingPolicy(
    int RetentionDays,
    string EventRetention = "90d",
    string ContinuousRetention = "14d");
