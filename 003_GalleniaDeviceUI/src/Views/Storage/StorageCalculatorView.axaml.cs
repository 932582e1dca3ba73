/*
 * Avalonia user control whose constructor only loads its paired XAML layout.
 */
using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.Storage;

public partial class StorageCalculatorView : UserControl
{
    public StorageCalculatorView()
    {
        // Named child controls exist only after this call.
        InitializeComponent();
    }
}
