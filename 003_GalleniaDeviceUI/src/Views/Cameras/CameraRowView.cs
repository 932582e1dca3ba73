using Avalonia.Controls;
using Avalonia.Input;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.Cameras;

/// <summary>
/// One camera of the cameras list. The handle moves the card (<see cref="CameraOrderInteraction"/>);
/// the name is saved when its box loses focus or Enter is pressed.
/// </summary>
public partial class CameraRowView : UserControl
{
    public CameraRowView()
    {
        InitializeComponent();
        CameraOrderInteraction.Attach(this, DragHandle);
        NameBox.LostFocus += (_, _) => SaveName();
        NameBox.KeyDown += (_, e) =>
        {
            if (e.Key == Key.Enter) { SaveName(); e.Handled = true; }
        };
    }

    private void SaveName()
    {
        if (DataContext is CameraRowViewModel row)
            _ = row.Owner.SaveCameraNameAsync(row);
    }
}
