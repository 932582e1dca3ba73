/*
 * Backs the editor for one stream destination. The constructor copies an existing target, or
 * defaults for a new one, into bindable properties, and the view then changes them through
 * commands and generated change hooks. Camera picks go through Toggle, Remove and MoveEarlier into
 * AfterSelection, which renumbers order badges, rebuilds the audio and preset choices and redraws
 * the layout preview. Search input is debounced before Filter rebuilds the paged visible list, and
 * each newly shown camera starts a thumbnail load tied to a token that Close cancels. Build turns
 * the current state into the StreamTarget used by both SaveAsync and TestAsync.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Views.SystemSettings;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class StreamEditorViewModel : ObservableObject
{
    /// <summary>
    /// The preview is 320 wide against a 1920-wide canvas, so RefreshPreview scales by one sixth;
    /// 180 keeps the same 16:9 ratio.
    /// </summary>
    public const double PreviewWidth = 320;
    public const double PreviewHeight = 180;
    /// <summary>
    /// Number of cameras each ShowMore call appends to VisibleCameras.
    /// </summary>
    public const int PageSize = 18;

    private readonly LiveStreamingViewModel _owner;
    private readonly AgentClient _agent;
    /// <summary>
    /// Null for a new target; otherwise it supplies the Id and Enabled flag, and Build uses it to
    /// decide whether a saved key may be kept.
    /// </summary>
    private readonly StreamTarget? _original;
    /// <summary>
    /// Every camera given to the constructor, sorted by channel. _filtered, VisibleCameras and
    /// SelectedCameras hold these same instances, so Selected and Order set on one show everywhere.
    /// </summary>
    private readonly List<StreamCameraChoice> _all = [];
    // Cancelled the moment the editor closes, so pending thumbnail loads stop.
    private readonly CancellationTokenSource _life = new();
    /// <summary>
    /// Replaced on each Search change; cancelling the previous one drops its pending filter run.
    /// </summary>
    private CancellationTokenSource? _debounce;
    /// <summary>
    /// Current search matches; VisibleCameras is always a prefix of this list, grown page by page
    /// by ShowMore.
    /// </summary>
    private List<StreamCameraChoice> _filtered = [];

    [ObservableProperty] public partial string Title { get; set; }
    [ObservableProperty] public partial string Name { get; set; } = "";
    [ObservableProperty] public partial StreamServiceInfo Service { get; set; }
    [ObservableProperty] public partial IReadOnlyList<StreamServiceOption> Services { get; set; } = [];
    [ObservableProperty] public partial IReadOnlyList<StreamServerOption> Servers { get; set; } = [];
    [ObservableProperty] public partial StreamServerOption? SelectedServer { get; set; }
    [ObservableProperty] public partial string ServerUrl { get; set; } = "";
    [ObservableProperty] public partial bool EditServer { get; set; }
    [ObservableProperty] public partial string Key { get; set; } = "";
    [ObservableProperty] public partial bool HasSavedKey { get; set; }
    [ObservableProperty] public partial string Search { get; set; } = "";
    [ObservableProperty] public partial string CameraCount { get; set; } = "";
    [ObservableProperty] public partial bool HasMore { get; set; }
    [ObservableProperty] public partial IReadOnlyList<StreamColumnsOption> ColumnOptions { get; set; } = [];
    [ObservableProperty] public partial StreamColumnsOption SelectedColumns { get; set; }
    [ObservableProperty] public partial IReadOnlyList<StreamAudioOption> AudioOptions { get; set; } = [];
    [ObservableProperty] public partial StreamAudioOption? SelectedAudio { get; set; }
    [ObservableProperty] public partial IReadOnlyList<StreamPresetOption> Presets { get; set; } = [];
    [ObservableProperty] public partial StreamPreset Preset { get; set; } = StreamPresets.Find("standard");
    [ObservableProperty] public partial string Encoder { get; set; } = "auto";
    [ObservableProperty] public partial IReadOnlyList<StreamEncoderOption> Encoders { get; set; } = [];
    [ObservableProperty] public partial bool Advanced { get; set; }
    [ObservableProperty] public partial string Kbps { get; set; } = "";
    [ObservableProperty] public partial bool Fps25 { get; set; }
    [ObservableProperty] public partial bool AutoResume { get; set; } = true;
    [ObservableProperty] public partial IReadOnlyList<StreamPreviewCell> Preview { get; set; } = [];
    [ObservableProperty] public partial string Error { get; set; } = "";
    [ObservableProperty] public partial bool Saving { get; set; }
    [ObservableProperty] public partial bool WithCameras { get; set; }
    [ObservableProperty] public partial StreamTestViewModel? Test { get; set; }
    public ObservableCollection<StreamCameraChoice> VisibleCameras { get; } = [];
    public ObservableCollection<StreamCameraChoice> SelectedCameras { get; } = [];

    public StreamBrand Brand => StreamBrands.For(Service.Id);
    public bool IsCustom => Service.Id == "custom";
    /// <summary>
    /// A picker is worth showing only with at least two ready servers, and only while the URL is
    /// not being edited by hand.
    /// </summary>
    public bool ShowServerPicker => Servers.Count > 1 && !EditServer;
    public bool ServerReadOnly => !IsCustom && !EditServer;
    public bool CanEditServer => !IsCustom && !EditServer;
    public string KeyHelp => Loc.T(Service.KeyHelp);
    public string KeyWatermark => HasSavedKey
        ? Loc.T("کلید ذخیره شده است؛ برای تغییر، کلید تازه را وارد کنید")
        : IsCustom ? Loc.T("کلید (اختیاری)") : "Stream Key";
    /// <summary>
    /// For presets other than copy this is (kbps + 128) × 1.4 / 1000. For example, 2500 kbps gives
    /// 2628 × 1.4 / 1000 = 3.679, which the "0.#" format shows as 3.7.
    /// </summary>
    public string RequiredUplink => Preset.Id == "copy"
        ? Loc.T("پهنای باند آپلود لازم: به اندازهٔ بیت\u200cریت دوربین")
        : Loc.T("پهنای باند آپلود لازم (مگابیت):") + " " + PersianDisplay.Digits(((EffectiveKbps + 128) * 1.4 / 1000).ToString("0.#", CultureInfo.InvariantCulture));
    /// <summary>
    /// The displayed upper bound is capped at 20000 even when the service allows more.
    /// </summary>
    public string BitrateRange => Loc.T("بازهٔ مجاز این سرویس:") + " " + PersianDisplay.Digits($"{Service.MinKbps}–{Math.Min(Service.MaxKbps, 20000)}") + " kbps";
    public string SelectedSummary => SelectedCameras.Count == 0
        ? Loc.T("هنوز دوربینی انتخاب نشده است.")
        : PersianDisplay.Digits(SelectedCameras.Count.ToString(CultureInfo.InvariantCulture)) + " " + Loc.T("از ۹ دوربین انتخاب شده");
    public bool HasSelection => SelectedCameras.Count > 0;
    /// <summary>
    /// The copy preset is valid only with exactly one camera; AfterSelection and RefreshPresets
    /// enforce the same rule.
    /// </summary>
    public bool CopyUnavailable => SelectedCameras.Count != 1;
    public bool NoMatches => VisibleCameras.Count == 0;
    public bool HasError => Error.Length > 0;
    public bool HasTest => Test is not null;
    public bool CanTest => Test?.Running != true && !Saving;
    /// <summary>
    /// Uses the typed bitrate when it parses as a positive integer and otherwise the preset's
    /// bitrate, so "0", "-5" and "abc" all fall back. This does not look at Advanced.
    /// </summary>
    private int EffectiveKbps => int.TryParse(Kbps, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) && value > 0 ? value : Preset.Kbps;

    public StreamEditorViewModel(LiveStreamingViewModel owner, AgentClient agent, StreamTarget? original, IReadOnlyList<CameraInfo> cameras)
    {
        _owner = owner;
        _agent = agent;
        _original = original;
        Title = original is null ? "مقصد پخش تازه" : "ویرایش مقصد پخش";
        // A missing or unknown service id falls back to the first known service.
        Service = StreamServices.Find(original?.Service) ?? StreamServices.All[0];

        // The search text is precomputed as lowercase name, channel and host, so Filter only needs
        // ordinal substring checks.
        foreach (var camera in cameras.OrderBy(c => c.Channel))
            _all.Add(new StreamCameraChoice
            {
                Camera = camera,
                Owner = this,
                Search = (camera.Name + " " + camera.Channel.ToString(CultureInfo.InvariantCulture) + " " + camera.Host).ToLowerInvariant()
            });
        // Columns 0 means automatic layout. It is passed as-is to StreamLayout.Cells and into the
        // saved target.
        ColumnOptions = new[]
        {
            new StreamColumnsOption(0, "چیدمان خودکار"),
            new StreamColumnsOption(1, "۱ ستون"),
            new StreamColumnsOption(2, "۲ ستون"),
            new StreamColumnsOption(3, "۳ ستون"),
            new StreamColumnsOption(4, "۴ ستون")
        };
        if (original is not null)
        {
            Name = original.Name;
            HasSavedKey = original.HasKey;
            AutoResume = original.AutoResume;
            // Saved camera ids that match no supplied camera are skipped. The saved order becomes
            // the selection order.
            foreach (var id in original.Cameras)
                if (_all.FirstOrDefault(c => c.Camera.CameraId == id) is { } camera)
                {
                    camera.Selected = true;
                    SelectedCameras.Add(camera);
                }
            // An unknown saved column count falls back to the automatic option.
            SelectedColumns = ColumnOptions.FirstOrDefault(o => o.Columns == original.Columns) ?? ColumnOptions[0];
            // A saved bitrate of zero means no override, so Kbps stays empty and EffectiveKbps
            // uses the preset.
            Kbps = original.VideoKbps > 0 ? original.VideoKbps.ToString(CultureInfo.InvariantCulture) : "";
            Fps25 = original.Fps == 25;
            Advanced = original.VideoKbps > 0 || original.Fps == 25;
        }
        else
        {
            SelectedColumns = ColumnOptions[0];
            // A new target starts with the lowest-channel camera selected, if there are any
            // cameras.
            if (_all.FirstOrDefault() is { } first)
            {
                first.Selected = true;
                SelectedCameras.Add(first);
            }
        }
        // Passing the saved URL lets ApplyService notice a hand-typed URL for a known service and
        // open it for editing.
        ApplyService(Service, original?.ServerUrl);
        // An unrecognised preset id must still read as "standard", not blank.
        Preset = StreamPresets.Find(original?.Preset) ?? StreamPresets.Find("standard");
        Encoder = original?.Encoder == "cpu" ? "cpu" : "auto";
        RefreshEncoders();
        // Must run after Preset is set, because AfterSelection reads Preset to decide on the copy
        // fallback. It also restores the saved audio camera if that camera is still selected.
        AfterSelection(original?.AudioCamera);
        // With an empty search this fills VisibleCameras with the first page of all cameras.
        Filter();
    }

    /// <summary>
    /// Called when the editor closes. It stops pending thumbnail loads and any waiting search
    /// filter; a later ShowMore would hand out an already cancelled token.
    /// </summary>
    public void Close()
    {
        _life.Cancel();
        _debounce?.Cancel();
    }

    // Switching service swaps the suggested server, the name and the list of
    // ready servers together, because they are one decision, not four.
    private void ApplyService(StreamServiceInfo service, string? server = null)
    {
        Service = service;
        // Rebuilds every service option so that exactly the current one is marked. Service ids
        // without their own hint get the generic one.
        Services = StreamServices.All.Select(s => new StreamServiceOption(
            s, s.Id == service.Id, StreamBrands.For(s.Id),
            Loc.T(s.Id switch
            {
                "aparat" => "سرویس اصلی؛ در ایران در دسترس",
                "youtube" => "RTMPS؛ در ایران معمولاً فیلتر",
                "facebook" => "فقط RTMPS؛ در ایران معمولاً فیلتر",
                "twitch" => "در ایران معمولاً فیلتر",
                _ => "هر سرور RTMP یا RTMPS"
            }))).ToArray();
        // Display names are paired with URLs by index; a URL with no matching name is shown as
        // itself.
        Servers = service.Servers.Select((url, i) => new StreamServerOption(url, Loc.T(service.ServerNames.ElementAtOrDefault(i) ?? url))).ToArray();
        // A saved URL that is not one of the service's ready servers opens manual editing. The
        // custom service is excluded because ServerReadOnly is already false for it. This line
        // reads IsCustom, so Service must be assigned first.
        EditServer = server is { Length: > 0 } && !service.Servers.Contains(server) && !IsCustom;
        // Without a saved URL the first ready server is used, or an empty string when the service
        // lists none.
        ServerUrl = server is { Length: > 0 } ? server : service.Servers.FirstOrDefault() ?? "";
        SelectedServer = Servers.FirstOrDefault(s => s.Url == ServerUrl) ?? Servers.FirstOrDefault();
        // The name is replaced only when it is empty or still equals some service's default name,
        // raw or translated. A name the user typed therefore survives a service switch, while a
        // default one follows the new service.
        if (Name.Length == 0 || StreamServices.All.Any(s => s.Name == Name || Loc.T(s.Name) == Name))
            Name = Loc.T(service.Name);
        // These computed properties depend on Service and have no generated notification, so they
        // are raised by hand.
        OnPropertyChanged(nameof(Brand));
        OnPropertyChanged(nameof(IsCustom));
        OnPropertyChanged(nameof(ShowServerPicker));
        OnPropertyChanged(nameof(ServerReadOnly));
        OnPropertyChanged(nameof(CanEditServer));
        OnPropertyChanged(nameof(KeyHelp));
        OnPropertyChanged(nameof(KeyWatermark));
        OnPropertyChanged(nameof(BitrateRange));
    }

    [RelayCommand]
    private void SelectService(StreamServiceOption? option)
    {
        // Clicking the current service again is ignored, so the chosen server and name are not
        // reset.
        if (option is null || option.Info.Id == Service.Id)
            return;
        ApplyService(option.Info);
    }

    [RelayCommand] private void UnlockServer() => EditServer = true;

    partial void OnSelectedServerChanged(StreamServerOption? value)
    {
        // While the URL is being edited by hand, picker changes do not overwrite the typed URL.
        if (value is not null && !EditServer)
            ServerUrl = value.Url;
    }

    partial void OnEditServerChanged(bool value)
    {
        OnPropertyChanged(nameof(ShowServerPicker));
        OnPropertyChanged(nameof(ServerReadOnly));
        OnPropertyChanged(nameof(CanEditServer));
    }

    partial void OnHasSavedKeyChanged(bool value) => OnPropertyChanged(nameof(KeyWatermark));

    [RelayCommand]
    private void SelectPreset(StreamPresetOption? option)
    {
        // Disabled presets, such as copy without exactly one selected camera, are ignored.
        if (option is { Enabled: true })
            Preset = option.Preset;
    }

    [RelayCommand] private void ClearSearch() => Search = "";

    [RelayCommand]
    private void SelectEncoder(StreamEncoderOption? option)
    {
        if (option is null)
            return;
        Encoder = option.Id;
        // The options carry a selected flag, so they must be rebuilt after Encoder changes.
        RefreshEncoders();
    }

    private void RefreshEncoders()
    {
        Encoders = new[]
        {
            new StreamEncoderOption("auto", Loc.T("کارت گرافیک (پیشنهادی)"), Loc.T("بار پردازنده کمتر؛ اگر درایور CBR نداشته باشد، کیفیت ثابت و بیت\u200cریت متغیر"), Encoder == "auto"),
            new StreamEncoderOption("cpu", Loc.T("پردازنده (CBR دقیق)"), Loc.T("بیت\u200cریت ثابت دقیق؛ حدود یک هستهٔ پردازنده، یک پخش هم\u200cزمان"), Encoder == "cpu")
        };
    }

    partial void OnSearchChanged(string value)
    {
        // Each keystroke cancels the previous 250 ms wait, so only the last change within that
        // window runs Filter.
        _debounce?.Cancel();
        var debounce = _debounce = new CancellationTokenSource();
        // The continuation runs on the thread pool, so Filter is posted back to the Avalonia UI
        // thread because it changes bound collections.
        Task.Delay(250, debounce.Token).ContinueWith(t =>
        {
            if (!t.IsCanceled)
                Avalonia.Threading.Dispatcher.UIThread.Post(Filter);
        }, TaskScheduler.Default);
    }

    private void Filter()
    {
        // Every space-separated word must occur in a camera's search text. For example, "۱۲ gate"
        // becomes ["12", "gate"] and matches only cameras containing both. An empty search gives
        // no words, and All over none is true, so every camera matches.
        var words = Search.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Select(Normalize).ToArray();
        _filtered = _all.Where(c => words.All(w => c.Search.Contains(w, StringComparison.Ordinal))).ToList();
        // Clearing first makes ShowMore start its page at index 0.
        VisibleCameras.Clear();
        ShowMore();
    }

    [RelayCommand]
    private void ShowMore()
    {
        // Skipping the current count appends the next page. Thumbnail loads are not awaited and
        // stop once _life is cancelled.
        foreach (var choice in _filtered.Skip(VisibleCameras.Count).Take(PageSize))
        {
            VisibleCameras.Add(choice);
            _owner.Thumbnails.LoadAsync(choice, _life.Token);
        }
        // With 40 matches, the first call shows 18 and leaves HasMore true; the third call adds
        // the last 4 and clears it.
        HasMore = VisibleCameras.Count < _filtered.Count;
        // Without a search the label counts all cameras; with one it counts only the matches.
        CameraCount = Search.Trim().Length == 0
            ? PersianDisplay.Digits(_all.Count.ToString(CultureInfo.InvariantCulture)) + " " + Loc.T("دوربین دارای مجوز")
            : PersianDisplay.Digits(_filtered.Count.ToString(CultureInfo.InvariantCulture)) + " " + Loc.T("دوربین پیدا شد");
        OnPropertyChanged(nameof(NoMatches));
    }

    public void Toggle(StreamCameraChoice choice)
    {
        if (choice.Selected)
        {
            choice.Selected = false;
            SelectedCameras.Remove(choice);
        }
        else
        {
            // At most nine cameras can be selected. At the limit the pick is refused and the error
            // message stays.
            if (SelectedCameras.Count >= 9)
            {
                Error = Loc.T("حداکثر ۹ دوربین در یک پخش.");
                return;
            }
            choice.Selected = true;
            SelectedCameras.Add(choice);
        }
        // A successful toggle clears any earlier error, including the limit message.
        Error = "";
        // Passing the current audio camera keeps it selected as long as it is still picked.
        AfterSelection(SelectedAudio?.CameraId);
    }

    [RelayCommand]
    private void Remove(StreamCameraChoice? choice)
    {
        if (choice is { Selected: true })
            Toggle(choice);
    }

    [RelayCommand]
    private void MoveEarlier(StreamCameraChoice? choice)
    {
        if (choice is null)
            return;
        var index = SelectedCameras.IndexOf(choice);
        // The first camera cannot move earlier, and an unselected one (index -1) is ignored.
        if (index > 0)
        {
            SelectedCameras.Move(index, index - 1);
            AfterSelection(SelectedAudio?.CameraId);
        }
    }

    // The order badges, the preset availability and the preview
    // all depend on what is picked and in what order, so they are refreshed
    // here, in one place, every time either changes.
    private void AfterSelection(System.Guid? audio)
    {
        // Order badges are 1-based and pass through PersianDisplay.Digits; cameras that are not
        // selected lose their badge below.
        for (var i = 0; i < SelectedCameras.Count; i++)
            SelectedCameras[i].Order = PersianDisplay.Digits((i + 1).ToString(CultureInfo.InvariantCulture));
        foreach (var choice in _all.Where(c => !c.Selected))
            choice.Order = "";
        // Copy is allowed only with exactly one camera, so it falls back to standard when the
        // count changes. Setting Preset fires OnPresetChanged, which also rebuilds the preset
        // list.
        if (Preset.Id == "copy" && SelectedCameras.Count != 1)
            Preset = StreamPresets.Find("standard");
        RefreshPresets();

        // The silent option with a null camera id is always first, so audios[0] is always a valid
        // fallback.
        var audios = new List<StreamAudioOption> { new(null, Loc.T("بدون صدا (صدای خالی ارسال می\u200cشود)")) };
        // Only selected cameras with audio enabled are offered as sound sources.
        foreach (var choice in SelectedCameras.Where(c => c.Camera.AudioEnabled))
            audios.Add(new StreamAudioOption(choice.Camera.CameraId, Loc.T("صدای دوربین") + " " + choice.Name));
        AudioOptions = audios;
        // Keep the listener the planner already had; a camera being removed
        // from the selection must not silently unmute someone else.
        SelectedAudio = audios.FirstOrDefault(o => Equals(o.CameraId, audio)) ?? audios[0];
        RefreshPreview();
        OnPropertyChanged(nameof(SelectedSummary));
        OnPropertyChanged(nameof(HasSelection));
        OnPropertyChanged(nameof(CopyUnavailable));
    }

    private void RefreshPresets()
    {
        Presets = StreamPresets.All.Select(p => new StreamPresetOption(
            p, p.Id != "copy" || SelectedCameras.Count == 1, p.Id == Preset.Id)).ToArray();
    }

    partial void OnKbpsChanged(string value) => OnPropertyChanged(nameof(RequiredUplink));

    partial void OnSelectedColumnsChanged(StreamColumnsOption value) => RefreshPreview();

    partial void OnPresetChanged(StreamPreset value)
    {
        RefreshPresets();
        OnPropertyChanged(nameof(RequiredUplink));
    }

    private void RefreshPreview()
    {
        var count = SelectedCameras.Count;
        if (count == 0)
        {
            Preview = [];
            return;
        }
        // The real 1920×1080 rectangles the worker composites, scaled down —
        // the preview is the layout, not a picture with borders drawn on it.
        var cells = StreamLayout.Cells(count, SelectedColumns?.Columns ?? 0, 1920, 1080);
        const double scale = PreviewWidth / 1920.0;
        // Each cell is inset 1 px on every side and never drawn below 4 px. For example, a 960×540
        // half-screen cell becomes 158×88 with its origin moved by 1.
        Preview = cells.Select((cell, i) => new StreamPreviewCell(
            cell.X * scale + 1, cell.Y * scale + 1,
            Math.Max(4, cell.Width * scale - 2), Math.Max(4, cell.Height * scale - 2),
            SelectedCameras[i].Name, SelectedCameras[i].Order)).ToArray();
    }

    // Kept as one place so saving and testing always describe the same thing.
    private StreamTarget Build() => new(
        _original?.Id ?? "",
        Name.Trim(),
        Service.Id,
        ServerUrl.Trim(),
        Key.Trim().Length > 0 ? Key.Trim() : _original is not null && HasSavedKey ? null : "",
        _original?.Enabled ?? false,
        AutoResume,
        SelectedCameras.Select(c => c.Camera.CameraId).ToArray(),
        SelectedColumns?.Columns ?? 0,
        SelectedAudio?.CameraId,
        Preset.Id,
        Advanced && int.TryParse(Kbps, NumberStyles.Integer, CultureInfo.InvariantCulture, out var kbps) ? kbps : 0,
        Advanced && Fps25 ? 25 : 0,
        false,
        Encoder);

    [RelayCommand]
    private async Task SaveAsync()
    {
        // At least one camera is required. The check happens before Saving is set, so the flag
        // cannot stay on.
        if (SelectedCameras.Count == 0)
        {
            Error = Loc.T("دست\u200cکم یک دوربین انتخاب کنید.");
            return;
        }
        // Saving also turns off CanTest through OnSavingChanged.
        Saving = true;
        Error = "";
        try
        {
            // Build sends a null key when the field is blank and an existing target has a saved
            // key, and an empty key when there is none. Bitrate and fps overrides are sent only
            // while Advanced is on.
            await _agent.SaveStreamAsync(Build());
            // The owner is told only after the agent has accepted the target.
            await _owner.SavedAsync();
        }
        catch (AgentApiException ex)
        {
            // Agent API errors show their own message through Loc.T; any other failure shows a
            // fixed message.
            Error = Loc.T(ex.Message);
        }
        catch (Exception)
        {
            Error = Loc.T("ذخیرهٔ مقصد پخش انجام نشد.");
        }
        finally
        {
            // Saving is reset even when the save fails.
            Saving = false;
        }
    }

    [RelayCommand]
    private void Cancel() => _owner.CloseEditor();

    [RelayCommand]
    private async Task TestAsync()
    {
        // A test requested while one is running or while saving is ignored.
        if (!CanTest)
            return;
        if (SelectedCameras.Count == 0)
        {
            Error = Loc.T("دست\u200cکم یک دوربین انتخاب کنید.");
            return;
        }
        Error = "";
        // A new test model replaces the previous one and raises HasTest and CanTest through
        // OnTestChanged.
        Test = new StreamTestViewModel(_agent);
        await Test.RunAsync(new StreamTestRequest(Build(), WithCameras));
        // Test.Running is not observed here, so CanTest is raised again once the run completes.
        OnPropertyChanged(nameof(CanTest));
    }

    partial void OnTestChanged(StreamTestViewModel? value)
    {
        OnPropertyChanged(nameof(HasTest));
        OnPropertyChanged(nameof(CanTest));
    }

    partial void OnErrorChanged(string value) => OnPropertyChanged(nameof(HasError));

    partial void OnSavingChanged(bool value) => OnPropertyChanged(nameof(CanTest));

    // Persian digits typed in the search box are matched as Latin digits.
    private static string Normalize(string word) =>
        new(word.Select(c => c is >= '\u06f0' and <= '\u06f9' ? (char)('0' + c - '\u06f0') : c).ToArray());
}
