using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;

namespace Gallenia.Device.UI.Controls;

/// <summary>Asks the main view to show or hide the on-screen keyboard for the text box that raises it.</summary>
public static class TextBoxKeyboard
{
    public static readonly RoutedEvent<RoutedEventArgs> ToggleRequestedEvent =
        RoutedEvent.Register<RoutedEventArgs>("ToggleRequested", RoutingStrategies.Bubble, typeof(TextBoxKeyboard));
}

/// <summary>
/// The small key inside a text box (Styles/Inputs.axaml) that opens or closes the on-screen keyboard
/// by hand. The press is taken while it tunnels, before it reaches the part under the pointer, so it
/// does not first focus the box (a focus that may open the keyboard by itself) and the toggle sees the
/// keyboard as the user did.
/// </summary>
public sealed class TextBoxKeyboardKey : Button
{
    protected override Type StyleKeyOverride => typeof(Button);

    public TextBoxKeyboardKey()
    {
        Focusable = false;
        AddHandler(PointerPressedEvent, (_, e) =>
        {
            if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed || this.FindAncestorOfType<TextBox>() is not { } box) return;
            e.Handled = true;
            box.RaiseEvent(new RoutedEventArgs(TextBoxKeyboard.ToggleRequestedEvent, box));
        }, RoutingStrategies.Tunnel);
    }
}
