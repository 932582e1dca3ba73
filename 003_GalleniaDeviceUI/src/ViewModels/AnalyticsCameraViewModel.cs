/*
 * Holds the display state of one analytics camera entry. It keeps an owning view model, a channel
 * number and a camera identifier. Generated observable properties raise change notifications. The
 * derived texts DisplayName, Subtitle, ChannelLabel and ToggleHint are re-announced through
 * NotifyPropertyChangedFor or the partial change hooks whenever the values they read change. The
 * instance owns its Snapshot bitmap and releases it on Dispose.
 */
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using Gallenia.Device.UI.Converters;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class AnalyticsCameraViewModel(AnalyticsViewModel owner, int channel, Guid cameraId = default) : ObservableObject, IDisposable
{
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ChannelLabel)), NotifyPropertyChangedFor(nameof(Subtitle))]
    public partial int Channel { get; set; } = channel;
    [ObservableProperty] public partial string Name { get; set; } = string.Empty;
    [ObservableProperty] public partial string Host { get; set; } = string.Empty;
    [ObservableProperty] public partial bool Enabled { get; set; }
    [ObservableProperty] public partial bool AttendanceEnabled { get; set; }
    [ObservableProperty] public partial bool CanToggle { get; set; }
    [ObservableProperty] public partial bool LimitLocked { get; set; }
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ToggleHint))] public partial bool RecordingOff { get; set; }
    [ObservableProperty] public partial Bitmap? Snapshot { get; set; }
    /// <summary>
    /// Digits are converted only when PersianAwareText reports Arabic-script text in the name; any
    /// other name is shown unchanged.
    /// </summary>
    public string DisplayName => PersianAwareText.ContainsArabicText(Name) ? PersianDisplay.Digits(Name) : Name;
    /// <summary>
    /// The host is shown when the name is blank or already reads the same as the channel label, so
    /// the label is not repeated. For example, an empty Name gives the host as the subtitle.
    /// </summary>
    public string Subtitle => DisplayName == ChannelLabel || string.IsNullOrWhiteSpace(Name) ? Host : ChannelLabel;
    public AnalyticsViewModel Owner { get; } = owner;
    public Guid CameraId { get; } = cameraId;
    public string ChannelLabel => PersianDisplay.Digits($"کانال {Channel}");
    public string? RtspUrl { get; set; }
    public string ToggleHint => RecordingOff ? "برای فعال‌کردن پردازش تصویر، ابتدا ضبط دوربین را روشن کنید." : "فعال‌سازی پردازش تصویر";
    /// <summary>
    /// A name change alters both DisplayName and Subtitle, so both are announced here.
    /// </summary>
    partial void OnNameChanged(string value) { OnPropertyChanged(nameof(DisplayName)); OnPropertyChanged(nameof(Subtitle)); }
    partial void OnHostChanged(string value) => OnPropertyChanged(nameof(Subtitle));
    /// <summary>
    /// Setting Snapshot to null after disposing it raises a change notification, so bindings drop
    /// the released bitmap.
    /// </summary>
    public void Dispose() { Snapshot?.Dispose(); Snapshot = null; }
}
