/*
 * Code-behind for an Avalonia user control whose layout comes from its XAML.
 */
using Avalonia.Controls;

namespace Gallenia.Device.UI.Views;

public partial class NetworkDisksView : UserControl
{
    public NetworkDisksView()
    {
        // Named child controls exist only after this loads the XAML.
        InitializeComponent();
    }
}
