using System.Text.Json.Nodes;
using Avalonia;
using Avalonia.Media;
using Avalonia.Threading;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Walls;

/// <summary>
/// Runs the wall pages on the other monitors.
///
/// Every monitor that is not the main one and takes part of the decided
/// plan gets its own video output and its own tour of pages. Which monitor
/// takes part, and as what, is decided in <see cref="DisplayPlan"/> from
/// the settings the installer wrote: ONE place, so what the screen
/// delivers can never differ from what the installer wrote.
/// </summary>
public sealed class WallManager : IWalls
{
    private readonly Dictionary<string, WallRunner> _runners = new(StringComparer.Ordinal);
    private readonly WallCameraFeed _feed = new();
    private readonly Dictionary<string, GpuWallLink> _starting = new(StringComparer.Ordinal);
    /// <summary>
    /// Until is a TickCount64 deadline in ms; LivedFor is how long the helper ran after it was
    /// ready.
    /// </summary>
    private readonly Dictionary<string, (long Until, long LivedFor)> _cooling = new(StringComparer.Ordinal);
    private readonly Dictionary<string, int> _gpuFailures = new(StringComparer.Ordinal);
    private DisplaySettings _settings = new();
    private IDisplayHost? _host;
    private DispatcherTimer? _timer;
    private long _startedAt;
    private long _mainMismatchSince;
    private const int GpuFailuresAllowed = 3;
    private int _ticks;
    private bool _restartAsked;
    private int _previewDumpTicks;

    public static WallManager Instance { get; } = new();

    /// <summary>
    /// Drawing a wall on the graphics hardware is on by default.
    /// </summary>
    private static readonly bool GpuWanted =
        Environment.GetEnvironmentVariable("GALLENIA_WALL_GPU") != "0";

    /// <summary>The wall pages on the other monitors -- what the tours put on show.</summary>
    public IReadOnlyList<WallInfo> Walls { get; private set; } = [];
    private readonly List<string> _previewDump = [];
    private int _previewDumpWait = 2;
    private string _published = "";

    public bool Available => _host is not null;
    public IReadOnlyList<DisplayPort> Ports => _host?.Ports ?? [];
    public string? MainPort => _host?.MainPort;

    /// <summary>
    /// Video outputs the graphics stack can drive at once, read from the
    /// same display host the monitors themselves come from.
    /// </summary>
    public int MaxOutputs => _host?.MaxOutputs ?? 1;
    public WallCameraFeed Cameras => _feed;

    /// <summary>
    /// What the running walls ask for, without repeats.
    /// </summary>
    public IEnumerable<Guid> Demand =>
        _runners.Values.SelectMany(r => r.Demand).Distinct();

    /// <summary>Something that changes what the walls look like or which walls exist.</summary>
    public event Action? Changed;

    /// <summary>
    /// A wall's surface changed pages by itself. The argument is the port
    /// whose surface moved.
    /// </summary>
    public event Action<string>? PageChanged;

    /// <summary>
    /// A board was replaced by a request from the walls window. The argument
    /// is the port the board is for.
    /// </summary>
    public event Action<string>? BoardReplaced;

    /// <summary>What the running walls ask for changed.</summary>
    public event Action? DemandChanged;

    public void Start(Services.AgentClient agent)
    {
        // Start takes effect once. Without a display host it does nothing, and a later call can
        // try again.
        if (_host is not null) return;
        if (DisplayHost.Current is not { } host) return;
        _host = host;
        _settings = DisplaySettings.Load();
        // Remember which port the main display was last on.
        if (host.MainPort is { } mains && _settings.LastMain != mains)
        {
            _settings.LastMain = mains;
            _settings.Save();
        }
        _startedAt = Environment.TickCount64;

        _feed.Refresh();
        _feed.Changed += () =>
        {
            // Camera names come in after the windows are built.
            foreach (var runner in _runners.Values.ToArray()) runner.Rebuild();
        };
        _feed.Start(agent);

        // The event may come from another thread; Reconcile runs on the UI thread.
        host.PortsChanged += () => Dispatcher.UIThread.Post(Reconcile);

        // Board text is translated: redraw it in the new language.
        Loc.LanguageChanged += () => Dispatcher.UIThread.Post(() =>
        {
            WallArt.Reset();
            foreach (var runner in _runners.Values.ToArray()) runner.Rebuild();
            Changed?.Invoke();
        });

        _timer = new DispatcherTimer(TimeSpan.FromMilliseconds(250), DispatcherPriority.Background,
            (_, __) => Tick());
        _timer.Start();

        // A failure is ignored; ReadInbox copes with a missing folder.
        try { Directory.CreateDirectory(InboxDirectory); }
        catch (Exception) { }
        // Subscribed before the first Reconcile, so its Changed event writes the first state.
        Changed += PublishState;
        PageChanged += _ => PublishState();
        Reconcile();
    }

    /// <summary>
    /// Called four times a second, at the UI thread's background priority.
    /// </summary>
    public void Tick()
    {
        // A copy, so handlers that start or stop walls cannot break the loop.
        foreach (var runner in _runners.Values.ToArray()) runner.Tick();

        // Helpers that ended are judged once their cool-down has passed.
        if (_cooling.Count > 0)
        {
            var now = Environment.TickCount64;
            foreach (var (port, (until, lived)) in _cooling.ToArray())
                if (now >= until)
                {
                    _cooling.Remove(port);
                    GpuJudged(port, lived);
                }
        }

        ReadInbox();

        // The remaining work changes slowly or rarely; every two seconds
        // is plenty for it.
        if (++_ticks % 8 != 0) return;
        WriteSnapshots();
        DumpPreviews();

        if (_host is { } host)
        {
            // A planned wall that is not running yet, or a main display
            // mismatch that is still waiting, gets reconciled.
            var plan = Plan(host);
            // This mirrors the skips in Reconcile. Without the main-port test, a planned wall on
            // the main port would trigger a reconcile every two seconds.
            if (plan.Walls.Any(port => !_runners.ContainsKey(port) && !_starting.ContainsKey(port) && port != host.MainPort) ||
                (_mainMismatchSince != 0 && !_restartAsked))
                Reconcile();
        }
    }

    /// <summary>
    /// What this screen does with the monitors it has now: the one decision
    /// shared with the installer, given this screen's number budget.
    /// </summary>
    private DisplayPlan Plan(IDisplayHost host)
        => DisplayPlan.Resolve(_settings, host.Ports, host.MaxOutputs, host.MainPort);

    /// <summary>
    /// Makes the set of running walls match the monitors and their roles
    /// now, without restarting the ones that stay.
    /// </summary>
    public void Reconcile()
    {
        if (_host is not { } host) return;
        var ports = host.Ports;
        var plan = Plan(host);

        // A monitor that should show the tour but is not the one the tour
        // plays on is a sign the process started on the wrong monitor.
        // Once that has lasted a moment and the session has been up for a
        // while, playback is restarted on the planned main screen.
        var now = Environment.TickCount64;
        if (plan.Main != host.MainPort)
        {
            // A restart needs the mismatch to last 3 s and the session to be up 8 s. _restartAsked
            // keeps it to one request until the main display matches the plan again.
            if (_mainMismatchSince == 0) _mainMismatchSince = now;
            else if (!_restartAsked && now - _mainMismatchSince >= 3000 && now - _startedAt >= 8000)
            {
                _restartAsked = true;
                host.RestartOnMain(
                    $"main screen {host.MainPort ?? "none"} -> {plan.Main ?? "none"}");
            }
        }
        else
        {
            _mainMismatchSince = 0;
            _restartAsked = false;
        }

        // Stop walls that are no longer planned, and any on the main
        // display's port.
        foreach (var port in _runners.Keys.Concat(_starting.Keys).Where(p => !plan.Walls.Contains(p) || p == host.MainPort).ToArray())
            Stop(port);

        foreach (var port in plan.Walls)
        {
            if (_runners.ContainsKey(port) || _starting.ContainsKey(port) ||
                port == host.MainPort || _cooling.ContainsKey(port)) continue;
            // The graphics hardware is skipped only when GALLENIA_WALL_GPU is exactly "0".
            if (GpuWanted && _gpuFailures.GetValueOrDefault(port) < GpuFailuresAllowed)
            {
                GpuWallLink? link = null;
                try { link = host.StartGpuWall(port, _settings.ModeOf(port), _gpuFailures.GetValueOrDefault(port)); }
                catch (Exception error)
                {
                    Console.Error.WriteLine($"Gallenia wall {port}: no helper on the graphics hardware: {error.Message}");
                }
                if (link is not null)
                {
                    _starting[port] = link;
                    // The wait blocks, so it runs off the UI thread. The result is posted back
                    // because _starting and _runners are only touched there.
                    Task.Run(() =>
                    {
                        var ready = link.WaitReady(TimeSpan.FromSeconds(20));
                        Dispatcher.UIThread.Post(() => GpuStarted(port, link, ready));
                    });
                    // The processor path is not tried while a helper is starting; GpuStarted falls
                    // back to it if needed.
                    continue;
                }
            }
            IWallSurface? surface = null;
            try { surface = host.OpenWall(port, _settings.ModeOf(port)); }
            catch (Exception error)
            {
                Console.Error.WriteLine($"Gallenia wall {port}: cannot start: {error.Message}");
            }
            // When opening fails there is no runner. Tick then finds a planned wall that is not
            // running and tries again two seconds later.
            if (surface is not null)
                Add(port, new WallRunner(port, surface, _feed, WallStore.Get(port)));
        }

        // Numbers for the monitors that have none yet: 1, 2, 3 in the order
        // of the cascade, skipping anything already used.
        var used = _settings.Known.Select(_settings.NumberOf).Where(n => n > 0).ToHashSet();
        var numbers = Enumerable.Range(1, 64).Where(n => !used.Contains(n)).GetEnumerator();
        var portInfo = ports.ToDictionary(p => p.Id);
        var list = new List<WallInfo>();
        foreach (var port in ports.Where(p => plan.Walls.Contains(p.Id)))
        {
            var number = _settings.NumberOf(port.Id);
            // Numbers handed out here exist only in this list; they are not written to the
            // settings. Unnumbered ports get the lowest free numbers, in the order of the port
            // list, on every reconcile.
            if (number == 0) { numbers.MoveNext(); number = numbers.Current; }
            list.Add(new WallInfo(port.Id, number, true, port.Monitor));
        }
        // Walls that are remembered but not plugged in keep their number
        // and name, so plugging a monitor in again is recognized.
        foreach (var port in _settings.Known.Where(p => _settings.RoleOf(p) == DisplayRole.Wall &&
                                                        !plan.Walls.Contains(p) && p != plan.Main))
            list.Add(new WallInfo(port, _settings.NumberOf(port), false,
                portInfo.GetValueOrDefault(port)?.Monitor));
        // A remembered wall with no stored number shows as 0 and sorts first.
        Walls = list.OrderBy(w => w.Number).ToArray();

        // With no main display connected, the walls say where the settings
        // can still be reached.
        string? note = host.MainPort is null && plan.Main is null && _runners.Count > 0
            ? Loc.T("نمایشگر اصلی وصل نیست · تنظیمات از مرورگر یا VNC در دسترس است")
            : null;
        foreach (var ctx in _runners.Values) ctx.ShowNote(note);

        Changed?.Invoke();
    }

    private void Add(string port, WallRunner runner)
    {
        runner.PageChanged += () => PageChanged?.Invoke(port);
        runner.DemandChanged += () => DemandChanged?.Invoke();
        _runners[port] = runner;
        DemandChanged?.Invoke();
    }

    private void Stop(string port)
    {
        if (_starting.Remove(port, out var link)) link.Dispose();
        if (!_runners.Remove(port, out var runner)) return;
        runner.Dispose();
        DemandChanged?.Invoke();
    }

    /// <summary>
    /// A helper on the graphics hardware finished starting, or gave up. A
    /// wall it could not take is drawn by the processor instead.
    /// </summary>
    private void GpuStarted(string port, GpuWallLink link, bool ready)
    {
        // WaitReady returns on a pool thread up to 20 s later. By then the port may have been
        // stopped, or a newer attempt may own it. Only the link still recorded for the port is
        // acted on; a late answer from an older one is dropped.
        if (!_starting.TryGetValue(port, out var current) || !ReferenceEquals(current, link)) return;
        _starting.Remove(port);
        // A helper that never became ready sets the count straight to the limit, so the check in
        // Reconcile sends this port to the processor. Only GpuJudged lowers the count again, and
        // it runs only for a helper that got as far as a running wall.
        if (!ready)
        {
            link.Dispose();
            // The graphics hardware did not take this display; it is drawn
            // the other way, from here.
            _gpuFailures[port] = GpuFailuresAllowed;
            Console.Error.WriteLine($"Gallenia wall {port}: the graphics hardware cannot draw this wall here; it is drawn by the processor instead");
            Reconcile();
            return;
        }
        Console.Error.WriteLine($"Gallenia wall {port}: on at {link.Width}x{link.Height}, decoded and drawn on the graphics hardware");
        link.Exited += () => Dispatcher.UIThread.Post(() => GpuEnded(port, link));
        Add(port, new WallRunner(port, link, _feed, WallStore.Get(port)));
        // The helper may exit before Exited is subscribed, so Running is checked afterwards. If
        // both paths fire, the check at the top of GpuEnded lets only the first stop the wall.
        if (!link.Running) GpuEnded(port, link);
        // The plan may have changed while the helper was starting.
        Reconcile();
    }

    /// <summary>
    /// The helper on this monitor ended: its wall is stopped and the helper
    /// is judged after a short cool-down.
    /// </summary>
    private void GpuEnded(string port, GpuWallLink link)
    {
        // Exited can arrive after the wall was stopped or replaced. It only counts while the
        // running wall still holds this very link.
        if (!_runners.TryGetValue(port, out var runner) || !ReferenceEquals(runner.Gpu, link)) return;
        // A helper that never reported ready counts as having lived 0 ms, which GpuJudged treats
        // as an early death.
        var alive = link.ReadyAt == 0 ? 0 : Environment.TickCount64 - link.ReadyAt;
        Stop(port);
        // The port waits here for 3 s. Reconcile skips cooling ports, so nothing is started on it
        // until GpuJudged decides how.
        _cooling[port] = (Environment.TickCount64 + 3000, alive);
    }

    /// <summary>
    /// How an ended helper is taken. One that ended within half a minute is
    /// given up on; one that ran for ten minutes or more starts the count
    /// over; anything in between counts as one more failure.
    /// </summary>
    private void GpuJudged(string port, long lived)
    {
        // If the port has left the plan meanwhile, its count is left as it was.
        if (_host is not { } host || !Plan(host).Walls.Contains(port)) return;
        // With a limit of 3: lived 12 s gives 3, so the processor draws it. Lived 15 min gives 1,
        // not 0, so two more mid-length endings reach the limit. Lived 5 min after a count of 1
        // gives 2, so the helper is started again.
        _gpuFailures[port] = lived < 30_000 ? GpuFailuresAllowed
            : lived >= 10 * 60_000 ? 1
            : _gpuFailures.GetValueOrDefault(port) + 1;
        Console.Error.WriteLine(
            $"Gallenia wall {port}: the helper on the graphics hardware ended after {lived / 1000} s; " +
            (_gpuFailures[port] < GpuFailuresAllowed ? "starting it again" : "the wall is drawn by the processor instead"));
        Reconcile();
    }

    /// <summary>Whether a display is drawn by the graphics hardware; null when no wall runs on it.</summary>
    public bool? OnGpu(string port) => _runners.TryGetValue(port, out var runner) ? runner.OnGpu : null;

    /// <summary>Opens a preview of the wall on this port, or null when no wall runs on it.</summary>
    public IWallPreview? StartPreview(string port)
        => _runners.TryGetValue(port, out var runner) ? runner.OpenPreview() : null;

    public void StopPreview(string port)
    {
        if (_runners.TryGetValue(port, out var runner)) runner.ClosePreview();
    }

    /// <summary>
    /// Debug hook for screenshots: when the wall-preview-snapshot request
    /// file appears, a preview is opened on every wall; after a wait taken
    /// from the seconds in the file, each preview is written as a bitmap
    /// and closed. The request file is deleted once taken.
    /// </summary>
    private void DumpPreviews()
    {
        try
        {
            if (_previewDump.Count > 0)
            {
                if (++_previewDumpTicks < _previewDumpWait) return;
                foreach (var port in _previewDump)
                {
                    if (_runners.TryGetValue(port, out var runner) &&
                        runner.PreviewSession is { } session)
                    {
                        session.Refresh();
                        if (session.Copy() is { } image)
                            WallBitmapFile.Write(
                                Path.Combine(UiRunDirectory, $"wall-{port}-preview.bmp"), image);
                    }
                    // Closed even when no picture could be copied.
                    StopPreview(port);
                }
                _previewDump.Clear();
            }
            else
            {
                var request = Path.Combine(UiRunDirectory, "wall-preview-snapshot");
                if (!File.Exists(request)) return;
                // The wait is counted in two-second rounds, because this runs every eighth tick.
                // For example 10 s gives 5 rounds. The clamp keeps it between about 4 s and 300 s,
                // and text that is not a number gives 2 rounds.
                _previewDumpWait = int.TryParse(File.ReadAllText(request).Trim(), out var seconds)
                    ? Math.Clamp(seconds / 2, 2, 150) : 2;
                // The request is deleted before the previews open, so a failure is not repeated
                // every round.
                File.Delete(request);
                // A port whose preview could not open is not waited for.
                foreach (var port in _runners.Keys.ToArray())
                    if (StartPreview(port) is not null) _previewDump.Add(port);
                _previewDumpTicks = 0;
            }
        }
        catch (Exception error)
        {
            Console.Error.WriteLine($"Gallenia walls: preview snapshot failed: {error.Message}");
        }
    }

    /// <summary>
    /// Where every monitor stands, for the walls window: walls-state.json in
    /// the ui run directory.
    /// </summary>
    public static string StatePath => Path.Combine(UiRunDirectory, "walls-state.json");

    /// <summary>The folder the walls window writes its change requests into.</summary>
    public static string InboxDirectory => Path.Combine(UiRunDirectory, "walls-inbox");

    /// <summary>
    /// Where the state directory is: ui under GALLENIA_RUN_DIR, which is
    /// /run/gallenia when not set.
    /// </summary>
    private static string UiRunDirectory
        => Path.Combine(Environment.GetEnvironmentVariable("GALLENIA_RUN_DIR") ?? "/run/gallenia", "ui");

    /// <summary>The same folder, as every display process named the directory.</summary>
    internal static string RunDirectory => UiRunDirectory;

    private void PublishState()
    {
        if (_host is null) return;
        try
        {
            var numbers = Walls.ToDictionary(w => w.Port, w => w.Number);
            // The role is written as lowercase text.
            string Role(DisplayRole role) => role switch
            {
                DisplayRole.Main => "main",
                DisplayRole.Wall => "wall",
                DisplayRole.Off => "off",
                _ => "auto",
            };
            var state = new System.Text.Json.Nodes.JsonObject
            {
                ["pid"] = Environment.ProcessId,
                ["maxOutputs"] = MaxOutputs,
                ["main"] = MainPort,
                ["settings"] = _settings.ToJson(),
                ["ports"] = new System.Text.Json.Nodes.JsonArray(Ports.Select(p =>
                    (System.Text.Json.Nodes.JsonNode)new System.Text.Json.Nodes.JsonObject
                    {
                        ["id"] = p.Id,
                        ["connected"] = p.Connected,
                        ["monitor"] = p.Monitor,
                        ["width"] = p.Width,
                        ["height"] = p.Height,
                        ["modes"] = new System.Text.Json.Nodes.JsonArray((p.Modes ?? []).Select(mode =>
                            (System.Text.Json.Nodes.JsonNode)mode).ToArray()),
                        ["role"] = Role(EffectiveRole(p.Id)),
                        ["number"] = numbers.GetValueOrDefault(p.Id),
                    }).ToArray()),
                ["walls"] = new System.Text.Json.Nodes.JsonArray(Walls.Select(w =>
                    (System.Text.Json.Nodes.JsonNode)new System.Text.Json.Nodes.JsonObject
                    {
                        ["port"] = w.Port,
                        ["number"] = w.Number,
                        ["connected"] = w.Connected,
                        ["monitor"] = w.Monitor,
                        ["page"] = PageOf(w.Port),
                    }).ToArray()),
                ["boards"] = new System.Text.Json.Nodes.JsonObject(
                    Walls.Select(w => KeyValuePair.Create(w.Port, (System.Text.Json.Nodes.JsonNode?)WallStore.Get(w.Port).ToJson(false)))),
            };
            var text = state.ToJsonString();
            // An unchanged state is not written again.
            if (text == _published) return;
            // Written to a temporary file first and moved into place.
            Directory.CreateDirectory(UiRunDirectory);
            File.WriteAllText(StatePath + ".tmp", text);
            // The page only ever sees a whole file, old or new, never a half-written one.
            File.Move(StatePath + ".tmp", StatePath, overwrite: true);
            _published = text;
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException) { }
    }

    /// <summary>
    /// Change requests the walls window wrote: one JSON file each, in
    /// order, removed once read.
    /// </summary>
    private void ReadInbox()
    {
        if (_host is not { } host) return;
        string[] files;
        try { files = Directory.Exists(InboxDirectory) ? Directory.GetFiles(InboxDirectory, "*.json") : []; }
        catch (Exception) { return; }
        if (files.Length == 0) return;
        // Requests run in ordinal order of file name; the writer must name them so this matches
        // the order it wrote them.
        Array.Sort(files, StringComparer.Ordinal);
        foreach (var file in files)
        {
            JsonNode? command = null;
            try { command = JsonNode.Parse(File.ReadAllText(file)); }
            catch (Exception) { }
            // A request that cannot be removed is left for the next read,
            // so it is never acted on twice.
            try { File.Delete(file); } catch (Exception) { continue; }
            // An unreadable request is removed all the same, or it would
            // come back every time.
            try
            {
                if (command is not null) Run(command);
            }
            catch (Exception error) { Console.Error.WriteLine($"Gallenia walls: web command failed: {error.Message}"); }
        }
        // The window sees the result of the requests. An unchanged state is not rewritten.
        PublishState();
    }

    /// <summary>
    /// One change the walls window asked for. Requests for operations or
    /// ports this process does not know are ignored.
    /// </summary>
    private void Run(JsonNode command)
    {
        // A missing port becomes "", which matches no port or runner, so port-bound requests do
        // nothing. A value of the wrong JSON type throws, and ReadInbox logs it.
        var port = command["port"]?.GetValue<string>() ?? "";
        switch (command["op"]?.GetValue<string>())
        {
            case "board":
                if (!Walls.Any(w => w.Port == port)) break;
                SetBoard(port, WallBoard.FromJson(command["board"]));
                BoardReplaced?.Invoke(port);
                break;

            case "role":
                if (!Ports.Any(p => p.Id == port)) break;
                var role = command["role"]?.GetValue<string>() switch
                {
                    "main" => DisplayRole.Main,
                    "wall" => DisplayRole.Wall,
                    "off" => DisplayRole.Off,
                    _ => DisplayRole.Auto,
                };
                // The main display's port can only stay main.
                if (port == MainPort && role != DisplayRole.Main) break;
                SetRole(port, role);
                break;

            case "identify":
                // Default 6 s, kept within 2 to 15 s; 30 becomes 15.
                Identify(TimeSpan.FromSeconds(
                    Math.Clamp(command["seconds"]?.GetValue<int>() ?? 6, 2, 15)));
                IdentifyRequested?.Invoke();
                break;

            case "mode":
                if (!Walls.Any(w => w.Port == port)) break;
                var name = command["mode"]?.GetValue<string>();
                // Null clears the mode. A named mode must be one the port lists.
                if (name is not null &&
                    Ports.FirstOrDefault(p => p.Id == port)?.Modes?.Contains(name) != true)
                    break;
                SetMode(port, name);
                break;

            case "hold":
                // Default 15 s, kept within 1 to 60 s.
                HoldTour(port, TimeSpan.FromSeconds(
                    Math.Clamp(command["seconds"]?.GetValue<int>() ?? 15, 1, 60)));
                break;

            case "resume":
                ResumeTour(port);
                break;
        }
    }

    /// <summary>Raised when the walls window asked the walls to identify themselves.</summary>
    public event Action? IdentifyRequested;

    // ---- IWalls -----------------------------------------------------------

    public DisplayRole RoleOf(string port) => _settings.RoleOf(port);

    /// <summary>
    /// What this monitor is used for now: main, a wall of the running plan,
    /// off, or auto for everything else.
    /// </summary>
    public DisplayRole EffectiveRole(string port)
    {
        if (port == MainPort) return DisplayRole.Main;
        if (Walls.Any(w => w.Port == port)) return DisplayRole.Wall;
        return _settings.RoleOf(port) == DisplayRole.Off ? DisplayRole.Off : DisplayRole.Auto;
    }

    /// <summary>
    /// Whether this change would move the main display to another monitor
    /// rather than only changing these walls.
    /// </summary>
    public bool WouldMoveMain(string port, DisplayRole role)
    {
        if (_host is not { } host) return false;
        // Works on a fresh copy read from the saved settings, so nothing changes.
        var next = DisplaySettings.Load();
        next.Set(port, role);
        return DisplayPlan.Resolve(next, host.Ports, host.MaxOutputs, host.MainPort).Main
               != host.MainPort;
    }

    public void SetRole(string port, DisplayRole role)
    {
        if (_host is null) return;
        _settings.Set(port, role, ShownNumber(port));
        PinMain();
        _settings.Save();
        // Let Reconcile restart playback right away if the main display
        // has to move.
        _startedAt = 0;
        _restartAsked = false;
        // Backdating the mismatch by 3 s, and setting _startedAt to 0 so the uptime condition
        // passes, makes the Reconcile below ask for the restart in this same call when the plan
        // moves the main display. If it does not, Reconcile clears both again.
        _mainMismatchSince = Environment.TickCount64 - 3000;
        Reconcile();
    }

    /// <summary>
    /// When no port is set as main, the current main display's port is
    /// pinned as main if it has no role of its own yet, so the settings are
    /// never left without a main display.
    /// </summary>
    private void PinMain()
    {
        var mains = _host?.MainPort;
        // Nothing is pinned when some known port is already main, or when the current main port
        // has a role of its own.
        if (mains is null || _settings.Known.Any(p => _settings.RoleOf(p) == DisplayRole.Main)) return;
        if (_settings.RoleOf(mains) == DisplayRole.Auto) _settings.Set(mains, DisplayRole.Main);
    }

    /// <summary>The number the port is shown with as a wall now, so pinning it keeps that number; 0 when none.</summary>
    private int ShownNumber(string port) => Walls.FirstOrDefault(w => w.Port == port)?.Number ?? 0;

    public string? ModeOf(string port) => _settings.ModeOf(port);

    public void SetMode(string port, string? mode)
    {
        // Null and empty count as the same mode. An unchanged mode returns early, so the wall is
        // not restarted.
        if (_host is null || port == MainPort || _settings.ModeOf(port) == (string.IsNullOrEmpty(mode) ? null : mode)) return;
        _settings.SetMode(port, mode);
        _settings.Save();
        // Stopping first makes Reconcile open the wall again with the new mode.
        Stop(port);
        Reconcile();
    }

    public WallBoard Board(string port) => WallStore.Get(port);

    public void SetBoard(string port, WallBoard board)
    {
        WallStore.Set(port, board);
        // Editing a board of a monitor that is not a wall makes it one, so
        // the changes are never left without a screen to show on.
        if (_settings.RoleOf(port) != DisplayRole.Wall && port != MainPort)
        {
            _settings.Set(port, DisplayRole.Wall, ShownNumber(port));
            PinMain();
            _settings.Save();
            Reconcile();
        }
        // A running wall takes the new board at once. One just started by Reconcile already reads
        // it from WallStore.
        if (_runners.TryGetValue(port, out var runner)) runner.Apply(board);
        // PublishState carries the new board to the walls window.
        PublishState();
    }

    public bool IsRunning(string port) => _runners.ContainsKey(port);

    /// <summary>
    /// The page the wall on this port shows; from the stored board when no
    /// wall runs there.
    /// </summary>
    public int PageOf(string port) => _runners.TryGetValue(port, out var runner) ? runner.Page : WallStore.Get(port).Page;
    public double ProgressOf(string port) => _runners.TryGetValue(port, out var runner) ? runner.Progress : 0;

    /// <summary>
    /// The operator is on a wall's page: the tour on it waits for
    /// <paramref name="time"/>.
    /// </summary>
    public void HoldTour(string port, TimeSpan time)
    {
        if (_runners.TryGetValue(port, out var runner)) runner.HoldTour(time);
    }

    public void ResumeTour(string port)
    {
        if (_runners.TryGetValue(port, out var runner)) runner.ResumeTour();
    }

    public void Identify(TimeSpan time)
    {
        foreach (var wall in Walls)
            if (_runners.TryGetValue(wall.Port, out var runner))
                runner.ShowBadge(Loc.T(wall.Name), wall.Monitor is { Length: > 0 } monitor
                    ? $"{wall.PortLabel} · {monitor}" : wall.PortLabel, time);
    }

    /// <summary>
    /// A camera raised an alarm: every running wall is told about it.
    /// </summary>
    public void ShowAlarm(int channel, string severity, string text)
    {
        // An alarm for a channel with no known camera is dropped.
        if (_runners.Count == 0 || Cameras.Cameras.FirstOrDefault(c => c.Channel == channel) is not { } camera) return;
        foreach (var runner in _runners.Values.ToArray()) runner.ShowAlarm(camera.Id, severity, text);
    }

    /// <summary>What a running wall looks like right now, for tests and debugging.</summary>
    public PixelImage? Snapshot(string port)
        => _runners.TryGetValue(port, out var runner) ? runner.Snapshot() : null;

    /// <summary>How many decoders have a stream taken for a wall right now.</summary>
    public int DecodersHeld => LiveDecoder.WallReferences;

    // ---- snapshots (evidence that each display is on its own monitor) ----

    /// <summary>
    /// When the request file wall-snapshot appears in the ui run directory,
    /// every running wall's picture is written there as
    /// wall-&lt;port&gt;.bmp and the request is deleted.
    /// </summary>
    private void WriteSnapshots()
    {
        try
        {
            var run = Path.Combine(Environment.GetEnvironmentVariable("GALLENIA_RUN_DIR") ?? "/run/gallenia", "ui");
            var request = Path.Combine(run, "wall-snapshot");
            if (!File.Exists(request)) return;
            // Deleted first, so a failing snapshot is not retried every two seconds.
            File.Delete(request);
            foreach (var (port, runner) in _runners)
                runner.SnapshotTo(Path.Combine(run, $"wall-{port}.bmp"));
        }
        catch (Exception error)
        {
            Console.Error.WriteLine($"Gallenia walls: snapshot failed: {error.Message}");
        }
    }
}
