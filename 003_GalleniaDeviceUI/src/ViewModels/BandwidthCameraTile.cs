/*
 * Holds the bindable display state for one camera tile. Apply turns a BandwidthCamera reading into
 * formatted strings, flags and history arrays, and counts viewers from the session list. Each
 * generated property raises a change notification, so the view refreshes as Apply assigns it. Key
 * and Owner are fixed at construction, while Channel is set only by Apply.
 */
using System.Globalization;
using System.Linq;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>A monitored camera's tile — live numbers, the rate sparklines, today's traffic,
/// every hour's bytes, and the latest grabbed frame.</summary>
public sealed partial class BandwidthCameraTile : ObservableObject, IKeyedRow
{
    public BandwidthCameraTile(string key, BandwidthMonitorViewModel owner)
    {
        Key = key;
        Owner = owner;
    }

    public string Key { get; }
    public BandwidthMonitorViewModel Owner { get; }
    public int Channel { get; private set; }

    [ObservableProperty] private string _name = "";
    [ObservableProperty] private string _osd = "";
    [ObservableProperty] private string _state = "idle";
    [ObservableProperty] private string _stateText = "";
    [ObservableProperty] private bool _isOff;
    [ObservableProperty] private bool _noPicture;
    [ObservableProperty] private bool _recording;
    [ObservableProperty] private bool _isSelected;

    [ObservableProperty] private Bitmap? _snapshot;
    public bool HasSnapshot => Snapshot is not null;

    [ObservableProperty] private string _inRate = "—";
    [ObservableProperty] private string _outRate = "—";
    [ObservableProperty] private string _meta = "";
    [ObservableProperty] private string _resolution = "";
    [ObservableProperty] private string _codec = "";
    [ObservableProperty] private string _fps = "";
    [ObservableProperty] private string _viewers = "۰";
    [ObservableProperty] private double[] _inHistory = [];
    [ObservableProperty] private double[] _outHistory = [];
    [ObservableProperty] private string _todayIn = "—";
    [ObservableProperty] private string _todayOut = "—";
    [ObservableProperty] private long[] _hourIn = [];
    [ObservableProperty] private long[] _hourOut = [];

    /// <summary>
    /// HasSnapshot has no backing field, so without this relay its bindings would not refresh when
    /// a frame is set or cleared.
    /// </summary>
    partial void OnSnapshotChanged(Bitmap? value) => OnPropertyChanged(nameof(HasSnapshot));

    public void Apply(BandwidthCamera c, BandwidthSession[] sessions)
    {
        Channel = c.Channel;
        Name = c.Name;
        Osd = "CAM-" + c.Channel.ToString("00", CultureInfo.InvariantCulture);
        State = c.State;
        IsOff = c.State == "off";
        // For example, "connecting" gives NoPicture true and IsOff false. A state outside the
        // three listed below gets an empty StateText.
        NoPicture = c.State is "connecting" or "idle";
        StateText = c.State switch
        {
            "off" => "دوربین خاموش است",
            "connecting" => "در حال اتصال…",
            "idle" => "بدون جریان فعال",
            _ => "",
        };
        // A camera that is off never shows as recording, even if c.Recording is true.
        Recording = c.Recording && !IsOff;
        InRate = BandwidthMonitorViewModel.Rate(c.InBps);
        OutRate = BandwidthMonitorViewModel.Rate(c.OutBps);
        // A null or empty codec shows a dash, and "H265" becomes "H.265".
        Codec = string.IsNullOrEmpty(c.Codec) ? "—" : c.Codec.Replace("H265", "H.265").Replace("H264", "H.264");
        // Only Width decides here; Height is not checked.
        Resolution = c.Width > 0 ? $"{c.Width}×{c.Height}" : "—";
        // Math.Round rounds midpoints to even, so 24.6 gives "25 fps" but 24.5 gives "24 fps".
        Fps = c.Fps > 0 ? Math.Round(c.Fps).ToString(CultureInfo.InvariantCulture) + " fps" : "—";
        // Dash placeholders are dropped. For example, H.264 with no resolution at 25 fps gives
        // "H.264 · 25 fps", and all three missing gives "".
        Meta = string.Join(" · ", new[] { Codec, Resolution, Fps }.Where(v => v != "—"));
        // A session counts once if its Channels includes this channel.
        int viewers = sessions.Count(x => x.Channels.Contains(c.Channel));
        Viewers = PersianDisplay.Digits(viewers.ToString(CultureInfo.InvariantCulture));
        // The arrays are assigned by reference, so the tile shares them with c.
        InHistory = c.InHistory;
        OutHistory = c.OutHistory;
        TodayIn = BandwidthMonitorViewModel.Volume(c.TodayInBytes);
        TodayOut = BandwidthMonitorViewModel.Volume(c.TodayOutBytes);
        HourIn = c.HourInBytes;
        HourOut = c.HourOutBytes;
    }
}
