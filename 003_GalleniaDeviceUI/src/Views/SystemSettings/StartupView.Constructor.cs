/*
 * Constructs the startup settings view, loading its declared layout when created.
 */
using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class StartupView : UserControl
{
    public StartupView()
    {
        InitializeComponent();
    }
}
