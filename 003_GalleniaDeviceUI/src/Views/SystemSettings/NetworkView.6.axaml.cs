/*
 * Avalonia user control that builds its layout from the paired XAML file.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Gallenia.Device.UI.Views.SystemSettings;

public sealed partial class NetworkView : UserControl
{
    /// <summary>
    /// Loads the XAML-defined content when the control is constructed.
    /// </summary>
    public NetworkView() => InitializeComponent();
}
