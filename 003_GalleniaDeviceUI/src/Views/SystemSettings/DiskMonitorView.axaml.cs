/*
 * Avalonia user control whose constructor only loads its XAML-defined layout.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class DiskMonitorView : UserControl
{
    public DiskMonitorView()
    {
        InitializeComponent();
    }
}
