using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// One camera of the cameras section. The list row and the card share this instance, so stats and
/// a rename show on both at once.
/// </summary>
public sealed partial class CameraRowViewModel : ObservableObject
{
    public CameraRowViewModel(WorkspaceViewModel owner, CameraInfo info)
    {
        Owner = owner;
        CameraInfo = info;
        SavedName = _name = info.Name;
        _state = info.State;
    }

    public WorkspaceViewModel Owner { get; }
    public CameraInfo CameraInfo { get; }
    public Guid CameraId => CameraInfo.CameraId;
    public int Channel => CameraInfo.Channel;
    public Guid? GroupId => CameraInfo.GroupId;
    public string Host => CameraInfo.Host;
    public string Username => CameraInfo.Username;
    public bool Enabled => CameraInfo.Enabled;
    public bool Licensed => CameraInfo.Licensed;
    public bool Active => CameraInfo.Active;
    public bool RequestedEnabled => CameraInfo.RequestedEnabled;
    public bool AudioEnabled => CameraInfo.AudioEnabled;
    public string ChannelText => PersianDisplay.Digits(Channel.ToString());
    public string Model => string.Join(" ", new[] { CameraInfo.Manufacturer, CameraInfo.Model }.Where(s => !string.IsNullOrWhiteSpace(s)));

    /// <summary>The name last saved on the device; an edit that fails or is emptied returns to it.</summary>
    public string SavedName { get; set; }

    [ObservableProperty] private string _name;
    [ObservableProperty] private string _state;
    [ObservableProperty] private bool _selected;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(StatsText))] private CameraRecordingStats? _stats;
    [ObservableProperty] private Bitmap? _snapshot;

    public string StatsText => Stats is not { } stats ? "" : PersianDisplay.Digits(
        $"{stats.RecordedDays} روز ضبط · {PersianDisplay.Size(stats.Bytes)}");

    partial void OnSelectedChanged(bool value) => Owner.RefreshSelectionCount();

    public void SetStats(CameraRecordingStats? stats) => Stats = stats;

    public void DisposeSnapshot()
    {
        var snapshot = Snapshot;
        Snapshot = null;
        snapshot?.Dispose();
    }
}
