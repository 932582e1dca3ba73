/*
 * Manages discovered-camera adding, user accounts, password changes, license actions, language
 * choice, playback display controls and the camera add form. Most commands wrap their work in
 * RunAsync, which drops the call while Busy is set, clears Error first and turns exceptions into
 * Error text. Agent calls go through _shell.Agent, and the matching rows (cameras, users, license
 * packs) are reloaded after each change. Deletion is two-step: RequestDeleteUser stores the work
 * in _confirmAction, and ConfirmAsync or CancelConfirm later runs or drops it.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.Media;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>
    /// Merges a discovery batch into DiscoveredCameras, keyed by host, so a camera reported again
    /// by a later batch updates its row instead of adding a second one.
    /// </summary>
    private void AddNewDiscovered(IEnumerable<DiscoveredCamera> discovered)
    {
        // Hosts already in Cameras are compared ignoring case, and only mark new rows as added; a
        // host found here starts out with IsAdded set.
        var added = Cameras.Select(c => c.Host).ToHashSet(StringComparer.OrdinalIgnoreCase);
        foreach (var camera in discovered)
        {
            var existing = DiscoveredCameras.FirstOrDefault(item => item.Host == camera.Host);
            if (existing is null)
            {
                var row = new DiscoveredCameraViewModel(camera, this) { IsAdded = added.Contains(camera.Host) };
                // Selecting a row or marking it added changes the scan counters, so both computed
                // properties are re-announced from each row's own change event.
                row.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName is nameof(DiscoveredCameraViewModel.Selected)
                        or nameof(DiscoveredCameraViewModel.IsAdded))
                    {
                        OnPropertyChanged(nameof(ScanSelectedCount));
                        OnPropertyChanged(nameof(ScanAllSelected));
                    }
                };
                DiscoveredCameras.Add(row);
                // The preview load is not awaited and uses the current scan's token, so cancelling
                // the scan stops it; with no scan running it gets CancellationToken.None and is
                // never cancelled.
                LoadPreviewAsync(row, _scanCancel?.Token ?? CancellationToken.None);
            }
            else
            {
                // A row that is already listed is updated in place, so it gets no new event
                // subscription and no second preview load.
                existing.Update(camera);
            }
        }
    }

    [RelayCommand]
    private async Task AddDiscoveredCameraAsync(DiscoveredCameraViewModel? camera)
    {
        // A null, already-added or not-permitted request returns before RunAsync, so it leaves
        // Error and Busy as they are.
        if (camera is null || camera.IsAdded || !CanManageCameras) return;
        await RunAsync(async () =>
        {
            var failures = new List<string>();
            await AddOneDiscoveredAsync(camera, failures);
            // Rows are reloaded before the failure check, so a camera that was added still appears
            // even when the call then reports an error.
            await LoadCameraRowsAsync();
            // The exception is caught by RunAsync and its joined text becomes Error, one line per
            // camera; the success message is then skipped.
            if (failures.Count > 0) throw new InvalidOperationException(string.Join("\n", failures));
            Message = "دوربین افزوده شد.";
        });
    }

    /// <summary>
    /// افزودن یک دوربین یافته‌شده. اگر دوربین نام کاربری و رمز بخواهد
    /// و نه برای خودش و نه برای جست‌وجو وارد شده باشد، خطا ثبت می‌شود.
    /// </summary>
    private async Task AddOneDiscoveredAsync(
        DiscoveredCameraViewModel camera, List<string> failures)
    {
        try
        {
            // The row's own credentials win; Credential turns a blank value into null, so an empty
            // row field falls back to the scan-wide value.
            var username = Credential(camera.Username) ?? Credential(ScanUsername);
            var password = Credential(camera.Password) ?? Credential(ScanPassword);
            // When a required username or password is still missing, the row is flagged to ask for
            // them and a message is recorded, without calling the agent.
            if (camera.NeedsCredentials && (username is null || password is null))
            {
                camera.AskForCredentials = true;
                failures.Add($"{Bidi.Ltr(camera.Host)}، نام کاربری و رمز این دوربین را وارد کنید.");
                return;
            }
            // The target folder is whichever folder is selected now, and storage carries only the
            // chosen recording disk's id.
            await _shell.Agent.AddCameraAsync(new AddCameraRequest(
                camera.Host, username,
                password, camera.Model,
                true, true)
            {
                GroupId = SelectedFolder?.Id,
                RequestedEnabled = camera.RecordingEnabled,
                AudioEnabled = camera.AudioEnabled,
                Storage = new CameraStorageAssignment(camera.RecordingDisk?.Id, null),
                Manufacturer = camera.DetectedManufacturer,
                Model = camera.DetectedModel
            });
            // Row state changes only after the agent call succeeds. An AgentApiException is
            // recorded as a failure, and any other exception escapes to RunAsync and stops the
            // loop of AddDiscoveredCamerasAsync.
            camera.IsAdded = true;
            camera.Selected = false;
            camera.AskForCredentials = false;
        }
        catch (AgentApiException ex) { failures.Add($"{Bidi.Ltr(camera.Host)}، {ex.Message}"); }
    }

    [RelayCommand]
    private async Task AddDiscoveredCamerasAsync()
    {
        if (!CanManageCameras) return;
        await RunAsync(async () =>
        {
            // The selection is copied into an array first, so changes to a row's Selected or
            // IsAdded during the loop do not alter which cameras are tried.
            var selected = DiscoveredCameras.Where(c => c.Selected && !c.IsAdded).ToArray();
            var failures = new List<string>();
            foreach (var camera in selected) await AddOneDiscoveredAsync(camera, failures);
            await LoadCameraRowsAsync();
            if (failures.Count > 0) throw new InvalidOperationException(string.Join("\n", failures));
            // This runs only when no camera failed, because a failure throws above. It also needs
            // a non-empty selection, so pressing add with nothing selected keeps the scan panel
            // open.
            if (selected.Length > 0)
            {
                ScanSectionOpen = false;
                DiscoveredCameras.Clear();
                ScanStatusText = "";
                ScanError = "";
            }
            Message = "دوربین‌های انتخاب‌شده افزوده شدند.";
        });
    }

    [RelayCommand]
    private void NewUser()
    {
        OpenUserEditor(null);
    }

    [RelayCommand]
    private void SetUserRole(string? role)
    {
        UserRole = role;
    }

    [RelayCommand]
    private void EditUser(UserRowViewModel? row)
    {
        OpenUserEditor(row);
    }

    [RelayCommand]
    private void CloseUserEditor()
    {
        // The password fields are emptied on close so typed passwords do not reappear when the
        // editor is opened again.
        UserPassword = UserNewPassword = UserConfirmPassword = "";
        UserEditorOpen = false;
    }

    /// <summary>
    /// A null row opens a blank editor for a new user with defaults: role viewer, playback, audio,
    /// cloud and P2P on, view creation off, account enabled.
    /// </summary>
    private void OpenUserEditor(UserRowViewModel? row)
    {
        EditingExistingUser = row is not null;
        _editingUsername = row?.Username ?? "";
        UserName = row?.Username ?? "";
        UserRole = row?.Role ?? "viewer";
        UserPlayback = row?.Features?.Playback ?? true;
        UserAudio = row?.Features?.Audio ?? true;
        UserCreateViews = row?.Features?.CreateViews ?? false;
        UserCloud = row?.Features?.Cloud ?? true;
        UserP2p = row?.Features?.P2p ?? true;
        UserEnabled = row?.Enabled ?? true;
        UserPassword = UserNewPassword = UserConfirmPassword = "";
        var allowed = row?.Channels.ToHashSet() ?? [];
        // A new user, or an existing one with an empty channel list, is shown as having all
        // cameras; otherwise each CameraAccess entry is ticked only if its channel is in the
        // user's list.
        AllCameras = row is null || row.Channels.Count == 0;
        foreach (var camera in CameraAccess)
            camera.IsAllowed = AllCameras || allowed.Contains(camera.Channel);
        UserEditorOpen = true;
    }

    [RelayCommand]
    private async Task SaveUserAsync()
    {
        await RunAsync(async () =>
        {
            // Null channels means access to all cameras. An explicit list with nothing ticked is
            // rejected below instead of being sent as an empty array.
            var channels = AllCameras
                ? null
                : CameraAccess.Where(c => c.IsAllowed).Select(c => c.Channel).ToArray();
            if (channels is { Length: 0 })
                throw new InvalidOperationException(
                    "همهٔ دوربین‌ها غیرفعال شده‌اند؛ دست‌کم یک دوربین را انتخاب کنید.");
            var features = new UserFeatures(UserPlayback, UserAudio, UserCreateViews, UserCloud, UserP2p);
            // For an existing user the role, channels, state and features are sent first. The
            // password is checked and changed afterwards, and only when a new one was typed.
            if (EditingExistingUser)
            {
                await _shell.Agent.UpdateUserAsync(_editingUsername, new UpdateUserRequest(UserRole, channels, UserEnabled, features));
                if (!string.IsNullOrEmpty(UserNewPassword))
                {
                    if (UserNewPassword != UserConfirmPassword || !PasswordSecurity.IsValid(UserNewPassword))
                        throw new InvalidOperationException("رمز تازه باید با تکرار آن یکسان و شامل دست‌کم ۶ نویسه باشد.");
                    await _shell.Agent.ChangePasswordAsync(_editingUsername, new ChangePasswordRequest(null, UserNewPassword));
                }
            }
            else
            {
                // A new user always needs a password that matches its confirmation and passes
                // PasswordSecurity.IsValid; the name is trimmed before sending.
                if (UserNewPassword != UserConfirmPassword || !PasswordSecurity.IsValid(UserNewPassword))
                    throw new InvalidOperationException("رمز باید با تکرار آن یکسان و شامل دست‌کم ۶ نویسه باشد.");
                await _shell.Agent.CreateUserAsync(new CreateUserRequest(UserName.Trim(), UserNewPassword, UserRole, channels, features));
            }
            UserEditorOpen = false;
            UserPassword = UserNewPassword = UserConfirmPassword = "";
            await LoadUserRowsAsync();
            Message = "کاربر ذخیره شد.";
        });
    }

    [RelayCommand]
    private void RequestDeleteUser(UserRowViewModel? row)
    {
        if (row is null) return;
        // Only the local Users list is counted. For example, with exactly one admin row, deleting
        // that admin sets Error and opens no confirmation.
        if (row.Role == "admin" && Users.Count(u => u.Role == "admin") <= 1)
        {
            Error = "آخرین مدیر فعال دستگاه را نمی‌توان حذف کرد.";
            return;
        }
        ConfirmTitle = "حذف کاربر";
        ConfirmMessage = $"کاربر {Bidi.Ltr(row.Username)} حذف شود؟";
        // The delete is only stored here; it runs when ConfirmAsync is invoked, inside RunAsync,
        // and then reloads the user rows.
        _confirmAction = async () =>
        {
            await _shell.Agent.DeleteUserAsync(row.Username);
            await LoadUserRowsAsync();
        };
        ConfirmOpen = true;
    }

    [RelayCommand]
    private void OpenMyPasswordEditor()
    {
        // The same command opens and closes the editor, and closing clears all three password
        // fields.
        ShowPasswordEditor = !ShowPasswordEditor;
        if (!ShowPasswordEditor)
            MyCurrentPassword = MyNewPassword = MyConfirmPassword = "";
    }

    [RelayCommand]
    private async Task ChangeMyPasswordAsync()
    {
        // The check runs before RunAsync, so a mismatch sets Error without setting Busy or calling
        // the agent.
        if (MyNewPassword != MyConfirmPassword || !PasswordSecurity.IsValid(MyNewPassword))
        {
            Error = "رمز تازه باید با تکرار آن یکسان و شامل دست‌کم ۶ نویسه باشد.";
            return;
        }
        await RunAsync(async () =>
        {
            await _shell.Agent.ChangePasswordAsync(
                _shell.ActiveUsername, new ChangePasswordRequest(MyCurrentPassword, MyNewPassword));
            MyCurrentPassword = MyNewPassword = MyConfirmPassword = "";
            ShowPasswordEditor = false;
            Message = "رمز عبور شما تغییر کرد.";
        });
    }

    [RelayCommand]
    private async Task ActivateDemoAsync()
    {
        await RunAsync(async () =>
        {
            await _shell.Agent.ActivateDemoLicenseAsync();
            // After activation the license is read again and the pack rows are rebuilt from it; a
            // null license leaves the list empty. The shell refresh then updates the shell's own
            // license state.
            License = await _shell.Agent.GetLicenseAsync();
            LicensePackRows.Clear();
            foreach (var pack in License?.Packs ?? [])
                LicensePackRows.Add(new LicensePackRowViewModel(pack));
            await _shell.RefreshLicenseAsync();
            LicensePackResult = "لایسنس دمو فعال شد.";
            Message = LicensePackResult;
        });
    }

    [RelayCommand]
    private async Task SyncLicenseAsync()
    {
        await RunAsync(async () =>
        {
            await _shell.Agent.SyncLicenseAsync();
            License = await _shell.Agent.GetLicenseAsync();
            LicensePackRows.Clear();
            foreach (var pack in License?.Packs ?? [])
                LicensePackRows.Add(new LicensePackRowViewModel(pack));
            await _shell.RefreshLicenseAsync();
            // A license with no channels, or none at all, gets a message saying the server was
            // reached but no license is registered yet.
            LicensePackResult = License is not null && License.TotalChannels > 0
                ? "وضعیت لایسنس از سرور به‌روز شد."
                : "ارتباط با سرور برقرار است، اما هنوز لایسنسی برای این شناسه ثبت نشده است.";
            Message = LicensePackResult;
        });
    }

    [RelayCommand]
    private async Task InstallPackAsync()
    {
        await RunAsync(async () =>
        {
            // The returned id is trimmed of whitespace and then of surrounding double quotes, so a
            // reply of "\"abc\"" is shown as abc.
            var licenseId = (await _shell.Agent.InstallLicensePackAsync(LicensePackText))
                .Trim().Trim('"');
            LicensePackText = "";
            License = await _shell.Agent.GetLicenseAsync();
            LicensePackRows.Clear();
            foreach (var pack in License?.Packs ?? [])
                LicensePackRows.Add(new LicensePackRowViewModel(pack));
            await _shell.RefreshLicenseAsync();
            LicensePackResult = $"بستهٔ لایسنس نصب شد: {Bidi.Ltr(licenseId)}";
            Message = LicensePackResult;
        });
    }

    [RelayCommand]
    private async Task ChangeAdminPasswordAsync()
    {
        if (AdminNewPassword != AdminConfirmPassword || !PasswordSecurity.IsValid(AdminNewPassword))
        {
            Error = "رمز تازه باید با تکرار آن یکسان و شامل دست‌کم ۶ نویسه باشد.";
            return;
        }
        await RunAsync(async () =>
        {
            await _shell.Agent.ChangePasswordAsync(
                _shell.ActiveUsername, new ChangePasswordRequest(AdminCurrentPassword, AdminNewPassword));
            AdminCurrentPassword = AdminNewPassword = AdminConfirmPassword = "";
            Message = "رمز مدیر تغییر کرد.";
        });
    }

    [RelayCommand]
    private async Task ConfirmAsync()
    {
        // The action is read and cleared before it runs, so a second confirm click finds nothing
        // to run, and the dialog is closed first.
        var action = _confirmAction;
        ConfirmOpen = false;
        _confirmAction = null;
        if (action is not null) await RunAsync(action);
    }

    [RelayCommand]
    private void CancelConfirm()
    {
        ConfirmOpen = false;
        _confirmAction = null;
    }

    /// <summary>
    /// Calls made while Busy is set are dropped, not queued. InvalidOperationException and
    /// AgentApiException messages are shown as they are; any other exception shows one general
    /// message. Busy is always reset in finally.
    /// </summary>
    private async Task RunAsync(Func<Task> action)
    {
        if (Busy) return;
        Busy = true;
        Error = null;
        try { await action(); }
        catch (InvalidOperationException ex) { Error = ex.Message; }
        catch (AgentApiException ex) { Error = ex.Message; }
        catch (Exception)
        {
            Error = "انجام درخواست با خطا روبه‌رو شد. اطلاعات و دسترسی دستگاه را بررسی کنید.";
        }
        finally { Busy = false; }
    }

    internal void RefreshSelectionCount()
    {
        SelectedCameraCount = Cameras.Count(c => c.Selected);
        // These two properties are computed from the selection, so they are re-announced by hand
        // after the count changes.
        OnPropertyChanged(nameof(HasSelectedCameras));
        OnPropertyChanged(nameof(CanRunBulkCameraAction));
    }

    private static string? NullIfEmpty(string? value) =>
        string.IsNullOrWhiteSpace(value) ? null : value.Trim();

    /// <summary>
    /// Trims the value and returns null when it is blank. Persian (۰ to ۹) and Arabic-Indic (٠ to
    /// ٩) digits are turned into ASCII digits, so "۱۲۳" becomes "123" and other characters stay as
    /// they are.
    /// </summary>
    internal static string? Credential(string? value)
    {
        var text = NullIfEmpty(value);
        return text is null
            ? null
            : new string(text.Select(c => c is >= '۰' and <= '۹' ? (char)('0' + (c - '۰'))
                : c is >= '٠' and <= '٩' ? (char)('0' + (c - '٠')) : c).ToArray());
    }

    // ----- زبان -----
    public bool IsLanguageFa => Loc.Language == "fa";
    public bool IsLanguageEn => Loc.Language == "en";
    public bool IsLanguageAr => Loc.Language == "ar";
    /// <summary>برچسب هر زبان به همان زبان، مستقل از زبان فعال.</summary>
    public string LanguageFaName => Loc.Literal("فارسی");
    public string LanguageEnName => Loc.Literal("English");
    public string LanguageArName => Loc.Literal("العربية");

    [RelayCommand]
    private async Task SelectLanguageAsync(string? language)
    {
        // Only an admin can change the language, and choosing the language already in use, after
        // Normalize, does nothing.
        if (!_shell.IsAdmin || Loc.Normalize(language) == Loc.Language) return;
        var saved = await LanguageService.SetAsync(language ?? "fa", Agent);
        foreach (var prop in new[] { nameof(IsLanguageFa), nameof(IsLanguageEn), nameof(IsLanguageAr) })
            OnPropertyChanged(prop);
        // The three language flags are re-announced whether or not saving succeeded; a failed save
        // only adds an Error.
        if (!saved) Error = "زبان در دستگاه ذخیره نشد؛ فقط برای این صفحه اعمال شد.";
    }

    /// <summary>برچسب روشن بازهٔ سریع پلی‌بک ویدئویی.</summary>
    public string? QuickPlaybackLabel
    {
        get
        {
            // There is no label while no quick range is set; otherwise it shows both ends as
            // Persian dates joined by " تا ".
            var range = QuickPlaybackRange;
            if (range is null) return null;
            return PersianDisplay.Date(range.Start) + " تا " + PersianDisplay.Date(range.End);
        }
    }

    [RelayCommand]
    private void TogglePlaybackAudio() => PlaybackAudioOn = !PlaybackAudioOn;
    [RelayCommand]
    private void TogglePlaybackAspect() => PlaybackOriginalAspect = !PlaybackOriginalAspect;

    /// <summary>چرخش/آینه برای دوربین پلی‌بک.</summary>
    [RelayCommand]
    private async Task ChangePlaybackOrientationAsync(string? action)
    {
        if (SelectedPlaybackChannel is not { } channel || channel <= 0 || !_shell.IsAdmin) return;
        await RunAsync(async () =>
        {
            var current = CameraDisplayOrientation.Get(channel);
            // Rotation stays in 0 to 359. Rotating left adds 270, so 0 becomes 270 and 90 becomes
            // 0. An unknown action leaves the orientation unchanged but still sends it to the
            // agent.
            var next = action switch
            {
                "rotate-left" => current with { Rotation = (current.Rotation + 270) % 360 },
                "rotate-right" => current with { Rotation = (current.Rotation + 90) % 360 },
                "mirror" => current with { Mirror = !current.Mirror },
                "flip" => current with { Flip = !current.Flip },
                "reset" => new Gallenia.Device.Contracts.CameraOrientation(0, false, false),
                _ => current
            };
            var applied = await _shell.Agent.SetCameraOrientationAsync(channel, next);
            // The orientation the agent returns is stored, not the one requested, so the display
            // follows what the device accepted.
            CameraDisplayOrientation.Set(channel, applied);
        });
    }

    [RelayCommand]
    private void TogglePlaybackFullscreen()
    {
        // The flag is mirrored to the shell and to the platform window so all three stay in step.
        PlaybackFullscreen = !PlaybackFullscreen;
        _shell.PlaybackFullscreen = PlaybackFullscreen;
        UiPlatform.Current.Fullscreen(PlaybackFullscreen);
    }

    /// <summary>پایان نمایش بازهٔ سریع و بازگشت به روز کامل.</summary>
    [RelayCommand]
    private void ClearQuickPlayback()
    {
        QuickPlaybackRange = null;
        // The segment reload for the selected day is started and not awaited; with no day
        // selected, only the range is cleared.
        if (SelectedPlaybackDay is { } day) _ = LoadPlaybackSegmentsAsync(day.Date);
    }

    /// <summary>
    /// فهرست دوربین باز می‌شود و ویرایش/افزودن دوربین همان دوربینی که اپراتور
    /// در پخش زنده انتخاب کرده، باز می‌شود (کانال 0 یعنی «دوربین تازه»).
    /// </summary>
    public async Task OpenLiveCameraEditorAsync(
        int channel,
        CancellationToken cancellationToken = default)
    {
        var session = _shell.Session;
        // Waits in 20 ms steps until running work ends; cancelling the token makes Task.Delay
        // throw instead of returning.
        while (Busy)
        {
            await Task.Delay(20, cancellationToken);
        }
        // The state is checked again after waiting. The session must be the same object as before,
        // both section values must be "cameras", and a channel other than 0 must still be
        // accessible; any pending Error also stops the editor opening.
        if (cancellationToken.IsCancellationRequested || session is null ||
            !ReferenceEquals(session, _shell.Session) ||
            _shell.Section != "cameras" || Section != "cameras" ||
            !CanManageCameras || (channel > 0 && !_shell.CanAccessLiveChannel(channel)) ||
            Error is not null) return;
        // Channel 0 opens the editor in add mode; any other channel is looked up in Cameras.
        if (channel == 0) { OpenCameraEditor("add", null); return; }
        var camera = Cameras.FirstOrDefault(c => c.Channel == channel);
        if (camera is not null) OpenCameraEditor("edit", camera);
        else Error = "این دوربین دیگر در فهرست دوربین‌ها نیست.";
    }

    public bool HasCameraTestMessage => CameraTestMessage.Length > 0;

    /// <summary>
    /// Blank text means no port is set. The digits are normalized first, so "۸۰" gives 80, while
    /// "80.5" or 70000 throws an InvalidOperationException naming the field.
    /// </summary>
    private static int? PortOrNull(string text, string what)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        // ارقام فارسی/عربی هم پذیرفته می‌شوند.
        var normalized = new string(text.Trim().Select(c => c switch
        {
            >= '۰' and <= '۹' => (char)('0' + (c - '۰')),
            >= '٠' and <= '٩' => (char)('0' + (c - '٠')),
            _ => c
        }).ToArray());
        // پذیرش فقط عدد صحیح، نه مقدار اعشاری با گرد کردن خاموش.
        if (!int.TryParse(normalized, out var port) || port is < 1 or > 65535)
            throw new InvalidOperationException($"پورت {what} باید عددی بین ۱ تا ۶۵۵۳۵ باشد.");
        return port;
    }

    /// <summary>
    /// In RTSP mode only the full link is sent, and host ports and path are null; otherwise the
    /// reverse. PortOrNull can throw here, so building the request can fail before any agent call.
    /// Storage is included only once the storage choices have loaded.
    /// </summary>
    private AddCameraRequest BuildAddRequest() => new(
        CameraHost.Trim(), Credential(CameraUsername), Credential(CameraPassword),
        NullIfEmpty(CameraName), CameraRecordingEnabled, CameraAudioEnabled)
    {
        HttpPort = CameraRtspMode ? null : PortOrNull(CameraHttpPort, "HTTP/ONVIF"),
        RtspPort = CameraRtspMode ? null : PortOrNull(CameraRtspPort, "RTSP"),
        RtspPath = CameraRtspMode ? null : NullIfEmpty(CameraRtspPath),
        RtspUrl = CameraRtspMode ? CameraRtspLink.Trim() : null,
        Storage = CameraStorageLoaded ? StorageAssignment() : null,
        GroupId = CameraFolder?.Id,
        Recording = BuildRecordingPolicy(),
        BrandAuto = CameraBrandAuto,
        // در حالت «خودکار»، برند و مدل از شناسایی خود دوربین می‌آیند.
        Manufacturer = CameraBrandAuto ? null : ChosenManufacturer(),
        Model = CameraBrandAuto ? null : ChosenModel(),
        BrandKey = CameraBrandAuto ? null : ChosenBrandKey()
    };

    [RelayCommand]
    private async Task TestCameraConnectionAsync()
    {
        // CameraTesting, not Busy, guards the test, so a running test does not block RunAsync
        // commands and its errors go to CameraTestMessage, not Error.
        if (CameraTesting || !CanManageCameras) return;
        CameraTesting = true;
        CameraTestOk = false;
        CameraTestMessage = "در حال آزمایش اتصال…";
        try
        {
            // The field that must be filled depends on the mode: the RTSP link in RTSP mode, the
            // host address otherwise.
            if (CameraRtspMode
                ? string.IsNullOrWhiteSpace(CameraRtspLink)
                : string.IsNullOrWhiteSpace(CameraHost))
                throw new InvalidOperationException(
                    CameraRtspMode ? "پیوند RTSP را وارد کنید." : "نشانی دوربین را وارد کنید.");
            var result = await Agent.TestCameraAsync(BuildAddRequest());
            CameraTestOk = result.Ok;
            CameraTestMessage = result.Message;
        }
        catch (InvalidOperationException ex) { CameraTestMessage = ex.Message; }
        catch (AgentApiException ex) { CameraTestMessage = ex.Message; }
        catch (Exception) { CameraTestMessage = "آزمایش اتصال انجام نشد."; }
        finally { CameraTesting = false; }
    }

    // --- شناسایی و افزودن دوربین (NVR) ---
    public bool CameraRtspMode => CameraSourceMode == 1;
    public bool CameraNvrMode => CameraSourceMode == 2;
    public bool CameraUsesAddress => !CameraRtspMode;
    public bool CameraIsAddIp => IsCameraAddMode && CameraSourceMode == 0;
    public bool CameraIsAddNonNvr => IsCameraAddMode && !CameraNvrMode;
    public bool NvrAllSelected
    {
        // With no inputs this is false, even though All would return true on an empty list.
        get => NvrInputs.Length > 0 && NvrInputs.All(input => input.Selected);
        set
        {
            // The flag is held up while every input is changed, and UpdateNvrSelection runs once
            // after the loop.
            _settingNvrSelection = true;
            foreach (var input in NvrInputs) input.Selected = value;
            _settingNvrSelection = false;
            UpdateNvrSelection();
        }
    }

    private void ResetNvrInputs()
    {
        // Preview work is cancelled and released, and the ticket is cleared to Guid.Empty. Each
        // preview is disposed before the list is replaced.
        _nvrPreviewWork?.Cancel();
        _nvrPreviewWork?.Dispose();
        _nvrPreviewWork = null;
        _nvrPreviewTicket = Guid.Empty;
        _nvrPage = 0;
        foreach (var input in NvrInputs) input.Preview?.Dispose();
        NvrInputs = [];
        NvrPageInputs = [];
        HasNvrInputs = NvrHasPages = NvrHasPreviousPage = NvrHasNextPage = false;
        NvrSummary = null;
        UpdateNvrSelection();
    }

    /// <summary>
    /// NVR discovery reuses the form's host and credential fields, with credentials passed through
    /// Credential just as in BuildAddRequest.
    /// </summary>
    private NvrDiscoverRequest ReadNvr() => new(
        CameraHost.Trim(), Credential(CameraUsername), Credential(CameraPassword));
}
