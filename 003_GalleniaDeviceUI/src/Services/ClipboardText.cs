using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

namespace Gallenia.Device.UI.Services;

// Copies to the window's clipboard; without one the text goes to the console
// mailbox.
internal static class ClipboardText
{
    public static async Task CopyAsync(string text)
    {
        // A desktop lifetime uses its main window. A single-view lifetime resolves the top level
        // from its main view. Anything else leaves no top level.
        var top = Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
            ? desktop.MainWindow
            : (Avalonia.Application.Current?.ApplicationLifetime as ISingleViewApplicationLifetime)?.MainView is { } main
                ? TopLevel.GetTopLevel(main)
                : null;

        try
        {
            if (top?.Clipboard is { } clipboard)
            {
                await clipboard.SetTextAsync(text);
                return;
            }
        }
        catch (Exception)
        {
            // No clipboard service on this platform/window; mailbox below.
        }

        // Reached when there is no top level, no clipboard, or SetTextAsync throws.
        ConsoleClipboard.Text = text;
    }
}
