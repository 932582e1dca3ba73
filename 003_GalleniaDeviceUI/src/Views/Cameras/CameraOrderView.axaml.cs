/*
 * Moves keyboard focus to the Destination control each time this Avalonia view becomes visible.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;

namespace Gallenia.Device.UI.Views.Cameras;

public partial class CameraOrderView : UserControl
{
    public CameraOrderView()
    {
        InitializeComponent();

        PropertyChanged += (_, e) =>
        {
            if (e.Property == IsVisibleProperty && IsVisible)
            {
                // Posting runs the focus call only after the current property-change handling
                // returns.
                Dispatcher.UIThread.Post(
                    () => Destination.Focus());
            }
        };
    }
}
