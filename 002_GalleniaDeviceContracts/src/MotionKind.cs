namespace Gallenia.Device.Contracts;

/// <summary>
/// Serialized by position like RecordingReason: State = 0, ChangePoint = 1, Threshold = 2. Keep the
/// order fixed and append new kinds.
/// </summary>
public enum MotionKind { State, ChangePoint, Threshold }
