/*
 * Avalonia user control whose content is built from its paired XAML markup.
 */
using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class DisplaysView : UserControl
{
    public DisplaysView()
    {
        // Passing true loads that markup into this control.
        InitializeComponent(true);
    }
}
