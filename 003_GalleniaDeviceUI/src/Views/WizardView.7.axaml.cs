/*
 * Avalonia user control whose constructor builds its interface from the paired markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class WizardView : UserControl
{
    public WizardView()
    {
        InitializeComponent();
    }
}
