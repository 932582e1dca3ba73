/*
 * Backs an editor for how the device starts up: the opening page, the grid layout or saved live
 * view, the camera, grid page, fullscreen delay, tour, audio and idle return. LoadAsync fetches
 * the settings through the shell's agent, rebuilds the camera and saved-view lists, and maps each
 * setting onto an entry of those lists. SaveAsync and TestRun build a StartupSettings draft from
 * the current selections, validate it, and then either send it to the agent or hand it to the
 * shell to run at once. The OnPropertyChanged override fans each input change out to the derived
 * preview, label and summary properties. Busy keeps a load and a save from overlapping, and
 * CanEdit also requires an admin and a completed load.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class StartupViewModel : ObservableObject
{
    private readonly ShellViewModel _shell;
    /// <summary>
    /// Sentinel placed first in SavedChoices and returned by SelectedSavedChoice whenever no saved
    /// view matches; one shared instance keeps the getter's result identical to the list entry.
    /// </summary>
    private static readonly StartupLayoutChoice NoSavedView = new(-1, "بدون نمای ذخیره‌شده (چیدمان بالا)");

    [ObservableProperty]
    private bool _isOpen;

    [ObservableProperty]
    private bool _busy;

    [ObservableProperty]
    private bool _loaded;

    [ObservableProperty]
    private string? _status;

    [ObservableProperty]
    private StartupPageChoice _selectedPage;

    [ObservableProperty]
    private StartupLayoutChoice _selectedLayout;

    [ObservableProperty]
    private StartupCameraChoice _selectedCamera;

    [ObservableProperty]
    private int _gridPage;

    [ObservableProperty]
    private bool _fullscreen;

    [ObservableProperty]
    private int _delaySeconds;

    [ObservableProperty]
    private bool _tour;

    [ObservableProperty]
    private TourInterval _selectedInterval;

    [ObservableProperty]
    private bool _tourFullscreen;

    [ObservableProperty]
    private bool _playSingleAudio;

    [ObservableProperty]
    private bool _idleReturn;

    [ObservableProperty]
    private int _idleMinutes;

    public StartupViewModel(ShellViewModel shell)
    {
        _shell = shell;
        // LoadAsync picks from this list with Single on Value, so values must stay unique and a
        // stored StartPage outside them fails the whole load.
        Pages = new[]
        {
            new("live", "نمای زنده"),
            new StartupPageChoice("playback", "بازپخش"),
            new("analytics", "پردازش تصویر"),
            new StartupPageChoice("cameras", "دوربین‌ها"),
            new("storage", "فضای ضبط"),
            new StartupPageChoice("users", "کاربران"),
            new("system", "سیستم")
        };
        // A Value of 0 without a SavedView means the home grid's current shape (see
        // PreviewColumns); saved views are added later with Value 0 as well, but they carry a
        // SavedView.
        var layouts = new ObservableCollection<StartupLayoutChoice>
        {
            new(0, "آخرین چیدمان")
        };
        foreach (var choice in LiveGridLayouts.Counts.Select(count =>
                     new StartupLayoutChoice(count, PersianDisplay.Digits($"{count} کاشی"))))
            layouts.Add(choice);
        Layouts = layouts;
        SavedChoices = new ObservableCollection<StartupLayoutChoice> { NoSavedView };
        Cameras = new ObservableCollection<StartupCameraChoice>
        {
            new(null, "بر اساس صفحهٔ آغاز")
        };
        // These defaults are fresh instances rather than list entries; LoadAsync replaces each of
        // them with an entry taken from Pages, Layouts, Cameras or TourIntervals.
        _selectedPage = new StartupPageChoice("live", "نمای زنده");
        _selectedLayout = new StartupLayoutChoice(0, "آخرین چیدمان");
        _selectedCamera = new StartupCameraChoice(null, "بر اساس صفحهٔ آغاز");
        _gridPage = 1;
        _delaySeconds = 5;
        _selectedInterval = new TourInterval(10);
        _idleMinutes = 10;
    }

    public IReadOnlyList<StartupPageChoice> Pages { get; }
    public ObservableCollection<StartupLayoutChoice> Layouts { get; }
    public ObservableCollection<StartupLayoutChoice> SavedChoices { get; }
    /// <summary>
    /// True only when at least one real saved view follows the sentinel.
    /// </summary>
    public bool HasSavedViews => SavedChoices.Count > 1;

    /// <summary>
    /// Has no backing field and is a projection of SelectedLayout: the getter finds the saved entry
    /// by Id, and the setter maps a choice back to the matching Layouts entry or, for the sentinel,
    /// to the plain Value 0 layout.
    /// </summary>
    public StartupLayoutChoice SelectedSavedChoice
    {
        get
        {
            var view = SelectedLayout.SavedView;
            return view is null
                ? NoSavedView
                : SavedChoices.FirstOrDefault(c => c.SavedView?.Id == view.Id) ?? NoSavedView;
        }
        set
        {
            if (value is null) return;
            var view = value.SavedView;
            if (view is not null)
                SelectedLayout = Layouts.First(l => l.SavedView?.Id == view.Id);
            else if (SelectedLayout.SavedView is not null)
                SelectedLayout = Layouts.First(l => l.SavedView is null && l.Value == 0);
            // Raised even when SelectedLayout did not change (the sentinel picked while no saved
            // view was selected) so the binding re-reads the getter.
            OnPropertyChanged(nameof(SelectedSavedChoice));
        }
    }

    /// <summary>
    /// Fallback used when the shell has no Home; LoadAsync matches TourIntervalSeconds with Single,
    /// so a stored interval outside the active list fails the load.
    /// </summary>
    public IReadOnlyList<TourInterval> TourIntervals =>
        _shell.Home?.TourIntervals ?? new[]
        {
            new TourInterval(5),
            new TourInterval(10),
            new TourInterval(15),
            new TourInterval(30),
            new TourInterval(60)
        };

    public ObservableCollection<StartupCameraChoice> Cameras { get; }

    public bool ReadOnly => !_shell.IsAdmin;
    public bool CanEdit => !ReadOnly && !Busy && Loaded;
    /// <summary>
    /// Holds only for plain layouts with Value 0 or 1; saved views never count as single.
    /// </summary>
    public bool SingleChoice => SelectedLayout.SavedView is null && SelectedLayout.Value is 0 or 1;
    public string DelayLabel => PersianDisplay.Digits($"{DelaySeconds} ثانیه");
    public string IdleLabel => PersianDisplay.Digits($"{IdleMinutes} دقیقه");
    public string GridPageLabel => PersianDisplay.Digits($"صفحهٔ {GridPage}");

    public int PreviewColumns
    {
        get
        {
            var view = SelectedLayout.SavedView;
            // With no saved view, Value 0 takes the home grid's columns (2 without Home), and any
            // other value asks LiveGridLayouts for that tile count's shape.
            return view is null
                ? SelectedLayout.Value == 0
                    ? _shell.Home?.Columns ?? 2
                    : LiveGridLayouts.Shape(SelectedLayout.Value).Columns
                : LiveGridLayouts.Shape(view.TilesPerPage).Columns;
        }
    }

    public IReadOnlyList<string> PreviewCells
    {
        get
        {
            // A one-column preview with a real camera shows only that camera's label instead of
            // numbered cells.
            if (PreviewColumns == 1 && SelectedCamera?.Id is not null)
                return new[] { SelectedCamera.Label };
            // Cells continue numbering across pages: with 4 tiles on grid page 3, (3-1)*4+1..4
            // gives 9 to 12.
            return Enumerable.Range(1, PreviewTileCount).Select(i =>
                    PersianDisplay.Digits(((GridPage - 1) * PreviewTileCount + i).ToString()))
                .ToArray();
        }
    }

    private int PreviewTileCount
    {
        get
        {
            var view = SelectedLayout.SavedView;
            // For Value 0, the home PageSize is used, else columns times rows, with rows
            // defaulting to the column count; without Home that is 2*2 = 4 tiles.
            return view is null
                ? SelectedLayout.Value == 0
                    ? _shell.Home?.PageSize ?? PreviewColumns * (_shell.Home?.GridRows ?? PreviewColumns)
                    : SelectedLayout.Value
                : view.TilesPerPage;
        }
    }

    public string Preview
    {
        get
        {
            // The arrow direction follows the reading direction, and every step is passed through
            // Loc.T before joining.
            var separator = Loc.IsRtl ? "  ←  " : "  →  ";
            string[] steps =
            [
                Fullscreen || (Tour && TourFullscreen) ? $"{DelayLabel} پس از آغاز" : "پس از آغاز",
                SelectedPage.Label,
                SelectedLayout.Label,
                PreviewColumns == 1 && SelectedCamera?.Id is not null
                    ? SelectedCamera.Label
                    : GridPageLabel,
                Fullscreen || (Tour && TourFullscreen) ? "تمام‌صفحه" : "نمای معمولی",
                Tour ? $"تور هر {SelectedInterval.Label}" : "نمای ثابت"
            ];
            return string.Join(separator, steps.Select(step => Loc.T(step)));
        }
    }

    public string AudioSummary => PlaySingleAudio
        ? "صدای دوربین فقط در نمای تکی پخش می‌شود."
        : "آغاز بی‌صدا؛ پخش با انتخاب اپراتور.";

    public string IdleSummary => IdleReturn
        ? $"پس از {IdleLabel} بی‌کاری، شمارش قابل لغو آغاز می‌شود."
        : "پس از آغاز، کنترل در اختیار اپراتور می‌ماند.";

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // SelectedSavedChoice is derived from SelectedLayout and has no setter call of its own to
        // raise it.
        if (e.PropertyName == nameof(SelectedLayout))
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedSavedChoice)));
        // Input properties that feed the preview; each change re-raises every derived name below.
        // None of those names is in this list, so the re-entrant calls stop after one level.
        if (e.PropertyName is nameof(SelectedPage) or nameof(DelaySeconds) or nameof(SelectedLayout)
            or nameof(SelectedCamera) or nameof(TourFullscreen) or nameof(GridPage) or nameof(Fullscreen)
            or nameof(IdleReturn) or nameof(Tour) or nameof(SelectedInterval) or nameof(PlaySingleAudio)
            or nameof(IdleMinutes))
        {
            foreach (var name in new[]
                     {
                         nameof(Preview), nameof(PreviewColumns), nameof(PreviewCells), nameof(SingleChoice),
                         nameof(DelayLabel), nameof(IdleLabel), nameof(GridPageLabel), nameof(AudioSummary),
                         nameof(IdleSummary)
                     })
                OnPropertyChanged(new PropertyChangedEventArgs(name));
        }

        // ReadOnly, the other part of CanEdit, is refreshed by SessionChanged instead.
        if (e.PropertyName is nameof(Busy) or nameof(Loaded))
            OnPropertyChanged(nameof(CanEdit));
    }

    /// <summary>
    /// ReadOnly and CanEdit read _shell.IsAdmin, which this class does not observe, so they are
    /// raised here; an open editor also reloads, because whether saved views are fetched depends on
    /// the session.
    /// </summary>
    public void SessionChanged()
    {
        OnPropertyChanged(nameof(ReadOnly));
        OnPropertyChanged(nameof(CanEdit));
        if (IsOpen) _ = LoadAsync();
    }

    [RelayCommand]
    private async Task OpenAsync()
    {
        // Any pending startup sequence is cancelled before the editor opens.
        _shell.CancelStartup();
        // Inside the system section the workspace tab is switched instead of opening this editor,
        // and IsOpen stays unchanged.
        if (_shell.Section == "system" && _shell.Workspace is { } workspace)
        {
            workspace.SelectedSystemTab = 3;
            if (!Busy) await LoadAsync();
            return;
        }

        IsOpen = true;
        await LoadAsync();
    }

    [RelayCommand]
    private void Close()
    {
        IsOpen = false;
    }

    [RelayCommand]
    private void NextGridPage()
    {
        // GridPage stays within 1..1024.
        if (CanEdit) GridPage = Math.Min(1024, GridPage + 1);
    }

    [RelayCommand]
    private void PreviousGridPage()
    {
        if (CanEdit) GridPage = Math.Max(1, GridPage - 1);
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        // Re-entrancy guard. Loaded is cleared next so CanEdit stays false until every selection
        // below has been mapped; after a failure it stays false and blocks saving.
        if (Busy)
            return;
        Busy = true;
        Loaded = false;
        Status = "در حال دریافت تنظیمات دستگاه…";
        try
        {
            var settings = await _shell.Agent.GetStartupSettingsAsync();
            settings.Validate();
            _shell.SetStartupSettings(settings);
            Cameras.Clear();
            Cameras.Add(new StartupCameraChoice(null, "بر اساس صفحهٔ آغاز"));
            foreach (var tile in _shell.Home?.Tiles ?? new ObservableCollection<LiveTileViewModel>())
                Cameras.Add(new StartupCameraChoice(tile.CameraId, tile.Title));
            // A stored camera missing from the home tiles gets a placeholder entry so the Single
            // lookup further down still finds it.
            if (settings.CameraId is { } selectedId &&
                Cameras.All(c => c.Id != selectedId))
                Cameras.Add(new StartupCameraChoice(selectedId,
                    "دوربین ذخیره‌شده، اکنون در دسترس نیست"));
            SelectedPage = Pages.Single(p => p.Value == settings.StartPage);
            // Old saved-view entries are removed through a snapshot (ToArray), since the
            // collection cannot change while it is being enumerated.
            foreach (var layout in Layouts.Where(p => p.SavedView is not null).ToArray())
                Layouts.Remove(layout);
            // Fallback list holding only the view embedded in the settings, used when there is no
            // session or the fetch below fails.
            var savedViews = settings.SavedView is not null ? new[] { settings.SavedView } :
                [];
            if (_shell.Session is not null)
                try
                {
                    savedViews = await _shell.Agent.GetSavedLiveViewsAsync();
                }
                catch
                {
                    // Fall back to the saved view held in the settings.
                }
            // Saved views use Value 0, so Draft sends Layout 0 together with the view's Id.
            foreach (var saved in savedViews)
                Layouts.Add(new StartupLayoutChoice(0, saved.Name, saved));
            SavedChoices.Clear();
            SavedChoices.Add(NoSavedView);
            foreach (var saved in savedViews)
                SavedChoices.Add(new StartupLayoutChoice(0, saved.Name, saved));
            OnPropertyChanged(nameof(HasSavedViews));
            // A matching saved view is preferred; otherwise the plain layout with the stored value
            // is used, and Single throws if none exists, which is reported as a load failure.
            SelectedLayout = Layouts.FirstOrDefault(p => p.SavedView is not null && p.SavedView.Id == settings.SavedViewId)
                             ?? Layouts.Single(p => p.SavedView is null && p.Value == settings.Layout);
            SelectedCamera = Cameras.Single(c => c.Id == settings.CameraId);
            GridPage = settings.GridPage;
            Fullscreen = settings.Fullscreen;
            DelaySeconds = settings.FullscreenDelaySeconds;
            Tour = settings.Tour;
            SelectedInterval = TourIntervals.Single(t => t.Seconds == settings.TourIntervalSeconds);
            TourFullscreen = settings.TourFullscreen;
            PlaySingleAudio = settings.PlaySingleAudio;
            // An IdleMinutes of 0 means idle return is off; the editor then keeps 10 as an
            // editable default, and Draft turns it back into 0 while IdleReturn is false.
            IdleReturn = settings.IdleMinutes > 0;
            IdleMinutes = settings.IdleMinutes > 0
                ? settings.IdleMinutes
                : 10;
            Loaded = true;
            Status = null;
        }
        catch (Exception)
        {
            // Any failure, including Validate or a lookup above, ends here with a generic status.
            Status = "دریافت تنظیمات انجام نشد؛ دوباره تلاش کنید.";
        }
        finally
        {
            Busy = false;
        }
    }

    /// <summary>
    /// Packs the current selections into settings; the SavedView object and the shell's lite-mode
    /// flag are set on top of the constructor arguments.
    /// </summary>
    private StartupSettings Draft() => new(SelectedPage.Value, SelectedLayout.Value, GridPage,
        SelectedCamera?.Id, Fullscreen, DelaySeconds, Tour, SelectedInterval.Seconds,
        TourFullscreen, PlaySingleAudio, IdleReturn ? IdleMinutes : 0,
        SelectedLayout.SavedView?.Id) {SavedView = SelectedLayout.SavedView, LiteMode = _shell.DeviceLiteMode};

    [RelayCommand]
    private async Task SaveAsync()
    {
        // Changes go only through CanEdit: admin, loaded and not busy.
        if (!CanEdit)
            return;
        var draft = Draft();
        Busy = true;
        try
        {
            draft.Validate();
            var saved = await _shell.Agent.SetStartupSettingsAsync(draft);
            // The shell receives the settings returned by the agent, not the local draft.
            _shell.SetStartupSettings(saved);
            Status = "ذخیره شد؛ در آغاز بعدی روی دستگاه اجرا می‌شود.";
        }
        catch (ArgumentException error)
        {
            Status = error.Message;
        }
        catch (Exception)
        {
            Status = "ذخیره انجام نشد؛ ارتباط دستگاه و دسترسی خود را بررسی کنید.";
        }
        finally
        {
            Busy = false;
        }
    }

    [RelayCommand]
    private void TestRun()
    {
        // Runs the draft without saving it: after validation the editor closes and the shell plays
        // the sequence, while an invalid draft leaves the editor open and shows the message.
        if (!CanEdit)
            return;
        try
        {
            var draft = Draft();
            draft.Validate();
            IsOpen = false;
            _shell.RunStartupSequence(draft, true, false);
        }
        catch (ArgumentException error)
        {
            Status = error.Message;
        }
    }
}
