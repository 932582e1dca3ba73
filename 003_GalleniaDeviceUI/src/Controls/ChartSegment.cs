using Avalonia.Media;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// One piece of a share chart (DonutRing, ShareBar): its value and the brush it is drawn with.
/// </summary>
public sealed record ChartSegment(double Value, IBrush Brush);
