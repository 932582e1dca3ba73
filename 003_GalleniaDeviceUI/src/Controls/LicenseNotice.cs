using CommunityToolkit.Mvvm.ComponentModel;

namespace Gallenia.Device.UI.Controls;

/// <summary>Shared state of the licence warning: the tile shows while a warning stands and live video is not full screen.</summary>
public sealed partial class LicenseNotice : ObservableObject
{
    public static LicenseNotice State { get; } = new();

    [ObservableProperty, NotifyPropertyChangedFor(nameof(TileVisible))] bool _fullscreen;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(TileVisible))] bool _warning;

    public bool TileVisible => Warning && !Fullscreen;
}
