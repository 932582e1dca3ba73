/*
 * User control whose content is loaded entirely from its XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Gallenia.Device.UI.Views;

public partial class LaunchView : UserControl
{
    public LaunchView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
