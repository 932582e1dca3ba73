using CommunityToolkit.Mvvm.ComponentModel;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Walls;

namespace Gallenia.Device.UI.ViewModels;

// One selectable wall in the drawer list.
public sealed partial class WallChoice(string? port, string title, string detail, bool connected) : ObservableObject
{
    public string? Port { get; } = port;
    public string Title { get; } = title;
    public string Detail { get; } = detail;
    public bool Connected { get; } = connected;
    /// <summary>
    /// Entries without a port are listed but are not walls.
    /// </summary>
    public bool IsWall => Port is not null;

    [ObservableProperty] private bool _isSelected;
}

// One arrangement of the wall. Big is 0 for a plain Columns × Rows grid;
// otherwise one tile spans Big × Big cells and the remaining cells stay
// single tiles.
public sealed partial class WallShape(int columns, int rows, int big = 0) : ObservableObject
{
    public int Columns { get; } = columns;
    public int Rows { get; } = rows;
    public int Big { get; } = big;
    /// <summary>
    /// With Big set, the label counts the big tile plus the single cells. For example, 3 × 3 with
    /// Big 2 gives "1 + 5" (9 − 4).
    /// </summary>
    public string Label => PersianDisplay.Digits(Big > 0
        ? $"1 + {Columns * Rows - Big * Big}"
        : $"{Columns} × {Rows}");
    public string Hint => PersianDisplay.Digits($"{BoardMath.TileCount(Columns, Rows, Big)} کاشی");

    [ObservableProperty] private bool _isSelected;
}
