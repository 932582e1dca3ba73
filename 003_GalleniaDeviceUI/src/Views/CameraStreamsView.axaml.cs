using Avalonia.Controls;

namespace Gallenia.Device.UI.Views;

public partial class CameraStreamsView : UserControl
{
    // Fluent popup, not the shared native-menu host: both pickers sit in rows
    // that re-parent on reflow (phone narrowing), which would strand a
    // shared-host handoff; the two fluent dropdown exceptions are NG007.
    public CameraStreamsView() => InitializeComponent();
}
