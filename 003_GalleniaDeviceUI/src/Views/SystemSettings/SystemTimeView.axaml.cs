/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class SystemTimeView : UserControl
{
    public SystemTimeView()
    {
        InitializeComponent();
    }
}
