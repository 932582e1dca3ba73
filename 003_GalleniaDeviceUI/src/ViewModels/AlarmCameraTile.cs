/*
 * View model for one camera tile, seeded once from a CameraInfo and holding a shared AlarmEditor
 * whose AllCameras and UsesZones flags feed the derived Chosen, ShowZone and ShowHost values.
 * Changing Selected re-raises those values and then notifies the editor. Refresh can be called
 * from outside to re-raise them when the editor's flags change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// One camera tile on the rule form: its channel, name, host, thumbnail and zone summary.
/// </summary>
public sealed partial class AlarmCameraTile : ObservableObject
{
    private readonly AlarmEditor _editor;
    private readonly string _search;

    public AlarmCameraTile(AlarmEditor editor, CameraInfo camera, string name, bool selected)
    {
        _editor = editor;
        Channel = camera.Channel;
        Name = name;
        Host = camera.Host ?? "";
        GroupId = camera.GroupId;
        // A camera counts as live only when it is both enabled and active.
        Live = camera.Enabled && camera.Active;
        _selected = selected;
        // Search key of name, host and invariant channel digits, converted with Latin and
        // lowercased. Matches expects its query in that same form.
        _search = AlertScheduleRow.Latin(name + " " + Host + " " + camera.Channel.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToLowerInvariant();
    }

    public int Channel { get; }
    public string Name { get; }
    public string Host { get; }
    public Guid? GroupId { get; }

    /// <summary>The camera is both enabled and active.</summary>
    public bool Live { get; }
    public bool Off => !Live;

    public string ChannelText => PersianDisplay.Digits(Channel.ToString(System.Globalization.CultureInfo.InvariantCulture));

    [ObservableProperty] private bool _selected;
    [ObservableProperty] private Avalonia.Media.Imaging.Bitmap? _thumbnail;

    [ObservableProperty] private string _zoneText = "کل تصویر";
    [ObservableProperty] private bool _hasZones;

    public bool HasThumbnail => Thumbnail is not null;

    /// <summary>On for every shown camera when the rule is "all".</summary>
    public bool Chosen => Selected || _editor.AllCameras;
    /// <summary>
    /// The zone summary replaces the host line only for a chosen, live camera when the rule uses
    /// zones.
    /// </summary>
    public bool ShowZone => Chosen && Live && _editor.UsesZones;
    public bool ShowHost => !ShowZone;
    public string HostText => Host.Length == 0 ? "—" : Bidi.Ltr(Host);

    /// <summary>
    /// An empty query matches every tile. Otherwise the match is an ordinal substring test.
    /// </summary>
    public bool Matches(string latinQuery) =>
        latinQuery.Length == 0 || _search.Contains(latinQuery, StringComparison.Ordinal);

    partial void OnSelectedChanged(bool value)
    {
        Refresh();
        _editor.SelectionChanged();
    }

    internal void Refresh()
    {
        OnPropertyChanged(nameof(Chosen));
        OnPropertyChanged(nameof(ShowZone));
        OnPropertyChanged(nameof(ShowHost));
    }

    /// <summary>Tapping a tile toggles it in/out of the scope unless the rule covers all cameras.</summary>
    [RelayCommand]
    private void Toggle()
    {
        // With AllCameras set, Chosen is already true, so tapping leaves Selected unchanged.
        if (!_editor.AllCameras)
            Selected = !Selected;
    }

    [RelayCommand]
    private Task DrawAsync() => _editor.OpenZonesAsync(this);

    /// <summary>
    /// HasThumbnail is computed, so it is raised by hand whenever the bitmap changes.
    /// </summary>
    partial void OnThumbnailChanged(Avalonia.Media.Imaging.Bitmap? value) =>
        OnPropertyChanged(nameof(HasThumbnail));
}
