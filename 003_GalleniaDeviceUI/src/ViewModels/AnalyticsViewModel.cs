/*
 * Runs an analytics screen with three tabs: an event feed (tab 0), a people list for admins (tab
 * 1) and a daily attendance table (tab 2). SetActive creates the CancellationTokenSource _context
 * and starts a 3-second DispatcherTimer, and each tick calls RefreshAsync. RefreshAsync reads the
 * processing status, then either loads people or attendance for tabs 1 and 2, or reconciles
 * cameras, events and thumbnails for tab 0. Every request uses _context's token, so deactivation
 * or a session change abandons in-flight work. The _version counter is bumped whenever the query
 * changes, which makes stale results get dropped and a follow-up refresh start.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
namespace Gallenia.Device.UI.ViewModels;
public sealed partial class AnalyticsViewModel : ObservableObject
{
    /// <summary>
    /// Matched case-insensitively, after trimming, against each person's name, group and code
    /// joined by spaces; an empty or blank value matches everyone.
    /// </summary>
    [ObservableProperty] public partial string PeopleSearch { get; set; } = "";
    /// <summary>
    /// An empty string means all groups; any other value must equal the person's group exactly.
    /// </summary>
    [ObservableProperty] public partial string PeopleGroupFilter { get; set; } = "";
    [ObservableProperty] public partial bool PersonDetailsOpen { get; set; }
    /// <summary>
    /// Collects every non-empty group seen in attendance rows across reloads, in ordinal order.
    /// This keeps the group chooser full after a group filter narrows the rows. Only the
    /// session-change handler clears it.
    /// </summary>
    private readonly SortedSet<string> _knownAttendanceGroups = new(StringComparer.Ordinal);
    /// <summary>
    /// Copy of AttendanceRows that the posted presentation pass rebuilds only when the rows' Info
    /// sequence differs; the present/absent counters and percentage read from this copy.
    /// </summary>
    public ObservableCollection<AttendanceRowViewModel> AttendanceDisplayRows { get; } = [];
    /// <summary>
    /// These three flags let each Queue*Presentation method post at most one pending dispatcher
    /// callback; each is reset inside its callback.
    /// </summary>
    private bool _attendancePresentationQueued;
    private bool _eventPresentationQueued;
    private bool _peoplePresentationQueued;
    /// <summary>
    /// 0 shows events, 1 people (admins only), 2 attendance. Every change goes through
    /// OnSelectedTabChanged, which starts a refresh.
    /// </summary>
    [ObservableProperty] public partial int SelectedTab { get; set; }
    [ObservableProperty] public partial AnalyticsPersonViewModel? SelectedPerson { get; set; }
    [ObservableProperty] public partial AnalyticsPersonViewModel? EnrollPerson { get; set; }
    [ObservableProperty] public partial bool DialogOpen { get; set; }
    [ObservableProperty] public partial bool Enrolling { get; set; }
    [ObservableProperty] public partial bool DeletingPerson { get; set; }
    /// <summary>
    /// True when the dialog creates a new person; false when enrolment attaches the face to an
    /// existing person picked from EnrollPerson.
    /// </summary>
    [ObservableProperty] public partial bool NewPerson { get; set; } = true;
    [ObservableProperty] public partial bool SavingPerson { get; set; }
    [ObservableProperty] public partial string PersonName { get; set; } = "";
    [ObservableProperty] public partial string PersonGroup { get; set; } = "";
    [ObservableProperty] public partial string PersonCode { get; set; } = "";
    [ObservableProperty] public partial bool PersonEnabled { get; set; } = true;
    [ObservableProperty] public partial string? DialogError { get; set; }
    /// <summary>
    /// Starts as today's date in the PersianDisplay format; ParseAttendanceDate reads it back as
    /// year/month/day.
    /// </summary>
    [ObservableProperty] public partial string AttendanceDateText { get; set; } = PersianDisplay.Date(DateTimeOffset.Now);
    [ObservableProperty] public partial string AttendanceGroup { get; set; } = "";
    [ObservableProperty] public partial string? AttendanceMessage { get; set; }
    public ObservableCollection<AnalyticsPersonViewModel> People { get; } = [];
    public ObservableCollection<AnalyticsSampleViewModel> Samples { get; } = [];
    public ObservableCollection<AttendanceRowViewModel> AttendanceRows { get; } = [];
    /// <summary>
    /// Null while adding a person; otherwise the id being edited or deleted. SavePersonAsync stores
    /// the newly created id here, so a retry after a failed enrolment passes that id instead of
    /// null.
    /// </summary>
    private string? _editingPersonId;
    /// <summary>
    /// Id of the face event whose face is enrolled on save; cleared by AddPerson and EditPerson so
    /// a plain save does not enrol.
    /// </summary>
    private string? _enrollEventId;
    /// <summary>
    /// JSON of the last people list applied; LoadPeopleAsync skips the rebuild when a new fetch
    /// serializes identically. Set to null to force a rebuild.
    /// </summary>
    private string? _peopleStamp;
    /// <summary>
    /// Incremented by ClearSamples; LoadSampleImagesAsync compares its captured value with it to
    /// discard images for a sample list that has been replaced.
    /// </summary>
    private int _sampleVersion;
    /// <summary>
    /// Marks that AttendanceMessage holds a load error, so a later successful load clears only that
    /// error and not other messages such as the export notice.
    /// </summary>
    private bool _attendanceFailure;
    /// <summary>
    /// Called from the constructor before the timer exists. It turns collection and property
    /// changes into notifications for the derived properties.
    /// </summary>
    private void InitializePresentation()
    {
        Events.CollectionChanged += (_, _) => QueueEventPresentation();
        People.CollectionChanged += (_, _) => QueuePeoplePresentation();
        Samples.CollectionChanged += (_, _) => OnPropertyChanged(nameof(SamplesEmpty));
        AttendanceRows.CollectionChanged += (_, _) => QueueAttendancePresentation();
        PropertyChanged += (_, e) =>
        {
            // AllKinds, OnlyFaces and OnlyPlates are computed from Faces and Plates, so they are
            // re-raised whenever either one changes.
            if (e.PropertyName is nameof(Faces) or nameof(Plates))
                foreach (var name in new[] { nameof(AllKinds), nameof(OnlyFaces), nameof(OnlyPlates) }) OnPropertyChanged(name);
            // SectionOffset depends on both the tab and the admin flag.
            if (e.PropertyName is nameof(SelectedTab) or nameof(IsAdmin))
                OnPropertyChanged(nameof(SectionOffset));
            if (e.PropertyName == nameof(ShowAttendance))
                OnPropertyChanged(nameof(AttendanceReady));
        };
        // On a new session the people filters and the known attendance groups are reset; the
        // constructor's own session handler does the deactivate and reactivate.
        _shell.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName != nameof(ShellViewModel.Session)) return;
            _knownAttendanceGroups.Clear();
            PeopleSearch = "";
            PeopleGroupFilter = "";
            PersonDetailsOpen = false;
        };
    }

    /// <summary>
    /// Builds a new array on every read. Example: search " lab " is trimmed to "lab" and matches a
    /// person whose group is "Lab" even with no group filter set.
    /// </summary>
    public IReadOnlyList<AnalyticsPersonViewModel> FilteredPeople => People
        .Where(p => (PeopleGroupFilter.Length == 0 || p.Group == PeopleGroupFilter) &&
                    (string.IsNullOrWhiteSpace(PeopleSearch) ||
                     $"{p.Name} {p.Group} {p.Info.Code}".Contains(PeopleSearch.Trim(), StringComparison.CurrentCultureIgnoreCase)))
        .ToArray();
    public bool FilteredPeopleEmpty => FilteredPeople.Count == 0;
    /// <summary>
    /// Runs the full filter again to count, then PersianDisplay.Digits converts the number for
    /// display.
    /// </summary>
    public string PeopleCountLabel => PersianDisplay.Digits($"{FilteredPeople.Count} فرد");
    /// <summary>
    /// The empty "all groups" choice always comes first, followed by the distinct non-empty groups
    /// in default order. Groups ["B","A","B",""] yield choices "", "A", "B", each flagged when it
    /// equals PeopleGroupFilter.
    /// </summary>
    public IReadOnlyList<AnalyticsGroupChoice> PeopleGroups => new[] { "" }.Concat(People.Select(p => p.Group).Where(g => g.Length > 0)
            .Distinct().Order()).Select(g => new AnalyticsGroupChoice(g, g.Length == 0 ? "همهٔ گروه‌ها" : g, PeopleGroupFilter == g)).ToArray();

    /// <summary>
    /// Same shape as PeopleGroups, but taken from the accumulated, already ordinal-sorted
    /// attendance groups and flagged against AttendanceGroup.
    /// </summary>
    public IReadOnlyList<AnalyticsGroupChoice> AttendanceGroups => new[] { "" }.Concat(_knownAttendanceGroups)
            .Select(g => new AnalyticsGroupChoice(g, g.Length == 0 ? "همهٔ گروه‌ها" : g, AttendanceGroup == g)).ToArray();
    /// <summary>
    /// When Faces and Plates are both false, all three flags are false and EmptyMessage asks the
    /// user to pick a kind.
    /// </summary>
    public bool AllKinds => Faces && Plates;
    public bool OnlyFaces => Faces && !Plates;
    public bool OnlyPlates => Plates && !Faces;
    public string EventCountLabel => PersianDisplay.Digits($"{Events.Count} رویداد");
    public string DisplaySelectedTitle => SelectedCamera?.DisplayName ?? SelectedTitle;
    public AnalyticsEventViewModel? LatestRecognized => Events.FirstOrDefault(e => e.IsRecognized);
    /// <summary>
    /// Checked in order: loading, unavailable, unlicensed, running, and otherwise waiting for
    /// preparation.
    /// </summary>
    public string StateLabel => Loading ? "در حال دریافت" : Unavailable ? "در دسترس نیست" : !Licensed ? "نیاز به مجوز" : _status?.Running == true ? "در حال اجرا" : "در انتظار آماده‌سازی";
    public bool ProcessingRunning => Licensed && !Unavailable && _status?.Running == true;
    public string CompactCapacity => _status is null ? "—" : PersianDisplay.Digits($"{_status.EnabledChannels.Count} از {_status.MaxChannels} کانال");
    /// <summary>
    /// Example: 3 enabled channels of MaxChannels 4 gives 75. A null status or a MaxChannels of
    /// zero gives 0, and the clamp caps the value at 100 if more channels are enabled than the
    /// maximum.
    /// </summary>
    public double CapacityPercent => _status is not { MaxChannels: > 0 } ? 0
        : Math.Clamp(100.0 * _status.EnabledChannels.Count / _status.MaxChannels, 0, 100);
    /// <summary>
    /// Tab index times 144. Non-admins have no people tab, so their attendance tab (2) uses slot 1:
    /// admin tab 2 gives 288, non-admin tab 2 gives 144.
    /// </summary>
    public double SectionOffset => (SelectedTab == 2 && !IsAdmin ? 1 : SelectedTab) * 144;
    /// <summary>
    /// Counts are formatted with the invariant culture first, so PersianDisplay.Digits always
    /// receives ASCII digits to convert.
    /// </summary>
    public string PresentCount => PersianDisplay.Digits(AttendanceDisplayRows.Count(r => r.Present).ToString(
        System.Globalization.CultureInfo.InvariantCulture));
    public string AbsentCount => PersianDisplay.Digits(AttendanceDisplayRows.Count(r => !r.Present).ToString(
        System.Globalization.CultureInfo.InvariantCulture));
    public string AttendanceCount => PersianDisplay.Digits(AttendanceDisplayRows.Count.ToString(
        System.Globalization.CultureInfo.InvariantCulture));
    /// <summary>
    /// Example: 3 present of 4 display rows gives 0.75, which PresentPercent shows as 75. No rows
    /// gives 0 rather than a division by zero.
    /// </summary>
    public double PresentFraction => AttendanceDisplayRows.Count == 0 ? 0
        : AttendanceDisplayRows.Count(r => r.Present) / (double)AttendanceDisplayRows.Count;
    public string PresentPercent => PersianDisplay.Digits($"{PresentFraction * 100:0}٪ حضور");
    /// <summary>
    /// Also re-raised when ShowAttendance changes, through the handler in InitializePresentation.
    /// </summary>
    public bool AttendanceReady => ShowAttendance && AttendanceDisplayRows.Count > 0;
    public bool PersonNameMissing => string.IsNullOrWhiteSpace(PersonName);
    public string PersonNameHint => PersonNameMissing ? "نام و نام خانوادگی الزامی است." : "این نام کنار چهرهٔ شناسایی‌شده نمایش داده می‌شود.";
    public bool SamplesEmpty => Samples.Count == 0;
    public bool ShowEvents => ShowContent && SelectedTab == 0;
    public bool ShowPeople => ShowContent && IsAdmin && SelectedTab == 1;
    public bool ShowAttendance => ShowContent && SelectedTab == 2;
    public bool HasSelectedPerson => SelectedPerson is not null;
    public bool PeopleEmpty => People.Count == 0;
    public bool AttendanceEmpty => AttendanceRows.Count == 0;
    /// <summary>
    /// The name, group and code fields are hidden while deleting and while enrolling onto an
    /// existing person; ShowPersonPicker covers that second case.
    /// </summary>
    public bool ShowPersonFields => !DeletingPerson && (!Enrolling || NewPerson);
    public bool ShowPersonPicker => Enrolling && !NewPerson;
    /// <summary>
    /// Deletion takes precedence, then add versus edit by whether _editingPersonId is set, and
    /// enrolment otherwise.
    /// </summary>
    public string DialogTitle => DeletingPerson ? "حذف فرد" : !Enrolling ? (_editingPersonId is null ? "افزودن فرد" : "ویرایش فرد") : "ثبت چهره برای فرد";
    public string DialogSaveLabel => DeletingPerson ? "حذف فرد و نمونه‌ها" : Enrolling ? "ثبت چهره" : "ذخیره";
    public string DeletePersonMessage => "فرد «" + PersonName + "» و تمام نمونه‌های چهرهٔ او حذف شوند؟";
    /// <summary>
    /// These summaries count AttendanceRows directly and are raised by NotifyAttendance, while
    /// PresentCount and its siblings read AttendanceDisplayRows after the posted presentation pass.
    /// </summary>
    public string PresentSummary => PersianDisplay.Digits($"حاضر: {AttendanceRows.Count(r => r.Info.Present)}");
    public string AbsentSummary => PersianDisplay.Digits($"غایب: {AttendanceRows.Count(r => !r.Info.Present)}");
    public string TotalSummary => PersianDisplay.Digits($"کل: {AttendanceRows.Count}");
    /// <summary>
    /// The Show* tab flags depend on SelectedTab, IsAdmin, Licensed and Unavailable, so every
    /// caller that changes one of these must call this method.
    /// </summary>
    private void NotifyTabs()
    {
        OnPropertyChanged(nameof(ShowEvents));
        OnPropertyChanged(nameof(ShowPeople));
        OnPropertyChanged(nameof(ShowAttendance));
    }

    /// <summary>
    /// The command parameter is the group key of the chosen AnalyticsGroupChoice; an empty key
    /// clears the filter.
    /// </summary>
    [RelayCommand] private void FilterPeopleGroup(string group) => PeopleGroupFilter = group;

    [RelayCommand] private void FilterAttendanceGroup(string group) => AttendanceGroup = group;

    /// <summary>
    /// Each assignment that actually changes a value runs ResetQuery. The first starts a refresh
    /// and sets _refreshing; the second only bumps _version, so the running refresh reruns once
    /// from its finally block.
    /// </summary>
    [RelayCommand] private void AllEvents()
    {
        Faces = true;
        Plates = true;
    }

    [RelayCommand] private void FaceEvents()
    {
        Faces = true;
        Plates = false;
    }

    [RelayCommand] private void PlateEvents()
    {
        Plates = true;
        Faces = false;
    }

    /// <summary>
    /// Opening details also changes SelectedPerson, which reloads that person's face samples.
    /// </summary>
    [RelayCommand] private void OpenPersonDetails(AnalyticsPersonViewModel? person)
    {
        SelectedPerson = person;
        PersonDetailsOpen = true;
    }

    [RelayCommand] private void ClosePersonDetails() => PersonDetailsOpen = false;

    [RelayCommand] private void EventsTab() => SelectedTab = 0;

    [RelayCommand]
    private void PeopleTab()
    {
        // Non-admins cannot reach the people tab.
        if (IsAdmin) SelectedTab = 1;
    }

    [RelayCommand] private void AttendanceTab() => SelectedTab = 2;

    /// <summary>
    /// Resets everything tied to people and attendance, disposing person and sample view models. It
    /// sets SelectedTab to 0; when called from SetActive, _context is already null, so the refresh
    /// that the tab change triggers returns at once.
    /// </summary>
    private void ClearPeopleState()
    {
        PersonDetailsOpen = false;
        AttendanceDisplayRows.Clear();
        DialogOpen = false;
        DialogError = null;
        _enrollEventId = null;
        _editingPersonId = null;
        PersonName = "";
        PersonGroup = "";
        PersonCode = "";
        EnrollPerson = null;
        SelectedPerson = null;
        // Disposal must happen before Clear, because Clear drops the only references to the rows.
        foreach (var person in People) person.Dispose();
        People.Clear();
        _peopleStamp = null;
        ClearSamples();
        AttendanceRows.Clear();
        AttendanceMessage = null;
        _attendanceFailure = false;
        SelectedTab = 0;
        // Clearing AttendanceRows also queues the posted pass, but these summaries are raised
        // immediately.
        NotifyAttendance();
    }

    private void ClearSamples()
    {
        // The bump happens before disposal so an in-flight LoadSampleImagesAsync sees the mismatch
        // and disposes its bitmap instead of assigning it to a disposed row.
        _sampleVersion++;
        foreach (var sample in Samples) sample.Dispose();
        Samples.Clear();
    }

    /// <summary>
    /// Loads samples one at a time from a snapshot array, so later collection changes do not break
    /// the loop. Each image is decoded to 128 px wide. Cancellation stops the loop, while any other
    /// failure leaves that sample's Image null and moves to the next one.
    /// </summary>
    private async Task LoadSampleImagesAsync(CancellationToken ct, int version)
    {
        foreach (var row in Samples.ToArray())
        {
            try
            {
                var bytes = await _shell.Agent.GetAnalyticsFaceImageAsync(row.PersonId, row.Id, ct);
                var bitmap = await DecodeAsync(bytes, 128, ct);
                // A stale list or cancellation after decoding means the bitmap is owned by nobody,
                // so it is disposed here.
                if (ct.IsCancellationRequested || version != _sampleVersion) { bitmap.Dispose(); continue; }
                row.Image = bitmap;
            }
            catch (OperationCanceledException) { break; }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// People load only for admins on tab 1, attendance only on tab 2. Errors surface as
    /// OperationError unless the token was cancelled; cancellations rethrown by the loaders end
    /// here.
    /// </summary>
    private async Task RefreshRecognitionAsync(CancellationToken ct)
    {
        try
        {
            if (SelectedTab == 1 && IsAdmin) await LoadPeopleAsync(ct);
            if (SelectedTab == 2) await LoadAttendanceAsync(ct);
        }
        catch (OperationCanceledException) { }
        catch (Exception ex) when (!ct.IsCancellationRequested) { OperationError = UserError(ex); }
    }

    /// <summary>
    /// Fetches all people and rebuilds People only when the serialized list changed, keeping the
    /// selected and enrolment targets by id. It then loads 80 px thumbnails from each person's
    /// first sample.
    /// </summary>
    private async Task LoadPeopleAsync(CancellationToken ct)
    {
        var people = await _shell.Agent.GetAnalyticsPeopleAsync(ct);
        ct.ThrowIfCancellationRequested();
        OperationError = null;
        // Identical JSON means nothing visible changed, so existing rows and their decoded
        // thumbnails are kept.
        var stamp = JsonSerializer.Serialize(people, AgentJson.Default.AnalyticsPersonArray);
        if (stamp == _peopleStamp) return;
        _peopleStamp = stamp;
        // Ids are captured before the rows are disposed. Setting SelectedPerson to null and back
        // runs OnSelectedPersonChanged, which rebuilds the sample list for the new row instance.
        string? selected = SelectedPerson?.Info.Id;
        string? enrol = EnrollPerson?.Info.Id;
        SelectedPerson = null;
        EnrollPerson = null;
        foreach (var person in People) person.Dispose();
        People.Clear();
        // Rows are ordered by name with ordinal comparison, so ordering does not depend on the
        // current culture.
        foreach (var person in people.OrderBy(p => p.Name, StringComparer.Ordinal)) People.Add(new AnalyticsPersonViewModel(person));
        // If the previously selected id is gone, the first person is selected; an empty list
        // leaves both selections null.
        SelectedPerson = People.FirstOrDefault(p => p.Info.Id == selected) ?? People.FirstOrDefault();
        EnrollPerson = People.FirstOrDefault(p => p.Info.Id == enrol) ?? SelectedPerson;
        OnPropertyChanged(nameof(PeopleEmpty));
        // Thumbnails load one by one. The Contains check catches a newer reload that replaced
        // these rows while awaiting. Unlike sample loading, cancellation is rethrown so the caller
        // stops too.
        foreach (var person in People.ToArray().Where(p => p.Info.Samples.Count > 0))
        {
            try
            {
                var bytes = await _shell.Agent.GetAnalyticsFaceImageAsync(person.Info.Id, person.Info.Samples[0].Id, ct);
                var image = await DecodeAsync(bytes, 80, ct);
                if (ct.IsCancellationRequested || !People.Contains(person)) { image.Dispose(); continue; }
                person.Image = image;
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// A null person means a new entry: empty fields and enabled by default. The dialog opens with
    /// no error.
    /// </summary>
    private void OpenPersonDialog(bool enrolling, bool deleting, AnalyticsPersonViewModel? person)
    {
        _editingPersonId = person?.Info.Id;
        Enrolling = enrolling;
        DeletingPerson = deleting;
        NewPerson = person is null;
        PersonName = person?.Info.Name ?? "";
        PersonGroup = person?.Info.Group ?? "";
        PersonCode = person?.Info.Code ?? "";
        PersonEnabled = person?.Info.Enabled ?? true;
        DialogError = null;
        DialogOpen = true;
        // The derived dialog labels depend on the plain field _editingPersonId and on Enrolling
        // and DeletingPerson, which have no change hooks in this class, so they are raised
        // explicitly.
        NotifyDialog();
    }

    private void NotifyDialog()
    {
        OnPropertyChanged(nameof(ShowPersonFields));
        OnPropertyChanged(nameof(ShowPersonPicker));
        OnPropertyChanged(nameof(DialogTitle));
        OnPropertyChanged(nameof(DialogSaveLabel));
        OnPropertyChanged(nameof(DeletePersonMessage));
    }

    /// <summary>
    /// Clearing _enrollEventId keeps the save from also enrolling a face left over from an earlier
    /// enrolment dialog.
    /// </summary>
    [RelayCommand] private void AddPerson() { if (!IsAdmin) return; _enrollEventId = null; OpenPersonDialog(false, false, null); }
    [RelayCommand] private void EditPerson()
    {
        if (IsAdmin && SelectedPerson is not null) { _enrollEventId = null; OpenPersonDialog(false, false, SelectedPerson); }
    }

    [RelayCommand] private void DeletePerson()
    {
        if (IsAdmin && SelectedPerson is not null) OpenPersonDialog(false, true, SelectedPerson);
    }

    /// <summary>
    /// The dialog cannot be closed while a save is in progress.
    /// </summary>
    [RelayCommand] private void ClosePersonDialog() { if (!SavingPerson) DialogOpen = false; }
    /// <summary>
    /// Only for admins, for face events, and while active. People are reloaded first so the picker
    /// is current. OpenPersonDialog sets NewPerson to true, and it is then switched to picking an
    /// existing person whenever anyone exists; OnNewPersonChanged refreshes the labels.
    /// </summary>
    public async Task BeginEnrollmentAsync(AnalyticsEventViewModel row)
    {
        if (!IsAdmin || row.IsPlate || _context is not { } enrollmentContext) return;
        try
        {
            await LoadPeopleAsync(enrollmentContext.Token);
            enrollmentContext.Token.ThrowIfCancellationRequested();
            _enrollEventId = row.Id;
            OpenPersonDialog(true, false, null);
            NewPerson = People.Count == 0;
            EnrollPerson = SelectedPerson ?? People.FirstOrDefault();
        }
        catch (OperationCanceledException) { }
        catch (Exception ex) when (!enrollmentContext.IsCancellationRequested) { OperationError = UserError(ex); }
    }

    /// <summary>
    /// Deletes the person, saves (creates when the id is null, updates otherwise), or picks an
    /// existing person, then optionally enrols the chosen event's face. On success the dialog
    /// closes and people are reloaded; after enrolment the events are refreshed as well. Validation
    /// failures throw InvalidOperationException, so UserError shows their own text in DialogError.
    /// </summary>
    [RelayCommand] private async Task SavePersonAsync()
    {
        if (!IsAdmin || _context is not { } context) return;
        var ct = context.Token;
        SavingPerson = true;
        DialogError = null;
        try
        {
            if (DeletingPerson && _editingPersonId is not null) await _shell.Agent.DeleteAnalyticsPersonAsync(_editingPersonId, ct);
            else
            {
                string? id = _editingPersonId;
                // Enrolling onto an existing person skips saving person fields entirely; with no
                // person picked, the thrown message goes to DialogError.
                if (Enrolling && !NewPerson) id = EnrollPerson?.Info.Id ?? throw new InvalidOperationException("یک فرد را انتخاب کنید.");
                else
                {
                    if (string.IsNullOrWhiteSpace(PersonName)) throw new InvalidOperationException("نام فرد را وارد کنید.");
                    var person = await _shell.Agent.SaveAnalyticsPersonAsync(id, new AnalyticsPersonRequest(PersonName, PersonGroup, PersonCode, PersonEnabled), ct);
                    ct.ThrowIfCancellationRequested();
                    id = person.Id;
                    _editingPersonId = id;
                }
                if (Enrolling && _enrollEventId is not null) await _shell.Agent.EnrollAnalyticsFaceAsync(id, _enrollEventId, ct);
            }
            ct.ThrowIfCancellationRequested();
            DialogOpen = false;
            // Clearing the stamp makes the following reload rebuild People even when the fetched
            // list serializes the same.
            _peopleStamp = null;
            await LoadPeopleAsync(ct);
            if (Enrolling && !ct.IsCancellationRequested)
            {
                // Bumping _version discards any refresh already in flight, so the event feed is
                // reloaded rather than kept from before the enrolment.
                _version++;
                await RefreshAsync();
            }
        }
        catch (OperationCanceledException) { }
        catch (Exception ex) when (!ct.IsCancellationRequested) { DialogError = UserError(ex); }
        finally { SavingPerson = false; }
    }

    /// <summary>
    /// After the sample is deleted on the device, the people list is force-reloaded so sample
    /// counts and thumbnails match the server.
    /// </summary>
    public async Task DeleteSampleAsync(AnalyticsSampleViewModel sample)
    {
        if (!IsAdmin || _context is not { } context) return;
        try
        {
            await _shell.Agent.DeleteAnalyticsFaceAsync(sample.PersonId, sample.Id, context.Token);
            _peopleStamp = null;
            await LoadPeopleAsync(context.Token);
        }
        catch (OperationCanceledException) { }
        catch (Exception ex) when (!context.IsCancellationRequested) { OperationError = UserError(ex); }
    }

    /// <summary>
    /// Converts Extended Arabic-Indic and Arabic-Indic digits to ASCII and splits on '/'. Exactly
    /// three integer parts go through Loc.Cal.ToDateTime at noon, so "1403/1/5" written in Persian
    /// digits becomes year 1403, month 1, day 5. Any other shape, or a date out of range, throws an
    /// InvalidOperationException whose message UserError shows as is.
    /// </summary>
    private DateOnly ParseAttendanceDate()
    {
        var digits = new string(AttendanceDateText.Select(c => c is >= '۰' and <= '۹' ? (char)(c - '۰' + '0') : c is >= '٠' and <= '٩' ? (char)(c - '٠' + '0') : c).ToArray());
        var parts = digits.Split('/');
        if (parts.Length == 3 && int.TryParse(parts[0], out int year) && int.TryParse(parts[1], out int month) && int.TryParse(parts[2], out int day))
        {
            try { return DateOnly.FromDateTime(Loc.Cal.ToDateTime(year, month, day, 12, 0, 0, 0)); }
            catch (ArgumentOutOfRangeException) { }
        }
        throw new InvalidOperationException("تاریخ شمسی را به صورت سال/ماه/روز وارد کنید؛ مانند ۱۴۰۵/۰۸/۲۲.");
    }

    /// <summary>
    /// Example: a parsed date minus one day is formatted back at local noon into
    /// AttendanceDateText, and a refresh follows. A bad date text leaves the text unchanged and
    /// shows the parse message in AttendanceMessage.
    /// </summary>
    private void MoveDate(int days)
    {
        try { var date = ParseAttendanceDate().AddDays(days); var local = date.ToDateTime(new TimeOnly(12, 0)); AttendanceDateText = PersianDisplay.Date(new DateTimeOffset(local)); _ = RefreshAsync(); }
        catch (Exception ex) { AttendanceMessage = UserError(ex); }
    }
    [RelayCommand] private void PreviousAttendanceDay() => MoveDate(-1);
    [RelayCommand] private void NextAttendanceDay() => MoveDate(1);
    [RelayCommand] private void TodayAttendance() { AttendanceDateText = PersianDisplay.Date(DateTimeOffset.Now); _ = RefreshAsync(); }
    [RelayCommand] private Task ApplyAttendanceFilter() => RefreshAsync();
    /// <summary>
    /// Only shows a notice; nothing is written.
    /// </summary>
    [RelayCommand] private void ExportAttendance() => AttendanceMessage = "ذخیرهٔ مستقیم روی حافظهٔ جانبی در این نسخه در دسترس نیست. خروجی جدول از سرویس دستگاه قابل دریافت است.";

    /// <summary>
    /// The date and group are captured before the request. If either changed while awaiting, the
    /// result is dropped, since a later refresh loads the new selection. On failure the rows are
    /// emptied and the error is marked as an attendance failure.
    /// </summary>
    private async Task LoadAttendanceAsync(CancellationToken ct)
    {
        try
        {
            string requestedDate = AttendanceDateText;
            string requestedGroup = AttendanceGroup;
            var rows = await _shell.Agent.GetAnalyticsAttendanceAsync(ParseAttendanceDate(), requestedGroup, ct);
            ct.ThrowIfCancellationRequested();
            if (requestedDate != AttendanceDateText || requestedGroup != AttendanceGroup) return;
            // Only an earlier load error is cleared here; other messages stay.
            if (_attendanceFailure) { AttendanceMessage = null; _attendanceFailure = false; }
            AttendanceRows.Clear();
            // Each Add raises CollectionChanged, but QueueAttendancePresentation coalesces them
            // into one display rebuild.
            foreach (var row in rows) AttendanceRows.Add(new AttendanceRowViewModel(row));
            NotifyAttendance();
        }
        catch (OperationCanceledException) { throw; }
        catch (Exception ex) when (!ct.IsCancellationRequested)
        {
            AttendanceRows.Clear();
            NotifyAttendance();
            AttendanceMessage = UserError(ex);
            _attendanceFailure = true;
        }
    }

    private void NotifyAttendance()
    {
        OnPropertyChanged(nameof(PresentSummary));
        OnPropertyChanged(nameof(AbsentSummary));
        OnPropertyChanged(nameof(TotalSummary));
        OnPropertyChanged(nameof(AttendanceEmpty));
    }

    /// <summary>
    /// Only InvalidOperationException and AgentApiException carry messages meant for the user;
    /// every other failure gets the generic connection-and-disk text.
    /// </summary>
    private static string UserError(Exception ex) => ex is InvalidOperationException or AgentApiException
        ? ex.Message : "انجام درخواست ممکن نشد؛ اتصال سرویس و دیسک ضبط را بررسی کنید.";

    /// <summary>
    /// Toggles whether a processing channel also counts for attendance. The current set comes from
    /// AttendanceChannels, or from all enabled channels when that is null. Example: enabled [1,3],
    /// attendance null, disabling 3 sends attendance [1] and leaves processing unchanged. The
    /// finally block refreshes even after a failure.
    /// </summary>
    public async Task ChangeAttendanceChannelAsync(AnalyticsCameraViewModel row, bool enabled)
    {
        if (!IsAdmin || !row.Enabled || ChangingChannels || _context is not { } context) return;
        ChangingChannels = true;
        try
        {
            var status = await _shell.Agent.GetAnalyticsStatusAsync(context.Token);
            // Returning inside try still runs the finally block, so the flag is cleared and a
            // refresh still happens.
            if (status is null) return;
            var channels = status.AttendanceChannels?.ToHashSet() ?? status.EnabledChannels.ToHashSet();
            if (enabled) channels.Add(row.Channel); else channels.Remove(row.Channel);
            await _shell.Agent.SetAnalyticsChannelsAsync(new AnalyticsChannelsRequest(
                status.EnabledChannels, status.EnabledChannels.Count > 0, channels.Order().ToArray()), context.Token);
        }
        catch (OperationCanceledException) { }
        catch (Exception ex) when (!context.IsCancellationRequested) { OperationError = UserError(ex); }
        finally { ChangingChannels = false; await RefreshAsync(); }
    }

    /// <summary>
    /// Retention settings are offered only to admins while content is shown.
    /// </summary>
    public bool ShowRetention => ShowContent && IsAdmin;
    [ObservableProperty] public partial decimal? RetentionInput { get; set; }
    [ObservableProperty] public partial bool SavingRetention { get; set; }
    /// <summary>
    /// The input is rounded with Math.Round's default to-even midpoint rule, so 2.5 becomes 2 and
    /// 7.6 becomes 8; with saved value 7, an input of 7.6 counts as changed.
    /// </summary>
    public bool RetentionChanged => RetentionInput is { } value
        && (int)Math.Round(value) != _savedRetention && !SavingRetention;

    /// <summary>
    /// Null yields an empty summary; 0 means detections follow the recording lifetime; any other
    /// value is also a day cap.
    /// </summary>
    public string RetentionSummary => _savedRetention switch
    {
        0 => "تشخیص‌ها همراه با فیلم همان زمان نگهداری می‌شوند و با پاک شدن ضبط قدیمی، پاک می‌شوند.",
        int days => PersianDisplay.Digits($"تشخیص‌ها همراه با ضبط پاک می‌شوند و در هر حال بیش از {days} روز نگه داشته نمی‌شوند."),
        _ => ""
    };

    /// <summary>
    /// The input follows the server value only when the user has no pending edit. With saved 7 and
    /// input 7, a server value of 14 moves the input to 14; with input 10 pending, it stays 10.
    /// </summary>
    private void ApplySavedRetention(int days)
    {
        bool followsPreference = RetentionInput is not { } value
            || (int)Math.Round(value) == _savedRetention;
        _savedRetention = days;
        if (followsPreference) RetentionInput = days;
        OnPropertyChanged(nameof(RetentionSummary));
        OnPropertyChanged(nameof(RetentionChanged));
    }

    /// <summary>
    /// Requires an admin, a value, no save in progress and a live context. A false result from the
    /// agent means the setting is unsupported. Errors are reported in OperationError, and
    /// SavingRetention is always reset.
    /// </summary>
    [RelayCommand]
    private async Task SaveRetentionAsync()
    {
        if (!IsAdmin || RetentionInput is not { } value || SavingRetention || _context is not { IsCancellationRequested: false } context) return;
        // Rounded and clamped into 0..AnalyticsRetention.MaxDays, so -3 is sent as 0.
        int days = (int)Math.Clamp(Math.Round(value), 0, AnalyticsRetention.MaxDays);
        SavingRetention = true;
        OperationError = null;
        try
        {
            var saved = await _shell.Agent.SetAnalyticsRetentionAsync(days, context.Token);
            if (!saved) { OperationError = "تنظیم مدت نگهداری در این نسخهٔ سرویس در دسترس نیست."; return; }
            // The input is set to the stored value first, so ApplySavedRetention finds no pending
            // edit that differs from it.
            RetentionInput = days;
            _savedRetention = null;
            ApplySavedRetention(days);
        }
        catch (OperationCanceledException) { }
        catch (AgentApiException ex) when (!context.IsCancellationRequested) { OperationError = ex.Message; }
        catch (Exception) when (!context.IsCancellationRequested) { OperationError = "ذخیرهٔ مدت نگهداری انجام نشد؛ ارتباط دستگاه را بررسی کنید."; }
        finally { SavingRetention = false; }
    }

    public bool IsAdmin => _shell.IsAdmin;

    public ShellViewModel Shell => _shell;
    public bool ShowLocked => !Loading && !Unavailable && !Licensed;
    public bool ShowContent => Licensed && !Unavailable;
    public bool IsEmpty => Events.Count == 0;
    public bool NoCameras => Cameras.Count == 0;
    public string EmptyMessage => Faces || Plates ? "در این بازه شناسایی‌ای برای دوربین انتخاب‌شده ثبت نشده است." : "چهره یا پلاک‌خوان را انتخاب کنید.";
    public string SelectedTitle => SelectedCamera?.Name ?? "دوربینی انتخاب نشده است";
    public string CapacityLabel => _status is null ? "" : PersianDisplay.Digits(
        $"{_status.EnabledChannels.Count} از {_status.MaxChannels} کانال فعال");

    private readonly ShellViewModel _shell;
    /// <summary>
    /// Background-priority timer whose ticks fire RefreshAsync; it runs only between an activating
    /// SetActive and the next SetActive.
    /// </summary>
    private readonly DispatcherTimer _timer;
    /// <summary>
    /// Non-null only while active. Its token is passed to every agent call, and it is cancelled,
    /// disposed and replaced by SetActive.
    /// </summary>
    private CancellationTokenSource? _context;
    /// <summary>
    /// Lets only one RefreshAsync run at a time; callers that arrive meanwhile return, and a
    /// changed _version makes the running one repeat.
    /// </summary>
    private bool _refreshing;
    /// <summary>
    /// Set when the agent reports channel settings unsupported; toggles stay disabled until the
    /// next activation resets it.
    /// </summary>
    private bool _channelSettingsUnavailable;
    /// <summary>
    /// Number of events shown; ResetQuery sets it back to 60, and ShowMoreAsync raises it in steps
    /// of 60 up to 500.
    /// </summary>
    private int _limit = 60;
    /// <summary>
    /// Generation counter for the event query. Async work captures it and drops results when it no
    /// longer matches.
    /// </summary>
    private int _version;
    private AnalyticsStatus? _status;
    /// <summary>
    /// Last retention value the server reported; null until the first status arrives.
    /// </summary>
    private int? _savedRetention;
    public ObservableCollection<AnalyticsCameraViewModel> Cameras { get; } = [];
    public ObservableCollection<AnalyticsEventViewModel> Events { get; } = [];
    /// <summary>
    /// Hours per range; 876000 hours is 100 years and serves as the all-time choice.
    /// </summary>
    public IReadOnlyList<AnalyticsRange> Ranges { get; } = [
        new(1, "۱ ساعت"), new(12, "۱۲ ساعت"), new(24, "۲۴ ساعت"), new(168, "۷ روز"),
        new(720, "۳۰ روز"), new(2160, "۹۰ روز"), new(8760, "یک سال"), new(876000, "همه")];
    [ObservableProperty] public partial AnalyticsRange SelectedRange { get; set; } = new(24, "۲۴ ساعت");
    [ObservableProperty] public partial AnalyticsCameraViewModel? SelectedCamera { get; set; }
    [ObservableProperty] public partial bool Faces { get; set; } = true;
    [ObservableProperty] public partial bool Plates { get; set; } = true;
    [ObservableProperty] public partial bool Loading { get; set; } = true;
    [ObservableProperty] public partial bool Licensed { get; set; }
    [ObservableProperty] public partial bool Unavailable { get; set; }
    [ObservableProperty] public partial bool ChangingChannels { get; set; }
    [ObservableProperty] public partial bool CanShowMore { get; set; }
    [ObservableProperty] public partial string StatusMessage { get; set; } = "در حال دریافت وضعیت پردازش تصویر…";
    [ObservableProperty] public partial string? OperationError { get; set; }
    [ObservableProperty] public partial string? LiveSource { get; set; }
    /// <summary>
    /// InitializePresentation runs first, and the timer is created stopped until SetActive starts
    /// it. On a session change the view is torn down, cameras are cleared, admin-dependent
    /// properties are re-raised, and the view is reactivated only if the shell is on the analytics
    /// section with a session.
    /// </summary>
    public AnalyticsViewModel(ShellViewModel shell)
    {
        _shell = shell;
        InitializePresentation();
        _timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromSeconds(3) };
        _timer.Tick += (_, _) => _ = RefreshAsync();
        _timer.Stop();
        Events.CollectionChanged += (_, _) => OnPropertyChanged(nameof(IsEmpty));
        Cameras.CollectionChanged += (_, _) => OnPropertyChanged(nameof(NoCameras));
        shell.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName != nameof(ShellViewModel.Session)) return;
            SetActive(false);
            ClearCameras();
            OnPropertyChanged(nameof(IsAdmin));
            OnPropertyChanged(nameof(ShowRetention));
            if (shell.Section == "analytics" && shell.Session is not null) SetActive(true);
        };
    }

    /// <summary>
    /// Always tears down first: closes the event detail, cancels and drops the context, stops the
    /// timer, bumps _version and clears events and people state. Only with active true and a
    /// session present does it create a new context, start the timer and refresh immediately.
    /// </summary>
    public void SetActive(bool active)
    {
        _eventDetail?.Close();
        _context?.Cancel();
        _context?.Dispose();
        _context = null;
        _timer.Stop();
        LiveSource = null;
        _version++;
        ClearEvents();
        ClearPeopleState();
        // Deactivation, or the lack of a session, leaves _context null, so every later refresh and
        // command returns early.
        if (!active || _shell.Session is null) return;
        _channelSettingsUnavailable = false;
        OperationError = null;
        Loading = true;
        NotifyState();
        _context = new CancellationTokenSource();
        _timer.Start();
        _ = RefreshAsync();
    }

    partial void OnPeopleSearchChanged(string value) => NotifyPeopleFilter();
    partial void OnPeopleGroupFilterChanged(string value) => NotifyPeopleFilter();
    /// <summary>
    /// Coalesces bursts of collection changes into one presentation pass on the UI thread; clearing
    /// and refilling 60 events raises 61 changes but posts once.
    /// </summary>
    private void QueueEventPresentation()
    {
        if (_eventPresentationQueued) return;
        _eventPresentationQueued = true;
        Dispatcher.UIThread.Post(() =>
        {
            _eventPresentationQueued = false;
            RefreshEventPresentation();
        });
    }

    private void QueuePeoplePresentation()
    {
        if (_peoplePresentationQueued) return;
        _peoplePresentationQueued = true;
        Dispatcher.UIThread.Post(() =>
        {
            _peoplePresentationQueued = false;
            NotifyPeopleFilter();
        });
    }

    private void QueueAttendancePresentation()
    {
        if (_attendancePresentationQueued) return;
        _attendancePresentationQueued = true;
        Dispatcher.UIThread.Post(() =>
        {
            _attendancePresentationQueued = false;
            // Groups are added and never removed here, so the chooser keeps groups seen under
            // earlier filters.
            foreach (var group in AttendanceRows.Where(r => r.Group.Length > 0)) _knownAttendanceGroups.Add(group.Group);
            // Display rows are rebuilt only when the Info sequence differs by Equals, and
            // EntryIndex renumbers them in order.
            if (!AttendanceRows.Select(r => r.Info).SequenceEqual(AttendanceDisplayRows.Select(r => r.Info)))
            {
                AttendanceDisplayRows.Clear();
                for (int i = 0; i < AttendanceRows.Count; i++)
                {
                    AttendanceRows[i].EntryIndex = i;
                    AttendanceDisplayRows.Add(AttendanceRows[i]);
                }
            }
            foreach (var name in new[] { nameof(PresentCount), nameof(AbsentCount), nameof(AttendanceCount),
                nameof(PresentFraction), nameof(PresentPercent), nameof(AttendanceGroups), nameof(AttendanceReady) })
                OnPropertyChanged(name);
        });
    }
    private void NotifyPresentationState()
    {
        foreach (var name in new[] { nameof(StateLabel), nameof(ProcessingRunning), nameof(CompactCapacity), nameof(CapacityPercent) })
            OnPropertyChanged(name);
        RefreshEventPresentation();
    }

    /// <summary>
    /// Refreshes relative times and marks the first row of each run of equal RelativeGroup values.
    /// Groups A, A, B give ShowTimeGroup true, false, true.
    /// </summary>
    private void RefreshEventPresentation()
    {
        string? group = null;
        foreach (var row in Events)
        {
            row.RefreshRelativeTime();
            row.ShowTimeGroup = group != row.RelativeGroup;
            group = row.RelativeGroup;
        }
        OnPropertyChanged(nameof(EventCountLabel));
        OnPropertyChanged(nameof(LatestRecognized));
    }

    internal void NotifyLatestRecognition() => OnPropertyChanged(nameof(LatestRecognized));

    private void NotifyPeopleFilter()
    {
        // EntryIndex is numbered over the whole People list, not the filtered view.
        for (int i = 0; i < People.Count; i++) People[i].EntryIndex = i;
        OnPropertyChanged(nameof(FilteredPeople));
        OnPropertyChanged(nameof(FilteredPeopleEmpty));
        OnPropertyChanged(nameof(PeopleCountLabel));
        OnPropertyChanged(nameof(PeopleGroups));
    }
    /// <summary>
    /// Starts a new query generation with the default 60-event limit. If a refresh is already
    /// running, the _version bump makes its finally block start another one.
    /// </summary>
    private void ResetQuery()
    {
        _version++;
        _limit = 60;
        ClearEvents();
        OnPropertyChanged(nameof(EmptyMessage));
        if (!_refreshing) _ = RefreshAsync();
    }

    private void NotifyState()
    {
        OnPropertyChanged(nameof(ShowLocked));
        OnPropertyChanged(nameof(ShowContent));
        OnPropertyChanged(nameof(ShowRetention));
        OnPropertyChanged(nameof(CapacityLabel));
        NotifyTabs();
        NotifyPresentationState();
    }

    /// <summary>
    /// Rows are disposed before Clear drops them; CanShowMore resets because no rows remain to
    /// extend.
    /// </summary>
    private void ClearEvents()
    {
        foreach (var row in Events) row.Dispose();
        Events.Clear();
        CanShowMore = false;
    }

    private void ClearCameras()
    {
        SelectedCamera = null;
        foreach (var camera in Cameras) camera.Dispose();
        Cameras.Clear();
    }

    partial void OnSelectedRangeChanged(AnalyticsRange value) => ResetQuery();
    /// <summary>
    /// Closing the detail and bumping _version discards tab-0 results still in flight; the refresh
    /// then loads the new tab.
    /// </summary>
    partial void OnSelectedTabChanged(int value)
    {
        _eventDetail?.Close();
        LiveSource = null;
        _version++;
        NotifyTabs();
        _ = RefreshAsync();
    }
    /// <summary>
    /// Rebuilds the sample rows for the new person and starts loading their images under the
    /// current _sampleVersion without awaiting. A null person or inactive view leaves the list
    /// empty.
    /// </summary>
    partial void OnSelectedPersonChanged(AnalyticsPersonViewModel? value)
    {
        OnPropertyChanged(nameof(HasSelectedPerson));
        ClearSamples();
        if (value is null || _context is not { } context) return;
        foreach (var sample in value.Info.Samples)
            Samples.Add(new AnalyticsSampleViewModel(this, value.Info.Id, sample.Id) { SourceEventId = sample.SourceEventId });
        _ = LoadSampleImagesAsync(context.Token, _sampleVersion);
    }
    /// <summary>
    /// A new camera means a new event query, so the live source is dropped until the next refresh
    /// resolves it.
    /// </summary>
    partial void OnSelectedCameraChanged(AnalyticsCameraViewModel? value)
    {
        OnPropertyChanged(nameof(SelectedTitle));
        OnPropertyChanged(nameof(DisplaySelectedTitle));
        LiveSource = null;
        ResetQuery();
    }
    partial void OnNewPersonChanged(bool value) => NotifyDialog();
    partial void OnPersonNameChanged(string value)
    {
        OnPropertyChanged(nameof(PersonNameMissing));
        OnPropertyChanged(nameof(PersonNameHint));
    }
    partial void OnAttendanceGroupChanged(string value) => OnPropertyChanged(nameof(AttendanceGroups));
    partial void OnRetentionInputChanged(decimal? value) => OnPropertyChanged(nameof(RetentionChanged));
    partial void OnSavingRetentionChanged(bool value) => OnPropertyChanged(nameof(RetentionChanged));
    partial void OnFacesChanged(bool value) => ResetQuery();
    partial void OnPlatesChanged(bool value) => ResetQuery();
    /// <summary>
    /// Turns processing on or off for one channel. Enabling a camera whose recording is off only
    /// shows its hint. All toggles are disabled during the call. The new set comes from the
    /// status's enabled channels: enabled {2} plus 5 sends [2,5] with the flag true. The finally
    /// block bumps _version and refreshes, which recomputes CanToggle.
    /// </summary>
    public async Task ChangeChannelAsync(AnalyticsCameraViewModel row, bool enabled)
    {
        if (enabled && row.RecordingOff) { OperationError = row.ToggleHint; return; }
        if (!IsAdmin || !Licensed || !row.CanToggle || ChangingChannels || _context is not { } context) return;
        ChangingChannels = true;
        var ct = context.Token;
        OperationError = null;
        foreach (var camera in Cameras) camera.CanToggle = false;
        try
        {
            var status = await _shell.Agent.GetAnalyticsStatusAsync(ct);
            var channels = status?.EnabledChannels.ToHashSet() ?? [];
            if (enabled) channels.Add(row.Channel); else channels.Remove(row.Channel);
            // With no status the agent is not called and the result counts as not saved, which
            // disables toggles until the next activation.
            bool saved = status is not null && await _shell.Agent.SetAnalyticsChannelsAsync(new AnalyticsChannelsRequest(
                channels.Order().ToArray(), channels.Count > 0, null), ct);
            if (!saved)
            {
                _channelSettingsUnavailable = true;
                OperationError = "تنظیم پردازش تصویر در این نسخهٔ سرویس در دسترس نیست.";
            }
        }
        catch (OperationCanceledException) { }
        catch (AgentApiException ex) when (!ct.IsCancellationRequested) { OperationError = ex.Message; }
        catch (Exception) when (!ct.IsCancellationRequested)
        { OperationError = "تغییر وضعیت پردازش انجام نشد. ظرفیت مجوز و ارتباط دستگاه را بررسی کنید."; }
        finally { ChangingChannels = false; _version++; await RefreshAsync(); }
    }

    [RelayCommand] private void OpenLicense() => _shell.OpenAnalyticsLicense();
    /// <summary>
    /// Adds 60 up to a cap of 500: 480 becomes 500, and 500 stays 500. The _version bump restarts
    /// the query with the larger limit.
    /// </summary>
    [RelayCommand] private async Task ShowMoreAsync()
    {
        _limit = Math.Min(500, _limit + 60);
        _version++;
        await RefreshAsync();
    }
    [RelayCommand] private Task Refresh() => RefreshAsync();
    /// <summary>
    /// Runs at most once at a time and only while active. It updates status and retention, then
    /// handles locked or unavailable states, the people and attendance tabs, or the event tab. The
    /// event tab reconciles cameras, picks the live source, merges face and plate events, and loads
    /// images four at a time. Any non-cancellation failure marks the service unavailable.
    /// </summary>
    private async Task RefreshAsync()
    {
        // Returns early while a refresh or channel change is running or after the context was
        // cancelled.
        if (_refreshing || ChangingChannels || _context is not { IsCancellationRequested: false } context) return;
        _refreshing = true;
        var ct = context.Token;
        // Captured so every later step can tell whether the query changed while it awaited.
        int version = _version;
        try
        {
            var status = await _shell.Agent.GetAnalyticsStatusAsync(ct);
            ct.ThrowIfCancellationRequested();
            _status = status;
            // Only a value that differs from the stored one is applied, so routine polls do not
            // disturb a pending edit.
            if (status is not null && status.RetentionDays != _savedRetention)
                ApplySavedRetention(status.RetentionDays);
            Unavailable = status is null;
            Licensed = status?.Licensed == true;
            Loading = false;
            var message = status?.Message;
            StatusMessage = !string.IsNullOrEmpty(message) ? PersianDisplay.Digits(message)
                : status is null ? "پردازش تصویر در این نسخهٔ سرویس در دسترس نیست."
                : !status.Licensed ? "برای فعال‌سازی، مجوز پردازش تصویر را نصب کنید."
                : status.Running ? "پردازش تصویر فعال است." : "سرویس پردازش تصویر در انتظار آماده‌سازی است.";
            NotifyState();
            // Locked or unavailable content keeps no camera or event rows.
            if (!ShowContent)
            {
                ClearCameras();
                ClearEvents();
                LiveSource = null;
                return;
            }
            if (SelectedTab != 0)
            {
                LiveSource = null;
                await RefreshRecognitionAsync(ct);
                return;
            }

            var cameras = await _shell.Agent.GetCamerasAsync(ct);
            ct.ThrowIfCancellationRequested();
            var session = _shell.Session;
            // Admins see every camera. Other users are limited by CameraIds when the session has
            // one, and otherwise by Channels, where an empty Channels list means all. Cameras are
            // ordered by channel.
            var visible = cameras.Where(c => session is not null &&
                (session.Role == "admin" || (session.CameraIds?.Contains(c.CameraId) ??
                 (session.Channels.Count == 0 || session.Channels.Contains(c.Channel))))).OrderBy(c => c.Channel).ToArray();
            // Drops rows that match no visible camera, comparing by CameraId when the visible
            // entry has one and by channel otherwise; a dropped selected camera is deselected
            // first.
            foreach (var top in Cameras.Where(c => visible.All(v => v.CameraId != Guid.Empty ? v.CameraId != c.CameraId : v.Channel != c.Channel)).ToArray())
            {
                if (SelectedCamera == top) SelectedCamera = null;
                Cameras.Remove(top);
                top.Dispose();
            }
            foreach (var info in visible)
            {
                var row = Cameras.FirstOrDefault(c => info.CameraId != Guid.Empty ? c.CameraId == info.CameraId : c.Channel == info.Channel);
                // Inserting after all rows with a lower channel keeps new rows in channel order.
                if (row is null) { row = new AnalyticsCameraViewModel(this, info.Channel, info.CameraId); Cameras.Insert(Cameras.Count(c => c.Channel < info.Channel), row); }
                // A camera that moved to a different channel makes the loaded events and live
                // source invalid.
                if (row.Channel != info.Channel) { row.Channel = info.Channel; _version++; ClearEvents(); LiveSource = null; }
                row.Name = info.Name;
                row.Host = info.Host;
                row.RtspUrl = info.Enabled ? info.RtspUrl : null;
                row.RecordingOff = !info.RequestedEnabled;
                // A camera counts as enabled only when recording is requested and the status lists
                // its channel among the enabled processing channels.
                row.Enabled = !row.RecordingOff && status?.EnabledChannels.Contains(info.Channel) == true;
                row.AttendanceEnabled = row.Enabled && (status!.AttendanceChannels ?? status.EnabledChannels).Contains(info.Channel);
                // Example: MaxChannels 4 with 4 enabled locks every disabled camera; a null status
                // gives false.
                row.LimitLocked = !row.Enabled && status?.EnabledChannels.Count >= status?.MaxChannels;
                row.CanToggle = IsAdmin && !row.RecordingOff && !row.LimitLocked && !ChangingChannels && !_channelSettingsUnavailable;
            }
            // Places the i-th row of channel order at index i through Move, so bound views keep
            // their rows.
            for (int i = 0; i < Cameras.Count; i++)
            {
                int source = Cameras.IndexOf(Cameras.OrderBy(c => c.Channel).ElementAt(i));
                if (source != i) Cameras.Move(source, i);
            }
            // Keeps an existing selection; otherwise prefers the first enabled camera.
            SelectedCamera ??= Cameras.FirstOrDefault(c => c.Enabled) ?? Cameras.FirstOrDefault();
            if (version != _version) version = _version;
            var enriching = SelectedCamera;
            if (enriching is null) { ClearEvents(); return; }
            // Reading the stream file runs on the thread pool, off the UI thread.
            var json = await Task.Run(ReadStreams, ct);
            ct.ThrowIfCancellationRequested();
            if (version != _version) return;
            // Finds the descriptor for the selected camera by its cameraId, or by channel when the
            // camera has no id.
            var entry = json.FirstOrDefault(n => enriching.CameraId != Guid.Empty
                ? Guid.TryParse(n?["cameraId"]?.GetValue<string>(), out Guid id) && id == enriching.CameraId
                : n?["channel"]?.GetValue<int>() == enriching.Channel);
            // No live source while the event detail is open; otherwise "live" is preferred, then
            // "main", then the camera's own RTSP URL.
            LiveSource = _eventDetail?.IsOpen == true ? null : entry?["live"]?.GetValue<string>() ?? entry?["main"]?.GetValue<string>() ?? enriching.RtspUrl;
            // One more event than the limit is requested. Example: with limit 60, each kind asks
            // for 61, and more than 60 merged events turns CanShowMore on.
            var faces = Faces ? _shell.Agent.GetAnalyticsEventsAsync(enriching.Channel, "face", SelectedRange.Hours, Math.Min(500,_limit+1), ct)
                : Task.FromResult<IReadOnlyList<AnalyticsEvent>>([]);
            var plates = Plates ? _shell.Agent.GetAnalyticsEventsAsync(enriching.Channel, "plate", SelectedRange.Hours, Math.Min(500,_limit+1), ct)
                : Task.FromResult<IReadOnlyList<AnalyticsEvent>>([]);
            await Task.WhenAll(faces, plates);
            ct.ThrowIfCancellationRequested();
            if (version != _version) return;
            // Face and plate results are merged, restricted to the selected channel, deduplicated
            // by id and ordered newest first.
            var all = faces.Result.Concat(plates.Result).Where(e => e.Channel == enriching.Channel).DistinctBy(e => e.Id)
                .OrderByDescending(e => e.Time).ToArray();
            CanShowMore = all.Length > _limit && _limit < 500;
            var snapshot = all.Take(_limit).ToArray();
            // Rows are updated in place (removed, inserted, moved) rather than rebuilt on every poll.
            foreach (var gone in Events.Where(e => snapshot.All(s => s.Id != e.Id)).ToArray()) { Events.Remove(gone); gone.Dispose(); }
            // After removals, each snapshot event is inserted or moved to index i. Events [B,C]
            // with snapshot [A,B,C] insert A at 0 and leave B and C in place.
            for (int i = 0; i < snapshot.Length; i++)
            {
                var existing = Events.FirstOrDefault(e => e.Id == snapshot[i].Id);
                if (existing is null) { existing = new AnalyticsEventViewModel(this, snapshot[i]); Events.Insert(i, existing); }
                else { existing.Update(snapshot[i]); if (Events.IndexOf(existing) != i) Events.Move(Events.IndexOf(existing), i); }
            }
            // At most four image downloads run at once; the same gate serves event images and then
            // camera snapshots, and it is disposed after both are done.
            using var gate = new SemaphoreSlim(4);
            await Task.WhenAll(Events.Where(e => e.Image is null).Select(async row =>
            {
                await gate.WaitAsync(ct);
                try
                {
                    var bytes = await _shell.Agent.GetAnalyticsImageAsync(row.Id, ct);
                    // A missing image leaves Image null, so the next poll tries it again.
                    if (bytes is null) return;
                    var bitmap = await DecodeAsync(bytes, 320, ct);
                    if (ct.IsCancellationRequested || version != _version || !Events.Contains(row)) { bitmap.Dispose(); return; }
                    row.Image = bitmap;
                }
                catch (OperationCanceledException) { }
                catch (Exception) { }
                finally { gate.Release(); }
            }));
            // Snapshots are fetched only for cameras without one; once set, they are not reloaded.
            await Task.WhenAll(Cameras.Where(c => c.Snapshot is null).Select(async camera =>
            {
                await gate.WaitAsync(ct);
                try
                {
                    var bytes = await _shell.Agent.GetCameraSnapshotAsync(camera.Channel, ct);
                    var bitmap = await DecodeAsync(bytes, 160, ct);
                    if (ct.IsCancellationRequested || !Cameras.Contains(camera)) { bitmap.Dispose(); return; }
                    camera.Snapshot = bitmap;
                }
                catch (OperationCanceledException) { }
                catch (Exception) { }
                finally { gate.Release(); }
            }));
        }
        catch (OperationCanceledException) { }
        catch (Exception)
        {
            // Only a failure that was not caused by cancellation marks the service unavailable.
            if (!ct.IsCancellationRequested)
            {
                Loading = false;
                Unavailable = true;
                LiveSource = null;
                ClearEvents();
                StatusMessage = "ارتباط با سرویس پردازش تصویر برقرار نشد. دوباره تلاش کنید.";
                NotifyState();
            }
        }
        finally
        {
            _refreshing = false;
            // Starts a follow-up refresh when the query changed during this run, for example a
            // camera switch mid-refresh.
            if (version != _version && _context is { IsCancellationRequested: false } next) _ = RefreshAsync();
        }
    }

    /// <summary>
    /// The stream file's directory can be overridden through GALLENIA_RUN_DIR.
    /// </summary>
    private static readonly string RunDir = Environment.GetEnvironmentVariable("GALLENIA_RUN_DIR") ?? "/run/gallenia";
    /// <summary>
    /// In the browser the agent client's stream list is used; otherwise streams.json is read from
    /// RunDir. A missing or invalid file gives an empty array, so LiveSource falls back to the
    /// camera's RTSP URL.
    /// </summary>
    private static JsonArray ReadStreams()
    {
        if (UiPlatform.IsBrowser) return Services.AgentClient.WebStreams;
        try { return JsonNode.Parse(System.IO.File.ReadAllText(Path.Combine(RunDir, "streams.json")))?.AsArray() ?? []; }
        catch (Exception) { return []; }
    }

    /// <summary>
    /// Decodes on the thread pool, scaled to the given width; the token only prevents the work from
    /// starting.
    /// </summary>
    private static Task<Bitmap> DecodeAsync(byte[] bytes, int width, CancellationToken ct)
        => Task.Run(() =>
        {
            using var stream = new MemoryStream(bytes);
            return Bitmap.DecodeToWidth(stream, width, Avalonia.Media.Imaging.BitmapInterpolationMode.HighQuality);
        }, ct);

    private FaceEventDetailViewModel? _eventDetail;
    /// <summary>
    /// Created on first use and then reused; SetActive and tab changes close it through
    /// _eventDetail.
    /// </summary>
    public FaceEventDetailViewModel EventDetail => _eventDetail ??= new FaceEventDetailViewModel(this, _shell.Agent);

    /// <summary>
    /// The detail view gets the ids of all face events in display order, for moving between them.
    /// </summary>
    public Task OpenFaceEventAsync(string id) { LiveSource = null;
        return EventDetail.OpenAsync(id, Events.Where(e => !e.IsPlate).Select(e => e.Id)); }

    /// <summary>
    /// Only rows with a crop event, a channel and a first-seen time can open the detail, and the
    /// navigation list uses the same test.
    /// </summary>
    [RelayCommand]
    private Task OpenAttendanceEvent(AttendanceRowViewModel row)
        => row.Info is { CropEventId: { } id, Channel: not null, FirstSeen: not null }
            ? EventDetail.OpenAsync(id, AttendanceDisplayRows.Where(r => r.Info.Channel is not null && r.Info.FirstSeen is not null && r.Info.CropEventId is not null).Select(r => r.Info.CropEventId!))
            : Task.CompletedTask;
    /// <summary>
    /// Samples without a source event do nothing; the others navigate among samples that have one.
    /// </summary>
    public Task OpenSampleEventAsync(AnalyticsSampleViewModel sample) =>
        sample.SourceEventId is { } id ? EventDetail.OpenAsync(id, Samples.Where(s => s.SourceEventId is not null).Select(s => s.SourceEventId!)) : Task.CompletedTask;

    /// <summary>
    /// Reloads people, selects the person by id and opens the edit dialog through
    /// EditPersonCommand. An unknown id leaves SelectedPerson null and opens nothing.
    /// </summary>
    public async Task EditDetailPersonAsync(string id)
    {
        if (!IsAdmin || _context is not { } context) return;
        try
        {
            await LoadPeopleAsync(context.Token);
            context.Token.ThrowIfCancellationRequested();
            SelectedPerson = People.FirstOrDefault(p => p.Info.Id == id);
            if (SelectedPerson is not null) EditPersonCommand.Execute(null);
        }
        catch (OperationCanceledException) { }
        catch (Exception ex) when (!context.IsCancellationRequested) { OperationError = UserError(ex); }
    }

    /// <summary>
    /// Closes the detail, switches the shell to playback, waits for the playback workspace to
    /// activate, and then opens the channel at the given moment.
    /// </summary>
    public async Task OpenDetailPlaybackAsync(int channel, DateTimeOffset moment)
    {
        if (_shell.Session is null || _shell.Workspace is not { } workspace) return;
        EventDetail.Close();
        _shell.Section = "playback";
        await workspace.ActivateAsync("playback");
        await workspace.OpenAnalyticsMomentAsync(channel, moment);
    }
}
