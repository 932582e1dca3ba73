namespace Gallenia.Device.Contracts;

/// <summary>One in-memory alarm event for the dashboard ribbon / centre column.</summary>
public sealed record AlarmLiveEvent(
    long Seq,
    DateTimeOffset At,
    string AlarmId,
    string AlarmName,
    string Severity,
    int Channel,
    string Trigger)
{
    /// <summary>The camera's native Sıra-71 user-camera id; empty for a synthetic/loop card.</summary>
    public Guid CameraId { get; init; }

    /// <summary>The resolved camera description, when known.</summary>
    public string? CameraName { get; init; }

    /// <summary>The rule's raise-time "play a sound" flag.</summary>
    public bool Sound { get; init; }
}
