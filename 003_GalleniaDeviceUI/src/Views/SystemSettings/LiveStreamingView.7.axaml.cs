/*
 * User control code-behind; its constructor only calls InitializeComponent, adding no logic.
 */
using Avalonia.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class LiveStreamingView : UserControl
{
    public LiveStreamingView() => InitializeComponent();
}
