using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Gallenia.Device.UI.Controls;

/// <summary>The corner badge on the processing video: live while frames arrive, waiting otherwise.</summary>
public sealed class RouteBadge : Border
{
    public static readonly StyledProperty<bool> LiveProperty =
        AvaloniaProperty.Register<RouteBadge, bool>(nameof(Live));

    public bool Live { get => GetValue(LiveProperty); set => SetValue(LiveProperty, value); }

    private readonly TextBlock _text = new() { FontSize = 12, Text = "در انتظار تصویر" };

    public RouteBadge()
    {
        Classes.Add("video-chip");
        Padding = new Thickness(10, 4);
        Child = _text;
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property != LiveProperty) return;
        _text.Text = Live ? "زنده" : "در انتظار تصویر";
        Classes.Set("live", Live);
    }
}
