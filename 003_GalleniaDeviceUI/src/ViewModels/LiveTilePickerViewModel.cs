/*
 * Offers the camera tiles that are currently in the home view's tile list, filtered by a search
 * text and shown four per page, each with a display label. Changing the query returns to the first
 * page, and Previous/Next shift the page before ShowPage clamps it. LoadNamesAsync fetches device
 * camera names from the agent so labels can fall back to them. Each ShowPage asks the home view to
 * refresh preview demand.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>Searches this session's configured cameras and paginates four pickable cameras per page.</summary>
public sealed partial class LiveTilePickerViewModel : ObservableObject
{
    private const int PageSize = 4;
    private readonly HomeViewModel home;
    private readonly LiveTileViewModel[] cameras;
    private readonly Action<LiveTileViewModel> select;
    private int _page;
    /// <summary>
    /// Device camera names keyed by CameraId. It stays empty until LoadNamesAsync succeeds, so
    /// until then labels fall back to Title.
    /// </summary>
    private Dictionary<Guid, CameraInfo> _names = [];
    [ObservableProperty] private string _query = "";
    [ObservableProperty] private LiveTilePickerCamera[] _choices = [];
    [ObservableProperty] private string _pageLabel = "";
    [ObservableProperty] private bool _hasPrevious;
    [ObservableProperty] private bool _hasNext;
    [ObservableProperty] private bool _isEmpty;

    public LiveTilePickerViewModel(HomeViewModel home, LiveTileViewModel[] cameras, Action<LiveTileViewModel> select)
    {
        this.home = home;
        this.cameras = cameras;
        this.select = select;
    }

    internal IEnumerable<Guid> PreviewCameraIds => Choices.Select(choice => choice.Camera.CameraId);

    partial void OnQueryChanged(string value)
    {
        _page = 0;
        ShowPage();
    }

    internal void ShowPage()
    {
        var search = PersianDisplay.Digits(Query.Trim());
        // Only cameras still present in home.Tiles are offered, and an empty trimmed query matches
        // all of them. Label and Host go through the same PersianDisplay.Digits conversion as the
        // query before the case-insensitive match.
        var matches = cameras.Where(camera => home.Tiles.Contains(camera) && (search.Length == 0
            || PersianDisplay.Digits(Label(camera)).Contains(search, StringComparison.OrdinalIgnoreCase)
            || camera.Title.Contains(search, StringComparison.OrdinalIgnoreCase)
            || PersianDisplay.Digits(camera.Host).Contains(search, StringComparison.OrdinalIgnoreCase))).ToArray();
        // Ceiling division with at least one page: 9 matches give (9+3)/4 = 3 pages, and 0 matches
        // give 1.
        var pages = Math.Max(1, (matches.Length + PageSize - 1) / PageSize);
        // Clamping lets Previous/Next change the page without a bounds check and keeps the page
        // valid when the match count shrinks.
        _page = Math.Clamp(_page, 0, pages - 1);
        Choices = matches.Skip(_page * PageSize).Take(PageSize).Select(camera => new LiveTilePickerCamera(camera, Label(camera))).ToArray();
        PageLabel = PersianDisplay.Digits($"{_page + 1} از {pages}");
        HasPrevious = _page > 0;
        HasNext = _page < pages - 1;
        IsEmpty = matches.Length == 0;
        home.RefreshPreviewDemand();
    }

    /// <summary>
    /// Prefers the tile's CameraName, then the loaded device name, then Title, treating empty
    /// strings as missing.
    /// </summary>
    private string Label(LiveTileViewModel camera) => camera.CameraName is { Length: > 0 } name ? name
        : _names.GetValueOrDefault(camera.DeviceCameraId)?.Name is { Length: > 0 } deviceName ? deviceName : camera.Title;

    internal async Task LoadNamesAsync()
    {
        var session = home.Shell.Session;
        if (session is null) return;
        try
        {
            var list = await home.Shell.Agent.GetCamerasAsync();
            // Drops the result if this picker was replaced or the session changed during the
            // await; failures are swallowed and the fallback labels stay.
            if (home.TilePicker != this || session != home.Shell.Session) return;
            _names = list.ToDictionary(camera => camera.CameraId);
            ShowPage();
        }
        catch (Exception) { }
    }

    internal void RefreshStreams()
    {
        foreach (var choice in Choices) choice.RefreshStream();
    }

    [RelayCommand]
    private void Previous()
    {
        _page--;
        ShowPage();
    }

    [RelayCommand]
    private void Next()
    {
        _page++;
        ShowPage();
    }

    [RelayCommand]
    private void Close() => home.CloseTilePicker();

    [RelayCommand]
    private void Select(LiveTilePickerCamera? choice)
    {
        // Ignores selections from a picker that is no longer the active one.
        if (home.TilePicker == this && choice is not null) select(choice.Camera);
    }
}

/// <summary>A configured camera offered by the picker, with its cached device name.</summary>
public sealed class LiveTilePickerCamera : ObservableObject
{
    public LiveTilePickerCamera(LiveTileViewModel camera, string name)
    {
        Camera = camera;
        Name = name;
    }

    internal LiveTileViewModel Camera { get; }
    public string Name { get; }
    public string ChannelLabel => Camera.Title;
    public int Channel => Camera.Channel;
    public string? PreviewUri => Camera.LiveUri;

    /// <summary>
    /// Raises a change for PreviewUri so bindings re-read Camera.LiveUri.
    /// </summary>
    internal void RefreshStream() => OnPropertyChanged(nameof(PreviewUri));
}
