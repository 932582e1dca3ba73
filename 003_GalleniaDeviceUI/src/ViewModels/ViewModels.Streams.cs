/*
 * Holds the view-model data behind the stream editor: audio options, preview cells, and one
 * selectable entry per camera. Each entry carries the camera info, its owning editor, a snapshot
 * image and an order label.
 */
using System;
using System.Globalization;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed record StreamAudioOption(Guid? CameraId, string Name);

public sealed record StreamPreviewCell(double X, double Y, double Width, double Height, string Label, string Order);

public sealed partial class StreamCameraChoice : ObservableObject
{
    [ObservableProperty]
    private bool _selected;

    [ObservableProperty]
    private Bitmap _snapshot;

    public required CameraInfo Camera { get; init; }
    public required StreamEditorViewModel Owner { get; init; }

    public string Name => Loc.Literal(Camera.Name);
    /// <summary>
    /// The channel number is formatted with the invariant culture so it does not depend on the
    /// current culture before the digits are converted for display.
    /// </summary>
    public string Channel => PersianDisplay.Digits(Loc.T("کانال " + Camera.Channel.ToString(CultureInfo.InvariantCulture)));
    public string Host => Camera.Host;
    public bool HasSnapshot => Snapshot is not null;

    /// <summary>
    /// Passes this choice to the owning editor's Toggle instead of changing Selected directly.
    /// </summary>
    [RelayCommand]
    private void Toggle() => Owner.Toggle(this);

    /// <summary>
    /// HasSnapshot is derived from Snapshot, so without this notification, bindings on HasSnapshot
    /// would keep showing the old value.
    /// </summary>
    partial void OnSnapshotChanged(Bitmap value) => OnPropertyChanged(nameof(HasSnapshot));

    public string Search { get; init; } = "";

    [ObservableProperty]
    private string _order = "";
}
