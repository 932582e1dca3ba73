/*
 * Avalonia user control whose constructor builds its content by loading the paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Gallenia.Device.UI.Views.SystemSettings;

public sealed partial class NetworkView : UserControl
{
    public NetworkView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
