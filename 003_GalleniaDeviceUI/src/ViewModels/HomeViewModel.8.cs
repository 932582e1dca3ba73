using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Walls;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class HomeViewModel : PageViewModel
{
    [ObservableProperty]
    public partial string? PlacementNote { get; set; } =
        "Point at a TV in the room and press OK. It flashes its own name — pick that button to run it here.";

    [ObservableProperty]
    public partial string? PlacementQuestion { get; set; } = "Which TV is that?";

    [ObservableProperty]
    public partial TourInterval SelectedTourInterval { get; set; }

    [ObservableProperty]
    public partial bool OriginalAspect { get; set; }

    [ObservableProperty]
    public partial bool TourEnabled { get; set; }

    [ObservableProperty]
    public partial int PageIndex { get; set; }

    [ObservableProperty]
    public partial double TourProgress { get; set; }

    [ObservableProperty]
    public partial int Columns { get; set; }

    [ObservableProperty]
    public partial int Layout { get; set; }

    [ObservableProperty]
    public partial int? SelectedDenseLayout { get; set; }

    [ObservableProperty]
    public partial LiveTileViewModel? Focused { get; set; }

    [ObservableProperty]
    public partial string? FocusedSource { get; set; }

    [ObservableProperty]
    public partial LiveTileViewModel? SelectedForContext { get; set; }

    [ObservableProperty]
    public partial string Summary { get; set; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsWallTarget))]
    [NotifyPropertyChangedFor(nameof(IsMainTarget))]
    [NotifyPropertyChangedFor(nameof(WallHint))]
    [NotifyPropertyChangedFor(nameof(ShowSendToWall))]
    public partial string? WallTarget { get; set; }

    /// <summary>
    /// Switching layouts drops the picker, focus, audio, tour and sub-stream, and returns to page
    /// 0. A named layout also replaces any wall shape or dense preset and turns the tour on.
    /// </summary>
    partial void OnSelectedSavedLayoutChanged(SavedLiveView value)
    {
        CloseTilePicker();
        UseSubStream = false;
        Focused = null;
        StopAudio();
        StopTour();
        PageIndex = 0;
        if (NamedLayout is { } view)
        {
            _wallShape = null;
            foreach (var existing in WallShapes)
            {
                existing.IsSelected = false;
            }

            SelectedDenseLayout = null;
            // Keep a preset whose length matches the saved interval; otherwise build one from the
            // saved seconds so any stored value can still be shown.
            SelectedTourInterval = TourIntervals.FirstOrDefault(interval =>
                                       interval.Seconds == view.IntervalSeconds) ?? new TourInterval(view.IntervalSeconds);
            TourEnabled = true;
        }

        // This runs for every selection, including one with no named layout, so the column count
        // always follows the current state.
        UpdateColumns();
        NotifySavedLayoutCommands();
        NotifyCustomized();
    }

    /// <summary>
    /// Resets progress so the new interval starts from zero instead of carrying over the old
    /// elapsed fraction.
    /// </summary>
    partial void OnSelectedTourIntervalChanged(TourInterval value)
    {
        ResetTourProgress();
        SaveSettings();
    }

    partial void OnOriginalAspectChanged(bool value)
    {
        SaveSettings();
        UpdatePage();
    }

    partial void OnTourEnabledChanged(bool value)
    {
        SaveSettings();
        SyncTourTimer();
        // The tour timer is synced first; preloading is then cancelled only when the tour is
        // turned off.
        if (!value)
        {
            CancelTourPreload();
        }

        if (_tourTimer != null)
        {
            UpdatePage();
        }
    }

    partial void OnColumnsChanged(int value)
    {
        // A change in grid size falls back to the main stream; sub-stream use never carries over
        // to a new layout.
        UseSubStream = false;
        OnPropertyChanged(nameof(IsSingleView));
        OnPropertyChanged(nameof(DenseTiles));
        OnPropertyChanged(nameof(LargeGrid));
        OnPropertyChanged(nameof(SmallGrid));
    }

    partial void OnFocusedChanged(LiveTileViewModel? value)
    {
        CloseTilePicker();
        UseSubStream = false;
        OnPropertyChanged(nameof(IsSingleView));
        OnPropertyChanged(nameof(DenseTiles));
        OnPropertyChanged(nameof(LargeGrid));
        OnPropertyChanged(nameof(SmallGrid));
        UpdatePage();
    }

    partial void OnSelectedForContextChanged(LiveTileViewModel? value)
    {
        UpdateAudio();
    }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(QualityLabel))]
    [NotifyPropertyChangedFor(nameof(QualityHint))]
    public partial bool UseSubStream { get; set; }

    partial void OnWallTargetChanged(string? value)
    {
        foreach (var choice in WallChoices)
        {
            choice.IsSelected = choice.Port == value;
        }

        foreach (var shape in WallShapes)
        {
            // A shape shows as selected only while a wall is targeted and all of its columns, rows
            // and Big match the current wall shape.
            shape.IsSelected = value is not null && _wallShape is { } wall &&
                               wall.Columns == shape.Columns && wall.Rows == shape.Rows && wall.Big == shape.Big;
        }

        SyncTourTimer();
        if (value is null)
        {
            _wallTimer?.Stop();
            return;
        }

        // Created once and reused. Clearing the target stops it rather than discarding it.
        _wallTimer ??= new DispatcherTimer(TimeSpan.FromMilliseconds(250),
            DispatcherPriority.Background, (_, _) =>
        {
            if (WallTarget is not { } port)
            {
                return;
            }

            // While any overlay, focus or dialog is open, the 250 ms poll keeps renewing a 2 s
            // hold, so the wall tour stays paused. It resumes within 2 s after the last one
            // closes.
            if (TilePicker is not null || IsLayoutEditorOpen || IsTileMenuOpen || Focused is not null ||
                Shell.IsDialogOpen)
            {
                WallHost.HoldTour(port, TimeSpan.FromSeconds(2));
            }

            TourProgress = WallHost.ProgressOf(port);
        });
        _wallTimer.Start();
    }

    [RelayCommand]
    private Task RefreshSavedLayoutsAsync() => state switch
    {
        LoadState.Ready => LoadSavedLayoutsAsync(),
        LoadState.Failed => LoadOptionsAsync(),
        _ => Task.CompletedTask,
    };

    [RelayCommand]
    private Task CreateLayoutAsync() => Shell.RunAsync(async () =>
    {
        var sources = Sources;
        if (sources.Length == 0 || WallChoices.Length == 0)
        {
            return "No screens or devices to build a layout from.";
        }

        var now = DateTime.UtcNow;
        var view = new SavedLiveView
        {
            Id = $"live-{now:yyyyMMddHHmmss}-{Random.Shared.Next(1000):000}",
            Name = $"Live view {now:yyyy-MM-dd HH:mm}",
            Layout = new SavedLiveLayout
            {
                Port = WallChoices[0].Port,
                Columns = Math.Clamp(Columns, 1, 4),
                Selections = sources.Take(Columns * Columns).ToArray(),
            },
            IntervalSeconds = 15,
        };
        // NamedLayout is set before the selection because the selection change handler reads it to
        // apply the interval and enable the tour.
        NamedLayout = await Device.SaveLiveViewAsync(view);
        SelectedSavedLayout = NamedLayout;
        return $"Saved {view.Name} — adding tiles opens the editor.";
    });

    [RelayCommand(CanExecute = nameof(CanEditSavedLayout))]
    private Task EditLayoutAsync() => Shell.RunAsync(() =>
    {
        IsLayoutEditorOpen = true;
        return Task.FromResult<string?>(null);
    });

    [RelayCommand(CanExecute = nameof(CanEditSavedLayout))]
    private Task DeleteLayoutAsync() => Shell.RunAsync(async () =>
    {
        if (SelectedSavedLayout is not { } view)
        {
            return "No layout selected.";
        }

        // Checked before the confirmation, so the user is never asked to confirm a delete that
        // cannot run.
        if (!Shell.HasDeviceTokenEnrollmentSource)
        {
            throw new HttpRequestException(
                "Deleting this layout needs a device-token source in gallenia-secrets or a token source configured on the server.");
        }

        if (!await Shell.ConfirmAsync("Delete live view?",
                $"Delete \"{view.Name}\" from the device. This does not affect other UI clients."))
        {
            return null;
        }

        var deviceLayouts = await Device.GetSavedLiveViewsAsync();
        var foundOnDevice = deviceLayouts.Any(l => l.Id == view.Id);
        // A layout found on the device is removed there. Otherwise it is removed only from the
        // local file. Both paths rewrite the local copy.
        var updated = foundOnDevice
            ? await Device.SaveSavedLiveViewsAsync(deviceLayouts.Where(layout => layout.Id != view.Id))
            : LoadLocalSavedLayouts(SavedLayoutsPath()).Where(layout => layout.Id != view.Id).ToArray();
        SaveLocalSavedLayouts(updated);

        var firstRemaining = updated.FirstOrDefault();
        SavedLayouts = updated;
        SelectedSavedLayout = null;
        // Fall back to the first remaining layout. With none left, all view state is torn down. A
        // pending requested layout is then honoured; if there is none, the grid returns to
        // defaults and the wall is cleared.
        if (firstRemaining is not null)
        {
            RequestedSavedLayoutId = null;
            NamedLayout = firstRemaining;
            SelectedSavedLayout = firstRemaining;
        }
        else
        {
            StopTour();
            StopAudio();
            Focused = null;
            _wallShape = null;
            SelectedDenseLayout = null;
            foreach (var shape in WallShapes)
            {
                shape.IsSelected = false;
            }

            NamedLayout = null;
            if (!string.IsNullOrEmpty(RequestedSavedLayoutId))
            {
                ReselectRequestedLayout();
            }
            else
            {
                UpdateColumns();
                ClearWall();
            }
        }

        SaveSettings();
        return foundOnDevice
            ? $"Deleted {view.Name}."
            : $"Deleted from this device; it was not on the server. Reload if another client saved it.";
    });

    [RelayCommand]
    private void ResetCustomLayout()
    {
        CloseTilePicker();
        Columns = 2;
        _wallShape = null;
        foreach (var shape in WallShapes)
        {
            shape.IsSelected = false;
        }

        SelectedDenseLayout = null;
        Focused = null;
        UpdatePage();
    }

    [RelayCommand]
    private void FillCurrentGrid()
    {
        if (TilePicker is not { } picker)
        {
            return;
        }

        var index = picker.Index;
        var source = picker.Source;
        // Reuses the tile already at the picker's index; past the end, it asks the picker for the
        // next one.
        picker.Apply(index < Tiles.Count ? Tiles[index] : picker.Next(), source);
    }

    [RelayCommand]
    private void ClearGrid()
    {
        if (TilePicker is not { } picker)
        {
            return;
        }

        picker.Clear(picker.Index);
        Focused = null;
    }

    [RelayCommand]
    private void ConfirmPlacement()
    {
        // Ignored while any overlay, focus or dialog is open. This is the same condition that
        // holds the wall tour.
        if (TilePicker is not null || IsLayoutEditorOpen || IsTileMenuOpen || Focused is not null ||
            Shell.IsDialogOpen)
        {
            return;
        }

        WallMessage = $"Placed on {WallTarget}";
        PageIndex = 0;
    }

    [RelayCommand]
    private void CancelPlacement()
    {
        if (TilePicker is not null || IsLayoutEditorOpen || IsTileMenuOpen || Focused is not null ||
            Shell.IsDialogOpen)
        {
            return;
        }

        PageIndex = 0;
    }

    [RelayCommand]
    private void SetLayout(int columns)
    {
        var clamped = Math.Clamp(columns, 1, 4);
        _wallShape = null;
        foreach (var shape in WallShapes)
        {
            shape.IsSelected = false;
        }
        SelectedDenseLayout = null;
        // Clearing the context selection also re-evaluates audio.
        SelectedForContext = null;
        Columns = clamped;
        Focused = null;
        UpdatePage();
    }

    [RelayCommand]
    private void ToggleFocus(LiveTileViewModel tile) => Focused = Focused == tile ? null : tile;

    [RelayCommand]
    private void FocusSelected()
    {
        var tile = Tiles.FirstOrDefault(tile => tile.IsSelected);
        // With no tile selected, this clears focus.
        Focused = Focused == tile ? null : tile;
    }

    [RelayCommand]
    private void FocusChannel(LiveTileViewModel tile)
    {
        Columns = 1;
        Focused = tile;
        UpdatePage();
    }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasWalls))]
    [NotifyPropertyChangedFor(nameof(SendTargets))]
    [NotifyPropertyChangedFor(nameof(ShowSendToWall))]
    public partial WallChoice[] WallChoices { get; set; } = [];

    [ObservableProperty]
    public partial string? WallMessage { get; set; }

    [ObservableProperty]
    public partial IWallPreview? WallPreview { get; set; }
}
