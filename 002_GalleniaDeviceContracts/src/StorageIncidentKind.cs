namespace Gallenia.Device.Contracts;

/// <summary>
/// RecordingUnavailable is 0, the value an incident without kind deserializes to.
/// </summary>
public enum StorageIncidentKind
{
    RecordingUnavailable,
    FellBackToSystem,
    FailedBackToPreferred
}
