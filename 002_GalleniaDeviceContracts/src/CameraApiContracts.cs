/*
 * Camera management payloads: single-camera add and update requests, NVR discovery and import,
 * bulk edits across many cameras, and an IP change. Add and update share most fields and defaults.
 * NvrImportRequest reuses AddCameraRequest for each channel, and discovery answers with an array
 * of CameraInfo records.
 */
namespace Gallenia.Device.Contracts;

public sealed record ApiMessage(string Message);

/// <summary>
/// Channel is nullable here, while CameraInfo.Channel is a plain int. Omitted optional arguments
/// give 30 recording retention days, 0 local retention days, Continuous recording mode and dual
/// stream off, the same defaults CameraInfo uses.
/// </summary>
public sealed record AddCameraRequest(
    string DisplayName,
    string IpAddress,
    int OnvifPort,
    int RtspPort,
    string Username,
    string Password,
    bool Enabled,
    int? Channel,
    string? Brand = null,
    string? Model = null,
    string? TransportType = null,
    string? ConnectionString = null,
    CameraOrientation? Orientation = null,
    bool DualStreamEnabled = false,
    int RecordingRetentionDays = 30,
    double LocalRetentionDays = 0,
    string RecordingMode = "Continuous",
    Guid? RecordingServerId = null,
    Guid? RecordingGroupId = null,
    bool RequireMatchingMacOnReplace = false
);

public sealed record NvrDiscoverRequest(
    string IpAddress,
    string Username,
    string Password);

public sealed record NvrDiscoverResponse(CameraInfo[] Cameras);

/// <summary>
/// Username and Password appear at the import level as well as inside each AddCameraRequest in
/// Channels, so both shared and per-channel credentials are carried.
/// </summary>
public sealed record NvrImportRequest(
    string Username,
    string Password,
    AddCameraRequest[] Channels
);

/// <summary>
/// Beyond the add fields, update carries disk assignments, notes and a spoken message.
/// LocalRecording, RecordLocally and PreFacto are nullable bools defaulting to null, unlike their
/// non-null counterparts in CameraInfo. Separate Clear flags for notes, spoken message, group and
/// disk assignment let "leave as is" (null) and "clear" be expressed differently.
/// </summary>
public sealed record UpdateCameraRequest(
    string DisplayName,
    string IpAddress,
    int OnvifPort,
    int RtspPort,
    string Username,
    string Password,
    bool Enabled,
    int? Channel,
    string? Brand = null,
    string? Model = null,
    string? TransportType = null,
    string? ConnectionString = null,
    CameraOrientation? Orientation = null,
    bool DualStreamEnabled = false,
    int RecordingRetentionDays = 30,
    double LocalRetentionDays = 0,
    Guid? RecordingDiskId = null,
    Guid? LocalRecordingDiskId = null,
    Guid? CloudRecordingDiskId = null,
    string RecordingMode = "Continuous",
    Guid? RecordingServerId = null,
    Guid? RecordingGroupId = null,
    string? Notes = null,
    string? SpokenMessage = null,
    bool? LocalRecording = null,
    bool? RecordLocally = null,
    bool ClearNotes = false,
    bool ClearSpokenMessage = false,
    bool ClearGroup = false,
    bool ClearDiskAssignment = false,
    bool? PreFacto = null,
    double? PreFactoDays = null,
    bool RequireMatchingMacOnReplace = false
);

/// <summary>
/// Every member except CameraIds defaults to null or false, so a request naming only CameraIds
/// carries no change values. Many values are paired with an Apply flag, so a null value such as
/// RecordingDiskId can be sent distinctly from an absent one. LocalRecordingDiskId, TransportType,
/// Notes, PreFacto and RotateClockwiseTurns have no Apply flag and rely on their own nullability or
/// on Clear flags.
/// </summary>
public sealed record BulkCameraRequest(
    IReadOnlyList<Guid> CameraIds,
    Guid? RecordingDiskId = null,
    bool ApplyRecordingDisk = false,
    Guid? LocalRecordingDiskId = null,
    Guid? CloudRecordingDiskId = null,
    double? LocalRetentionDays = null,
    bool ApplyLocalRetention = false,
    int? RecordingRetentionDays = null,
    bool ApplyCloudRetention = false,
    string? RecordingMode = null,
    bool ApplyRecordingMode = false,
    string? TransportType = null,
    string? ConnectionString = null,
    bool? DualStreamEnabled = null,
    bool ApplyDualStream = false,
    bool? Enabled = null,
    bool ApplyEnabled = false,
    string? Username = null,
    bool ApplyUsername = false,
    string? Password = null,
    bool ApplyPassword = false,
    Guid? RecordingServerId = null,
    bool ApplyRecordingServer = false,
    Guid? RecordingGroupId = null,
    bool ApplyRecordingGroup = false,
    bool? LocalRecording = null,
    bool? RecordLocally = null,
    bool? PreFacto = null,
    double? PreFactoDays = null,
    string? Notes = null,
    string? SpokenMessage = null,
    bool ClearNotes = false,
    bool ClearSpokenMessage = false,
    CameraOrientation? Orientation = null,
    bool ApplyOrientation = false,
    int? RotateClockwiseTurns = null,
    int? Channel = null,
    bool ApplyChannel = false);

public sealed record CameraIpRequest(string IpAddress);
