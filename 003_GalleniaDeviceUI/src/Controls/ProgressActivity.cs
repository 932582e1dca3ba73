using Avalonia;
using Avalonia.Controls;

namespace Gallenia.Device.UI.Controls;

/// <summary>Stops an indeterminate progress bar's animation while it is hidden and resumes it when shown.</summary>
public static class ProgressActivity
{
    public static readonly AttachedProperty<bool> PauseWhenHiddenProperty =
        AvaloniaProperty.RegisterAttached<ProgressBar, bool>("PauseWhenHidden", typeof(ProgressActivity));

    static readonly AttachedProperty<bool> PausedProperty =
        AvaloniaProperty.RegisterAttached<ProgressBar, bool>("Paused", typeof(ProgressActivity));

    static ProgressActivity()
    {
        Visual.IsVisibleProperty.Changed.AddClassHandler<ProgressBar>((bar, _) =>
        {
            if (!bar.GetValue(PauseWhenHiddenProperty)) return;
            if (!bar.IsVisible && bar.IsIndeterminate)
            {
                bar.SetValue(PausedProperty, true);
                bar.SetCurrentValue(ProgressBar.IsIndeterminateProperty, false);
            }
            else if (bar.IsVisible && bar.GetValue(PausedProperty))
            {
                bar.SetValue(PausedProperty, false);
                bar.SetCurrentValue(ProgressBar.IsIndeterminateProperty, true);
            }
        });
    }
}
