/*
 * Connects a camera card's pointer and keyboard input to reordering. Pointer events go to one
 * CameraCardDrag per card, while keys on the handle ask the row's owner to preview a new channel.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.Cameras;

public static class CameraOrderInteraction
{
    public static void Attach(CameraRowView card, Control handle)
    {
        handle.Cursor = new Cursor(StandardCursorType.SizeAll);

        var drag = new CameraCardDrag(card, handle);
        // Tunnel routing with handledEventsToo lets the card see presses before its children, even
        // ones they mark handled.
        card.AddHandler(InputElement.PointerPressedEvent, drag.OnPressed, RoutingStrategies.Tunnel, handledEventsToo: true);
        card.AddHandler(InputElement.PointerMovedEvent, drag.OnMoved, RoutingStrategies.Tunnel, handledEventsToo: true);
        card.AddHandler(InputElement.PointerReleasedEvent, drag.OnReleased, RoutingStrategies.Tunnel, handledEventsToo: true);
        // Losing pointer capture cancels the drag.
        card.AddHandler(InputElement.PointerCaptureLostEvent, (_, _) => drag.Cancel());

        handle.KeyDown += (_, e) =>
        {
            // Keys do nothing unless the card is bound to a CameraRowViewModel whose owner allows
            // reordering.
            if (card.DataContext is not CameraRowViewModel row || !row.Owner.CanReorderCameras)
                return;

            if (e.Key is Key.Enter or Key.Space)
            {
                row.Owner.PreviewCameraOrder(row, row.Channel);
                e.Handled = true;
            }
            else if (e.KeyModifiers.HasFlag(KeyModifiers.Alt) && e.Key is Key.Up or Key.Down)
            {
                // Alt+Up targets the channel before; for channel 3, Up gives 2 and Down gives 4.
                row.Owner.PreviewCameraOrder(row, row.Channel + (e.Key == Key.Up ? -1 : 1));
                e.Handled = true;
            }
        };
    }
}
