namespace Gallenia.Device.Contracts;

/// <summary>Add an IP camera. The path and port default from <c>Brand</c>/<c>Model</c>
/// when omitted; an explicit value always wins (a user who knows better overrides).</summary>
public sealed record AddCameraRequest(
    // The brand key carries the pipeline: Generic -> RTSP, OnvifS/OnvifT -> ONVIF,
    // Izgordu_* -> the native Brainer protocol. No separate switches.
    string Brand,
    string Ip,
    string Username,
    string Password,
    string? Name = null,
    int? Port = null,
    string? Model = null,
    string? StreamPath = null,
    bool HasSiren = false,
    // ONVIF: where the camera's media service lives, from scan or discovery. Null = resolve
    // via the /onvif/device_service wellknown path on the camera's HTTP port.
    string? OnvifDeviceServiceUrl = null);

public sealed record NvrDiscoverRequest(string Ip, string Username, string Password);

/// <summary>
/// A ticked subset of the NVR's catalogue that becomes watsWEB cameras. <paramref
/// name="SelectedChannels"/> null = every connected channel (the CLI's IMPORT ALL);
/// otherwise only the named ONVIF profiles get created.
/// </summary>
public sealed record NvrImportRequest(
    string Brand,
    string Ip,
    string Username,
    string Password,
    IReadOnlyList<NvrChannel> Channels,
    string[]? SelectedChannels = null);

/// <summary>
/// HasSiren is not nullable. A request that omits it arrives as false, unlike the nullable fields,
/// which can stay unset.
/// </summary>
public sealed record UpdateCameraRequest(
    string? Name,
    string? Brand,
    string? Model,
    string? Ip,
    int? Port,
    string? Username,
    string? Password,
    string? StreamPath,
    bool HasSiren,
    int? RetentionDays,
    // Omitted = unchanged, like every other field. A real person toggles this from
    // the live page's volume bar, so recording the unsent `false` it replaces would
    // stop that camera's storage days from counting, with nobody having asked.
    bool? Recording = null);

/// <summary>Set the primary stream address from one pasted URL. Authentication
///   belongs to the camera; omitting it leaves any saved credentials untouched.</summary>
public sealed record CameraStreamsRequest(string Rtsp, string? Username = null, string? Password = null);

/// <summary>One absolute pan/tilt/zoom target. Axis values use the camera's
///   continuous range; <paramref name="ContinuousTimeoutSeconds"/> is consumed
///   only when its zero-velocity return-home frame is still preserved.</summary>
public sealed record CameraPtzMove(double Pan, double Tilt, double Zoom, double? ContinuousTimeoutSeconds);

/// <summary>Create a NEW P/T/Z position with its own note on the preset strip.
///   Driver-specific commands stay inside the agent; the UI simply asks to store
///   the CURRENT view under a human label.</summary>
public sealed record CameraPtzPresetRequest(string Label);

/// <summary>
/// When the JSON omits them, Sensitivity falls back to 50 and Cooldown to 60. Days, Mapping and
/// StorageParentId stay null. PersonConfidencePercent takes the shared analytics default.
/// </summary>
public sealed record BulkCameraRequest(
    string[] Ids,
    string Operation,
    int? Days = null,
    string? Mapping = null,
    // An application default (rule {n+k+w}, k=1): a rolled user face is CALLED a person
    // from day one. The agent clamps the value, so garbage cannot be met.
    int PersonConfidencePercent = Gallenia.Device.Contracts.AnalyticsDefaults.PersonConfidencePercent,
    int Sensitivity = 50,
    int Cooldown = 60,
    int? StorageParentId = null);

/// <summary>
/// Port defaults to null when the request leaves it out.
/// </summary>
public sealed record CameraIpRequest(string Ip, int? Port = null);

/// <summary>
/// AgentJson serializes this with camel-case names, so renaming a parameter renames its JSON key.
/// Alerts defaults to null when omitted.
/// </summary>
public sealed record CameraRecordingStats(
    Guid CameraId,
    string Name,
    string Ip,
    string Brand,
    string RecordingMode,
    // The MODEL name, not the status value — both were "Model" before (json dupes).
    string? CameraModel,
    string State,
    long BytesWritten,
    long SegmentsCompleted,
    DateTimeOffset? LastSegmentAt,
    int MotionEvents, // last 24h
    DateTimeOffset? LastMotionAt,
    DateTimeOffset? OldestRecordingAt, // the cursor: what the CLI showed, now served
    // Its alert history, newest first: each the detector's decisive frame copied to a
    // path for immediate serving. Empty when nothing was detected (column is null).
    AnalyticsEventDetail[]? Alerts = null);

// --- Analytics -------------------------------------------------------------

public sealed record CameraStorageStatus(string State, string Label, string Reason, int ViolationSeconds,
    int GraceSeconds, int ReleaseSeconds, int LossCount, long BufferCapacityBytes);

/// <summary>
/// Only the first three values are required. Face recognition defaults to false and the cloud
/// fields to null when omitted.
/// </summary>
public sealed record AnalyticsStatus(
    bool Installed,
    string State,
    string Message,
    bool FaceRecognitionSupported = false,
    /// <summary>The dead-man's state, separate from <see cref="State"/> so a camera can
    /// never present as healthy while the watchdog can no longer reach it. Null on
    /// cameras cloud settings have never been issued for.</summary>
    string? CloudState = null,
    string? CloudMessage = null,
    DateTimeOffset? CloudLastFrameAt = null);
