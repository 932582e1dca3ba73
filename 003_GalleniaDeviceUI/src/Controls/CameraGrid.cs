using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// A wall of cameras. Columns are a function of the space there is to fill:
/// one column, two from 1100 wide. Top-aligned, so the grid keeps its own
/// measured extent inside a scroll view.
/// </summary>
public sealed class CameraGrid : UniformGrid
{
    public CameraGrid() => VerticalAlignment = VerticalAlignment.Top;

    protected override Size MeasureOverride(Size availableSize)
    {
        // An unbounded width, as in a horizontal scroll, gets one column; Columns is set before
        // the base measure so this pass already uses it.
        Columns = double.IsFinite(availableSize.Width) && availableSize.Width >= 1100 ? 2 : 1;
        return base.MeasureOverride(availableSize);
    }
}
