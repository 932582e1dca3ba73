/*
 * Avalonia user control whose constructor builds its visual tree from the paired markup.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Gallenia.Device.UI.ViewModels.SystemSettings;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class LiveStreamingView : UserControl
{
    public LiveStreamingView()
    {
        // Controls declared in the markup exist only after this call returns.
        InitializeComponent();
    }
}
