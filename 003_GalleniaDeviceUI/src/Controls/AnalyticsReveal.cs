using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Threading;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// Fades its child in once Ready is true, each Index a little later than the one before, so a
/// list or a row of figures appears in sequence instead of all at once.
/// </summary>
public sealed class AnalyticsReveal : Decorator
{
    public static readonly StyledProperty<int> IndexProperty =
        AvaloniaProperty.Register<AnalyticsReveal, int>(nameof(Index));
    public static readonly StyledProperty<bool> ReadyProperty =
        AvaloniaProperty.Register<AnalyticsReveal, bool>(nameof(Ready), true);

    public int Index { get => GetValue(IndexProperty); set => SetValue(IndexProperty, value); }
    public bool Ready { get => GetValue(ReadyProperty); set => SetValue(ReadyProperty, value); }

    public AnalyticsReveal()
    {
        Opacity = 0;
        Transitions = [new DoubleTransition { Property = OpacityProperty, Duration = TimeSpan.FromMilliseconds(220) }];
    }

    protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnAttachedToVisualTree(e);
        Reveal();
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property == ReadyProperty) Reveal();
    }

    private void Reveal()
    {
        if (!Ready) { Opacity = 0; return; }
        // Only the first dozen entries are staggered; later ones follow at the same delay.
        DispatcherTimer.RunOnce(() => Opacity = Ready ? 1 : 0, TimeSpan.FromMilliseconds(40 * Math.Min(Index, 12)));
    }
}
