/*
 * Code-behind for an Avalonia user control; it adds no logic beyond loading its markup layout.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Interactivity;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Utils;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class StartupView : UserControl
{
    public StartupView()
    {
        // Builds the controls declared in the matching markup; named elements stay unset until
        // this runs.
        InitializeComponent();
    }
}
