namespace Gallenia.Device.Contracts;

/// <summary>
/// Omitted keys keep these initializer values, but an explicit JSON null still replaces them with
/// null. Record equality compares the arrays by reference, not by content.
/// </summary>
public record AlertSettings
{
    public string DeviceName { get; init; } = "";
    public AlertWindow[] QuietHours { get; init; } = [];
    public AlertRule[] Rules { get; init; } = [];
}

public record AlertRule(
    string Category,
    bool Enabled = false)
{
    public int[] Cameras { get; init; } = [];
    /// <summary>
    /// This has no initializer, so it is null when omitted, unlike Cameras, which stays empty.
    /// </summary>
    public Guid[]? CameraIds { get; init; }
    public bool AllCameras { get; init; }
    public AlertWindow[] Schedule { get; init; } = [];
    /// <summary>
    /// These limits are 0 when omitted; AllCameras and Photo are false.
    /// </summary>
    public int CooldownSeconds { get; init; }
    public int DailyCap { get; init; }
    public int OfflineMinutes { get; init; }
    public bool Photo { get; init; }
    public int ClipSeconds { get; init; }
    public string[] Groups { get; init; } = [];
    public string[] Plates { get; init; } = [];
}

/// <summary>
/// The member T is written as "t" under the camelCase policy.
/// </summary>
public record AlertHistory(
    Guid Id,
    string Category,
    string Camera,
    string Rule,
    string T,
    bool Delivered);

public record AlarmSettings(
    bool Enabled,
    int[] Cameras,
    int EntryDelaySec,
    int ExitDelaySec,
    int DurationSec,
    string ExteriorSound,
    string InteriorSound,
    int DisarmPin,
    bool Panic,
    bool UseCameraAudio,
    string Sound);

public record AlarmArmState(string State, int PinAttempts);

public record AlarmLiveFeed(string Url, string Name);

public record AlarmArmRequest(string Pin);

// Per-camera native-detector assignment. Detect/Roi are camera_channels[] strings - the exact
// per-device grammar of the video_analysis module's -detect (retail DR-FK665) and
// -roi_identity_check (Jaguar DR-3D562A); Core relays them verbatim. Tracking stays the global
// video_analysis.detection_tracking. Two channels must never share a PERSON detector model.
public record AlarmDetectionPlan(int CameraId, string Detect, string Roi);

public record MotionSettings(
    string Style,
    int AreaSensitivity,
    string Sound);

// Motion DETECTION is CORE's (native_motion, BlueIris pattern) - the device only serves the
// stock policy: pick the cameras, nothing else.
public record NativeMotionStatus(
    int[] Cameras,
    string UiMsgApi);

public record MotionCamera(int Id, string Name, string Style);

public record MotionEvent(
    Guid Id,
    string CameraName,
    int CameraId,
    long Start,
    long Stop,
    int Score);
