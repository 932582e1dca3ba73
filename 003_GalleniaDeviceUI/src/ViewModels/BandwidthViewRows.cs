using System.Collections.Generic;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.ViewModels;

// Stable-keyed rows for the Bandwidth viewer — the legend, the per-viewer tiles
// and the consumer grid — so the panel surfaces can patch in place by key
// instead of being rebuilt on every update.

/// <summary>One legend row: an app's colour-coded square, icon, name and share.</summary>
public sealed partial class BandwidthLegendRow(string key) : ObservableObject, IKeyedRow
{
    /// <summary>
    /// Key is read-only and fixed at construction, so a row keeps its identity while its other
    /// fields are patched in place.
    /// </summary>
    public string Key { get; } = key;

    /// <summary>
    /// Text fields start empty rather than null, so bindings show blank until the first sample
    /// fills them.
    /// </summary>
    [ObservableProperty] private string _label = "";
    [ObservableProperty] private Geometry? _icon;
    [ObservableProperty] private IBrush? _tint;
    [ObservableProperty] private string _value = "";
    [ObservableProperty] private string _percent = "";
}

/// <summary>One viewer tile: a colour-coded rate, share and bar with its route.</summary>
public sealed partial class BandwidthViewerRow(string key) : ObservableObject, IKeyedRow
{
    public string Key { get; } = key;

    [ObservableProperty] private Geometry? _icon;
    [ObservableProperty] private IBrush? _tint;
    [ObservableProperty] private string _name = "";
    [ObservableProperty] private string _detail = "";
    [ObservableProperty] private string _routeLabel = "";
    [ObservableProperty] private IBrush? _routeBrush;
    [ObservableProperty] private string _rate = "";
    [ObservableProperty] private double _share;
    /// <summary>
    /// Read-only list: the bar changes only by assigning a new list, which raises the change
    /// notification. It starts empty, never null.
    /// </summary>
    [ObservableProperty] private IReadOnlyList<ChartSegment> _bar = [];
}

/// <summary>One consumer grid row: a colour-coded rate with its route.</summary>
public sealed partial class BandwidthConsumerRow(string key) : ObservableObject, IKeyedRow
{
    public string Key { get; } = key;

    [ObservableProperty] private Geometry? _icon;
    [ObservableProperty] private IBrush? _tint;
    [ObservableProperty] private string _name = "";
    [ObservableProperty] private string _detail = "";
    [ObservableProperty] private string _routeLabel = "";
    [ObservableProperty] private IBrush? _routeBrush;
    [ObservableProperty] private string _rate = "";
}
