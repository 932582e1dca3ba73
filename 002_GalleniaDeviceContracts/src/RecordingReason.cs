namespace Gallenia.Device.Contracts;

/// <summary>
/// Written to JSON as the underlying integer by declaration order: Timer = 0 through
/// ControlDataResilience = 6, with Alarm = 4. Reordering or inserting members changes what stored
/// or sent values mean, so add new members at the end.
/// </summary>
public enum RecordingReason { Timer, PreEvent, Motion, Analytics, Alarm, Lost, ControlDataResilience }
