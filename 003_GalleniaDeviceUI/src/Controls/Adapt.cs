using Avalonia;
using Avalonia.Controls;
using Avalonia.VisualTree;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// Responsive grids. Collapse lists size bands with the column count a grid folds to in that
/// band ("phone:1;narrow:2"; the first band that applies wins), and Rows the row definitions
/// used while folded. Children keep their order, left to right and top to bottom.
/// </summary>
public static class Adapt
{
    public static readonly AttachedProperty<string?> CollapseProperty =
        AvaloniaProperty.RegisterAttached<Control, string?>("Collapse", typeof(Adapt));

    public static readonly AttachedProperty<string?> RowsProperty =
        AvaloniaProperty.RegisterAttached<Control, string?>("Rows", typeof(Adapt));

    static readonly AttachedProperty<Layout?> StateProperty =
        AvaloniaProperty.RegisterAttached<Control, Layout?>("State", typeof(Adapt));

    public static string? GetCollapse(Control control) => control.GetValue(CollapseProperty);
    public static void SetCollapse(Control control, string? value) => control.SetValue(CollapseProperty, value);
    public static string? GetRows(Control control) => control.GetValue(RowsProperty);
    public static void SetRows(Control control, string? value) => control.SetValue(RowsProperty, value);

    static Adapt()
    {
        CollapseProperty.Changed.AddClassHandler<Grid>((grid, _) => Watch(grid));
    }

    static void Watch(Grid grid)
    {
        if (grid.GetValue(StateProperty) is not null) return;
        var layout = new Layout(grid);
        grid.SetValue(StateProperty, layout);
        grid.AttachedToVisualTree += (_, _) => { Responsive.State.PropertyChanged += layout.OnChanged; layout.Apply(); };
        grid.DetachedFromVisualTree += (_, _) => Responsive.State.PropertyChanged -= layout.OnChanged;
        if (grid.GetVisualRoot() is not null) { Responsive.State.PropertyChanged += layout.OnChanged; layout.Apply(); }
    }

    /// <summary>The column count for the current band, or 0 when the grid keeps its own layout.</summary>
    internal static int Columns(string? spec, Responsive state)
    {
        foreach (var part in (spec ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var pair = part.Split(':');
            if (pair.Length != 2 || !int.TryParse(pair[1], out var columns)) continue;
            var applies = pair[0] switch
            {
                "phone" => state.IsPhone,
                "narrow" => state.BottomNav,
                "compact" => state.IsCompact,
                "short" => state.IsShort,
                _ => false
            };
            if (applies) return Math.Max(1, columns);
        }
        return 0;
    }

    sealed class Layout(Grid grid)
    {
        ColumnDefinitions? _columns;
        RowDefinitions? _rows;
        readonly Dictionary<Control, (int Row, int Column, int RowSpan, int ColumnSpan)> _places = [];
        int _folded;

        public void OnChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) => Apply();

        public void Apply()
        {
            var columns = Columns(GetCollapse(grid), Responsive.State);
            if (columns == _folded) return;
            if (_folded == 0)
            {
                _columns = grid.ColumnDefinitions;
                _rows = grid.RowDefinitions;
                _places.Clear();
                foreach (var child in grid.Children.OfType<Control>())
                    _places[child] = (Grid.GetRow(child), Grid.GetColumn(child), Grid.GetRowSpan(child), Grid.GetColumnSpan(child));
            }
            _folded = columns;
            if (columns == 0)
            {
                grid.ColumnDefinitions = _columns!;
                grid.RowDefinitions = _rows!;
                foreach (var (child, place) in _places)
                {
                    Grid.SetRow(child, place.Row); Grid.SetColumn(child, place.Column);
                    Grid.SetRowSpan(child, place.RowSpan); Grid.SetColumnSpan(child, place.ColumnSpan);
                }
                return;
            }
            var ordered = _places.OrderBy(p => p.Value.Row).ThenBy(p => p.Value.Column).Select(p => p.Key).ToList();
            var rowCount = (ordered.Count + columns - 1) / columns;
            grid.ColumnDefinitions = new ColumnDefinitions(string.Join(",", Enumerable.Repeat("*", columns)));
            grid.RowDefinitions = GetRows(grid) is { Length: > 0 } rows
                ? new RowDefinitions(rows)
                : new RowDefinitions(string.Join(",", Enumerable.Repeat("Auto", Math.Max(1, rowCount))));
            for (var i = 0; i < ordered.Count; i++)
            {
                Grid.SetRow(ordered[i], i / columns); Grid.SetColumn(ordered[i], i % columns);
                Grid.SetRowSpan(ordered[i], 1); Grid.SetColumnSpan(ordered[i], 1);
            }
        }
    }
}
