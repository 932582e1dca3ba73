using System.ComponentModel;namespace Gallenia.Device.Contracts;

/// <summary>Software monitor startup settings. Unsigned services depend on OS session behavior.</summary>
public sealed record StartupSettings(bool AutoStart);

/// <summary>Persistent one-time startup alarm sound setting.</summary>
public sealed record AlarmSettings(
    bool Enabled,
    bool PersonEnabled,
    bool VehicleEnabled,
    bool SpeechEnabled,
    bool PlateEnabled,
    bool FaceEnabled,
    double Sensitivity,
    int AfterSeconds,
    int MinimumBoxPercent,
    string BlockedWords);

/// <summary>Active audible alarm. Per-rule cooldown is enforced in native logic.</summary>
public sealed record AlarmArmState(bool Accepted, AlarmDetectionPlan Detection, bool AuditLogged, string Detail, AlarmLiveFeed? Live = null);

/// <summary>Protected writes must include character-for-character confirmation.</summary>
public sealed record AlarmArmRequest(bool Confirmed, bool AutomaticCapacityDropConsent = false);

/// <summary>Server-side continuous-activity demand. Video-only AI never reserves audio memory.</summary>
public sealed record AlarmDetectionPlan(bool Armed, string Mode, int MaxConcurrentWork, bool DetectionRestart);

/// <summary>Playback-equivalent browser verification references. No token or upstream URL is included.</summary>
public sealed record AlarmLiveFeed(string? Container = null, string? Video = null, string? Audio = null, string? Codec = null, string? ExpiresAt = null);

/// <summary>Public multi-language setting. Native clients still carry fixed English copy.</summary>
public sealed record LanguageSetting(string Language);

/// <summary>Firewall-approved device UI/API listener ports.</summary>
public sealed record PortSettings(int ApiPort, int? UiPort = null);

/// <summary>Actual local listener binding. Direct HTTP API remains available.</summary>
public sealed record DevicePorts(int HttpApiPort);

/// <summary>Standard device firewall ports for controller/browser and RTSP/media.</summary>
public sealed record PortChange(int UiPort, int RtspPort);

/// <summary>Ports alongside the fixed API boundary, with exact saved-ready proposals.</summary>
public sealed record PortsResponse(DevicePorts Effective, int Concurrency, PortChange Proposed);
