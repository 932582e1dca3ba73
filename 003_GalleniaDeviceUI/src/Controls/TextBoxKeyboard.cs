using Avalonia.Interactivity;

namespace Gallenia.Device.UI.Controls;

/// <summary>Asks the main view to show or hide the on-screen keyboard for the text box that raises it.</summary>
public static class TextBoxKeyboard
{
    public static readonly RoutedEvent<RoutedEventArgs> ToggleRequestedEvent =
        RoutedEvent.Register<RoutedEventArgs>("ToggleRequested", RoutingStrategies.Bubble, typeof(TextBoxKeyboard));
}
