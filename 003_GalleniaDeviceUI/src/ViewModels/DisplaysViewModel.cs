using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Walls;
using System.Collections.Generic;
using System.Linq;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>One row in the displays list: one connected display and the role it has.</summary>
public sealed class DisplayRow
{
    private string? _chosenMode;
    private DisplayModeChoice? _selectedMode;

    /// <summary>Raised with the display's port and the chosen mode; the host decides whether it is allowed.</summary>
    internal System.Action<DisplayRow, string>? ModeChosen;

    public DisplayRow(DisplayPort port, DisplayRole role, int wallNumber, string? chosenMode = null)
    {
        _chosenMode = chosenMode;
        // "Automatic" first, then every mode the display advertised. Each mode keeps its own
        // resolution, so what a row shows is exactly what choosing it selects.
        var all = new List<DisplayModeChoice> { new(null, "خودکار") };
        all.AddRange((port.Modes ?? System.Array.Empty<string>())
            .Select(mode => new DisplayModeChoice(mode, Loc.Literal(mode.Replace("x", " × ")))));
        Modes = all.ToArray();
        Port = port.Id;
        PortLabel = DisplayPort.Label(port.Id);
        Monitor = !string.IsNullOrEmpty(port.Monitor) ? Loc.Literal(port.Monitor!) : "نمایشگر";
        // A width of 0 means the size is unknown, and the resolution is left blank.
        Resolution = port.Width > 0 ? Loc.Literal($"{port.Width} × {port.Height}") : "";
        IsMain = role == DisplayRole.Main;
        IsWall = role == DisplayRole.Wall;
        IsOff = role == DisplayRole.Off;
        IsWaiting = role == DisplayRole.Auto;
        RoleTitle = role switch
        {
            DisplayRole.Main => "نمایشگر اصلی",
            DisplayRole.Wall => PersianDisplay.Digits($"دیوار {wallNumber}"),
            DisplayRole.Off => "خاموش",
            _ => "در انتظار",
        };
        RoleDetail = role switch
        {
            DisplayRole.Main => "رابط کاربری روی این نمایشگر است",
            DisplayRole.Wall => "فقط تصویر دوربین\u200Cها؛ چیدمانش در نمای زنده انتخاب می\u200Cشود",
            DisplayRole.Off => "چیزی روی این نمایشگر نشان داده نمی\u200Cشود",
            _ => "این دستگاه هم\u200Cزمان نمایشگر بیشتری را پشتیبانی نمی\u200Cکند",
        };
        // Only walls get a numbered badge.
        Badge = role == DisplayRole.Wall ? PersianDisplay.Digits(wallNumber.ToString()) : "";
    }

    public DisplayModeChoice[] Modes { get; }

    /// <summary>Choosing a mode is offered on walls only, and only where the display advertises more than one.</summary>
    public bool CanChooseMode => IsWall && Modes.Length > 2;

    public DisplayModeChoice SelectedMode
    {
        // The stored mode is looked up once and cached. A null stored mode matches the automatic
        // entry, and a stored mode the display no longer advertises also falls back to it.
        get => _selectedMode ??= Modes.FirstOrDefault(m => m.Value == _chosenMode) ?? Modes[0];
        set
        {
            // Reading SelectedMode here fills the cache first, so re-selecting the current mode
            // never raises ModeChosen.
            if (value is null || value == SelectedMode) return;
            _selectedMode = value;
            ModeChosen?.Invoke(this, value.Value);
        }
    }

    public string Port { get; }
    public string PortLabel { get; }
    public string Monitor { get; }
    public string Resolution { get; }
    public bool IsMain { get; }
    public bool IsWall { get; }
    public bool IsOff { get; }
    public bool IsWaiting { get; }

    /// <summary>The main display cannot be moved; everything else can become a wall or switch off.</summary>
    public bool CanChange => !IsMain;

    public string RoleTitle { get; }
    public string RoleDetail { get; }
    public string Badge { get; }
}

/// <summary>Which displays this device has and what each is showing.</summary>
public sealed partial class DisplaysViewModel : ObservableObject
{
    private readonly ShellViewModel _shell;
    private bool _hooked;

    public bool HasPendingMain => PendingMain is not null;

    public string PendingMainText => PendingMain is { } row
        ? string.Format(Loc.T("رابط کاربری به «{0}» می\u200Cرود و این نمایشگر دیوار می\u200Cشود. صفحه چند ثانیه بسته و دوباره باز می\u200Cشود."), row.Monitor + " · " + row.PortLabel)
        : "";

    public bool Available => _walls.Available;
    private readonly IWalls _walls = WallsAccess.Current;

    [ObservableProperty] private DisplayRow[] _screens = System.Array.Empty<DisplayRow>();
    [ObservableProperty] private string _emptyPorts = "";
    [ObservableProperty] private bool _hasEmptyPorts;
    [ObservableProperty] private bool _identifying;
    [ObservableProperty] private string _capacity = "";

    // Making a display the main one moves the visible application to it, so that move waits
    // here for a confirmation.
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasPendingMain), nameof(PendingMainText))]
    private DisplayRow? _pendingMain;

    public DisplaysViewModel(ShellViewModel shell) { _shell = shell; }

    public void SetActive(bool active)
    {
        if (UiPlatform.IsBrowser) Walls.RemoteWalls.Instance.Watch(this, active);
        if (!active)
        {
            // Leaving the page drops an unconfirmed move, so it can't be confirmed later.
            PendingMain = null;
            return;
        }
        // Subscribe only once, however often the page is reactivated.
        if (!_hooked)
        {
            _hooked = true;
            _walls.Changed += Refresh;
            // Identify requests that reach the wall manager show the notice here too.
            WallManager.Instance.IdentifyRequested += ShowIdentifying;
        }
        Refresh();
    }

    private void Refresh()
    {
        var ports = _walls.Ports;
        // ToDictionary throws if two walls share a port. Ports without a wall get number 0 from
        // GetValueOrDefault, which only wall rows display.
        var walls = _walls.Walls.ToDictionary(w => w.Port, w => w.Number);
        // Rows are rebuilt on every refresh, so each new row gets its own handler. The handler
        // checks admin rights when it runs on the UI thread, not when the row was built.
        Screens = ports.Where(p => p.Connected)
            .Select(p => new DisplayRow(p, _walls.EffectiveRole(p.Id), walls.GetValueOrDefault(p.Id), _walls.ModeOf(p.Id))
            {
                ModeChosen = (row, mode) => Dispatcher.UIThread.Post(() =>
                {
                    if (_shell.IsAdmin) _walls.SetMode(row.Port, mode);
                }),
            })
            .ToArray();
        var empty = ports.Where(p => !p.Connected)
            .Select(p => walls.TryGetValue(p.Id, out var n)
                ? string.Format(Loc.T("{0} (جای دیوار {1})"), DisplayPort.Label(p.Id), PersianDisplay.Digits(n.ToString()))
                : DisplayPort.Label(p.Id))
            .ToArray();
        HasEmptyPorts = empty.Length > 0;
        EmptyPorts = Loc.Literal(string.Join(Loc.IsRtl ? "، " : ", ", empty));
        // One output is kept for the main interface. For example, 4 outputs gives 1 main and 3
        // walls. Max stops a zero count from showing -1 walls.
        Capacity = string.Format(Loc.T("این دستگاه هم\u200Cزمان تا {0} نمایشگر را پشتیبانی می\u200Cکند: یک نمایشگر اصلی و {1} دیوار."),
            PersianDisplay.Digits(_walls.MaxOutputs.ToString()),
            PersianDisplay.Digits(System.Math.Max(0, _walls.MaxOutputs - 1).ToString()));
        // The screen may have been taken out while waiting for the confirmation.
        if (PendingMain is { } pending && Screens.All(s => s.Port != pending.Port)) PendingMain = null;
    }

    [RelayCommand]
    private void Identify()
    {
        _walls.Identify(System.TimeSpan.FromSeconds(6));
        // The notice lasts as long as the identify request does. Both use 6 seconds.
        if (!UiPlatform.IsBrowser) ShowIdentifying();
    }

    private void ShowIdentifying()
    {
        Identifying = true;
        DispatcherTimer.RunOnce(() => Identifying = false, System.TimeSpan.FromSeconds(6));
    }

    [RelayCommand]
    private void MakeMain(DisplayRow? row)
    {
        // Main has nowhere to move to, and only admins may reassign.
        if (row is null || row.IsMain || !_shell.IsAdmin) return;
        // Ask first when this move would move the visible application.
        if (_walls.WouldMoveMain(row.Port, DisplayRole.Main))
        {
            PendingMain = row;
            return;
        }
        _walls.SetRole(row.Port, DisplayRole.Main);
    }

    [RelayCommand]
    private void CancelMain() => PendingMain = null;

    [RelayCommand]
    private void ConfirmMain()
    {
        var row = PendingMain;
        // Admin rights are checked again because they may have changed while the prompt was open.
        if (row is null || !_shell.IsAdmin) return;
        // Cleared before the move, so the prompt is already gone if SetRole triggers a refresh.
        PendingMain = null;
        _walls.SetRole(row.Port, DisplayRole.Main);
    }

    [RelayCommand]
    private void MakeWall(DisplayRow? row)
    {
        if (row is null || row.IsMain || !_shell.IsAdmin) return;
        _walls.SetRole(row.Port, DisplayRole.Wall);
    }

    [RelayCommand]
    private void TurnOff(DisplayRow? row)
    {
        if (row is null || row.IsMain || !_shell.IsAdmin) return;
        _walls.SetRole(row.Port, DisplayRole.Off);
    }

    /// <summary>The wall's layout lives in the live view; open it on that panel.</summary>
    [RelayCommand]
    private void Arrange(DisplayRow? row)
    {
        if (row is null || !row.IsWall) return;
        _shell.NavigateCommand.Execute("live");
        // Background priority lets the navigation to the live view finish first. If Home isn't
        // ready or has no matching wall, nothing gets selected.
        Dispatcher.UIThread.Post(() =>
        {
            var home = _shell.Home;
            if (home is null) return;
            var choice = home.WallChoices.FirstOrDefault(c => c.Port == row.Port);
            if (choice is not null) home.SelectWallCommand.Execute(choice);
        }, DispatcherPriority.Background);
    }
}
