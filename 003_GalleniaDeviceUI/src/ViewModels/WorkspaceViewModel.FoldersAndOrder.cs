/*
 * Manages the camera folder tree, moves cameras between folders and swaps camera channel
 * positions, and exposes cloud account and storage status as display properties. Folder data lives
 * in _groups; RebuildFolders turns it into two collections: FolderTree, which respects collapsed
 * folders, and FolderChoices, a flat list of every folder for pickers. Folder and move commands
 * open editor dialogs whose confirm commands call the agent and then reload folders or camera
 * rows. Reordering is a two-step flow: PreviewCameraOrder snapshots the current channels and
 * builds a swap request, and ConfirmCameraOrderAsync sends it.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// One entry in the folder tree or a folder picker. A null Id with All false means "no folder", and
/// All true means "all cameras".
/// </summary>
public sealed record FolderChoice(Guid? Id, string Name, int Level, bool All = false, bool HasChildren = false, bool Expanded = false)
{
    public string Indent => new string(' ', Level * 4);
    /// <summary>
    /// A parent folder gets a down marker when expanded and a right marker when collapsed; a folder
    /// with no children shows just its name.
    /// </summary>
    public string Title => HasChildren ? (Expanded ? "▾ " : "▸ ") + Name : Name;
    /// <summary>
    /// Left margin in pixels: 6 plus 14 per level, so a level-2 folder gets 34.
    /// </summary>
    public double Margin => 6 + Level * 14;
    public bool Selected { get; set; }
}

public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>
    /// Visible tree: the "all cameras" entry, the "no folder" entry, then folders whose ancestors
    /// are all expanded.
    /// </summary>
    public ObservableCollection<FolderChoice> FolderTree { get; } = [];
    /// <summary>
    /// Flat picker list: "no folder" first, then every folder in tree order, whether or not it is
    /// collapsed.
    /// </summary>
    public ObservableCollection<FolderChoice> FolderChoices { get; } = [];

    // Only a real folder can be edited or deleted, not "all cameras" or "no folder".
    public bool CanEditSelectedFolder => CanManageCameras && SelectedFolder is { All: false, Id: not null };

    async Task LoadFoldersAsync()
    {
        if (FolderChoices.Count == 0) RebuildFolders();
        var session = _shell.Session;
        // If the session changed while the request was awaited, the result is dropped so a
        // previous session's groups are not shown. It also skips the rebuild when the groups equal
        // the current ones.
        var groups = await Agent.GetCameraGroupsAsync(); if (!ReferenceEquals(session, _shell.Session) || _groups.SequenceEqual(groups)) return; _groups = groups; RebuildFolders();
    }

    void ClearFolders()
    {
        // Also forgets collapsed state and any pending camera move, so nothing carries over to the
        // next load.
        _groups = [];
        _collapsedGroups.Clear();
        _movingCamera = null;
        _movingCameras = [];
        RebuildFolders();
    }

    void RebuildFolders()
    {
        // Remembers the current selection so it can be restored after both collections are
        // rebuilt.
        var selected = SelectedFolder?.Id; var all = SelectedFolder?.All ?? true;
        FolderChoices.Clear(); FolderTree.Clear();
        FolderChoices.Add(new FolderChoice(null, "بدون پوشه", 0, false, false, false));
        FolderTree.Add(new FolderChoice(null, "همه دوربین‌ها", 0, true, false, false));
        // The tree and the picker share the same "no folder" instance.
        FolderTree.Add(FolderChoices[0]);
        void add(Guid? parent, int level, bool expanded)
        {
            // A group whose name matches the "no folder" label is skipped, so it cannot appear
            // twice beside the built-in entry.
            foreach (var g in _groups.Where(x => !string.Equals(x.Name, "بدون پوشه", StringComparison.Ordinal) && x.ParentId == parent))
            {
                var hasChildren = _groups.Any(x => !string.Equals(x.Name, "بدون پوشه", StringComparison.Ordinal) && x.ParentId == g.Id);
                var visible = new FolderChoice(g.Id, g.Name, level, HasChildren: hasChildren, Expanded: hasChildren && !_collapsedGroups.Contains(g.Id));
                // The picker copy is built without Expanded, so picker titles never show a marker.
                FolderChoices.Add(new FolderChoice(g.Id, g.Name, level, HasChildren: hasChildren));
                if (expanded) FolderTree.Add(visible);
                // Children are always walked for the pickers, but shown in the tree only under an
                // expanded, non-collapsed parent.
                if (hasChildren) add(g.Id, level + 1, expanded && !_collapsedGroups.Contains(g.Id));
            }
        }
        add(null, 0, true);
        // Restores a real folder only if it is still in the visible tree. Otherwise, for example
        // if "all cameras" was selected or the folder now sits under a collapsed parent, it falls
        // back to FolderTree[0], the "all cameras" entry.
        SelectedFolder = FolderTree.FirstOrDefault(x => x.All == all && !x.All && x.Id == selected) ?? FolderTree[0];
    }

    [RelayCommand]
    void ToggleFolder(FolderChoice folder)
    {
        if (folder?.Id is not Guid id) return;
        // HashSet.Add returns false when the id is already present, so this one line toggles the
        // folder between collapsed and expanded.
        if (!_collapsedGroups.Add(id)) _collapsedGroups.Remove(id);
        RebuildFolders();
    }

    [RelayCommand]
    void CreateFolder()
    {
        if (!CanManageCameras) return;
        // A null _editingGroup tells SaveFolderAsync to create a new folder rather than update
        // one.
        _editingGroup = null; FolderName = ""; FolderOrder = "0";
        // The new folder's parent defaults to the selected folder. When "all cameras" is selected
        // its null Id matches the "no folder" entry, so the folder is created at the top level.
        FolderParent = FolderChoices.FirstOrDefault(g => g.Id == SelectedFolder?.Id) ?? FolderChoices.FirstOrDefault();
        FolderEditorOpen = true;
    }

    [RelayCommand]
    void EditFolder()
    {
        if (CanEditSelectedFolder && _groups.FirstOrDefault(g => g.Id == SelectedFolder?.Id) is { } group)
        {
            _editingGroup = group.Id; FolderName = group.Name; FolderOrder = group.Order.ToString();
            // A top-level folder has a null ParentId, which matches the "no folder" entry.
            FolderParent = FolderChoices.FirstOrDefault(g => g.Id == group.ParentId);
            FolderEditorOpen = true;
        }
    }

    [RelayCommand]
    Task SaveFolderAsync() => RunAsync(async () =>
    {
        if (!CanManageCameras) return;
        // The order must parse as a non-negative integer; "-1" or "abc" throws before any agent
        // call.
        if (!int.TryParse(FolderOrder, out var order) || order < 0) throw new InvalidOperationException("ترتیب پوشه معتبر نیست.");
        await Agent.SaveCameraGroupAsync(_editingGroup, new(FolderName, FolderParent?.Id, order));
        FolderEditorOpen = false; await LoadFoldersAsync();
    });

    [RelayCommand]
    void CloseFolder() => FolderEditorOpen = FolderMoveOpen = false;

    [RelayCommand]
    void DeleteFolder()
    {
        if (!CanEditSelectedFolder || SelectedFolder?.Id is not Guid id) return;
        ConfirmTitle = "حذف پوشه";
        ConfirmMessage = "این پوشه و زیرپوشه‌ها حذف می‌شوند. دوربین‌ها به پوشهٔ والد منتقل می‌شوند و ضبط‌ها باقی می‌مانند.";
        // The delete is only stored here. It runs when the user accepts the confirmation dialog
        // that ConfirmOpen opens.
        _confirmAction = async () => { await Agent.DeleteCameraGroupAsync(id); await LoadCameraRowsAsync(); };
        ConfirmOpen = true;
    }

    [RelayCommand]
    void RequestCameraFolder(CameraRowViewModel row)
    {
        if (!CanManageCameras || row is null) return;
        _movingCamera = row;
        // Clearing the batch routes ConfirmCameraFolderAsync to the single-camera path.
        SetBatchMove([]);
        MoveFolder = FolderChoices.FirstOrDefault(g => g.Id == row.GroupId);
        FolderMoveOpen = true;
    }

    [RelayCommand]
    void RequestBulkCameraFolder()
    {
        var rows = Cameras.Where(c => c.Selected).ToArray();
        if (!CanManageCameras || rows.Length == 0) return;
        // A single selected row uses the single-camera dialog, so the batch list only ever holds
        // two or more rows.
        if (rows.Length == 1) { RequestCameraFolder(rows[0]); return; }
        _movingCamera = null;
        SetBatchMove(rows);
        Error = null;
        // The dialog is preset to a folder only when all selected rows share it. Mixed folders
        // fall back to the first picker entry, "no folder".
        var common = rows.Select(r => r.GroupId).Distinct().Count() == 1 ? rows[0].GroupId : null;
        MoveFolder = FolderChoices.FirstOrDefault(g => g.Id == common) ?? FolderChoices.FirstOrDefault();
        FolderMoveOpen = true;
    }

    void SetBatchMove(CameraRowViewModel[] rows) { _movingCameras = rows; OnPropertyChanged(nameof(FolderMoveIsBatch)); OnPropertyChanged(nameof(FolderMoveBatchText)); }

    [RelayCommand]
    async Task ConfirmCameraFolderAsync()
    {
        // Batch moves take priority; otherwise the single pending row is moved.
        if (_movingCameras.Length > 1) { await MoveCamerasToFolderAsync(_movingCameras, MoveFolder); return; }
        if (_movingCamera is null) return;
        await MoveCameraToFolderAsync(_movingCamera, MoveFolder);
    }

    public Task MoveCamerasToFolderAsync(IReadOnlyList<CameraRowViewModel> rows, FolderChoice folder) => RunAsync(async () =>
    {
        // "All cameras" is not a real target, so choosing it does nothing, while a null folder or
        // null Id moves cameras out of any folder.
        if (!CanManageCameras || (folder?.All ?? false) || rows.Count == 0) return;
        // The camera list is fetched once, and each row is matched by CameraId to get the channel
        // the move call needs.
        var current = await Agent.GetCamerasAsync();
        var failures = new List<string>();
        var moved = 0;
        foreach (var row in rows)
        {
            var camera = current.FirstOrDefault(c => c.CameraId == row.CameraId);
            try
            {
                if (camera is null) throw new InvalidOperationException("دوربین پیدا نشد؛ فهرست را تازه کنید.");
                await Agent.MoveCameraGroupAsync(camera.Channel, folder?.Id);
                moved++;
            }
            catch (Exception ex) when (ex is InvalidOperationException or AgentApiException or HttpRequestException or TaskCanceledException) { var message = ex is InvalidOperationException or AgentApiException ? ex.Message : "انجام درخواست با خطا روبه‌رو شد. اطلاعات و دسترسی دستگاه را بررسی کنید."; failures.Add("• " + Loc.Literal(row.Name) + ": " + Loc.T(message)); }
        }
        var name = Loc.Literal(folder?.Id is null ? Loc.T("بدون پوشه") : folder.Name);
        if (failures.Count > 0)
        {
            var detail = Shown(Loc.T(PersianDisplay.Digits($"{moved} از {rows.Count} دوربین منتقل شد؛ این دوربین‌ها منتقل نشدند:")) + "\n" + string.Join("\n", failures));
            // If every camera failed, it throws before closing the dialog or reloading, so the
            // user can retry with the same selection.
            if (moved == 0) throw new InvalidOperationException(detail);
        }
        // On partial or full success the dialog closes and the rows reload. Failures are then
        // reported in Error instead of a success Message.
        FolderMoveOpen = false; SetBatchMove([]); await LoadCameraRowsAsync();
        if (failures.Count > 0)
        {
            Message = null;
            Error = Shown(Loc.T(PersianDisplay.Digits($"{moved} از {rows.Count} دوربین منتقل شد؛ این دوربین‌ها منتقل نشدند:")) + "\n" + string.Join("\n", failures));
        }
        else Message = Shown(Loc.T(PersianDisplay.Digits($"{moved} دوربین به «{name}» منتقل شد.")));
    });

    /// <summary>
    /// Persian text is returned unchanged; in any other language it goes through Loc.Literal.
    /// </summary>
    static string Shown(string text) => Loc.Language == "fa" ? text : Loc.Literal(text);

    public Task MoveCameraToFolderAsync(CameraRowViewModel row, FolderChoice folder) => RunAsync(async () =>
    {
        if (!CanManageCameras) return;
        // The camera is looked up again by id to get its current channel. A row that no longer
        // exists throws instead of moving.
        var camera = (await Agent.GetCamerasAsync()).FirstOrDefault(c => c.CameraId == row.CameraId)
            ?? throw new InvalidOperationException("دوربین پیدا نشد؛ فهرست را تازه کنید.");
        await Agent.MoveCameraGroupAsync(camera.Channel, folder?.Id);
        FolderMoveOpen = false; await LoadCameraRowsAsync();
        var name = Loc.Literal(folder?.Id is null ? Loc.T("بدون پوشه") : folder.Name);
        Message = Shown(Loc.T(PersianDisplay.Digits($"{row.Name} به «{name}» منتقل شد.")));
    });
}

public sealed partial class WorkspaceViewModel
{
    public ObservableCollection<EmptyCameraPosition> EmptyCameraPositions { get; } = [];

    /// <summary>
    /// Reordering needs a positive channel capacity, at least one camera, and a non-empty id on
    /// every camera, because ids identify cameras in the swap request.
    /// </summary>
    public bool CanReorderCameras => CanManageCameras && CameraOrderCapacity > 0 && Cameras.Count > 0 && Cameras.All(c => c.CameraId != Guid.Empty);
    public bool CanConfirmCameraOrder => CanReorderCameras && !CameraOrderBusy && _cameraOrderRequest is not null;

    void RefreshEmptyCameraPositions()
    {
        EmptyCameraPositions.Clear();
        // Lists each channel from 1 to capacity that no camera uses. With capacity 8 and cameras
        // on 1, 2 and 5, this adds 3, 4, 6, 7 and 8.
        foreach (var channel in Enumerable.Range(1, Math.Max(0, CameraOrderCapacity)).Except(Cameras.Select(c => c.Channel))) EmptyCameraPositions.Add(new EmptyCameraPosition(channel));
        OnPropertyChanged(nameof(CanReorderCameras));
    }

    public void PreviewCameraOrder(CameraRowViewModel row, int target)
    {
        if (!CanReorderCameras || CameraOrderBusy || !Cameras.Contains(row)) return;
        // Snapshots channels and names so the preview and request stay fixed even if Cameras
        // reloads while the dialog is open.
        _cameraOrderBefore = Cameras.Select(c => new CameraPosition(c.Channel, c.CameraId)).ToArray();
        _cameraOrderNames = Cameras.ToDictionary(c => c.CameraId, c => c.Name);
        _cameraOrderSource = row.CameraId; CameraOrderTarget = target; BuildCameraOrderPreview(); CameraOrderOpen = true;
    }

    void BuildCameraOrderPreview()
    {
        // Clears any earlier request first, so an invalid target always leaves confirm disabled.
        _cameraOrderRequest = null; CameraOrderSummary = "کانال مقصد را انتخاب کنید.";
        // Rejects a missing target, a fractional one such as 3.5, one outside 1..capacity, or the
        // source's own channel.
        if (_cameraOrderBefore.FirstOrDefault(p => p.CameraId == _cameraOrderSource) is not { } source || CameraOrderTarget is not { } target || target != decimal.Truncate(target)
            || target < 1 || target > CameraOrderCapacity || target == source.Channel) { ConfirmCameraOrderCommand.NotifyCanExecuteChanged(); return; }
        // Swaps channels. If the source is on 2 and the target is 5, the source goes to 5 and any
        // camera on 5 goes to 2; if 5 is empty, only the source moves.
        var after = _cameraOrderBefore.Select(p => p.CameraId == source.CameraId ? p with { Channel = (int)target } : p.Channel == target ? p with { Channel = source.Channel } : p).ToArray();
        _cameraOrderRequest = new CameraOrderRequest(after, _cameraOrderBefore);
        // The summary lists only cameras whose channel changes, one line each in the form old
        // channel ← new channel.
        CameraOrderSummary = string.Join("\n", after.Where(p => _cameraOrderBefore.Single(old => old.CameraId == p.CameraId).Channel != p.Channel)
            .Select(p => PersianDisplay.Digits($"دوربین {_cameraOrderNames[p.CameraId]}: کانال {_cameraOrderBefore.Single(old => old.CameraId == p.CameraId).Channel} ← {p.Channel}")));
        ConfirmCameraOrderCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand(CanExecute = nameof(CanConfirmCameraOrder))]
    async Task ConfirmCameraOrderAsync()
    {
        if (!CanConfirmCameraOrder || _cameraOrderRequest is not { } request) return;
        CameraOrderBusy = true; Error = Message = null;
        // The agent's returned order goes to the home page before the rows reload, so both views
        // reflect the new layout.
        try { var ordered = await Agent.ReorderCamerasAsync(request); _shell.Home?.AcceptCameraOrder(ordered); await LoadCameraRowsAsync(); Message = "ترتیب دوربین‌ها ثبت شد؛ ضبط دوربین‌های جابه‌جا‌شده در حال ازسرگیری است."; }
        catch (Exception ex) { Error = ex.Message; try { await LoadCameraRowsAsync(); } catch (Exception) { } }
        finally { CameraOrderBusy = false; CameraOrderOpen = false; _cameraOrderRequest = null; }
    }

    [RelayCommand]
    void CancelCameraOrder() { if (!CameraOrderBusy) CameraOrderOpen = false; }

    public string CloudLinkProblem
    {
        get
        {
            var error = ModuleCloud?.LastError;
            // The problem text appears only when the cloud module's last error contains "409";
            // otherwise it is empty.
            return error is not null && error.Contains("409") ? "کلید این دستگاه با کلید ثبت‌شده در سرور تطبیق ندارد (پس از نصب مجدد بدون داده‌های قبلی رخ می‌دهد)؛ تا رفع آن، ارسال ضبط و همگام‌سازی انجام نمی‌شود. در پنل مدیریت ابری برای این دستگاه «آزادسازی کلید» را بزنید." : "";
        }
    }
    public bool HasCloudLinkProblem => CloudLinkProblem.Length > 0;
    public bool CloudAccountSignedIn => ModuleCloud?.Owner is not null;
    public bool CloudAccountSignedOut => !CloudAccountSignedIn;
    public bool CanEditCloudAccount => _shell.IsAdmin && !AccountBusy;
    public string AccountModeToggleText => AccountRegisterMode ? "حساب دارم؛ ورود" : "حساب ندارم؛ ساخت حساب";
    /// <summary>
    /// Register mode takes priority; in sign-in mode the label depends on whether the device is
    /// being moved to another account.
    /// </summary>
    public string AccountSubmitText => AccountRegisterMode ? "ساخت حساب و ثبت دستگاه" : AccountSwitching ? "ورود و انتقال دستگاه" : "ورود و ثبت دستگاه";
    public string CloudAccountSummary => ModuleCloud?.Owner is { } owner ? $"دستگاه روی حساب «{owner.Name}» ثبت شده است." : "برای استفاده از فضای ابری، با حساب ویستر وارد شوید یا حساب بسازید.";
    public string CloudAccountPlanText => ModuleCloud?.Plan is not { } plan ? "پلن فعالی روی این حساب نیست."
        : plan.CloudRecording ? $"پلن «{plan.Name}»، فضای ضبط ابری {PersianDisplay.Size(plan.RecordingQuotaBytes)}" : $"پلن «{plan.Name}»؛ ضبط ابری در این پلن نیست";
    CloudPlan? CloudDiskPlan => ModuleCloud?.Plan;
    public bool CloudDiskVisible => CloudAccountSignedIn;
    public string CloudDiskTotal => CloudDiskPlan is { CloudRecording: true } plan ? PersianDisplay.Size(plan.RecordingQuotaBytes) : "—";
    public string CloudDiskUsed => PersianDisplay.Size(CloudDiskPlan?.RecordingUsedBytes ?? 0);
    /// <summary>
    /// Free space is clamped at zero, so usage above quota shows 0 rather than a negative size.
    /// </summary>
    public string CloudDiskFree => CloudDiskPlan is { CloudRecording: true } plan ? PersianDisplay.Size(Math.Max(0, plan.RecordingQuotaBytes - plan.RecordingUsedBytes)) : "—";
    /// <summary>
    /// Percent of quota used, kept within 0 to 100. For example, 30 used of 120 gives 25, and a
    /// zero quota gives 0 with no division.
    /// </summary>
    public double CloudDiskPercent => CloudDiskPlan is { CloudRecording: true, RecordingQuotaBytes: > 0 } plan
        ? Math.Clamp(plan.RecordingUsedBytes * 100D / plan.RecordingQuotaBytes, 0, 100) : 0;
    public string CloudDiskPlanName => CloudDiskPlan is { } plan ? "پلن " + plan.Name : "پلن فعالی ندارید";
    public string CloudDiskCameras => CloudDiskPlan is { CloudRecording: true } plan ? PersianDisplay.Digits("حداکثر " + plan.RecordingCameras + " دوربین") : "—";
    public string CloudDiskRetention => CloudDiskPlan is { CloudRecording: true } plan ? PersianDisplay.Digits(plan.RecordingRetentionDays + " روز") : "—";
    /// <summary>
    /// Checks run in order, so the first problem wins. No account beats a disabled link, then a
    /// plan without cloud recording, then each queue state, and finally the offline check.
    /// </summary>
    public string CloudDiskStatus => ModuleCloud is not { Owner: not null } ? "بدون حساب"
        : !ModuleCloud.Enabled ? "اتصال ابری خاموش است"
        : CloudDiskPlan is not { CloudRecording: true } ? "پلن فعلی ضبط ابری ندارد"
        : CloudQueue?.State == "blocked" ? "ارسال متوقف است"
        : CloudQueue?.State == "gap" ? "فاصله در ضبط"
        : CloudQueue?.State == "local-fallback" ? "صف پر است"
        : CloudQueue?.State == "offline" || !ModuleCloud.Online ? "در انتظار اتصال"
        : "آماده";
    /// <summary>
    /// Per-camera usage, largest recording size first; an empty array when there is no plan.
    /// </summary>
    public CloudCameraUsageRow[] CloudDiskUsageRows => [.. (CloudDiskPlan?.Cameras ?? []).OrderByDescending(c => c.RecordingBytes)
        .Select(c => new CloudCameraUsageRow(c.Name, PersianDisplay.Size(c.RecordingBytes) + " · " + PersianDisplay.Digits(c.RecordingSegments + " قطعه")))];
    public bool HasCloudDiskUsageRows => CloudDiskUsageRows.Length > 0;
    public bool CloudDiskReady => ModuleCloud is { Enabled: true, Owner: not null } status && status.Plan is { CloudRecording: true } && !CloudQueueWarning;
    /// <summary>
    /// Empty when no queue status is known; otherwise reports either an empty queue or the pending
    /// count and size against the limit.
    /// </summary>
    public string CloudQueueText => CloudQueue is not { } q ? ""
        : q.Pending == 0 ? "صف ارسال خالی است"
        : PersianDisplay.Digits($"{q.Pending} قطعه در صف ارسال") + " (" + PersianDisplay.Size(q.QueuedBytes) + " از " + PersianDisplay.Size(q.LimitBytes) + ")";
    public string CloudQueueMessage => CloudQueue?.Message ?? "";
    public bool CloudQueueHasMessage => !string.IsNullOrWhiteSpace(CloudQueue?.Message);
}
