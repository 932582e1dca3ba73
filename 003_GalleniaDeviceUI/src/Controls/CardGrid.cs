using System;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// Cards are a function of the nominal card width:
/// columns of at least 520, between one and three of them.
/// </summary>
public sealed class CardGrid : UniformGrid
{
    protected override Size MeasureOverride(Size availableSize)
    {
        if (double.IsFinite(availableSize.Width))
        {
            // 1100 px gives two columns and anything under 520 still one; an unbounded width keeps
            // whatever count was set before.
            Columns = Math.Clamp((int)(availableSize.Width / 520), 1, 3);
        }
        return base.MeasureOverride(availableSize);
    }
}
