/*
 * Lays out popup menu children: windows under 640 wide get a bottom sheet up to 420 wide, centred
 * and 8 above the bottom edge; wider ones get a 304 wide menu beside Anchor. Measuring returns a
 * zero size, so the layer claims no space in its parent.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;

namespace Gallenia.Device.UI.Controls;

public sealed class LiveMenuLayer : Panel
{
    public static readonly StyledProperty<Point> AnchorProperty = AvaloniaProperty.Register<LiveMenuLayer, Point>(nameof(Anchor));

    public Point Anchor
    {
        get => GetValue(AnchorProperty);
        set => SetValue(AnchorProperty, value);
    }

    static LiveMenuLayer() => AffectsArrange<LiveMenuLayer>(AnchorProperty);

    protected override Size MeasureOverride(Size availableSize)
    {
        var narrow = availableSize.Width < 640;
        var menu = new Size(Math.Min(narrow ? 420 : 304, Math.Max(0, availableSize.Width - 16)), Math.Max(0, availableSize.Height - 16));

        foreach (var child in Children)
            child.Measure(menu);

        return default;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var narrow = finalSize.Width < 640;
        var width = Math.Min(narrow ? 420 : 304, Math.Max(0, finalSize.Width - 16));

        foreach (var child in Children)
        {
            if (narrow)
            {
                var height = Math.Min(child.DesiredSize.Height, Math.Max(0, finalSize.Height - 16));
                child.Arrange(new Rect(
                    (finalSize.Width - width) / 2, finalSize.Height - height - 8, width, height));
                continue;
            }

            var menuHeight = Math.Min(child.DesiredSize.Height, Math.Max(0, finalSize.Height - 16));
            // Centred on Anchor.X and kept 8 inside the edges: at width 1000 and Anchor.X 990, 838
            // clamps to 688.
            var x = Math.Clamp(Anchor.X - width / 2, 8, Math.Max(8, finalSize.Width - width - 8));
            var roomBelow = finalSize.Height - Anchor.Y - 8;
            // Opens 6 below the anchor unless the menu doesn't fit there and more room lies above,
            // then clamps to 8 inside the top and bottom.
            var y = Math.Clamp(roomBelow < menuHeight + 6 && Anchor.Y - 8 > roomBelow
                ? Anchor.Y - menuHeight - 6
                : Anchor.Y + 6,
                8,
                Math.Max(8, finalSize.Height - menuHeight - 8));

            child.Arrange(new Rect(x, y, width, menuHeight));
        }

        return finalSize;
    }
}
