using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.Live;

public partial class TileMenuView
{
    /// <summary>A row the page acts on (fullscreen, ptz, snapshot…), by its tag; "close" on Escape.</summary>
    public event Action<string>? Action;

    /// <summary>Every row's click: orientation and details are the menu's own, the rest go to the page.</summary>
    private async void OnAction(object? sender, RoutedEventArgs e)
    {
        if ((sender as Control)?.Tag is not string tag) return;
        e.Handled = true;
        if (DataContext is LiveTileMenuViewModel menu)
        {
            switch (tag)
            {
                case "rotate-left" or "rotate-right" or "mirror" or "flip" or "reset":
                    await menu.ChangeOrientationAsync(tag);
                    return;
                case "details":
                    await menu.ToggleDetailsAsync();
                    return;
                case "quick-playback":
                    menu.PlaybackExpanded = !menu.PlaybackExpanded;
                    return;
                case "range-custom":
                    menu.CustomPlaybackExpanded = !menu.CustomPlaybackExpanded;
                    return;
            }
        }
        Action?.Invoke(tag);
    }

    private void OnMenuKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key != Key.Escape) return;
        e.Handled = true;
        Action?.Invoke("close");
    }

    /// <summary>Moves the keyboard to the first row that can take it.</summary>
    public void FocusFirst()
    {
        var first = this.GetVisualDescendants().OfType<Button>()
            .FirstOrDefault(button => button.IsEffectivelyVisible && button.IsEffectivelyEnabled);
        (first ?? (Control)this).Focus();
    }
}
