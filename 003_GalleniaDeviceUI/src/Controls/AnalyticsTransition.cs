using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Media.Transformation;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// One analytics page or sheet: shown and faded in while Active, hidden otherwise. Offset is how far
/// a sheet sits sideways while it comes in.
/// </summary>
public sealed class AnalyticsTransition : Decorator
{
    public static readonly StyledProperty<bool> ActiveProperty =
        AvaloniaProperty.Register<AnalyticsTransition, bool>(nameof(Active));

    public static readonly StyledProperty<double> OffsetProperty =
        AvaloniaProperty.Register<AnalyticsTransition, double>(nameof(Offset));

    public bool Active { get => GetValue(ActiveProperty); set => SetValue(ActiveProperty, value); }
    public double Offset { get => GetValue(OffsetProperty); set => SetValue(OffsetProperty, value); }

    public AnalyticsTransition()
    {
        IsVisible = false;
        Opacity = 0;
        Transitions =
        [
            new DoubleTransition { Property = OpacityProperty, Duration = TimeSpan.FromMilliseconds(180) },
            new TransformOperationsTransition { Property = RenderTransformProperty, Duration = TimeSpan.FromMilliseconds(180) },
        ];
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property != ActiveProperty) return;
        IsVisible = Active;
        Opacity = Active ? 1 : 0;
        RenderTransform = TransformOperations.Parse(Active ? "translateX(0px)" : $"translateX({Offset.ToString(System.Globalization.CultureInfo.InvariantCulture)}px)");
    }
}
