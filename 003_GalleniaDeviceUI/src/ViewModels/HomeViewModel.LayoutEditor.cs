/*
 * Opens the live page's layout editor and applies what it saves. OpenLayoutEditorAsync marks the
 * editor open and loads cameras and folders, either locally or from the agent. It then builds a
 * SavedLayoutEditorViewModel seeded from the current slot arrangement. The editor's save callback,
 * SaveFromEditorAsync, stores the draft locally or through the agent, then updates SavedLayouts
 * and selects the result. After every await, both methods compare the captured session with
 * Shell.Session, so work from an earlier login is dropped.
 */
namespace Gallenia.Device.UI.ViewModels;

using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Walls;

/// <summary>
/// صفحهٔ زنده.
/// </summary>
public sealed partial class HomeViewModel : PageViewModel
{
    public static readonly TimeSpan AlarmEffect = TimeSpan.FromSeconds(6);

    /// <summary>«همهٔ دوربین‌ها» به‌عنوان نمای زنده.</summary>
    private static readonly SavedLiveView AllCameras = new(
        Guid.Empty, "همهٔ دوربین\u200Cها", Array.Empty<Guid>(), 16, 10);

    /// <summary>
    /// When the variable is unset, the fixed default directory is used.
    /// </summary>
    private static readonly string RunDir = Environment.GetEnvironmentVariable("GALLENIA_RUN_DIR") ?? "/run/gallenia";

    private static readonly string SettingsPath = Path.Combine(UiSettings.DirectoryPath, "live.json");
    private static readonly string DisplayOutputId = ResolveDisplayOutputId();
    private static readonly object LayoutSettingsLock = new();
    private static readonly string CameraNamesPath = Path.Combine(UiSettings.DirectoryPath, "camera-names.json");
    private static readonly object CameraNamesLock = new();

    /// <summary>
    /// Uses the origin pair from OriginOf when one exists; otherwise the key is treated as a local
    /// id with no peer.
    /// </summary>
    private (string? Peer, Guid Local) LidOf(Guid key) =>
        OriginOf(key) is { } origin ? origin : (null, key);

    /// <summary>
    /// Reverses LidOf: items with no peer or an empty local id keep the local Guid, and all others
    /// are combined through LiveChannels.CameraKey.
    /// </summary>
    private static Guid
        KeyOf((string? peer, Guid local) item) =>
        item.peer is null || item.local == Guid.Empty ? item.local : LiveChannels.CameraKey(item.peer, item.local);

    /// <summary>ویرایشگر نما را باز می‌کند و فهرست دوربین‌ها و پوشه‌ها را می‌گیرد.</summary>
    public async Task OpenLayoutEditorAsync(SavedLiveView? view = null)
    {
        var session = Shell.Session;
        var local = LocalLayouts;
        // Returns when creating is not allowed, when editing an existing view without manage
        // rights, when there is neither a session nor local mode, or when an editor is already
        // open.
        if (!CanCreateSavedLayout || (view is not null && !CanManageSavedLayouts)
            || session is null && !local || IsLayoutEditorOpen)
        {
            return;
        }

        // Set before any await, so a second call made while loading is rejected by the guard
        // above.
        IsLayoutEditorOpen = true;
        try
        {
            var camerasTask = local
                ? Task.FromResult<IReadOnlyList<CameraInfo>>(LocalLayoutCameras())
                : Shell.Agent.GetCamerasAsync();
            var foldersTask = local
                ? Task.FromResult<CameraGroup[]>(LocalLayoutFolders())
                : Shell.Agent.GetCameraGroupsAsync();
            // In local mode both tasks are already complete; otherwise the two agent requests run
            // concurrently.
            await Task.WhenAll(camerasTask, foldersTask).ConfigureAwait(true);
            if (session != Shell.Session || !IsLayoutEditorOpen)
            {
                return;
            }

            // An existing view keeps its own camera list only when no slots are shown; otherwise
            // the list is rebuilt from the grid.
            if (view is null || Slots is { Count: > 0 })
            {
                var layoutTiles = LayoutTiles();
                var byId = Tiles.ToDictionary(camera => camera.CameraId);
                var preferredColumns = NamedLayout?.TilesPerPage ?? Layout;
                if (preferredColumns <= 0)
                {
                    preferredColumns = WallPreviewTiles;
                }
                // Raises the column count to at least WallPreviewTiles; a layout of 4 with
                // WallPreviewTiles of 9 becomes 9.
                if (preferredColumns < WallPreviewTiles)
                {
                    preferredColumns = WallPreviewTiles;
                }

                var source = view ?? new SavedLiveView(
                    Guid.Empty,
                    string.Empty,
                    [],
                    preferredColumns,
                    SelectedTourInterval.Seconds);
                // Other fields stay as they are, while CameraIds follows slot order; OfType drops
                // empty slots.
                view = source with
                {
                    CameraIds = Enumerable.Range(0, SlotCount(layoutTiles))
                        .Select(index => SlotCamera(layoutTiles, byId, index))
                        .OfType<LiveTileViewModel>()
                        .Select(camera => camera.CameraId)
                        .ToArray()
                };
            }

            LayoutEditor = new SavedLayoutEditorViewModel(
                await camerasTask,
                await foldersTask,
                view,
                TourIntervals,
                (draft) => SaveFromEditorAsync(session, local, draft),
                CloseLayoutEditor);
        }
        catch (Exception)
        {
            // Errors are reported only if the same session still has the editor open.
            if (session == Shell.Session && IsLayoutEditorOpen)
            {
                SavedLayoutMessage = "فهرست دوربین\u200Cها و پوشه\u200Cها دریافت نشد.";
                CloseLayoutEditor();
            }
        }
    }

    private async Task SaveFromEditorAsync(LoginResponse? session, bool local, SavedLiveView draft)
    {
        var saved = local
            ? SaveLocalLayout(draft)
            : await Shell.Agent.SaveLiveViewAsync(draft).ConfigureAwait(true);
        // A save that finishes after a session change leaves the new session's state untouched.
        if (session != Shell.Session)
        {
            return;
        }

        // Cleared so stale per-layout slot or hidden-camera edits do not mask the saved camera
        // order.
        _slotOverrides.Remove(saved.Id);
        _hiddenGridCameras.Remove(saved.Id);
        // Any entry with the same Id is replaced, and the saved layout moves to the end without
        // duplicates.
        SavedLayouts = SavedLayouts.Where(item => item.Id != saved.Id).Append(saved).ToArray();
        SelectedSavedLayout = saved;
        CloseLayoutEditor();
    }
}
