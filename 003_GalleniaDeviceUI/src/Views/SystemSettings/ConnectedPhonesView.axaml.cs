/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class ConnectedPhonesView : UserControl
{
    public ConnectedPhonesView()
    {
        // Loads the paired AXAML content; without this call the control shows nothing.
        InitializeComponent();
    }
}
