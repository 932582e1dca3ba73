/*
 * Avalonia user control whose constructor builds its layout from markup.
 */
using Avalonia.Controls;

namespace Gallenia.Device.UI.Views;

public partial class AnalyticsView : UserControl
{
    public AnalyticsView()
    {
        // Must run first, so that named child controls exist.
        InitializeComponent();
    }
}
