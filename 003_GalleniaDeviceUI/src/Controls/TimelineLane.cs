using Avalonia.Media;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Controls;

/// <summary>One camera's stripe on the timeline during synced playback.</summary>
public sealed record TimelineLane(int Channel, string Label, Color Color,
    IReadOnlyList<PlaybackSegment> Segments, IReadOnlyList<MotionInterval> Motion);
