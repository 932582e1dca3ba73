namespace Gallenia.Device.Contracts;

/// <summary>
/// Recording bounds are epoch milliseconds held in long. Both Guids are non-nullable, so every
/// entry names a group and a disk.
/// </summary>
public record CameraRecordingStats(
    Guid StorageDiskGroupId,
    Guid StorageDiskId,
    long OldestRecordingEpochMs,
    long NewestRecordingEpochMs,
    long ReservedBytes,
    long AllocatedBytes,
    long WrittenBytes,
    bool IsRecorderAlive,
    bool EncryptionEnabled);

public record CameraDeviceInfo(
    string Manufacturer,
    string Model,
    string FirmwareVersion,
    string Serial,
    string HardwareId,
    string Source);

public record CatalogBrand(
    string Id,
    string Name,
    int Models,
    bool Discontinued,
    bool Pro,
    bool Ptz,
    int VssMin,
    IReadOnlyList<string> Categories,
    IReadOnlyList<string> Difficulty,
    IReadOnlyList<string> Blockers,
    string Support);

public record CatalogModel(
    string Id,
    string Brand,
    string Model,
    string Category,
    string Status,
    int Channels,
    string Resolution,
    IReadOnlyList<string> Protocol,
    IReadOnlyList<string> Codec,
    string ConnectScheme,
    int DefaultPort,
    string? DefaultProfile,
    string? SubProfile,
    string Difficulty,
    string? ProtocolMappingId,
    string? ProtocolNote,
    string? LicenseNote,
    string? Note,
    string? Capability,
    string? CloudNote,
    string? LinuxCapability);

public record CameraOrientation(
    int Hue,
    int Saturation,
    int Brightness,
    int Contrast,
    int Sharpness,
    int Vision,
    string Mirror,
    int Rotation);

/// <summary>
/// FrameRateFps and BitrateKbps are nullable, so null and 0 are different values.
/// </summary>
public record CameraStreamInfo(
    string Profile,
    string Source,
    string StreamUri,
    string State,
    int Width,
    int Height,
    string Protocol,
    int? FrameRateFps,
    int? BitrateKbps,
    long FrameCount,
    long BytesRead,
    long PacketsRead,
    long PacketsLost,
    long TimeoutCount,
    long RecorderErrorCount,
    long ConnectAttemptCount,
    long ConnectSuccessCount,
    long RestartCount,
    long ObservationWindowMs,
    string StreamSelected,
    // The native Core-gap recorder is running one of this camera's targets right now.
    // False when Core gaps are disabled (the default) or this camera's recorder is idle.
    bool CoreGapRecording,
    // Bytes this process wrote at each write step during US2-S1 across ALL consumers
    // (live packets, live snapshots, metadata) - not recorder-only and not reset at the
    // US2-S2 cut. They cumulate on purpose: this answers "did these steps write anything
    // since the session was opened, by anybody", which is what the E2E gate reads them for.
    // 0 on the default Media Server path.
    CameraPacketDispositionCount? PacketDisposition);

public record CameraStreamsResponse(
    CameraStreamInfo[] Streams,
    int SubscriberCount,
    string? DisconnectReason);

/// <summary>
/// System.Text.Json fills an IEnumerable&lt;string&gt; with a List&lt;string&gt; on
/// deserialization. Null means the key was omitted or sent as null.
/// </summary>
public record CameraStreamsRequest(
    string? SelectedStreamUri,
    IEnumerable<string>? Streams = null);

/// <summary>
/// Backend is "onvif" and Reconnecting is false when those keys are omitted.
/// </summary>
public record CameraPtzInfo(
    bool Supported,
    IReadOnlyList<CameraPtzPreset> Presets,
    string Activity,
    bool ContinuousMoveSupported,
    bool MutuallyExclusiveTilt,
    string Backend = "onvif",
    bool Reconnecting = false);

/// <summary>
/// Pan, Tilt and Zoom are decimal, so JSON numbers keep their decimal digits exactly instead of
/// passing through binary floating point.
/// </summary>
public record CameraPtzMove(
    decimal Pan,
    decimal Tilt,
    decimal Zoom,
    string ColorCode,
    bool Return = false);

public record CameraPtzPreset(string Token, string Name, string ColorCode);

public record CameraPtzPresetRequest(Guid Id, int CameraId, string Name, string ColorCode);

public record CameraAudioInfo(string Mode);

public record AnalyticsStatus(
    string Mode,
    bool Enabled,
    bool Licensed,
    bool TileRunning,
    bool ModelsPresent,
    // Which face model loaded, if any (absent before the first probe reports).
    string? Recognition,
    // Drop-truth counters since the analyser started.
    long FacesDetected,
    long FaceGalleryReadErrors);

/// <summary>
/// With the camelCase policy, X, Y, W and H are written as "x", "y", "w" and "h". The box only has
/// meaning together with FrameWidth and FrameHeight: X = 160 on a 640-wide frame is 25% across.
/// </summary>
public record AnalyticsFrameEvidence(
    string Id,
    string FrameType,
    // Bbox in low-stream pixel coordinates.
    int X, int Y, int W, int H,
    int FrameWidth, int FrameHeight,
    int? Subindex);

public record AnalyticsEventDetail(
    Guid Id,
    int CameraId,
    string Category,
    string Zone,
    string DetectedAt,
    string State,
    string? SnapshotUrl,
    long Frames,
    IReadOnlyList<AnalyticsFrameEvidence> Evidence,
    string? PlayUri,
    Guid? MatchedId,
    string? MatchedName,
    double? MatchedScore);

public record AnalyticsEventPlayback(
    string Url,
    double Offset,
    bool Exact);

public record AnalyticsFaceSample(
    string SampleId,
    int Width,
    int Height,
    string AddedAt);

public record AnalyticsPerson(
    Guid Id,
    string Name,
    IReadOnlyList<AnalyticsFaceSample> Samples,
    string UpdatedAt);

public record AnalyticsPersonRequest(string Name);

/// <summary>
/// This uses the same box layout as AnalyticsFrameEvidence, and EventId is null when the key is
/// omitted.
/// </summary>
public record AnalyticsEnrollRequest(
    int CameraId,
    int X, int Y, int W, int H,
    int FrameWidth, int FrameHeight,
    string? EventId = null);

/// <summary>
/// DateOnly values serialize as "yyyy-MM-dd". FirstSeenMs is a DateTimeOffset and goes out as an
/// ISO 8601 string.
/// </summary>
public record AttendanceRow(
    Guid CameraId, Guid PersonId,
    DateOnly FromDay, DateOnly ToDay,
    DateTimeOffset FirstSeenMs,
    int Days, long TotalDwellMs,
    string? SnapshotUrl);

public record AnalyticsChannelsRequest(int CameraId, IReadOnlyList<string> Channels);
