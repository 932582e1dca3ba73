/*
 * Operator settings with a disabled default and per-camera recording statistics, as plain data.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

public sealed record MelbeliaSettings(
    bool Enabled,
    string Operator,
    string Channel,
    string PollerStatus,
    string Cadence,
    string Detail)
{
    /// <summary>
    /// Starting value: disabled, with placeholder text in every other field.
    /// </summary>
    public static readonly MelbeliaSettings Default = new(
        Enabled: false,
        Operator: "+90 000 000 00 00",
        Channel: "-",
        PollerStatus: "standby",
        Cadence: "-",
        Detail: "kapalı");
}

/// <summary>
/// Counts of gap segments and regeneration tasks, reported per camera with its retention days.
/// </summary>
public sealed record CameraRecordingStats(
    Guid CameraId,
    int RetentionDays,
    int GapSegments,
    int RegenerationTasks);
