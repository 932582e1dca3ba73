using System.Collections.Generic;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// Live row for one PHYSICAL disk: static spec/status plus live throughput,
/// busy, temperature (with an explicit "ESTIMATED" flag when no sensor reading
/// exists), health, capacity and usage history.
/// </summary>
public sealed partial class DiskTile : ObservableObject, IKeyedRow
{
    /// <summary>Bar colour for used capacity — cyan.</summary>
    private static readonly IBrush UsedBrush = new SolidColorBrush(Color.Parse("#1FB8D3"));

    /// <summary>Bar colour for a nearly full disk — amber.</summary>
    private static readonly IBrush FullBrush = new SolidColorBrush(Color.Parse("#E9AE3F"));

    /// <summary>Owning list.</summary>
    public DiskMonitorViewModel Owner { get; }

    /// <summary>
    /// Key and Owner are get-only and fixed for the tile's life; only the generated observable
    /// properties below change.
    /// </summary>
    public DiskTile(string key, DiskMonitorViewModel owner)
    {
        Key = key;
        Owner = owner;
    }

    /// <inheritdoc/>
    public string Key { get; }

    /// <summary>
    /// Each [ObservableProperty] field generates a public property, such as Icon from _icon, that
    /// raises PropertyChanged when set to a new value. Set the property, not the field, or bound
    /// views won't update.
    /// </summary>
    [ObservableProperty] private Geometry? _icon;
    [ObservableProperty] private string _name = "";
    [ObservableProperty] private string _kindText = "";

    [ObservableProperty] private string _roleText = "";
    [ObservableProperty] private string _detail = "";

    [ObservableProperty] private bool _isSelected;
    [ObservableProperty] private bool _isOffline;
    [ObservableProperty] private bool _isAsleep;

    /// <summary>True while the temperature is an ESTIMATE.</summary>
    [ObservableProperty] private bool _estimated;
    /// <summary>
    /// Rate and busy text start as a dash, while texts paired with a Has flag start empty.
    /// </summary>
    [ObservableProperty] private string _readRate = "—";
    [ObservableProperty] private string _writeRate = "—";

    /// <summary>Busy percentage text.</summary>
    [ObservableProperty] private string _busy = "—";

    /// <summary>True when a busy percentage is available.</summary>
    [ObservableProperty] private bool _hasBusy;

    /// <summary>0..1 busy sweep.</summary>
    [ObservableProperty] private double _busySweep;

    /// <summary>
    /// Temperature starts empty with HasTemperature false.
    /// </summary>
    [ObservableProperty] private string _temperature = "";
    [ObservableProperty] private bool _hasTemperature;

    /// <summary>SMART overall health text.</summary>
    [ObservableProperty] private string _health = "";

    [ObservableProperty] private bool _hasHealth;
    [ObservableProperty] private string _capacity = "";
    [ObservableProperty] private string _usedPercent = "";
    /// <summary>
    /// Collections default to empty, not null, so bindings and charts always get an instance.
    /// </summary>
    [ObservableProperty] private IReadOnlyList<ChartSegment> _capacityBar = [];

    /// <summary>Read-rate history for the area chart.</summary>
    [ObservableProperty] private double[] _readHistory = [];

    /// <summary>Write-rate history for the area chart.</summary>
    [ObservableProperty] private double[] _writeHistory = [];

    /// <summary>Cumulative read today.</summary>
    [ObservableProperty] private string _todayRead = "—";

    /// <summary>Cumulative written today.</summary>
    [ObservableProperty] private string _todayWrite = "—";

    /// <summary>Bytes read per hour.</summary>
    [ObservableProperty] private long[] _hourRead = [];

    /// <summary>Bytes written per hour.</summary>
    [ObservableProperty] private long[] _hourWrite = [];

    /// <summary>Number of processes writing to the disk.</summary>
    [ObservableProperty] private int _writers;

    /// <summary>
    /// Nothing here keeps WritersText in step with Writers, so set both together.
    /// </summary>
    [ObservableProperty] private string _writersText = "";

    /// <summary>Retention text.</summary>
    [ObservableProperty] private string _retention = "";

    [ObservableProperty] private bool _hasRetention;

    /// <summary>Power-on time text.</summary>
    [ObservableProperty] private string _powerOn = "";

    [ObservableProperty] private bool _hasPowerOn;

    /// <summary>Takes this disk's entry from the monitor snapshot.</summary>
    public void Apply(DiskEntry d)
    {
        Icon = BandwidthMonitorViewModel.IconOf(d.Kind == "network" ? "IconNetwork" : "IconDisk");
        Name = d.Name;
        KindText = d.Kind;
        RoleText = d.Role;
        Detail = string.Join(" · ", new[] { d.Model, d.Device }.Where(s => s.Length > 0));
        IsOffline = d.State == "offline";
        IsAsleep = d.State == "asleep";
        Estimated = !d.Measured;
        ReadRate = BandwidthMonitorViewModel.Rate(d.ReadBps);
        WriteRate = BandwidthMonitorViewModel.Rate(d.WriteBps);
        HasBusy = d.BusyPercent is not null;
        Busy = d.BusyPercent is { } busy ? DiskMonitorViewModel.Percent(busy) : "—";
        BusySweep = Math.Clamp((d.BusyPercent ?? 0) / 100.0, 0, 1) * 359.9;
        HasTemperature = d.TemperatureC is not null;
        Temperature = d.TemperatureC is { } c ? DiskMonitorViewModel.Digits(c) + "°C" : "";
        HasHealth = d.HealthPercent is not null;
        Health = d.HealthPercent is { } h ? DiskMonitorViewModel.Percent(h) : "";
        var used = d.TotalBytes > 0 ? (double)d.UsedBytes / d.TotalBytes : 0;
        Capacity = d.TotalBytes > 0 ? BandwidthMonitorViewModel.Volume(d.UsedBytes) + " / " + BandwidthMonitorViewModel.Volume(d.TotalBytes) : "";
        UsedPercent = d.TotalBytes > 0 ? DiskMonitorViewModel.Percent(used * 100) : "";
        CapacityBar = d.TotalBytes > 0 ? [new(used, used >= 0.9 ? FullBrush : UsedBrush), new(1 - used, Brushes.Transparent)] : [];
        ReadHistory = d.ReadHistory;
        WriteHistory = d.WriteHistory;
        TodayRead = BandwidthMonitorViewModel.Volume(d.TodayReadBytes);
        TodayWrite = BandwidthMonitorViewModel.Volume(d.TodayWriteBytes);
        HourRead = d.HourReadBytes;
        HourWrite = d.HourWriteBytes;
        Writers = d.Writers.Length;
        WritersText = DiskMonitorViewModel.Digits(d.Writers.Length);
        HasPowerOn = d.PowerOnHours is not null;
        PowerOn = d.PowerOnHours is { } hours ? DiskMonitorViewModel.Digits(hours) + " ساعت" : "";
    }
}
