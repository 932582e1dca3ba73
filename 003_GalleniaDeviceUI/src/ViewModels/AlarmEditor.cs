/*
 * Edits one alarm rule through a form: which triggers fire it, which cameras and monitoring zones
 * it covers, when it is active, and where it is announced. The constructor copies the rule and the
 * owner's zones, cameras, folders and recipients into observable state. Checkbox and property
 * changes then raise OnPropertyChanged for the derived flags the view binds to. Camera choice runs
 * through a filtered, paged gallery that RefreshGallery rebuilds. Zone drawing opens per camera
 * with OpenZonesAsync, edits working rows, and commits them to the editor's own zone list only in
 * FinishZones. Build checks the form and returns a new AlarmRule, throwing
 * InvalidOperationException with a Persian message at the first invalid field.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// ویرایشگر یک قاعدهٔ هشدار: گام‌های فارسی – چه شود، کدام دوربین(ها)،
/// کی، و به چه مقصدی.
/// </summary>
public sealed partial class AlarmEditor : ObservableObject, IDisposable
{
    /// <summary>
    /// Source of licensing, cameras, folders, recipients, thumbnails and the snapshot agent;
    /// nothing is written back to it here.
    /// </summary>
    private readonly AlarmsViewModel _owner;
    /// <summary>
    /// Per-camera zone lists copied from the owner; FinishZones replaces one camera's entry and
    /// Build reads zone ids from it.
    /// </summary>
    private readonly List<AlarmCameraZones> _zones;
    /// <summary>
    /// Ids of zones that take part in this alarm, compared ordinally; FinishZones removes ids that
    /// no longer exist in _zones.
    /// </summary>
    private readonly HashSet<string> _selectedZones;
    /// <summary>
    /// Carried unchanged into the AlarmRule that Build returns.
    /// </summary>
    private readonly bool _enabled;

    /// <summary>شناسهٔ هشدار در حال ویرایش.</summary>
    public string Id { get; }
    /// <summary>ردیف تازه؟ ساخت یا ویرایش موجود.</summary>
    public bool IsNew { get; }
    /// <summary>عنوان پنجره/کارت جزئیات.</summary>
    public string Title => IsNew ? "هشدار جدید" : "ویرایش هشدار";

    [ObservableProperty] private string _name;
    [ObservableProperty] private string _severity;
    /// <summary>
    /// These three bools act as radio buttons over the one Severity string; setting any of them to
    /// false does nothing, so only the newly checked button changes the value.
    /// </summary>
    public bool IsNormal { get => Severity == "normal"; set { if (value) Severity = "normal"; } }
    public bool IsImportant { get => Severity == "important"; set { if (value) Severity = "important"; } }
    public bool IsCritical { get => Severity == "critical"; set { if (value) Severity = "critical"; } }

    /// <summary>
    /// Severity is the single source, so every change re-notifies all three bools and the other two
    /// buttons clear.
    /// </summary>
    partial void OnSeverityChanged(string value)
    {
        OnPropertyChanged(nameof(IsNormal));
        OnPropertyChanged(nameof(IsImportant));
        OnPropertyChanged(nameof(IsCritical));
    }

    // ——— چه می‌خواهیم بدانیم؟ ———
    /// <summary>گروه‌های رویداد برای انتخاب در ساختن هشدار.</summary>
    public IReadOnlyList<AlarmTriggerGroup> TriggerGroups { get; }

    private IEnumerable<AlarmChoice> TriggerChoices
        => TriggerGroups.SelectMany(g => g.Choices);
    /// <summary>
    /// Recomputed on each read from the checkboxes, so flags derived from it only refresh in the
    /// view when TriggersChanged re-notifies them.
    /// </summary>
    private string[] SelectedTriggers => TriggerChoices.Where(c => c.Selected).Select(c => c.Key).ToArray();

    // ——— کدام دوربین؟ ———
    /// <summary>کاشی‌های دوربین‌ها برای انتخاب در هشدار.</summary>
    public IReadOnlyList<AlarmCameraTile> Tiles { get; }
    /// <summary>
    /// Starts true when the rule stores no camera list; while it is true, the selection count and
    /// summary count only live tiles.
    /// </summary>
    [ObservableProperty] private bool _allCameras;
    /// <summary>
    /// Holds the current page of the filtered tiles, at most GalleryPageSize of them.
    /// </summary>
    [ObservableProperty] private IReadOnlyList<AlarmCameraTile> _pageTiles = Array.Empty<AlarmCameraTile>();
    [ObservableProperty] private string _cameraSearch = "";
    /// <summary>
    /// Holds one of "live", "selected" or "all"; ShowCameras ignores any other value.
    /// </summary>
    [ObservableProperty] private string _cameraFilter = "live";
    /// <summary>
    /// The first folder is always the "all folders" entry, so real folders exist only when there is
    /// more than one item.
    /// </summary>
    public bool HasFolders => Folders.Count > 1;
    public bool FilterLive => CameraFilter == "live";
    public bool FilterSelected => CameraFilter == "selected";
    public bool FilterAll => CameraFilter == "all";
    public ObservableCollection<AlarmFolderChoice> Folders { get; } = [];
    /// <summary>
    /// A null Id, as on the "all folders" entry, turns off group filtering in RefreshGallery.
    /// </summary>
    private AlarmFolderChoice? _folder;
    public const int GalleryPageSize = 18;
    /// <summary>
    /// Tiles that passed the last RefreshGallery across all pages; SelectShown acts on this whole
    /// set, not just the visible page.
    /// </summary>
    private AlarmCameraTile[] _filtered = Array.Empty<AlarmCameraTile>();
    [ObservableProperty] private int _galleryPage;
    /// <summary>
    /// Ceiling division with a floor of one: 40 tiles give (40 + 17) / 18 = 3 pages. Zero tiles
    /// still give 1, so the clamp in RefreshGallery never gets a negative upper bound.
    /// </summary>
    public int GalleryPageCount => Math.Max(1, (_filtered.Length + GalleryPageSize - 1) / GalleryPageSize);
    public bool HasGalleryPages => GalleryPageCount > 1;
    public bool CanPreviousGalleryPage => GalleryPage > 0;
    public bool CanNextGalleryPage => GalleryPage + 1 < GalleryPageCount;
    /// <summary>
    /// Shows the 1-based page number, with its digits converted by PersianDisplay.Digits.
    /// </summary>
    public string GalleryPageText => PersianDisplay.Digits(string.Create(CultureInfo.InvariantCulture, $"صفحهٔ {GalleryPage + 1} از {GalleryPageCount}"));
    public bool NoGalleryMatches => _filtered.Length == 0;
    /// <summary>تعداد دوربین‌های انتخاب‌شده.</summary>
    public int SelectedCameraCount => AllCameras ? Tiles.Count(t => t.Live) : Tiles.Count(t => t.Selected);
    /// <summary>متن انتخاب دوربین‌ها.</summary>
    public string SelectionText => AllCameras
        ? $"{Loc.T("همهٔ دوربین‌ها")} ({PersianDisplay.Digits(Tiles.Count(t => t.Live).ToString(CultureInfo.InvariantCulture))})"
        : $"{PersianDisplay.Digits(SelectedCameraCount.ToString(CultureInfo.InvariantCulture))} {Loc.T("دوربین انتخاب شد")}";
    /// <summary>کاشی‌های محدودی از انتخاب برای نمایش در سینی.</summary>
    public IReadOnlyList<AlarmCameraTile> SelectedTray => AllCameras
        ? Array.Empty<AlarmCameraTile>()
        : Tiles.Where(t => t.Selected).Take(12).ToArray();
    /// <summary>برچسب تعداد دوربین‌های مخفی در سینی.</summary>
    public string? TrayMore
    {
        get
        {
            if (AllCameras)
                return null;

            var selected = Tiles.Count(t => t.Selected);
            // The tray shows at most 12 tiles, so 15 selected cameras give "+3". Twelve or fewer
            // return null and hide the label.
            return selected <= 12 ? null : "+" + PersianDisplay.Digits((selected - 12).ToString(CultureInfo.InvariantCulture));
        }
    }
    /// <summary>یک دوربین یا بیشتر انتخاب شده؟</summary>
    public bool HasTray => SelectedTray.Count > 0;
    public bool MelbeliaLicensed => _owner.MelbeliaLicensed;
    public bool NoMelbeliaRecipients => MelbeliaChoices.Count == 0;
    /// <summary>
    /// UsesCameras, UsesZones and UsesPicture test the selected trigger keys with the AlarmTriggers
    /// predicates; Build uses the first two to decide whether cameras and zones are written.
    /// </summary>
    public bool UsesCameras => SelectedTriggers.Any(AlarmTriggers.Camera);
    public bool UsesZones => SelectedTriggers.Any(AlarmTriggers.Zoned);
    public bool UsesPicture => SelectedTriggers.Any(AlarmTriggers.Picture);

    /// <summary>
    /// Each tile refreshes, because how it looks may depend on AllCameras, and then the computed
    /// selection summary is re-notified.
    /// </summary>
    partial void OnAllCamerasChanged(bool value)
    {
        foreach (var tile in Tiles)
            tile.Refresh();
        SelectionChanged();
    }

    /// <summary>
    /// A search or filter change rebuilds the gallery from the first page.
    /// </summary>
    partial void OnCameraSearchChanged(string value) => RefreshGallery(true);

    partial void OnCameraFilterChanged(string value) => RefreshGallery(true);

    // ——— چه زمانی؟ ———
    /// <summary>پنجره‌های زمانی هشدار.</summary>
    public ObservableCollection<AlertScheduleRow> Schedule { get; } = [];
    [ObservableProperty] private bool _always;
    [ObservableProperty] private bool _armedOnly;

    // ——— کجا اعلام شود؟ ———
    [ObservableProperty] private bool _melbelia;
    [ObservableProperty] private bool _melbeliaAll;
    /// <summary>گیرندگان ویسپا برای مقصد عمومی.</summary>
    public ObservableCollection<AlarmChoice> MelbeliaChoices { get; } = [];
    [ObservableProperty] private bool _photo;
    [ObservableProperty] private bool _live;
    [ObservableProperty] private bool _liveSound;
    [ObservableProperty] private bool _app;
    /// <summary>
    /// The clip length is offered only when Melbelia is on and a zoned trigger or "fence" is
    /// selected; otherwise Build writes zero seconds.
    /// </summary>
    public bool ShowClip => Melbelia && SelectedTriggers.Any(t => AlarmTriggers.Zoned(t) || t == "fence");
    /// <summary>گزینه‌های مدت کلیپ پیام هشدار.</summary>
    public IReadOnlyList<AlertClipChoice> Clips { get; } =
    [
        new(0, "بدون کلیپ"), new(10, "۱۰ ثانیه"), new(20, "۲۰ ثانیه"), new(30, "۳۰ ثانیه"),
    ];
    [ObservableProperty] private AlertClipChoice _clip;
    /// <summary>
    /// Cooldown, cap, offline minutes, groups and plates are kept as the text the user types; Build
    /// converts them at the end.
    /// </summary>
    [ObservableProperty] private string _cooldown;
    [ObservableProperty] private string _cap;
    public bool ShowOffline => SelectedTriggers.Contains("offline");
    [ObservableProperty] private string _offlineMinutes;
    public bool ShowGroups => SelectedTriggers.Contains("known");
    [ObservableProperty] private string _groups;
    public bool ShowPlates => SelectedTriggers.Contains("plate");
    [ObservableProperty] private string _plates;
    /// <summary>
    /// The recipient checklist appears only when Melbelia is on, specific recipients are wanted and
    /// at least one recipient exists.
    /// </summary>
    public bool ShowMelbeliaChoices => Melbelia && !MelbeliaAll && MelbeliaChoices.Count > 0;

    /// <summary>
    /// ShowClip and the recipient list both depend on Melbelia.
    /// </summary>
    partial void OnMelbeliaChanged(bool value)
    {
        OnPropertyChanged(nameof(ShowClip));
        OnPropertyChanged(nameof(ShowMelbeliaChoices));
    }

    partial void OnMelbeliaAllChanged(bool value) => OnPropertyChanged(nameof(ShowMelbeliaChoices));

    /// <summary>سازندهٔ ویرایشگر قاعده‌های هشدار.</summary>
    public AlarmEditor(AlarmsViewModel owner, AlarmRule rule, bool isNew)
    {
        _owner = owner;
        Id = rule.Id;
        IsNew = isNew;
        // An existing rule keeps its enabled flag, while a new rule is always built enabled.
        _enabled = rule.Enabled || isNew;
        // ناحیه‌ها در ویرایشگر کپی می‌شوند تا ذخیره تا تأیید قطعی نشود.
        _zones = owner.Zones.Select(z => z with { Zones = z.Zones.ToArray() }).ToList();
        _name = rule.Name;
        // An unknown stored severity falls back to "important", so one radio button is always
        // checked.
        _severity = AlarmTriggers.Severities.Contains(rule.Severity) ? rule.Severity : "important";

        // Builds one trigger checkbox. A trigger with no feature, or a licensed one, gets a true
        // fourth argument, and so does any trigger the rule already uses. Otherwise it carries a
        // note naming the missing module. The null-forgiving feature! is reached only when a
        // feature exists, because licensed is true when it is null.
        AlarmChoice MakeChoice(string key)
        {
            var feature = AlarmTriggers.Feature(key);
            var licensed = feature == null || owner.FeatureLicensed(feature);
            var choice = new AlarmChoice(key, AlarmTriggers.Name(key), rule.Triggers.Contains(key),
                licensed || rule.Triggers.Contains(key),
                licensed ? null : LicenseEntryRow.Translated(
                    Loc.T("نیاز به ماژول ") + Loc.T(ModuleFeatures.Name(feature!))));
            // Every trigger checkbox reports changes through TriggersChanged.
            choice.Changed += TriggersChanged;
            return choice;
        }

        // گام ۱: چه می‌خواهیم بدانیم؟ – چند گروه کوچک و قابل اعتماد.
        TriggerGroups =
        [
            new("در تصویر دوربین", new[]
            {
                "person", "animal", "vehicle",
                "motion", "tamper", "fence",
            }.Select(MakeChoice).ToArray()),
            new("پردازش تصویر", new[]
            {
                "known", "unknown", "plate",
            }.Select(MakeChoice).ToArray()),
            new("دوربین و ضبط", new[]
            {
                "offline", "online", "recording",
            }.Select(MakeChoice).ToArray()),
            new("دستگاه", new[]
            {
                "disk", "disk-health", "boot", "shutdown",
                "login", "export",
            }.Select(MakeChoice).ToArray()),
        ];
        // An empty camera list in the stored rule means all cameras.
        _allCameras = rule.Cameras.Length == 0;
        _selectedZones = rule.Zones.ToHashSet(StringComparer.Ordinal);
        // A tile starts selected when the rule lists its channel.
        Tiles = owner.Cameras.Select(c => new AlarmCameraTile(this, c, owner.CameraName(c.Channel),
            rule.Cameras.Contains(c.Channel))).ToArray();
        foreach (var tile in Tiles)
            UpdateZoneText(tile);
        // گام ۲: کدام دوربین(ها)؟
        var all = new AlarmFolderChoice(null, Loc.T("همهٔ پوشه‌ها"), Tiles.Count) { Active = true };
        Folders.Add(all);
        _folder = all;
        // Only groups that hold at least one tile get a folder, ordered by Order and then by
        // ordinal name, each labelled with its tile count.
        foreach (var group in owner.Groups.Where(g => Tiles.Any(t => t.GroupId == g.Id))
            .OrderBy(g => g.Order).ThenBy(g => g.Name, StringComparer.Ordinal))
            Folders.Add(new AlarmFolderChoice(group.Id, group.Name,
                Tiles.Count(t => t.GroupId == group.Id)));
        // The backing field is set directly, without the change handler, so that selected but
        // offline cameras stay visible; the last constructor line builds the gallery.
        if (Tiles.Any(t => t.Selected && !t.Live)) _cameraFilter = "all";
        // گام ۳: چه زمانی؟ با پنجرهٔ امن ۷ شب تا ۷ صبح.
        _always = rule.Schedule.Length == 0;
        // With no stored schedule, default rows cover days 6, 0 to 5, each enabled from 19:00 to
        // 07:00. They only take effect if the user unchecks Always.
        var windows = rule.Schedule.Length != 0
            ? AlertScheduleRow.Rows(rule.Schedule)
            : new[] { 6, 0, 1, 2, 3, 4, 5 }.Select(d => new AlertScheduleRow(
                d, true, PersianDisplay.Digits("19:00"), PersianDisplay.Digits("07:00")));
        foreach (var row in windows) Schedule.Add(row);
        _armedOnly = rule.ArmedOnly;
        _melbelia = rule.Destinations.Melbelia;
        _live = rule.Destinations.Live;
        _liveSound = rule.Destinations.LiveSound;
        _app = rule.Destinations.App;
        // An empty recipient list means all Melbelia recipients.
        _melbeliaAll = rule.Destinations.MelbeliaRecipients.Length == 0;
        // Every known recipient becomes a checkbox, checked when its ChatId is in the rule's list.
        foreach (var recipient in owner.Recipients)
            MelbeliaChoices.Add(new(recipient.ChatId, recipient.Name,
                rule.Destinations.MelbeliaRecipients.Contains(recipient.ChatId), true, null));
        _photo = rule.Photo;
        // Falls back to the zero-second option when the stored ClipSeconds matches none of the
        // Clips.
        _clip = Clips.FirstOrDefault(c => c.Seconds == rule.ClipSeconds) ?? Clips[0];
        // Numbers are shown with Persian digits; Build reads them back through
        // AlertScheduleRow.Number.
        _cooldown = PersianDisplay.Digits(rule.CooldownSeconds.ToString(CultureInfo.InvariantCulture));
        _cap = PersianDisplay.Digits(rule.DailyCap.ToString(CultureInfo.InvariantCulture));
        _offlineMinutes = PersianDisplay.Digits(rule.OfflineMinutes.ToString(CultureInfo.InvariantCulture));
        // Joined with the Persian comma, which Split accepts along with the Latin comma and
        // newline.
        _groups = string.Join("، ", rule.Groups);
        _plates = string.Join("، ", rule.Plates);
        RefreshGallery(true);
    }

    private void RefreshGallery(bool resetPage = false)
    {
        // The search text is passed through AlertScheduleRow.Latin and lowercased invariantly
        // before each tile is matched.
        var query = AlertScheduleRow.Latin(CameraSearch.Trim()).ToLowerInvariant();
        // A tile passes when it matches the search, lies in the active folder (or no folder id is
        // set) and fits the filter; "selected" tests Chosen, and "all" lets every tile through.
        _filtered = Tiles.Where(t => t.Matches(query)
            && (_folder?.Id is not { } folder || t.GroupId == folder)
            && CameraFilter switch
            {
                "live" => t.Live,
                "selected" => t.Chosen,
                _ => true,
            }).ToArray();
        // Filter and folder changes pass true; the paging commands keep the page they just set.
        if (resetPage) GalleryPage = 0;
        // Keeps the page in range when the set shrinks: on page index 2, a drop to 20 tiles leaves
        // 2 pages, so the page becomes 1.
        GalleryPage = Math.Clamp(GalleryPage, 0, GalleryPageCount - 1);
        // چند ۱۰۰ دوربین هرگز یک‌جا ساخته نمی‌شوند؛ یک صفحهٔ کم‌تصویر.
        PageTiles = _filtered.Skip(GalleryPage * GalleryPageSize).Take(GalleryPageSize).ToArray();
        // These properties are computed from _filtered, GalleryPage or CameraFilter and have no
        // notifications of their own.
        foreach (var name in new[] { nameof(GalleryPageCount), nameof(HasGalleryPages), nameof(CanPreviousGalleryPage),
            nameof(CanNextGalleryPage), nameof(GalleryPageText), nameof(NoGalleryMatches),
            nameof(FilterLive), nameof(FilterSelected), nameof(FilterAll), nameof(HasFolders) })
            OnPropertyChanged(name);
        // Thumbnails are requested only for the visible page.
        _owner.LoadThumbnailsAsync(PageTiles);
    }

    /// <summary>
    /// The selection summary properties are computed on read, so they must be re-notified after any
    /// change to tile selection.
    /// </summary>
    internal void SelectionChanged()
    {
        foreach (var name in new[] { nameof(SelectedCameraCount), nameof(SelectionText),
            nameof(SelectedTray), nameof(TrayMore), nameof(HasTray) })
            OnPropertyChanged(name);
    }

    [RelayCommand]
    private void ShowCameras(string filter)
    {
        if (filter is "live" or "selected" or "all")
            CameraFilter = filter;
    }
    [RelayCommand]
    private void ChooseFolder(AlarmFolderChoice folder)
    {
        // Exactly the chosen folder, compared by reference, is marked active.
        foreach (var item in Folders)
            item.Active = ReferenceEquals(item, folder);
        _folder = folder;
        RefreshGallery(true);
    }
    [RelayCommand]
    private void PreviousGalleryPage()
    {
        if (CanPreviousGalleryPage)
        {
            // Moves the page first, then rebuilds PageTiles without resetting to page 0.
            GalleryPage--;
            RefreshGallery();
        }
    }
    [RelayCommand]
    private void NextGalleryPage()
    {
        if (CanNextGalleryPage)
        {
            GalleryPage++;
            RefreshGallery();
        }
    }
    [RelayCommand]
    private void SelectShown()
    {
        // AllCameras is turned off first, so the explicit tile selection is what counts.
        AllCameras = false;
        foreach (var tile in _filtered) tile.Selected = true;
    }
    [RelayCommand]
    private void ClearCameras()
    {
        AllCameras = false;
        foreach (var tile in Tiles) tile.Selected = false;
    }
    [RelayCommand]
    private void Unselect(AlarmCameraTile tile) => tile.Selected = false;

    // ——— نواحی پایش دوربین ———

    private void UpdateZoneText(AlarmCameraTile tile)
    {
        // Counts this camera's zones that are in _selectedZones; a camera with no zone entry
        // counts 0 and is shown as the whole image.
        var count = _zones.FirstOrDefault(z => z.Channel == tile.Channel)?.Zones.Count(z => _selectedZones.Contains(z.Id)) ?? 0;
        tile.HasZones = count > 0;
        tile.ZoneText = count == 0 ? Loc.T("کل تصویر") : Loc.T(PersianDisplay.Digits($"{count} ناحیه"));
    }

    private void TriggersChanged()
    {
        foreach (var name in new[] { nameof(UsesCameras), nameof(UsesZones), nameof(UsesPicture), nameof(ShowClip),
            nameof(ShowOffline), nameof(ShowGroups), nameof(ShowPlates) })
            OnPropertyChanged(name);
        // Only tiles on the current page refresh; the others are rebuilt when their page is shown.
        foreach (var tile in PageTiles)
            tile.Refresh();
    }

    /// <summary>
    /// With AllCameras, every tile's channel is returned, live or not.
    /// </summary>
    private int[] SelectedChannels => AllCameras
        ? Tiles.Select(t => t.Channel).ToArray()
        : Tiles.Where(t => t.Selected).Select(t => t.Channel).ToArray();

    /// <summary>
    /// Returns only the cameras that have at least one zone.
    /// </summary>
    internal IEnumerable<AlarmCameraZones> WorkingZones() => _zones.Where(z => z.Zones.Length > 0);

    // ——— ویرایشگر ناحیه ———
    public bool IsDrawing => Drawing != null;
    public bool HasCurrentZone => CurrentZone != null;

    /// <summary>ناحیه‌های دوربینی که در حال طراحی است.</summary>
    public ObservableCollection<AlarmZoneRow> DrawingZones { get; } = [];

    [ObservableProperty] private AlarmCameraTile? _drawing;
    [ObservableProperty] private Bitmap? _drawingFrame;
    [ObservableProperty] private string? _drawingError;
    [ObservableProperty] private AlarmZoneRow? _currentZone;
    private CancellationTokenSource? _frameLoad;

    partial void OnDrawingChanged(AlarmCameraTile? value) => OnPropertyChanged(nameof(IsDrawing));

    /// <summary>
    /// Moves the Current marker from the old row to the new one, and re-notifies CurrentBoxes
    /// because it reads through CurrentZone.
    /// </summary>
    partial void OnCurrentZoneChanged(AlarmZoneRow? oldValue, AlarmZoneRow? newValue)
    {
        if (oldValue != null) oldValue.Current = false;
        if (newValue != null) newValue.Current = true;
        OnPropertyChanged(nameof(CurrentBoxes));
        OnPropertyChanged(nameof(HasCurrentZone));
    }

    /// <summary>کادرهای همان ناحیهٔ پایش ویرایش‌شونده.</summary>
    public MotionMask[] CurrentBoxes
    {
        get => CurrentZone?.Boxes ?? Array.Empty<MotionMask>();
        // Keeps at most 16 boxes on the current zone; with no current zone, the value is dropped.
        set { if (CurrentZone is { } z) { z.Boxes = value.Take(16).ToArray(); OnPropertyChanged(); } }
    }

    /// <summary>
    /// Fills working rows from the copied zones, each row marked in the alarm when its id is
    /// selected. It creates a first zone when the camera has none, then loads the snapshot.
    /// </summary>
    internal async Task OpenZonesAsync(AlarmCameraTile camera)
    {
        Drawing = camera;
        DrawingError = null;
        DrawingZones.Clear();
        foreach (var zone in _zones.FirstOrDefault(z => z.Channel == camera.Channel)?.Zones ?? Array.Empty<AlarmZone>())
            DrawingZones.Add(new AlarmZoneRow(this, zone.Id, zone.Name, zone.Boxes, _selectedZones.Contains(zone.Id)));
        CurrentZone = DrawingZones.FirstOrDefault();
        if (CurrentZone == null) AddZone();
        await RefreshFrameAsync();
    }

    /// <summary>یک ناحیهٔ جدید (حداکثر شانزده ناحیه برای هر دوربین).</summary>
    [RelayCommand]
    private void AddZone()
    {
        // At 16 zones the command only shows an error.
        if (DrawingZones.Count >= 16)
        {
            DrawingError = "حداکثر ۱۶ ناحیه برای هر دوربین.";
            return;
        }
        // The id is "z" plus the first 10 hex digits of a new GUID. The name is numbered count +
        // 1, so a third zone becomes zone 3. It starts in the alarm with no boxes.
        var zone = new AlarmZoneRow(this, "z" + Guid.NewGuid().ToString("N")[..10],
            Loc.T("ناحیهٔ " + PersianDisplay.Digits((DrawingZones.Count + 1).ToString(CultureInfo.InvariantCulture))),
            Array.Empty<MotionMask>(), true);
        DrawingZones.Add(zone);
        CurrentZone = zone;
    }

    /// <summary>
    /// The id leaves _selectedZones at once, but _zones changes only in FinishZones.
    /// </summary>
    internal void RemoveZone(AlarmZoneRow zone)
    {
        DrawingZones.Remove(zone);
        _selectedZones.Remove(zone.Id);
        if (ReferenceEquals(CurrentZone, zone))
            CurrentZone = DrawingZones.FirstOrDefault();
    }

    [RelayCommand]
    private void ClearZone() => CurrentBoxes = Array.Empty<MotionMask>();

    /// <summary>تازهسازی عکس زندهٔ دوربین روی بوم طراحی.</summary>
    [RelayCommand]
    private async Task RefreshFrameAsync()
    {
        if (Drawing is not { } camera) return;
        // The previous load is cancelled and disposed, so only the newest request can set the
        // frame; each load has a 12-second limit.
        _frameLoad?.Cancel();
        _frameLoad?.Dispose();
        var load = _frameLoad = new CancellationTokenSource(TimeSpan.FromSeconds(12));
        try
        {
            var data = await _owner.Agent.GetCameraSnapshotAsync(camera.Channel, load.Token);
            // The bitmap is decoded off the UI thread.
            var frame = await Task.Run(() => { using var stream = new MemoryStream(data); return new Bitmap(stream); }, load.Token);
            // A frame that arrives after cancellation, or after the editor has switched to another
            // camera, is disposed and not shown.
            if (load.IsCancellationRequested || !ReferenceEquals(Drawing, camera)) { frame.Dispose(); return; }
            // The new frame is set before the old one is disposed, so the view never holds a
            // disposed bitmap.
            var old = DrawingFrame;
            DrawingFrame = frame;
            old?.Dispose();
            DrawingError = null;
        }
        catch (OperationCanceledException) { }
        catch (Exception) { DrawingError = "تصویر دوربین دریافت نشد؛ «تازه‌سازی تصویر» را بزنید."; }
    }

    [RelayCommand]
    private void FinishZones()
    {
        if (Drawing is not { } camera) return;
        // Zones without boxes are dropped. A blank name gets a default, and other names are
        // trimmed and cut to 40 characters.
        var saved = DrawingZones.Where(z => z.Boxes.Length > 0)
            .Select(z => new AlarmZone(z.Id, string.IsNullOrWhiteSpace(z.Name) ? "ناحیه" : z.Name.Trim()[..Math.Min(40, z.Name.Trim().Length)],
                z.Boxes))
            .ToArray();
        // The camera's entry is replaced as a whole and left out when no zone has boxes.
        _zones.RemoveAll(z => z.Channel == camera.Channel);
        if (saved.Length > 0) _zones.Add(new AlarmCameraZones(camera.Channel, saved));
        // A zone stays in the alarm only if it is marked InAlarm and has boxes.
        foreach (var zone in DrawingZones)
            if (zone.InAlarm && zone.Boxes.Length > 0) _selectedZones.Add(zone.Id);
            else _selectedZones.Remove(zone.Id);
        // Removes selected ids whose zone no longer exists under any camera.
        foreach (var id in _selectedZones.Where(id => _zones.All(c => c.Zones.All(z => z.Id != id))).ToArray())
            _selectedZones.Remove(id);
        UpdateZoneText(camera);
        CloseZones();
    }

    [RelayCommand]
    private void CloseZones()
    {
        // Cancels a pending snapshot; its token source is disposed by the next RefreshFrameAsync.
        _frameLoad?.Cancel();
        Drawing = null;
        CurrentZone = null;
        DrawingZones.Clear();
        var old = DrawingFrame;
        DrawingFrame = null;
        old?.Dispose();
    }

    /// <summary>آزاد کردن تصویر چندمگابایتی طراحی.</summary>
    public void Dispose() => CloseZones();

    /// <summary>خلاصهٔ روزها و ساعت‌ها به فارسی برای جدول.</summary>
    public static string ScheduleText(AlertWindow[] schedule)
    {
        // Turns minutes since midnight into HH:mm: 1140 gives 19:00 and 420 gives 07:00.
        static string Clock(int minute) => PersianDisplay.Digits($"{minute / 60:00}:{minute % 60:00}");

        if (schedule.Length == 0)
            return "همیشه";
        var first = schedule[0];
        // When all windows share one time range, the text gives the range and then "every day" for
        // 7 distinct days, or the count of days. Five nights of 1140 to 420 give 19:00 to 07:00 on
        // 5 days. Mixed ranges get a generic weekly label.
        if (schedule.All(w => w.StartMinute == first.StartMinute && w.EndMinute == first.EndMinute))
            return Clock(first.StartMinute) + " تا " + Clock(first.EndMinute)
                + (schedule.Select(w => w.Day).Distinct().Count() == 7
                    ? "، هر روز"
                    : "، " + PersianDisplay.Digits(schedule.Select(w => w.Day).Distinct().Count().ToString(CultureInfo.InvariantCulture)) + " روز هفته");
        return "برنامهٔ هفتگی";
    }

    /// <summary>ساخت از فرم فارسی؛ خطا به‌وضوح فارسی.</summary>
    public AlarmRule Build()
    {
        // Checks run in form order, name first, and the first failure throws.
        var name = Name.Trim();
        if (name.Length == 0)
            throw new InvalidOperationException("برای هشدار یک نام بنویسید؛ مثلاً «نفوذ شبانه».");
        if (name.Length > 60)
            throw new InvalidOperationException("نام هشدار حداکثر ۶۰ حرف است.");
        var triggers = SelectedTriggers;
        if (triggers.Length == 0)
            throw new InvalidOperationException("دست‌کم یک رویداد انتخاب کنید.");
        // Channels are kept only when a camera trigger is selected and AllCameras is off; an empty
        // array means all cameras.
        var cameras = triggers.Any(AlarmTriggers.Camera) && !AllCameras ? SelectedChannels : Array.Empty<int>();
        if (triggers.Any(AlarmTriggers.Camera) && !AllCameras && cameras.Length == 0)
            throw new InvalidOperationException("دست‌کم یک دوربین انتخاب کنید، یا «همهٔ دوربین‌ها» را بزنید.");
        // Always gives an empty schedule; otherwise only enabled rows are built.
        var schedule = Always
            ? Array.Empty<AlertWindow>()
            : Schedule.Where(s => s.Enabled).Select(s => s.Build()).ToArray();
        if (!Always && schedule.Length == 0)
            throw new InvalidOperationException("برای ساعت‌های مشخص، دست‌کم یک روز را انتخاب کنید.");
        // Zone ids are limited to selected channels, which are all channels when AllCameras is on,
        // and are written only when a zoned trigger is selected.
        var channels = SelectedChannels.ToHashSet();
        var zones = !UsesZones ? Array.Empty<string>() : _zones
            .Where(c => channels.Contains(c.Channel)).SelectMany(c => c.Zones).Select(z => z.Id)
            .Where(_selectedZones.Contains).ToArray();
        var melbelia = Melbelia && !MelbeliaAll
            ? MelbeliaChoices.Where(c => c.Selected).Select(c => c.Key).ToArray()
            : Array.Empty<string>();
        // Specific Melbelia recipients require at least one chosen.
        if (Melbelia && !MelbeliaAll && melbelia.Length == 0)
            throw new InvalidOperationException("گیرندگان ویسپا را انتخاب کنید، یا «همهٔ گیرندگان» را بزنید.");
        // AllCameras follows from the empty list, so a rule with no camera trigger is stored as
        // covering all cameras. LiveSound is kept only when Live is on.
        var rule = new AlarmRule(Id, name, _enabled)
        {
            Severity = Severity,
            Triggers = triggers,
            Cameras = cameras,
            AllCameras = cameras.Length == 0,
            Zones = zones,
            Schedule = schedule,
            ArmedOnly = ArmedOnly,
            Destinations = new()
            {
                Melbelia = Melbelia,
                MelbeliaRecipients = melbelia,
                Live = Live,
                LiveSound = Live && LiveSound,
                App = App,
            },
            Photo = Photo,
            ClipSeconds = ShowClip ? Clip?.Seconds ?? 0 : 0,
            CooldownSeconds = AlertScheduleRow.Number(Cooldown, 0, 86400),
            DailyCap = AlertScheduleRow.Number(Cap, 1, 1000),
            OfflineMinutes = AlertScheduleRow.Number(OfflineMinutes, 1, 1440),
            Groups = Split(Groups),
            Plates = Split(Plates),
        };
        return rule;
    }

    /// <summary>
    /// Splits on Latin comma, Persian comma or newline, trimming entries and dropping empty ones.
    /// </summary>
    private static string[] Split(string value)
        => value.Split([',', '،', '\n'], StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
}
