/*
 * Lets a named layout, or the unnamed all-cameras view, show its cameras in a custom arrangement
 * without changing the base camera list. The arrangement is kept in two maps keyed by layout id:
 * explicit slot overrides (absolute index to camera id, where Guid.Empty pins an empty slot) and a
 * set of hidden camera ids. SlotCamera resolves what any absolute slot shows from these maps and
 * LayoutTiles, and each command (fill, clear, remove, pick, place, swap) edits them through
 * SetSlot and the hidden set. Each command then calls UpdateColumns so the visible page is
 * rebuilt.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using System.Linq;
using System.Threading.Tasks;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class HomeViewModel : PageViewModel
{
    /// <summary>
    /// Deleting a layout also drops its slot overrides and hidden set, then falls back to
    /// AllCameras.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanEditSavedLayout))]
    private async Task DeleteLayoutAsync()
    {
        var view = NamedLayout;
        if (view is null || !CanManageSavedLayouts) return;
        // The session is captured before the await so that a result arriving after a sign-out or
        // reconnect does not touch the new session's state.
        var session = Shell.Session;
        try
        {
            // Local layouts are rewritten as a whole list without this id; a missing list is
            // treated as empty.
            if (LocalLayouts)
            {
                UiPlatform.Current.WriteLocalLayouts([.. (UiPlatform.Current.ReadLocalLayouts() ?? [])
                    .Where(item => item.Id != view.Id)]);
            }
            else
            {
                await Shell.Agent.DeleteLiveViewAsync(view.Id);
            }
            // The delete has already happened, but if the session changed while it ran, the local
            // lists are left alone.
            if (session != Shell.Session) return;
            _slotOverrides.Remove(view.Id);
            _hiddenGridCameras.Remove(view.Id);
            SavedLayouts = [.. SavedLayouts.Where(item => item.Id != view.Id)];
            SelectedSavedLayout = AllCameras;
        }
        catch (Exception)
        {
            // A failure only shows a message, and only if the session is still the same; local
            // state stays unchanged.
            if (session == Shell.Session) SavedLayoutMessage = "حذف نما انجام نشد.";
        }
    }

    public bool IsTilePickerOpen => TilePicker is not null;

    /// <summary>
    /// Filling needs an unfocused grid with several tiles, at least one empty visible tile, and at
    /// least one accessible camera not already on this page.
    /// </summary>
    public bool CanFillCurrentGrid => Focused is null && PageSize > 1 && VisibleTiles.Any(tile => !tile.HasCamera) && Tiles.Any(camera =>
        Shell.CanAccessLiveChannel(camera.Channel)
        && VisibleTiles.All(tile => tile.CameraId != camera.CameraId));

    /// <summary>
    /// The all-cameras view uses Guid.Empty as its key; null means the layout has no overrides yet.
    /// </summary>
    private Dictionary<int, Guid> Slots =>
        _slotOverrides.GetValueOrDefault(NamedLayout?.Id ?? Guid.Empty);

    private HashSet<Guid> HiddenGridCameras =>
        _hiddenGridCameras.GetValueOrDefault(NamedLayout?.Id ?? Guid.Empty);

    // Max(base count, highest explicit slot + 1)
    private int SlotCount(IReadOnlyList<LiveTileViewModel> cameras) =>
        Math.Max(cameras.Count, Slots?.Where(slot => slot.Value != Guid.Empty).Select(slot => slot.Key + 1).DefaultIfEmpty(0).Max() ?? 0);

    /// <summary>
    /// An explicit override wins, even when it names no camera. Otherwise the base camera at that
    /// index shows, unless an override places it somewhere else or it is hidden.
    /// </summary>
    private LiveTileViewModel? SlotCamera(
        IReadOnlyList<LiveTileViewModel> cameras,
        IReadOnlyDictionary<Guid, LiveTileViewModel> byId,
        int index)
    {
        var overrides = Slots;
        if (overrides is not null && overrides.TryGetValue(index, out var id))
            return byId.GetValueOrDefault(id);
        // Example: with no override at index 2 and base camera C there, C shows unless an override
        // maps some slot to C or C is in the hidden set; past the base list the result is null.
        return cameras.ElementAtOrDefault(index) is not { } camera
            || overrides?.ContainsValue(camera.CameraId) != true
                && !(HiddenGridCameras?.Contains(camera.CameraId) ?? false)
                ? cameras.ElementAtOrDefault(index)
                : null;
    }

    /// <summary>
    /// Creates the layout's override map on first use, so every write lands under the currently
    /// selected layout.
    /// </summary>
    private void SetSlot(int index, Guid id)
    {
        var layoutId = NamedLayout?.Id ?? Guid.Empty;
        if (!_slotOverrides.TryGetValue(layoutId, out var saved))
            _slotOverrides[layoutId] = saved = [];
        saved[index] = id;
        NotifyCustomized();
    }

    /// <summary>
    /// The all-cameras view never counts as customized, even with overrides, because NamedLayout is
    /// null.
    /// </summary>
    public bool IsLayoutCustomized =>
        NamedLayout is not null && (Slots?.Count > 0 || HiddenGridCameras?.Count > 0);

    public string LayoutStateLabel =>
        IsLayoutCustomized ? "شخصی‌سازی‌شده" : NamedLayout?.Name ?? "همهٔ دوربین‌ها";

    private void NotifyCustomized()
    {
        OnPropertyChanged(nameof(IsLayoutCustomized));
        OnPropertyChanged(nameof(LayoutStateLabel));
    }

    // resets the selected layout's camera order and hidden set
    [RelayCommand]
    private void ResetCustomLayout()
    {
        var layoutId = NamedLayout?.Id ?? Guid.Empty;
        // Nothing is reset for the all-cameras view; its overrides stay until changed by other
        // commands.
        if (layoutId == Guid.Empty) return;
        _slotOverrides.Remove(layoutId);
        _hiddenGridCameras.Remove(layoutId);
        NotifyCustomized();
        UpdateColumns();
    }

    public void RemoveTile(LiveTileViewModel tile)
    {
        var index = VisibleTiles.IndexOf(tile);
        // Empty or stale tiles are ignored.
        if (index < 0 || !tile.HasCamera) return;
        var layoutId = NamedLayout?.Id ?? Guid.Empty;
        if (!_hiddenGridCameras.TryGetValue(layoutId, out var hidden))
            _hiddenGridCameras[layoutId] = hidden = [];
        // Hiding the camera stops it coming back at its base position, and the explicit empty slot
        // keeps the cell from taking the next base camera.
        hidden.Add(tile.CameraId);
        NotifyCustomized();
        SetSlot(PageIndex * PageSize + index, Guid.Empty);
        // A context selection is matched by channel, so removing its tile clears it.
        if (SelectedForContext?.Channel == tile.Channel) SelectedForContext = null;
        UpdateColumns();
    }

    // shows every camera at once, one per tile: fills this page first, then the rest
    [RelayCommand]
    private void FillCurrentGrid()
    {
        // Rechecked here because the command can run after the state it was enabled for has
        // changed.
        if (!CanFillCurrentGrid) return;
        var start = PageIndex * PageSize;
        var displayed = VisibleTiles.Select(tile => tile.CameraId).ToHashSet();
        var cameras = LayoutTiles();
        var byId = Tiles.ToDictionary(tile => tile.CameraId);
        // Maps each camera to every absolute slot where it currently shows, so a camera moved onto
        // this page can be taken out of its old slots.
        var assigned = Enumerable.Range(0, SlotCount(cameras))
            .Select(index => (index, camera: SlotCamera(cameras, byId, index)))
            .Where(slot => slot.camera is not null)
            .ToLookup(slot => slot.camera!.CameraId, slot => slot.index);
        // Cameras not placed anywhere come first (false sorts before true), then cameras shown on
        // other pages; both groups go by channel.
        var queue = new Queue<LiveTileViewModel>(Tiles
            .Where(camera => !displayed.Contains(camera.CameraId) && Shell.CanAccessLiveChannel(camera.Channel))
            .OrderBy(camera => assigned.Contains(camera.CameraId))
            .ThenBy(camera => camera.Channel));
        // Pairs empty visible tiles with queued cameras in order and stops when either runs out.
        foreach (var (slot, camera) in VisibleTiles.Select((tile, index) => (tile, index))
            .Where(slot => !slot.tile.HasCamera).Zip(queue))
        {
            // Empties the camera's old slots so it appears only once.
            foreach (var index in assigned[camera.CameraId])
                SetSlot(index, Guid.Empty);
            HiddenGridCameras?.Remove(camera.CameraId);
            SetSlot(start + slot.index, camera.CameraId);
        }
        // Any cameras still unplaced go into free slots outside this page.
        FillOtherPages();
        UpdateColumns();
    }

    /// <summary>
    /// Fills free slots on every page except the current one with each accessible camera that is
    /// not yet shown, by channel.
    /// </summary>
    private void FillOtherPages()
    {
        var cameras = LayoutTiles();
        var byId = Tiles.ToDictionary(tile => tile.CameraId);
        var count = SlotCount(cameras);
        // Collects cameras visible anywhere in the layout so they are not queued twice.
        var shown = Enumerable.Range(0, count)
            .Select(index => SlotCamera(cameras, byId, index))
            .OfType<LiveTileViewModel>()
            .Select(camera => camera.CameraId).ToHashSet();
        var queue = new Queue<LiveTileViewModel>(Tiles
            .Where(camera => !shown.Contains(camera.CameraId) && Shell.CanAccessLiveChannel(camera.Channel))
            .OrderBy(camera => camera.Channel));
        var currentStart = PageIndex * PageSize;
        // Beyond count every slot is free except the current page's block, so this bound always
        // leaves room for the whole queue.
        var maxSlots = count + queue.Count + PageSize;
        for (var index = 0; queue.Count > 0 && index < maxSlots; index++)
        {
            // The current page was filled already; its remaining empty cells stay empty.
            if (index >= currentStart && index < currentStart + PageSize)
                continue;
            if (SlotCamera(cameras, byId, index) is not null)
                continue;
            var camera = queue.Dequeue();
            HiddenGridCameras?.Remove(camera.CameraId);
            SetSlot(index, camera.CameraId);
        }
    }

    /// <summary>
    /// Enabled while any visible tile has a camera or any layout camera is still not hidden.
    /// </summary>
    public bool CanClearGrid => Focused is null && (VisibleTiles.Any(tile => tile.HasCamera)
        || LayoutTiles().Any(camera => HiddenGridCameras?.Contains(camera.CameraId) != true));

    public bool ShowClearGrid => true;

    // hides every camera and empties all tiles
    [RelayCommand]
    private void ClearGrid()
    {
        if (!CanClearGrid) return;
        var layoutId = NamedLayout?.Id ?? Guid.Empty;
        if (!_hiddenGridCameras.TryGetValue(layoutId, out var hidden))
            _hiddenGridCameras[layoutId] = hidden = [];
        // All cameras are hidden, not only the ones in this layout, so none returns at its base
        // position.
        foreach (var tile in Tiles) hidden.Add(tile.CameraId);
        // Existing overrides are kept as explicit empty slots rather than removed, so they stay as
        // pinned empties.
        if (_slotOverrides.TryGetValue(layoutId, out var saved))
            foreach (var index in saved.Keys.ToArray()) saved[index] = Guid.Empty;
        SelectedForContext = null;
        NotifyCustomized();
        UpdateColumns();
    }

    /// <summary>
    /// Opens a picker for an empty visible tile; the chosen camera is written to the tile's
    /// absolute slot.
    /// </summary>
    public void OpenTilePicker(LiveTileViewModel slot)
    {
        var index = VisibleTiles.IndexOf(slot);
        // The picker does not open over another dialog, the layout editor, or while the page is
        // inactive.
        if (index < 0 || slot.HasCamera || !_isActive || Shell.IsDialogOpen || IsLayoutEditorOpen) return;
        var target = PageIndex * PageSize + index;
        var displayed = VisibleTiles.Select(tile => tile.CameraId).ToHashSet();
        // Only accessible cameras not already on this page are offered.
        TilePicker = new LiveTilePickerViewModel(this, Tiles
            .Where(tile => !displayed.Contains(tile.CameraId) && Shell.CanAccessLiveChannel(tile.Channel))
            .ToArray(), camera =>
        {
            // The picker stays open while the grid can change, so its callback checks again that
            // the tile, page, camera and access are as they were and does nothing otherwise.
            if (VisibleTiles.IndexOf(slot) != index
                || target != PageIndex * PageSize + index
                || slot.HasCamera
                || !Tiles.Contains(camera)
                || !Shell.CanAccessLiveChannel(camera.Channel)) return;
            var cameras = LayoutTiles();
            var byId = Tiles.ToDictionary(tile => tile.CameraId);
            // The camera is taken out of every slot it now shows in, so it moves rather than
            // appears twice.
            for (var existing = 0; existing < SlotCount(cameras); existing++)
            {
                if (SlotCamera(cameras, byId, existing) == camera)
                    SetSlot(existing, Guid.Empty);
            }
            HiddenGridCameras?.Remove(camera.CameraId);
            SetSlot(target, camera.CameraId);
            UseSubStream = false;
            CloseTilePicker();
            UpdateColumns();
        });
        // Names load without awaiting, after the first page has been shown.
        TilePicker.ShowPage();
        TilePicker.LoadNamesAsync();
    }

    // note that clears itself after a few seconds
    private void ShowPlacementNote(string text)
    {
        // Digits in the text are converted for display.
        PlacementNote = PersianDisplay.Digits(text);
        // Disposing the previous timer stops an older note from clearing a newer one early.
        _noteTimer?.Dispose();
        _noteTimer = DispatcherTimer.RunOnce(() => PlacementNote = null, TimeSpan.FromSeconds(3));
    }

    [RelayCommand]
    private void ConfirmPlacement()
    {
        // The pending action is cleared before it runs, so if it sets a new question, that
        // question is not wiped out.
        var apply = _pendingPlacement;
        _pendingPlacement = null;
        PlacementQuestion = null;
        apply?.Invoke();
    }

    [RelayCommand]
    private void CancelPlacement()
    {
        _pendingPlacement = null;
        PlacementQuestion = null;
    }

    /// <summary>
    /// Returns the page the camera landed on, or -1 if the camera is unknown, not accessible, or
    /// already in the chosen slot.
    /// </summary>
    public int PlaceCamera(string serverKey, Guid cameraId, int? slot = null)
    {
        var camera = Tiles.FirstOrDefault(t => t.DeviceCameraId == cameraId && t.ServerKey == serverKey);
        // Cameras are matched by device camera id together with server key.
        if (camera is null || !Shell.CanAccessLiveChannel(camera.Channel)) return -1;
        var pageBefore = PageIndex;
        var pagesBefore = PageCount;
        StopTour();
        Focused = null;
        var cameras = LayoutTiles();
        var byId = Tiles.ToDictionary(tile => tile.CameraId);
        var count = SlotCount(cameras);
        var start = PageIndex * PageSize;
        int index;
        // A slot outside the page size is ignored. Otherwise the first empty slot on this page is
        // used, then the first empty slot elsewhere up to count, then a new slot at count.
        if (slot is int fixedSlot && fixedSlot >= 0 && fixedSlot < PageSize)
            index = start + fixedSlot;
        else
            index = Enumerable.Range(start, PageSize).Cast<int?>()
                .FirstOrDefault(candidate => SlotCamera(cameras, byId, candidate!.Value) is null)
                ?? Enumerable.Range(0, count + 1).Cast<int?>()
                .FirstOrDefault(candidate => (candidate < start || candidate >= start + PageSize)
                    && SlotCamera(cameras, byId, candidate!.Value) is null)
                ?? count;
        // Choosing the slot the camera already occupies just selects that tile.
        if (SlotCamera(cameras, byId, index) == camera)
        {
            if (index >= start && index < start + PageSize) SelectTile(VisibleTiles[index - start]);
            return -1;
        }
        var explicitSlots = Slots;
        // Implicit positions of the camera become explicit first; without this, the new override
        // would drop the camera from its base position.
        for (var i = 0; i < count; i++)
        {
            if (explicitSlots?.ContainsKey(i) != true && SlotCamera(cameras, byId, i) == camera)
                SetSlot(i, camera.CameraId);
        }
        var previous = SlotCamera(cameras, byId, index);
        if (previous is not null && previous != camera)
            HiddenGridCameras?.Remove(previous.CameraId);
        HiddenGridCameras?.Remove(camera.CameraId);
        SetSlot(index, camera.CameraId);
        UseSubStream = false;
        // Jumps to the page holding the new slot, e.g. index 9 with PageSize 4 gives page 2.
        PageIndex = index / PageSize;
        UpdateColumns();
        ArrangementChanged?.Invoke();
        // The note only appears for automatic placement that changed page, and tells whether a new
        // page was added.
        if (slot is null && PageIndex != pageBefore)
            ShowPlacementNote(PageCount > pagesBefore
                ? $"به صفحهٔ {PageIndex + 1} اضافه شد"
                : $"در صفحهٔ {PageIndex + 1} قرار گرفت");
        return PageIndex;
    }

    // adds several cameras; -2 = asked the user to confirm a big addition first
    public int PlaceCameras(IReadOnlyList<(string ServerKey, Guid CameraId)> wanted, int? slot = null, bool confirmed = false)
    {
        // Cameras already shown anywhere, unknown or not accessible are skipped; returns the first
        // placed page, -1 if none is new, or -2 while waiting for confirmation.
        var pagesBefore = PageCount;
        var cameras = LayoutTiles();
        var byId = Tiles.ToDictionary(tile => tile.CameraId);
        var count = SlotCount(cameras);
        var shown = Enumerable.Range(0, count)
            .Select(index => SlotCamera(cameras, byId, index))
            .OfType<LiveTileViewModel>()
            .Select(tile => tile.CameraId).ToHashSet();
        var queue = new Queue<LiveTileViewModel>(wanted
            .Select(w => Tiles.FirstOrDefault(t => t.DeviceCameraId == w.CameraId && t.ServerKey == w.ServerKey))
            .OfType<LiveTileViewModel>()
            .Where(t => !shown.Contains(t.CameraId) && Shell.CanAccessLiveChannel(t.Channel)));
        // Nothing new to add leaves the grid untouched.
        if (queue.Count == 0) return -1;
        if (queue.Count > WallPreviewTiles && !confirmed)
        {
            // where the last one would land (the slot, then the first free from there)
            var at = PageIndex * PageSize + (slot ?? 0) - 1;
            // Runs the placement rule without writing anything. Example: PageSize 4, page 0, no
            // slot, slots 0 and 1 taken, 3 cameras: at ends at 4, so 2 pages are needed and 1 is
            // extra when there was 1.
            for (var left = queue.Count; left > 0;)
            {
                at++;
                if (SlotCamera(cameras, byId, at) is not null && slot != at - PageIndex * PageSize) continue;
                left--;
            }
            var extraPages = Math.Max(0, at / PageSize + 1 - pagesBefore);
            PlacementQuestion = PersianDisplay.Digits(extraPages > 0
                ? $"{queue.Count} دوربین روی کاشی‌ها؟ {extraPages} صفحه اضافه می‌شود"
                : $"{queue.Count} دوربین روی کاشی‌ها؟");
            // On confirmation the same request is run again with confirmed set; cameras placed
            // since then are skipped by the shown check.
            _pendingPlacement = () => PlaceCameras(wanted, slot, confirmed: true);
            return -2;
        }
        StopTour();
        Focused = null;
        var placed = queue.Count;
        var firstIndex = -1;
        // Walks forward from the requested cell (or the page start) and writes into free slots;
        // this can go past the last page and add new ones.
        for (var index = PageIndex * PageSize + (slot ?? 0); queue.Count > 0; index++)
        {
            // Occupied slots are skipped, except the requested cell itself, which is overwritten;
            // when slot is null the comparison is always true.
            if (SlotCamera(cameras, byId, index) is not null && slot != index - PageIndex * PageSize) continue;
            var camera = queue.Dequeue();
            HiddenGridCameras?.Remove(camera.CameraId);
            SetSlot(index, camera.CameraId);
            if (firstIndex < 0) firstIndex = index;
        }
        UseSubStream = false;
        // The view moves to the page of the first placed camera.
        PageIndex = firstIndex / PageSize;
        UpdateColumns();
        ArrangementChanged?.Invoke();
        if (PageCount > pagesBefore)
            ShowPlacementNote($"{placed} دوربین؛ {PageCount - pagesBefore} صفحه اضافه شد");
        return PageIndex;
    }

    /// <summary>
    /// Raised after a placement or swap changes the arrangement, once UpdateColumns has run.
    /// </summary>
    public event Action? ArrangementChanged;

    // swaps two tiles (both indices on the current page)
    public void SwapTiles(int from, int to)
    {
        // Indices are relative to the current page; out-of-range or identical indices do nothing.
        if (from == to || from < 0 || to < 0 || from >= PageSize || to >= PageSize) return;
        var cameras = LayoutTiles();
        var byId = Tiles.ToDictionary(tile => tile.CameraId);
        var start = PageIndex * PageSize;
        // Both cameras are read before either write, because each write changes what SlotCamera
        // returns.
        var fromCamera = SlotCamera(cameras, byId, start + from);
        var toCamera = SlotCamera(cameras, byId, start + to);
        // An empty cell is swapped in as an explicit Guid.Empty, so it stays empty.
        SetSlot(start + to, fromCamera?.CameraId ?? Guid.Empty);
        SetSlot(start + from, toCamera?.CameraId ?? Guid.Empty);
        UpdateColumns();
        ArrangementChanged?.Invoke();
    }

    // cell number (1-based) of a camera on the current page
    public int? TileNumberOf(string serverKey, Guid cameraId)
    {
        // Empty tiles are skipped even when their ids match.
        for (var i = 0; i < VisibleTiles.Count; i++)
            if (VisibleTiles[i].DeviceCameraId == cameraId && VisibleTiles[i].ServerKey == serverKey && VisibleTiles[i].HasCamera)
                return i + 1;
        return null;
    }
}
