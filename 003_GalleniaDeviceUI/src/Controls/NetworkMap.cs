using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Media;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// The topology report as a map: this device on top, one column per switch, and each switch's
/// cameras under it. A click selects an item by key ("sw:" + address, "cam:" + camera id).
/// </summary>
public sealed class NetworkMap : Control
{
    public static readonly StyledProperty<TopologyReport?> ReportProperty =
        AvaloniaProperty.Register<NetworkMap, TopologyReport?>(nameof(Report));
    public static readonly StyledProperty<string?> SelectedKeyProperty =
        AvaloniaProperty.Register<NetworkMap, string?>(nameof(SelectedKey), defaultBindingMode: BindingMode.TwoWay);
    public static readonly StyledProperty<bool> ShowFlowProperty = AvaloniaProperty.Register<NetworkMap, bool>(nameof(ShowFlow));
    public static readonly StyledProperty<bool> ShowPowerProperty = AvaloniaProperty.Register<NetworkMap, bool>(nameof(ShowPower));
    public static readonly StyledProperty<double> ZoomProperty = AvaloniaProperty.Register<NetworkMap, double>(nameof(Zoom), 1);
    public static readonly StyledProperty<string?> DeviceAddressProperty = AvaloniaProperty.Register<NetworkMap, string?>(nameof(DeviceAddress));

    public TopologyReport? Report { get => GetValue(ReportProperty); set => SetValue(ReportProperty, value); }
    public string? SelectedKey { get => GetValue(SelectedKeyProperty); set => SetValue(SelectedKeyProperty, value); }
    public bool ShowFlow { get => GetValue(ShowFlowProperty); set => SetValue(ShowFlowProperty, value); }
    public bool ShowPower { get => GetValue(ShowPowerProperty); set => SetValue(ShowPowerProperty, value); }
    public double Zoom { get => GetValue(ZoomProperty); set => SetValue(ZoomProperty, value); }
    public string? DeviceAddress { get => GetValue(DeviceAddressProperty); set => SetValue(DeviceAddressProperty, value); }

    private const double BoxW = 150, BoxH = 44, Gap = 24, Row = 70;
    private readonly List<(string Key, string Name, Rect Box)> _items = [];

    static NetworkMap()
    {
        AffectsRender<NetworkMap>(ReportProperty, SelectedKeyProperty, ShowFlowProperty, ShowPowerProperty, ZoomProperty, DeviceAddressProperty);
        AffectsMeasure<NetworkMap>(ReportProperty, ZoomProperty);
    }

    public NetworkMap() => FlowDirection = FlowDirection.LeftToRight;

    private IEnumerable<(TopologySwitch Switch, TopologyCamera[] Cameras)> Columns(TopologyReport r) =>
        r.Switches.Select(s => (s, r.Cameras.Where(c => c.Switch == s.Address).ToArray()));

    protected override Size MeasureOverride(Size availableSize)
    {
        if (Report is not { } r) return new Size(0, 0);
        var columns = Math.Max(1, r.Switches.Length + (r.Cameras.Any(c => c.Switch is null) ? 1 : 0));
        var rows = 2 + Math.Max(1, r.Cameras.GroupBy(c => c.Switch).Select(g => g.Count()).DefaultIfEmpty(0).Max());
        return new Size((columns * (BoxW + Gap) + Gap) * Zoom, (rows * Row + Gap) * Zoom);
    }

    public override void Render(DrawingContext context)
    {
        _items.Clear();
        if (Report is not { } r) return;
        using var scale = context.PushTransform(Matrix.CreateScale(Zoom, Zoom));
        var face = ChartPaint.Latin(this);
        var ink = (IBrush?)(this.TryFindResource("TextPrimary", out var t) ? t : null) ?? Brushes.White;
        var edge = new Pen((IBrush?)(this.TryFindResource("RowEdge", out var e) ? e : null) ?? Brushes.Gray, 1.5);
        var accent = new Pen(Brushes.DeepSkyBlue, 2.5);
        var width = Bounds.Width / Math.Max(Zoom, 0.1);
        var device = new Rect(Math.Max(Gap, width / 2 - BoxW / 2), Gap / 2, BoxW, BoxH);
        Box(context, "device", DeviceAddress ?? "", device, ink, edge, face, null);
        var columns = Columns(r).ToList();
        var orphans = r.Cameras.Where(c => c.Switch is null || r.Switches.All(s => s.Address != c.Switch)).ToArray();
        var x = Gap;
        foreach (var (sw, cameras) in columns.Append((null!, orphans)))
        {
            if (sw is null && cameras.Length == 0) break;
            var top = new Rect(x, Row + Gap / 2, BoxW, BoxH);
            if (sw is not null)
            {
                context.DrawLine(edge, device.Center, top.Center);
                var power = ShowPower && sw.PowerUsedWatts is { } w ? $" · {w.ToString("0", CultureInfo.InvariantCulture)} W" : "";
                Box(context, "sw:" + sw.Address, sw.Name + power, top, ink, sw.Reachable ? edge : new Pen(Brushes.IndianRed, 1.5), face, sw.Address);
            }
            var y = top.Bottom + Row - BoxH;
            foreach (var cam in cameras)
            {
                var box = new Rect(x, y, BoxW, BoxH);
                if (sw is not null) context.DrawLine(cam.LinkUp == false ? new Pen(Brushes.IndianRed, 1.5) : ShowFlow ? accent : edge, top.Center, box.Center);
                var flow = ShowFlow && cam.SpeedMbps is { } mbps ? $" · {mbps} Mb" : "";
                Box(context, "cam:" + cam.CameraId.ToString("D"), cam.Name + flow, box, ink, edge, face, cam.Host);
                y += Row;
            }
            x += BoxW + Gap;
        }
    }

    private void Box(DrawingContext context, string key, string title, Rect box, IBrush ink, Pen edge, Typeface face, string? sub)
    {
        var selected = key == SelectedKey;
        context.DrawRectangle(new SolidColorBrush(Color.FromArgb(selected ? (byte)0x55 : (byte)0x22, 0x1F, 0xB8, 0xD3)), selected ? new Pen(Brushes.DeepSkyBlue, 2) : edge, box, 8, 8);
        context.DrawText(new FormattedText(title, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, face, 12, ink) { MaxTextWidth = box.Width - 12, MaxLineCount = 1, Trimming = TextTrimming.CharacterEllipsis }, box.TopLeft + new Point(6, 5));
        if (sub is not null)
            context.DrawText(new FormattedText(sub, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, face, 10.5, Brushes.Gray) { MaxTextWidth = box.Width - 12, MaxLineCount = 1 }, box.TopLeft + new Point(6, 24));
        _items.Add((key, title, box));
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        var at = e.GetPosition(this) / Math.Max(Zoom, 0.1);
        var hit = _items.LastOrDefault(i => i.Box.Contains(at) && i.Key != "device");
        SelectedKey = hit.Key;
        e.Handled = hit.Key is not null;
    }

    /// <summary>Selects the switch or camera whose name starts with the text and scrolls it into view.</summary>
    public Task FocusDeviceAsync(string name)
    {
        var found = _items.FirstOrDefault(i => i.Key != "device" && i.Name.StartsWith(name, StringComparison.OrdinalIgnoreCase));
        if (found.Key is not null)
        {
            SelectedKey = found.Key;
            this.BringIntoView(new Rect(found.Box.Position * Zoom, found.Box.Size * Zoom));
        }
        return Task.CompletedTask;
    }
}
