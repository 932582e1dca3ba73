namespace Gallenia.Device.Contracts;

/// <summary>Native sensitivity and exclusion-area settings shared by every channel.</summary>
public sealed record MotionSettings(int Sensitivity, int[] ExclusionZones);

/// <summary>Native detector availability without raw pixel data.</summary>
public sealed record NativeMotionStatus(bool Available, int WorkerCount);

/// <summary>One deterministic detector worker per recording channel.</summary>
public sealed record MotionCamera(Guid Id, string Name);

/// <summary>A deferred workbench motion marker derived from local recording segments.</summary>
public sealed record MotionEvent(long Number, DateTimeOffset StartedAt, DateTimeOffset EndedAt, string Kind, double Score, string Status);

/// <summary>Sparse activity interval exposed by playback active-day ranges.</summary>
public sealed record MotionInterval(DateTimeOffset Start, DateTimeOffset End);
