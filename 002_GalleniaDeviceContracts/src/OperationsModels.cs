/*
 * Shapes for camera PTZ and audio control and for on-device analytics: runtime status, per-frame
 * evidence, events, enrolled persons with face samples, and attendance rows. AnalyticsEventDetail
 * pairs an AnalyticsEvent with its AnalyticsFrameEvidence, and the evidence may point to an
 * AnalyticsEventPlayback window.
 */
namespace Gallenia.Device.Contracts;

public sealed class CameraPtzInfo
{
    public bool Supported { get; init; }
    public bool CanMove { get; init; }
    public bool CanZoom { get; init; }
    public IReadOnlyList<CameraPtzPreset> Presets { get; init; } = [];
}

public sealed class CameraPtzMove
{
    /// <summary>
    /// Command defaults to "stop". X, Y and Zoom are ints with no range enforced here.
    /// </summary>
    public string Command { get; init; } = "stop";
    public int X { get; init; }
    public int Y { get; init; }
    public int Zoom { get; init; }
}

public sealed class CameraPtzPreset
{
    public int Id { get; init; }
    public string Name { get; init; } = string.Empty;
}

public sealed class CameraPtzPresetRequest
{
    /// <summary>
    /// Id and Name are both optional and null when not given.
    /// </summary>
    public int? Id { get; init; }
    public string? Name { get; init; }
}

public sealed class CameraAudioInfo
{
    public bool Supported { get; init; }
    public bool Enabled { get; init; }
    /// <summary>
    /// Volume is a plain int with no range enforced here.
    /// </summary>
    public int Volume { get; init; }
}

public sealed class AnalyticsStatus
{
    public bool Enabled { get; init; }
    public bool ClassifierBuilt { get; init; }
    public bool RuntimeAvailable { get; init; }
    /// <summary>
    /// RuntimeState defaults to "Missing". The version and model hashes are nullable strings.
    /// </summary>
    public string RuntimeState { get; init; } = "Missing";
    public string? RuntimeMessage { get; init; }
    public string? OnnxRuntimeVersion { get; init; }
    public string? HumanPresenceModelHash { get; init; }
    public string? SmokeModelHash { get; init; }
    public string? HandModelHash { get; init; }
    public string OwnerCode { get; init; } = string.Empty;
    public DateTimeOffset? LeaseExpiresAt { get; init; }
    public int ActiveLeases { get; init; }
    /// <summary>
    /// ActiveChannels defaults to an empty list, and LeaseExpiresAt is null when no lease time is
    /// set.
    /// </summary>
    public IReadOnlyList<int> ActiveChannels { get; init; } = [];
    public int LastPasses { get; init; }
    public int LastEvents { get; init; }
    public DateTimeOffset? LastCompletedAt { get; init; }
    public AnalyticsFrameEvidence? LastFrame { get; init; }
}

/// <summary>Exact frame, detector, alert, and video window behind a bounded fault log.</summary>
public sealed class AnalyticsFrameEvidence
{
    public string AnalyzedSha256 { get; init; } = string.Empty;
    public bool DetectorRan { get; init; }
    public int HumanCount { get; init; }
    public double? MaxHumanConfidence { get; init; }
    public int HandCount { get; init; }
    public double? MaxHandConfidence { get; init; }
    public int SmokeRegions { get; init; }
    public int SmokeCount { get; init; }
    /// <summary>
    /// FireCount is a bool, while the human, hand and smoke counts are ints.
    /// </summary>
    public bool FireCount { get; init; }
    public double? MaxSmokeConfidence { get; init; }
    public double? MaxFireConfidence { get; init; }
    public string? PriorSha256 { get; init; }
    public string Thresholds { get; init; } = string.Empty;
    public AnalyticsEventPlayback? Playback { get; init; }
}

public sealed class AnalyticsEventDetail
{
    /// <summary>
    /// Event and Evidence are initialised with null! and have public setters, so a fresh instance
    /// holds nulls until both are assigned.
    /// </summary>
    public AnalyticsEvent Event { get; set; } = null!;
    public AnalyticsFrameEvidence Evidence { get; set; } = null!;
}

public sealed class AnalyticsEventPlayback
{
    public Guid CameraId { get; init; }
    /// <summary>
    /// StartTicks, EventTicks and EndTicks are raw longs, and nothing checks their order.
    /// </summary>
    public long StartTicks { get; init; }
    public long EventTicks { get; init; }
    public long EndTicks { get; init; }
}

public sealed class AnalyticsFaceSample
{
    /// <summary>
    /// The face box and MinSize are ints, with mutable setters so they can be filled in step by
    /// step.
    /// </summary>
    public int X { get; set; }
    public int Y { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public double Confidence { get; set; }
    public int MinSize { get; set; }
}

public sealed class AnalyticsPerson
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Kind { get; set; } = string.Empty;
    /// <summary>Face template only; direct-video search never recognizes a living body.</summary>
    public AnalyticsFaceSample Face { get; set; } = null!;
}

public sealed class AnalyticsPersonRequest
{
    /// <summary>employee or visitor. The default is visitor for backward compatibility.</summary>
    public string? Kind { get; set; }
    public string Name { get; set; } = string.Empty;
}

public sealed class AnalyticsEnrollRequest
{
    public AnalyticsFaceSample Face { get; set; } = null!;
}

public sealed class AttendanceRow
{
    public Guid PersonId { get; set; }
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Kind defaults to "employee" here, and Day is a string rather than a date type.
    /// </summary>
    public string Kind { get; set; } = "employee";
    public string Day { get; set; } = string.Empty;
    public long FirstSeenTicks { get; set; }
    public long LastSeenTicks { get; set; }
    public int Detections { get; set; }
    public AnalyticsFaceSample? Face { get; set; }
}

public sealed class AnalyticsChannelsRequest
{
    /// <summary>
    /// Channels defaults to an empty list.
    /// </summary>
    public IReadOnlyList<int> Channels { get; init; } = [];
}

/// <summary>Deterministic analytics finding; face match is only enrolled embedding identity.</summary>
public sealed class AnalyticsEvent
{
    /// <summary>
    /// Both members have public setters, unlike most contracts in this namespace.
    /// </summary>
    public Guid Id { get; set; }

    public int Channel { get; set; }
}
