/*
 * Avalonia user control whose constructor builds its content through the generated
 * InitializeComponent call.
 */
using Avalonia.Controls;

namespace Gallenia.Device.UI.Views;

public partial class PostSetupView : UserControl
{
    public PostSetupView()
    {
        InitializeComponent(true);
    }
}
