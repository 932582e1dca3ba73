using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Threading;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class MainView : UserControl
{
    /// <summary>The width the header needs with brand, navigation and utilities on one row, margins included.</summary>
    double SingleRowHeaderWidth()
    {
        double width = TopChrome.Margin.Left + TopChrome.Margin.Right + 2 * TopChrome.ColumnSpacing;
        foreach (var part in TopChrome.Children.Where(c => c.IsVisible))
        {
            part.Measure(Size.Infinity);
            width += part.DesiredSize.Width;
        }
        return width;
    }
}
