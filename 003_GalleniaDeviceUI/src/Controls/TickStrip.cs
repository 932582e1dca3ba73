using System.Collections;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// A row of tick boxes drawn in one control, one CellWidth-wide cell per ITickCell; a press
/// flips the cell under the pointer when it is enabled. Cheaper than a CheckBox per cell in a
/// matrix of many cameras.
/// </summary>
public sealed class TickStrip : Control
{
    public static readonly StyledProperty<IEnumerable?> ItemsProperty =
        AvaloniaProperty.Register<TickStrip, IEnumerable?>(nameof(Items));
    public static readonly StyledProperty<double> CellWidthProperty =
        AvaloniaProperty.Register<TickStrip, double>(nameof(CellWidth), 100);
    public static readonly StyledProperty<IBrush?> AccentProperty =
        AvaloniaProperty.Register<TickStrip, IBrush?>(nameof(Accent));
    public static readonly StyledProperty<IBrush?> EdgeProperty =
        AvaloniaProperty.Register<TickStrip, IBrush?>(nameof(Edge));
    public static readonly StyledProperty<IBrush?> MarkProperty =
        AvaloniaProperty.Register<TickStrip, IBrush?>(nameof(Mark));
    public static readonly StyledProperty<IBrush?> FocusBrushProperty =
        AvaloniaProperty.Register<TickStrip, IBrush?>(nameof(FocusBrush));

    static TickStrip()
    {
        AffectsRender<TickStrip>(AccentProperty, EdgeProperty, MarkProperty, FocusBrushProperty);
        AffectsMeasure<TickStrip>(ItemsProperty, CellWidthProperty);
    }

    public IEnumerable? Items { get => GetValue(ItemsProperty); set => SetValue(ItemsProperty, value); }
    public double CellWidth { get => GetValue(CellWidthProperty); set => SetValue(CellWidthProperty, value); }
    public IBrush? Accent { get => GetValue(AccentProperty); set => SetValue(AccentProperty, value); }
    public IBrush? Edge { get => GetValue(EdgeProperty); set => SetValue(EdgeProperty, value); }
    public IBrush? Mark { get => GetValue(MarkProperty); set => SetValue(MarkProperty, value); }
    public IBrush? FocusBrush { get => GetValue(FocusBrushProperty); set => SetValue(FocusBrushProperty, value); }

    private ITickCell[] _cells = [];

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property != ItemsProperty) return;
        foreach (var cell in _cells.OfType<INotifyPropertyChanged>()) cell.PropertyChanged -= CellChanged;
        _cells = Items?.OfType<ITickCell>().ToArray() ?? [];
        foreach (var cell in _cells.OfType<INotifyPropertyChanged>()) cell.PropertyChanged += CellChanged;
    }

    private void CellChanged(object? sender, PropertyChangedEventArgs e) => InvalidateVisual();

    protected override Size MeasureOverride(Size availableSize) => new(_cells.Length * CellWidth, 0);

    public override void Render(DrawingContext context)
    {
        const double box = 21;
        var edge = new Pen(Edge ?? Brushes.Gray, 1.6);
        var mark = new Pen(Mark ?? Brushes.White, 2.3, lineCap: PenLineCap.Round);
        for (var i = 0; i < _cells.Length; i++)
        {
            var cell = _cells[i];
            // Avalonia mirrors the control under right-to-left flow, so the first rule stays under the
            // first column head either way.
            var x = i * CellWidth + (CellWidth - box) / 2;
            var rect = new Rect(x, (Bounds.Height - box) / 2, box, box);
            using (context.PushOpacity(cell.Enabled ? 1 : 0.35))
            {
                context.DrawRectangle(cell.Selected ? Accent : null, cell.Selected ? null : edge, rect, 6, 6);
                if (cell.Selected)
                {
                    context.DrawLine(mark, rect.TopLeft + new Point(5, 11), rect.TopLeft + new Point(9, 15));
                    context.DrawLine(mark, rect.TopLeft + new Point(9, 15), rect.TopLeft + new Point(16, 7));
                }
            }
        }
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        var i = (int)(e.GetPosition(this).X / CellWidth);
        if (i < 0 || i >= _cells.Length || !_cells[i].Enabled) return;
        _cells[i].Selected = !_cells[i].Selected;
        e.Handled = true;
    }
}
