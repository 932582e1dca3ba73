/*
 * Avalonia user control whose code-behind only loads its XAML layout.
 */
using Avalonia.Controls;

namespace Gallenia.Device.UI.Views;

public partial class AnalyticsPeopleView : UserControl
{
    public AnalyticsPeopleView()
    {
        // Builds the controls declared in the paired markup; without it the view stays empty.
        InitializeComponent();
    }
}
