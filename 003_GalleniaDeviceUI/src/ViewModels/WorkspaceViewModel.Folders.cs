/*
 * Loads the inputs of an NVR into the camera editor and builds the folder tree used to move
 * cameras between groups. Both sets of folder methods work from the `_groups` list. The NVR and
 * move methods call the agent and then refresh view state.
 */
using Avalonia;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;

using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    private async Task LoadNvrDevicesAsync(Gallenia.Device.Contracts.NvrDiscoverRequest device, Gallenia.Device.Contracts.LoginResponse session)
    {
        ResetNvrInputs();
        var discovered = await Agent.DiscoverNvrAsync(device);
        // Drops the result if the session, the editor, NVR mode or the NVR fields changed while
        // discovery was awaited.
        if (session != _shell.Session || !CameraEditorOpen || !CameraNvrMode || device != ReadNvr()) return;
        NvrInputs = discovered.Inputs.Select(input => new NvrInputChoice(input, UpdateNvrSelection)).ToArray();
        // On a failed parse, TryParse leaves `_nvrPreviewTicket` as `Guid.Empty`.
        Guid.TryParse(discovered.PreviewTicket, out _nvrPreviewTicket);
        HasNvrInputs = NvrInputs.Length > 0;
        // Paging starts above 8 inputs, so 9 inputs turns it on.
        NvrHasPages = NvrInputs.Length > 8;
        UpdateNvrSelection();
        ShowNvrPage();
        NvrSummary = string.Join(" · ", new[] { discovered.Manufacturer, discovered.Model, PersianDisplay.Digits($"{NvrInputs.Length} ورودی") }.Where(value => !string.IsNullOrWhiteSpace(value)));
    }
    // ---------- گروه‌های پوشه‌ای دوربین‌ها ----------

    private void RenderFolderChoice(Guid? parent, int depth, bool visible)
    {
        // Caps recursion so a cycle in parent links cannot recurse without end.
        if (depth > 32) return;
        foreach (var group in _groups.Where(g => g.ParentId == parent).OrderBy(g => g.Order).ThenBy(g => g.Name))
        {
            var row = new FolderChoice(group.Id, group.Name, depth, false,
                _groups.Any(c => c.ParentId == group.Id), _collapsedGroups.Contains(group.Id));
            FolderChoices.Add(row);
            if (visible) FolderTree.Add(row);
            // A collapsed group's descendants still go into `FolderChoices` but not into
            // `FolderTree`.
            RenderFolderChoice(group.Id, depth + 1, visible && !_collapsedGroups.Contains(group.Id));
        }
    }

    private async Task MoveCameraToFolderAsync(FolderChoice? folder, CameraRowViewModel row)
    {
        // A null folder passes this check and moves the camera to a null group id.
        if (!CanManageCameras || (folder?.All ?? false)) return;
        var cameras = await Agent.GetCamerasAsync();
        // Re-reads the camera list to get the camera's current channel.
        var camera = cameras.FirstOrDefault(c => c.CameraId == row.CameraId);
        if (camera == null) throw new InvalidOperationException("دوربین پیدا نشد؛ فهرست را تازه کنید.");
        await Agent.MoveCameraGroupAsync(camera.Channel, folder?.Id);
        FolderMoveOpen = false;
        await LoadCameraRowsAsync();
    }
}
