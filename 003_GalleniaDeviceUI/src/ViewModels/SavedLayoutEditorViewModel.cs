/*
 * Backs an editor for a saved live view, where the user names the view, picks a tile-count preset
 * and tour interval, and ticks cameras from folders filtered by a search box. The constructor
 * builds the camera list and folder list, then re-ticks the cameras the saved view already holds.
 * Tick changes go through Select, which keeps OrderedCameras as the running order; Move reorders
 * it, and UpdateOrder renumbers it and refreshes Summary. SaveAsync checks the input and passes a
 * new SavedLiveView to the supplied save delegate, showing any failure as the validation message.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed record SavedLayoutPreset(int Count, string Label);
public sealed record SavedLayoutFolder(string Name, SavedLayoutCamera[] Cameras);
public sealed partial class SavedLayoutEditorViewModel : ObservableObject
{
    /// <summary>
    /// Only cameras with a non-empty id that are licensed, sorted by channel; every folder draws
    /// from this set.
    /// </summary>
    private readonly SavedLayoutCamera[] _all;
    private readonly Guid _id;
    private readonly Func<SavedLiveView, Task> _save;
    [ObservableProperty] private string _name = "";
    [ObservableProperty] private SavedLayoutPreset _selectedPreset;
    [ObservableProperty] private TourInterval _selectedTourInterval;
    [ObservableProperty] private SavedLayoutFolder _selectedFolder;
    [ObservableProperty] private string _searchQuery = "";
    [ObservableProperty] private string? _validationMessage;

    public IReadOnlyList<TourInterval> TourIntervals { get; }

    public SavedLayoutFolder[] CameraFolders { get; }

    /// <summary>
    /// Only grid sizes of at least 16 tiles are offered, each labelled with its count and its
    /// column-by-row shape.
    /// </summary>
    public SavedLayoutPreset[] Presets { get; } = LiveGridLayouts.Counts
        .Where(count => count >= 16)
        .Select(count =>
        {
            var shape = LiveGridLayouts.Shape(count);
            var label = PersianDisplay.Digits($"{count} کاشی · {shape.Columns} × {shape.Rows}");
            return new SavedLayoutPreset(count, label);
        })
        .ToArray();

    public ObservableCollection<SavedLayoutCamera> OrderedCameras { get; } = [];
    public IRelayCommand CancelCommand { get; }
    /// <summary>
    /// Page count is a ceiling division with a floor of one: 17 cameras at 16 tiles gives (17 + 15)
    /// / 16 = 2 pages, and 0 cameras gives 15 / 16 = 0, which Math.Max raises to 1.
    /// </summary>
    public string Summary => PersianDisplay.Digits(
        $"{OrderedCameras.Count} دوربین · {Math.Max(1, (OrderedCameras.Count + SelectedPreset.Count - 1) / SelectedPreset.Count)} صفحه");
    /// <summary>
    /// Trimming an empty query leaves an empty string, and Contains of an empty string is true, so
    /// a blank search shows the whole folder.
    /// </summary>
    public IEnumerable<SavedLayoutCamera> VisibleCameras =>
        (SelectedFolder?.Cameras ?? _all).Where(camera =>
            camera.Title.Contains(SearchQuery.Trim(), StringComparison.OrdinalIgnoreCase));

    public SavedLayoutEditorViewModel(
        IReadOnlyList<CameraInfo> cameras, CameraGroup[] groups, SavedLiveView? view,
        IReadOnlyList<TourInterval> intervals,
        Func<SavedLiveView, Task> save, Action close)
    {
        _id = view?.Id ?? Guid.Empty;
        _name = view?.Name ?? "";
        _save = save;
        // The saved tile count picks its preset; a new view, or a count that is not offered, falls
        // back to the first preset.
        _selectedPreset = Presets.FirstOrDefault(preset => preset.Count == view?.TilesPerPage) ?? Presets[0];
        // A new view starts at 10 seconds, and a saved interval missing from the list is appended
        // so that First below always finds it.
        var interval = view?.IntervalSeconds ?? 10;
        TourIntervals = intervals.Any(item => item.Seconds == interval)
            ? intervals
            : [.. intervals, new TourInterval(interval)];
        _selectedTourInterval = TourIntervals.First(item => item.Seconds == interval);
        CancelCommand = new RelayCommand(close);
        _all = cameras.Where(camera => camera.CameraId != Guid.Empty && camera.Licensed)
            .OrderBy(camera => camera.Channel)
            .Select(camera => new SavedLayoutCamera(camera, this))
            .ToArray();
        // ToDictionary throws if two groups share an Id.
        var byGroup = groups.ToDictionary(group => group.Id);
        var groupFolders = groups.OrderBy(group => group.Order).Select(group =>
        {
            var names = new List<string> { group.Name };
            var seen = new HashSet<Guid> { group.Id };
            var current = group;
            // This walks up the parent chain, and the seen set ends the walk on a cycle. For
            // example, C under B under A collects C, B, A, then reverses to "A / B / C".
            while (current.ParentId is Guid id && seen.Add(id) && byGroup.TryGetValue(id, out current))
                names.Add(current.Name);
            names.Reverse();
            var name = string.Join(" / ", names);
            return new SavedLayoutFolder(name,
                _all.Where(camera => camera.GroupId == group.Id).ToArray());
        }).Where(folder => folder.Cameras.Length != 0);
        // The first folder holds every camera and the last holds cameras with no group or an
        // unknown group; only group folders are dropped when empty.
        CameraFolders = [new SavedLayoutFolder("همهٔ پوشه‌ها", _all), .. groupFolders,
            new SavedLayoutFolder("بدون پوشه", _all.Where(camera =>
                camera.GroupId is not Guid id || !byGroup.ContainsKey(id)).ToArray())];
        _selectedFolder = CameraFolders[0];
        var all = _all.ToDictionary(camera => camera.Id);
        foreach (var id in view?.CameraIds ?? [])
            if (all.TryGetValue(id, out var camera)) camera.IsSelected = true;
    }

    [RelayCommand]
    private void SelectVisibleCameras()
    {
        foreach (var camera in VisibleCameras) camera.IsSelected = true;
    }

    [RelayCommand]
    private void DeselectVisibleCameras()
    {
        foreach (var camera in VisibleCameras) camera.IsSelected = false;
    }

    /// <summary>
    /// Summary and VisibleCameras are computed properties, so their change notices are raised here
    /// by hand.
    /// </summary>
    partial void OnSelectedPresetChanged(SavedLayoutPreset value) => OnPropertyChanged(nameof(Summary));
    partial void OnSelectedFolderChanged(SavedLayoutFolder value) => OnPropertyChanged(nameof(VisibleCameras));
    partial void OnSearchQueryChanged(string value) => OnPropertyChanged(nameof(VisibleCameras));

    internal void Select(SavedLayoutCamera camera, bool selected)
    {
        if (selected) OrderedCameras.Add(camera);
        else OrderedCameras.Remove(camera);
        UpdateOrder();
    }

    /// <summary>
    /// A direction of -1 moves one place earlier and +1 one place later, and a move past either end
    /// is ignored.
    /// </summary>
    internal void Move(SavedLayoutCamera camera, int direction)
    {
        var index = OrderedCameras.IndexOf(camera);
        var next = index + direction;
        if (index < 0 || next < 0 || next >= OrderedCameras.Count) return;
        OrderedCameras.Move(index, next); UpdateOrder();
    }

    /// <summary>
    /// Labels are 1-based and redrawn after every change, so they always match positions.
    /// </summary>
    private void UpdateOrder()
    {
        for (var i = 0; i < OrderedCameras.Count; i++)
            OrderedCameras[i].Order = PersianDisplay.Digits((i + 1).ToString());
        OnPropertyChanged(nameof(Summary));
    }

    [RelayCommand]
    private async Task SaveAsync()
    {
        ValidationMessage = null;
        // The trimmed name must be 1 to 80 characters long.
        if (Name.Trim() is not { Length: > 0 and <= 80 } || OrderedCameras.Count == 0)
        {
            ValidationMessage = "یک نام و دست‌کم یک دوربین انتخاب کنید.";
            return;
        }
        try
        {
            // A new view keeps Guid.Empty as its id, and the camera ids follow the order set by
            // the user.
            await _save(new SavedLiveView(_id, Name.Trim(), [.. OrderedCameras.Select(camera => camera.Id)],
                SelectedPreset.Count, SelectedTourInterval.Seconds));
        }
        catch (Exception exception) { ValidationMessage = exception.Message; }
    }
}
