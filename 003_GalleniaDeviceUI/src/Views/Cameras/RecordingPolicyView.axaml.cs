/*
 * Avalonia user control that only builds its UI by loading its XAML markup.
 */
using Avalonia.Controls.Primitives;
using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.Cameras;

public partial class RecordingPolicyView : UserControl
{
    public RecordingPolicyView()
    {
        InitializeComponent(true);
    }
}
