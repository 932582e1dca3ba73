/*
 * Handles the camera editor's motion-fence save, the brand and model catalog picker, polling for
 * brand detection, paging of the filtered camera list, and choosing record and display stream
 * profiles. Catalog lists are filled from Agent in pages of 30. Each list has its own
 * CancellationTokenSource, so starting a new search cancels the one before it. LoadCameraBrand
 * resets the picker from a CameraInfo and stores a snapshot in _brandLoaded; WithCameraBrand
 * compares against that snapshot to decide what to send. Stream-profile loads capture a version,
 * session and channel so that a response for an editor that has since changed is dropped.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>
    /// Builds the subject list from the four checkboxes, saves the fence through the agent, and
    /// records the saved settings locally before closing the fence editor.
    /// </summary>
    [RelayCommand]
    private async Task SaveCameraFenceAsync()
    {
        if (!CanManageCameras) return;
        var subjects = new List<string>();
        if (FenceAnyMotion) subjects.Add("any");
        if (FencePeople) subjects.Add("person");
        if (FenceAnimals) subjects.Add("animal");
        if (FenceBirds) subjects.Add("bird");
        // This check runs only when the fence is enabled, so a disabled fence can be saved with no
        // regions and no subjects.
        if (CameraFenceEnabled && (CameraFenceRegions.Length == 0 || subjects.Count == 0))
        {
            CameraFenceError = "حداقل یک محدوده و یک نوع محرک انتخاب کنید.";
            return;
        }
        try
        {
            // BuildMotionCamera supplies the other motion settings; the with-expression overrides
            // only the three fence fields.
            var settings = BuildMotionCamera() with
            {
                Masks      = CameraFenceRegions,
                FenceEnabled = CameraFenceEnabled,
                FenceSubjects = subjects.ToArray(),
            };
            await Agent.SaveMotionCameraAsync(settings);
            // Keeps the cached settings and masks equal to what the agent accepted, so later
            // builds start from the saved fence.
            _loadedMotionCamera = settings;
            _cameraMotionMasks  = settings.Masks;
            CloseCameraFence();
            Message = "فنس مجازی ذخیره شد.";
        }
        catch (Exception)
        {
            // Any failure leaves the fence editor open and shows this error instead of the success
            // message.
            CameraFenceError = "ذخیرهٔ فنس انجام نشد؛ دوباره تلاش کنید.";
        }
    }

    // ---- الگوی دوربین ---------------------------------------------------

    public bool CameraBrandManual => !CameraBrandAuto;
    /// <summary>
    /// The add hint appears only in add mode and the current-value display only in edit mode, and
    /// both require auto detection.
    /// </summary>
    public bool CameraBrandAddHint => CameraBrandAuto && IsCameraAddMode;
    public bool CameraBrandShowCurrent => CameraBrandAuto && IsCameraEditMode;

    public ObservableCollection<CatalogChoice> CameraBrandResults { get; } = [];
    public ObservableCollection<CatalogChoice> CameraModelResults { get; } = [];

    /// <summary>
    /// OtherChoice carries IsOther, so HasCameraBrand is false both when nothing is chosen and when
    /// Other is chosen.
    /// </summary>
    public bool CameraBrandIsOther => CameraBrand is { IsOther: true };
    public bool HasCameraBrand => CameraBrand is { IsOther: false };
    public bool CameraModelIsOther => CameraModelChoice is { IsOther: true };

    // مقدار قفل‌شدهٔ مشخصات: فارسی در متن لاتین همسایه به هم می‌ریزد.
    public string CameraBrandFieldText =>
        CameraBrand is null ? "" : Bidi.Ltr(ChosenManufacturer() ?? "") is { Length: > 0 } text ? text : "—";
    /// <summary>
    /// Empty only when nothing is chosen; an Other choice with no custom name still fills the
    /// field, which then shows a dash if the wrapped text is empty.
    /// </summary>
    public bool CameraBrandFieldEmpty => CameraBrand is null;
    public string CameraModelFieldText =>
        CameraModelChoice is null ? "" : Bidi.Ltr(ChosenModel() ?? "") is { Length: > 0 } text ? text : "—";
    public bool CameraModelFieldEmpty => CameraModelChoice is null;

    /// <summary>
    /// These status strings are set by ShowCameraBrandStatus and DetectCameraBrandAgainAsync.
    /// </summary>
    public bool CameraBrandDetecting => CameraBrandStatus == "detecting";
    public bool CameraBrandDetected => CameraBrandStatus == "detected";
    public bool CameraBrandPartial => CameraBrandStatus == "partial";
    public bool CameraBrandFailed => CameraBrandStatus == "failed";
    public bool CameraBrandIsManualValue => CameraBrandStatus == "manual";

    /// <summary>
    /// Clears every picker field, stops any detection watch and cancels both catalog searches
    /// before mapping the camera's stored identity onto brand and model choices.
    /// </summary>
    private void LoadCameraBrand(CameraInfo? camera)
    {
        // Runs a setter and returns the choice, so assigning the custom name fits inside the
        // conditional expressions below.
        static CatalogChoice SetCustom(CatalogChoice choice, Action set)
        {
            set();
            return choice;
        }

        StopCameraBrandWatch();
        _brandSearch?.Cancel();
        _modelSearch?.Cancel();
        CameraBrandListOpen = CameraModelListOpen = false;
        CameraBrandResults.Clear();
        CameraModelResults.Clear();
        _brandHasMore = _modelHasMore = false;
        CameraBrandSearch = CameraModelSearch = "";

        // A null camera defaults to auto detection with empty custom fields.
        CameraBrandAuto   = camera?.BrandAuto ?? true;
        CameraBrandCustom = CameraModelCustom = "";

        // فروشنده‌ای که کلید کاتالوگ ندارد به‌صورت «سایر» با نامی که دوربین
        // اعلام کرده بار می‌شود؛ بدون آن در حالت دستی نام فروشنده فراموش می‌شد.
        CameraBrand = camera?.BrandKey is { } key && camera.Manufacturer is { } brandName
            ? new CatalogChoice(key, brandName)
            : camera?.Manufacturer is { } name ? SetCustom(OtherChoice, () => CameraBrandCustom = name) : null;
        // The model becomes a catalog choice, with the model name as both id and label, only when
        // the brand is a catalog brand. Otherwise it becomes Other with the name as custom text.
        // Example: a manufacturer with no BrandKey makes the brand Other, so the model is also
        // loaded as Other.
        CameraModelChoice = camera?.Model is { } model
            ? HasCameraBrand ? new CatalogChoice(model, model)
                : SetCustom(OtherChoice, () => CameraModelCustom = model)
            : null;

        // Snapshot of the loaded values that WithCameraBrand compares against when it builds the
        // update request.
        _brandLoaded = (CameraBrandAuto, camera?.Manufacturer, camera?.Model, camera?.BrandKey);

        // These two depend on the add/edit mode as well as CameraBrandAuto, so they are raised
        // here explicitly.
        OnPropertyChanged(nameof(CameraBrandAddHint));
        OnPropertyChanged(nameof(CameraBrandShowCurrent));
        ShowCameraBrandStatus(camera);
        // Only a camera whose detection is still pending starts polling.
        if (camera is { BrandState: "pending" })
            WatchCameraBrand(camera.Channel);
    }

    /// <summary>
    /// The order of the switch arms matters. Manual mode wins over any detection state. Pending,
    /// partial and failed come next. A camera with no state but a known identity counts as
    /// detected. A null camera or an empty identity gives unset.
    /// </summary>
    private void ShowCameraBrandStatus(CameraInfo? camera)
    {
        // Joins the non-blank manufacturer and model with a middle dot; a manufacturer with a null
        // model gives just the manufacturer.
        var identity = string.Join(" · ", new[] { camera?.Manufacturer, camera?.Model }
            .Where(s => !string.IsNullOrWhiteSpace(s)));
        CameraBrandSummary = identity.Length > 0 ? Bidi.Ltr(identity) : "—";

        (CameraBrandStatus, CameraBrandDetail) = camera switch
        {
            { BrandAuto: false } => ("manual", ""),
            { BrandState: "pending" } => ("detecting", ""),
            { BrandState: "partial" } => ("partial", camera.Manufacturer is null
                ? "برند تشخیص داده نشد؛ می‌توانید آن را دستی انتخاب کنید."
                : "مدل تشخیص داده نشد؛ می‌توانید آن را دستی بنویسید."),
            { BrandState: "failed" } => camera.BrandStateReason switch
            {
                "auth"        => ("failed", "دوربین نام کاربری یا رمز را نپذیرفت؛ پس از اصلاح رمز دوباره بررسی می‌شود."),
                "unreachable" => ("failed", "دوربین در دسترس نبود."),
                _             => ("failed", "دوربین برند و مدل خود را اعلام نکرد."),
            },
            _ when identity.Length > 0 => ("detected", "از پاسخ خود دوربین"),
            _ => ("unset", ""),
        };
    }

    [RelayCommand]
    private void ToggleCameraBrandList()
    {
        // Opening one list closes the other. Results are kept between toggles, so only a list with
        // no results triggers an immediate load without debounce.
        CameraModelListOpen = false;
        CameraBrandListOpen = !CameraBrandListOpen;
        if (CameraBrandListOpen && CameraBrandResults.Count == 0)
            _ = ReloadBrandsAsync(false);
    }

    [RelayCommand]
    private void ToggleCameraModelList()
    {
        CameraBrandListOpen = false;
        CameraModelListOpen = !CameraModelListOpen;
        if (CameraModelListOpen && CameraModelResults.Count == 0)
            _ = ReloadModelsAsync(false);
    }

    [RelayCommand]
    private void PickCameraBrand(CatalogChoice? choice)
    {
        if (choice is null) return;
        // Compares by Id, so picking when no brand is set counts as a change.
        var changed = choice.Id != CameraBrand?.Id;
        CameraBrand = choice;
        CameraBrandListOpen = false;
        if (!changed) return;
        // مدل از زیردرخت فروشندهٔ پیشین است؛ بعد از عوض کردن فروشنده حتماً پاک می‌شود.
        CameraModelChoice = null;
        CameraModelCustom = "";
        CameraModelSearch = "";
        _modelSearch?.Cancel();
        CameraModelResults.Clear();
        _modelHasMore = false;
    }

    [RelayCommand]
    private void PickCameraModel(CatalogChoice? choice)
    {
        if (choice is null) return;
        // Choosing Other with no custom text yet takes the trimmed search text as the custom model
        // name; for example, " M10 " becomes "M10".
        if (choice.IsOther && CameraModelCustom.Length == 0)
            CameraModelCustom = CameraModelSearch.Trim();
        CameraModelChoice = choice;
        CameraModelListOpen = false;
    }

    /// <summary>
    /// Loads the next page only when the last page was full and no load is running. It uses the
    /// current search's token so a new search cancels it, or the default token if no search has
    /// started.
    /// </summary>
    public void LoadMoreCameraBrands() { if (_brandHasMore && !_brandLoading) _ = LoadBrandPageAsync(_brandSearch?.Token ?? default); }
    public void LoadMoreCameraModels() { if (_modelHasMore && !_modelLoading) _ = LoadModelPageAsync(_modelSearch?.Token ?? default); }

    /// <summary>
    /// Cancels the previous brand search, optionally waits for the debounce delay, then rebuilds
    /// the list with Other first and fetches the first page.
    /// </summary>
    private async Task ReloadBrandsAsync(bool debounce)
    {
        _brandSearch?.Cancel();
        var cts = _brandSearch = new CancellationTokenSource();
        try
        {
            // A cancel during the delay throws OperationCanceledException, which the catch below
            // absorbs before the list is cleared.
            if (debounce) await Task.Delay(CatalogDebounce, cts.Token);
            CameraBrandResults.Clear();
            CameraBrandResults.Add(OtherChoice);
            _brandHasMore = true;
            await LoadBrandPageAsync(cts.Token);
        }
        catch (OperationCanceledException) { /* دوربین دیگر انتخاب شده */ }
    }

    private async Task LoadBrandPageAsync(CancellationToken ct)
    {
        _brandLoading = true;
        CameraCatalogLoading = true;
        try
        {
            // Other is not counted, so it does not shift the offset; Other plus 30 brands gives
            // offset 30.
            var offset = CameraBrandResults.Count(c => !c.IsOther);
            CatalogBrand[] page = await Agent.SearchCameraBrandsAsync(CameraBrandSearch.Trim(), 30, offset, ct);
            // A search replaced while the request was in flight discards its page.
            if (ct.IsCancellationRequested) return;
            foreach (var b in page)
                CameraBrandResults.Add(new CatalogChoice(
                    b.Key, b.Name, b.ModelCount > 0 ? PersianDisplay.Digits(b.ModelCount.ToString(CultureInfo.InvariantCulture)) : null));
            // Only a full page of 30 suggests more results; a page of 29 ends paging.
            _brandHasMore = page.Length == 30;
        }
        catch (Exception) when (!ct.IsCancellationRequested)
        {
            // A failure ends paging for this search. Exceptions raised after cancellation are not
            // handled here and propagate to the caller.
            _brandHasMore = false;
        }
        finally
        {
            _brandLoading = false;
            // The shared loading flag stays true while the model list is still loading.
            CameraCatalogLoading = _modelLoading;
        }
    }

    /// <summary>
    /// Same flow as ReloadBrandsAsync, but models are fetched only under a catalog brand.
    /// </summary>
    private async Task ReloadModelsAsync(bool debounce)
    {
        _modelSearch?.Cancel();
        var cts = _modelSearch = new CancellationTokenSource();
        try
        {
            if (debounce) await Task.Delay(CatalogDebounce, cts.Token);
            CameraModelResults.Clear();
            CameraModelResults.Add(OtherChoice);
            // With no catalog brand, the list holds just Other and nothing is fetched.
            _modelHasMore = HasCameraBrand;
            if (_modelHasMore) await LoadModelPageAsync(cts.Token);
        }
        catch (OperationCanceledException) { /* فروشنده یا جست‌وجو تغییر کرده */ }
    }

    private async Task LoadModelPageAsync(CancellationToken ct)
    {
        // Returns without touching the loading flags when the brand is null or Other.
        if (CameraBrand is not { IsOther: false } brand) return;
        _modelLoading = true;
        CameraCatalogLoading = true;
        try
        {
            // Offset counts only catalog models, the same way as for brands.
            var offset = CameraModelResults.Count(c => !c.IsOther);
            CatalogModel[] page = await Agent.SearchCameraModelsAsync(brand.Id, CameraModelSearch.Trim(), 30, offset, ct);
            if (ct.IsCancellationRequested) return;
            foreach (var m in page)
                CameraModelResults.Add(new CatalogChoice(m.Name, m.Name, m.Resolution));
            // A full page of 30 keeps paging open.
            _modelHasMore = page.Length == 30;
        }
        catch (Exception) when (!ct.IsCancellationRequested)
        {
            // A failure stops further paging for this search.
            _modelHasMore = false;
        }
        finally
        {
            _modelLoading = false;
            // The shared flag stays true while a brand load is still running.
            CameraCatalogLoading = _brandLoading;
        }
    }

    /// <summary>
    /// Returns the catalog label, or the custom text for Other (null if empty), or null when
    /// nothing is chosen.
    /// </summary>
    private string? ChosenManufacturer() => CameraBrand switch
    {
        { IsOther: false } b => b.Label,
        { IsOther: true }   => NullIfEmpty(CameraBrandCustom),
        _ => null,
    };

    private string? ChosenModel() => CameraModelChoice switch
    {
        { IsOther: false } m => m.Label,
        { IsOther: true }   => NullIfEmpty(CameraModelCustom),
        _ => null,
    };

    /// <summary>
    /// Only catalog brands have a key; Other and no choice give null.
    /// </summary>
    private string? ChosenBrandKey() => CameraBrand is { IsOther: false } b ? b.Id : null;

    /// <summary>
    /// In auto mode the request changes only when the loaded camera was manual, by switching
    /// BrandAuto back on. In manual mode all three values are sent, with nulls sent as empty
    /// strings, unless the loaded state was already manual with identical manufacturer, model and
    /// key.
    /// </summary>
    private UpdateCameraRequest WithCameraBrand(UpdateCameraRequest request)
    {
        if (CameraBrandAuto)
            return _brandLoaded.Auto ? request : request with { BrandAuto = true };
        var manufacturer = ChosenManufacturer(); var model = ChosenModel(); var key = ChosenBrandKey();
        // مقدار دستیِ بدون تغییر نسبت به آنچه بار شده دوباره فرستاده نمی‌شود.
        return !_brandLoaded.Auto && manufacturer == _brandLoaded.Manufacturer
            && model == _brandLoaded.Model && key == _brandLoaded.BrandKey
            ? request
            : request with { BrandAuto = false, Manufacturer = manufacturer ?? "", Model = model ?? "", BrandKey = key };
    }

    [RelayCommand]
    private async Task DetectCameraBrandAgainAsync()
    {
        // Requires manage rights, a positive editing channel, and no detection already in
        // progress.
        if (!CanManageCameras || _editingCameraChannel <= 0 || CameraBrandDetecting) return;
        try
        {
            // The status switches to detecting only after the agent accepts the request. An
            // AgentApiException shows its own message as the detail.
            await Agent.DetectCameraBrandAsync(_editingCameraChannel);
            CameraBrandStatus = "detecting";
            CameraBrandDetail = "";
            WatchCameraBrand(_editingCameraChannel);
        }
        catch (AgentApiException ex) { CameraBrandDetail = ex.Message; }
        catch (Exception)            { CameraBrandDetail = "درخواست تشخیص دوباره انجام نشد."; }
    }

    /// <summary>
    /// Replaces any running watch. The token cancels itself after 60 seconds, so with a 5-second
    /// delay there are at most about twelve polls.
    /// </summary>
    private void WatchCameraBrand(int channel)
    {
        StopCameraBrandWatch();
        var cts = _brandWatch = new CancellationTokenSource(TimeSpan.FromSeconds(60));
        // Runs unawaited; the local function captures cts and channel, so a later watch for
        // another camera does not reuse them.
        _ = AwaitCameraBrandAsync();

        async Task AwaitCameraBrandAsync()
        {
            try
            {
                while (!cts.IsCancellationRequested)
                {
                    await Task.Delay(TimeSpan.FromSeconds(5), cts.Token);
                    var camera = (await Agent.GetCamerasAsync(cts.Token))
                        .FirstOrDefault(c => c.Channel == channel);
                    // Keeps waiting while the camera is missing or still pending.
                    if (camera is null or { BrandState: "pending" } || cts.IsCancellationRequested) continue;
                    // Camera rows are reloaded first. The editor is refreshed only if the watch is
                    // still live and the same channel is still being edited.
                    await LoadCameraRowsAsync();
                    if (!cts.IsCancellationRequested && _editingCameraChannel == channel)
                    {
                        // LoadCameraBrand cancels this watch's token through StopCameraBrandWatch;
                        // the loop returns right after, so that cancel only marks the work as
                        // finished.
                        LoadCameraBrand(camera);
                        await LoadCameraProfilesAsync();
                    }
                    // One completed detection ends the watch.
                    return;
                }
            }
            catch (Exception) { /* صفحه رها شده یا handler بسته شده */ }
        }
    }

    /// <summary>
    /// Cancels and forgets the token without disposing it.
    /// </summary>
    private void StopCameraBrandWatch()
    {
        _brandWatch?.Cancel();
        _brandWatch = null;
    }

    // تا ۶۰ ثانیه هر ۵ ثانیه فهرست دوربین‌ها بررسی می‌شود و به محض پایان
    // تشخیص یکی از دوربین‌های در انتظار، فهرست دوباره بار می‌شود.
    private async Task WatchPendingCameraBrandsAsync()
    {
        // The set of pending camera ids is captured once, so cameras that become pending later are
        // not watched by this call.
        var pending = Cameras.Where(c => c.CameraInfo.BrandState == "pending").Select(c => c.CameraId).ToHashSet();
        if (pending.Count == 0) return;
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(60));
        try
        {
            while (!cts.IsCancellationRequested)
            {
                await Task.Delay(TimeSpan.FromSeconds(5), cts.Token);
                var cameras = await Agent.GetCamerasAsync(cts.Token);
                // The first pending camera that finishes triggers a single row reload and ends the
                // watch, even if others are still pending.
                if (cameras.Any(c => pending.Contains(c.CameraId) && c.BrandState != "pending"))
                {
                    await LoadCameraRowsAsync();
                    return;
                }
            }
        }
        catch (Exception) { }
    }

    // ---- صفحه‌بندی فهرست دوربین‌ها --------------------------------------
    //
    // صفحه‌های روی فهرست فیلترشده‌اند، نه همهٔ دوربین‌ها: جست‌وجو یا انتخاب
    // پوشه هرگز یک برگهٔ خالی مانده از فیلترِ قبل را باز نمی‌گذارد.

    public IEnumerable<CameraRowViewModel> PagedCameras =>
        FilteredCameras.Skip((CameraPage - 1) * 30).Take(30);

    /// <summary>
    /// Ceiling division with a minimum of one page: 0 cameras gives 1 page, and 61 gives (61+29)/30
    /// = 3.
    /// </summary>
    public int CameraPageCount => Math.Max(1,
        (FilteredCameras.Count() + 30 - 1) / 30);

    /// <summary>
    /// PersianDisplay.Digits converts the digits of the page numbers and the count in the whole
    /// label.
    /// </summary>
    public string CameraPageLabel => PersianDisplay.Digits(
        $"صفحهٔ {CameraPage} از {CameraPageCount}  ·  {FilteredCameras.Count()} دوربین");

    public bool CanCameraPagePrev => CameraPage > 1;
    public bool CanCameraPageNext => CameraPage < CameraPageCount;

    /// <summary>
    /// If a filter shrank the list below the current page, the page is clamped and the
    /// notifications below are skipped. Example: on page 3 with 25 matches, the page becomes 1.
    /// </summary>
    private void NotifyCameraPaging()
    {
        if (CameraPage > CameraPageCount)
        {
            CameraPage = CameraPageCount;
            return;
        }
        OnPropertyChanged(nameof(PagedCameras));
        OnPropertyChanged(nameof(CameraPageCount));
        OnPropertyChanged(nameof(CameraPageLabel));
        OnPropertyChanged(nameof(CanCameraPagePrev));
        OnPropertyChanged(nameof(CanCameraPageNext));
        // The prev and next commands re-read their CanExecute properties after each paging change.
        CameraPagePrevCommand.NotifyCanExecuteChanged();
        CameraPageNextCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand(CanExecute = nameof(CanCameraPagePrev))]
    private void CameraPagePrev() => CameraPage--;

    [RelayCommand(CanExecute = nameof(CanCameraPageNext))]
    private void CameraPageNext() => CameraPage++;

    [RelayCommand]
    private void ToggleCameraEnabled(CameraRowViewModel? row)
    {
        // Sends the opposite of the row's current state as a single-channel action.
        if (row is not null)
            RunCameraAction([row.Channel], row.Enabled ? "disable" : "enable");
    }

    [RelayCommand]
    private void ToggleCameraActive(CameraRowViewModel? row)
    {
        if (row is not null)
            RunCameraAction([row.Channel], row.Active ? "deactivate" : "activate");
    }

    /// <summary>
    /// A null folder or the All folder passes every camera. Search matches the name
    /// case-insensitively in the current culture, the host ordinally, and the channel number
    /// written with either Latin or Persian digits. The filter is re-evaluated on every
    /// enumeration.
    /// </summary>
    public IEnumerable<CameraRowViewModel> FilteredCameras => Cameras.Where(camera =>
        (SelectedFolder is null || SelectedFolder.All || camera.GroupId == SelectedFolder.Id) &&
        (string.IsNullOrWhiteSpace(CameraSearch) ||
         camera.Name.Contains(CameraSearch.Trim(), StringComparison.CurrentCultureIgnoreCase) ||
         camera.Host.Contains(CameraSearch.Trim(), StringComparison.OrdinalIgnoreCase) ||
         camera.Channel.ToString().Contains(CameraSearch.Trim()) ||
         PersianDisplay.Digits(camera.Channel.ToString()).Contains(CameraSearch.Trim())));
    /// <summary>
    /// True only when there are cameras but none match the filter.
    /// </summary>
    public bool NoCameraSearchResults => Cameras.Count > 0 && !FilteredCameras.Any();
    public bool CameraListEmpty => Cameras.Count == 0 && !Busy && !ScanSectionOpen;
    public bool CameraListLoading => Cameras.Count == 0 && Busy;
    public bool CameraStatusVisible => CameraReadOnly || ScanBusy;

    private async Task ApplyCameraSearchAsync(CancellationToken ct)
    {
        try
        {
            // Waits 180 ms so that typing quickly refreshes only once, after the last change
            // cancels the earlier waits.
            await Task.Delay(180, ct);
            if (!ct.IsCancellationRequested) RefreshCameraSearch();
        }
        catch (OperationCanceledException) { }
    }

    private void RefreshCameraSearch()
    {
        // Every new search returns to page 1 before the paging properties are raised.
        CameraPage = 1;
        OnPropertyChanged(nameof(CameraListEmpty));
        OnPropertyChanged(nameof(CameraListLoading));
        OnPropertyChanged(nameof(FilteredCameras));
        OnPropertyChanged(nameof(NoCameraSearchResults));
        NotifyCameraPaging();
    }

    // ---- مشاهده و تغییر انتخاب ضبط/پخش دوربین ---------------------------

    public bool CanViewCameraProfiles => (_shell.Session?.Role) is "admin" or "operator";
    /// <summary>
    /// Editing needs manage rights and loaded streams, and is blocked while a load is running.
    /// </summary>
    public bool CanEditCameraProfiles => CanManageCameras && CameraStreamsLoaded && !CameraStreamsBusy;

    /// <summary>
    /// Save is enabled only when both profiles are set and the pair differs from the last saved or
    /// loaded pair.
    /// </summary>
    public bool CanSaveCameraProfiles =>
        CanEditCameraProfiles && RecordProfile is not null && DisplayProfile is not null &&
        new CameraStreamsRequest(RecordProfile.Key, DisplayProfile.Key) != _savedCameraStreams;

    private void NotifyCameraProfiles()
    {
        OnPropertyChanged(nameof(CanViewCameraProfiles));
        OnPropertyChanged(nameof(CanEditCameraProfiles));
        OnPropertyChanged(nameof(CanSaveCameraProfiles));
        SaveCameraProfilesCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Increments the version so any in-flight load sees itself as stale, then cancels and disposes
    /// its token. The choices reset to a single automatic entry with a null key, used for both
    /// record and display.
    /// </summary>
    private void ResetCameraProfiles()
    {
        _cameraStreamsVersion++;
        _cameraStreamsCancellation?.Cancel();
        _cameraStreamsCancellation?.Dispose();
        _cameraStreamsCancellation = null;
        CameraStreamsBusy = CameraStreamsLoaded = false;
        CameraStreamsError = CameraStreamsMessage = null;
        CameraStreamChoices = [new(null, "خودکار (پیشنهادی)", null)];
        RecordProfile = DisplayProfile = CameraStreamChoices[0];
        _savedCameraStreams = new CameraStreamsRequest(null, null);
        NotifyCameraProfiles();
    }

    [RelayCommand]
    private async Task LoadCameraProfilesAsync()
    {
        // Loads only for an open edit of an existing camera, for a role allowed to view, and when
        // no load is already running.
        if (!CameraEditorOpen || !IsCameraEditMode || !CanViewCameraProfiles || CameraStreamsBusy) return;
        ResetCameraProfiles();
        // Version, channel and session are captured so the state after the await can be checked
        // against the editor as it was at the start.
        var version = _cameraStreamsVersion;
        var channel = _editingCameraChannel;
        var session = _shell.Session;
        _cameraStreamsCancellation = new CancellationTokenSource();
        var ct = _cameraStreamsCancellation.Token;
        CameraStreamsBusy = true;
        try
        {
            var response = await Agent.GetCameraStreamsAsync(channel, ct);
            if (!IsCameraEditorCurrent(version, session, channel)) return;
            // An empty stream list is treated as a failure and ends in the generic error message.
            if (response.Streams.Length == 0) throw new InvalidOperationException();
            var choices = new List<CameraStreamChoice> { new(null, "خودکار (پیشنهادی)", null) };
            choices.AddRange(response.Streams.Select(s => new CameraStreamChoice(s.Key, s.Name, s)));
            // Adds any saved key that is missing from the streams, so the First calls below always
            // find a match. main and sub get automatic labels; any other key is labelled as an
            // unavailable earlier profile.
            foreach (var key in new[] { response.RecordStream, response.DisplayStream }.OfType<string>().Distinct())
                if (choices.All(c => c.Key != key))
                    choices.Add(new(key, key is "main" ? "جریان اصلی (خودکار)" : key is "sub" ? "جریان فرعی (خودکار)" : "پروفایل قبلی در دسترس نیست", null));
            CameraStreamChoices = choices.ToArray();
            CameraStreamsError = response.Error;
            _savedCameraStreams = new CameraStreamsRequest(response.RecordStream, response.DisplayStream);
            // A null saved key matches the automatic entry, whose key is null.
            RecordProfile = choices.First(c => c.Key == response.RecordStream);
            DisplayProfile = choices.First(c => c.Key == response.DisplayStream);
            // The notice appears only for a saved key other than null, main or sub that the camera
            // no longer reports.
            if (new[] { response.RecordStream, response.DisplayStream }.Any(k =>
                k is not (null or "main" or "sub") && response.Streams.All(s => s.Key != k)))
                CameraStreamsMessage = "پروفایل قبلی موجود نیست؛ تا انتخاب پروفایل تازه، جریان خودکار استفاده می‌شود.";
            CameraStreamsLoaded = true;
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            // A cancel caused by ResetCameraProfiles ends quietly; the finally block then sees the
            // bumped version and leaves the reset state alone.
            return;
        }
        catch (Exception)
        {
            // The error is shown only if the same editor, session and channel are still current.
            if (IsCameraEditorCurrent(version, session, channel)) CameraStreamsError = "دریافت پروفایل‌ها ممکن نشد؛ اتصال و رمز دوربین را بررسی و دوباره تلاش کنید.";
        }
        finally
        {
            // Only the load that is still current clears the busy flag, so a stale load cannot
            // unblock a newer one.
            if (IsCameraEditorCurrent(version, session, channel)) CameraStreamsBusy = false;
        }
    }
}
