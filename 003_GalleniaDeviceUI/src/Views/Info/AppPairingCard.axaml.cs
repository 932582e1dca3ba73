/*
 * Avalonia user control whose content is defined entirely by its XAML markup.
 */
using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.Info;

public partial class AppPairingCard : UserControl
{
    public AppPairingCard()
    {
        // Loads the companion XAML; without this call the control has no content.
        InitializeComponent();
    }
}
