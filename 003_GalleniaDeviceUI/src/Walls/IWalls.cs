using Gallenia.Device.UI.Services;
using System.Text.Json.Nodes;

namespace Gallenia.Device.UI.Walls;

/// <summary>
/// The Walls pane's view of the screens, asked of either the local manager
/// or an agent over the link.
///
/// The local one changes what it has directly; the remote one is refreshed
/// by polling, and applies what it is told rather than what it asked for.
/// </summary>
public interface IWalls
{
    /// <summary>
    /// Null means unknown.
    /// </summary>
    bool? OnGpu(string port) => null;
    bool Available { get; }
    IReadOnlyList<DisplayPort> Ports { get; }
    /// <summary>Where the main picture is right now.</summary>
    string? MainPort { get; }
    int MaxOutputs { get; }
    IReadOnlyList<WallInfo> Walls { get; }

    event Action? Changed;
    event Action<string>? PageChanged;
    event Action<string>? BoardReplaced;

    DisplayRole EffectiveRole(string port);
    bool WouldMoveMain(string port, DisplayRole role);
    void SetRole(string port, DisplayRole role);

    string ModeOf(string port);
    void SetMode(string port, string mode);
    WallBoard Board(string port);
    void SetBoard(string port, WallBoard board);
    int PageOf(string port);
    double ProgressOf(string port);

    void HoldTour(string port, TimeSpan time);
    void ResumeTour(string port);
    void Identify(TimeSpan time);

    /// <summary>A small wall's live preview; null where there is none.</summary>
    IWallPreview? StartPreview(string port) => null;
    void StopPreview(string port) { }
}

public static class WallsAccess
{
    /// <summary>
    /// A browser build always talks to the remote machine. Otherwise it uses the local manager.
    /// </summary>
    public static IWalls Current => UiPlatform.IsBrowser ? RemoteWalls.Instance : WallManager.Instance;
}

/// <summary>
/// The Walls pane's view of a machine that is not this one: its state is
/// fetched as a document and polled, and what the operator does is sent as
/// one. Nothing is assumed — an answer may say the screens never started
/// there, may be late, may be the old one if sending failed — and the polled
/// document is what is applied either way.
/// </summary>
public sealed class RemoteWalls : IWalls
{
    public static RemoteWalls Instance { get; } = new();

    private Func<AgentClient?>? _agent;
    private CancellationTokenSource? _polling;
    private Dictionary<string, WallBoard> _boards = new(StringComparer.Ordinal);
    private Dictionary<string, string> _boardKeys = new(StringComparer.Ordinal);
    private Dictionary<string, int> _pages = new(StringComparer.Ordinal);
    /// <summary>When each tile was last seen to turn, from this machine's own
    /// clock — never the agent's, whose clock may not match.</summary>
    private Dictionary<string, long> _turnedAt = new(StringComparer.Ordinal);
    /// <summary>When our own edit of each tile last went to the agent. A
    /// board from that agent is not applied while one is still in flight:
    /// the poll often lands on a board that does not yet know the edit at
    /// all, and showing it would jump the editor back. After three seconds
    /// the agent's own word is taken again.</summary>
    private Dictionary<string, long> _sentAt = new(StringComparer.Ordinal);
    private HashSet<object> _watchers = [];
    private bool _soon;
    public IReadOnlyList<DisplayPort> Ports { get; private set; } = [];
    public int MaxOutputs { get; private set; } = 1;
    public IReadOnlyList<WallInfo> Walls { get; private set; } = [];
    public bool Available { get; private set; }
    public string? MainPort { get; private set; }
    private Dictionary<string, DisplayRole> _roles = new(StringComparer.Ordinal);
    private DisplaySettings _settings = new();
    private string _signature = "";

    public event Action? Changed;
    public event Action<string>? PageChanged;
    public event Action<string>? BoardReplaced;

    public void Attach(Func<AgentClient?> agent)
    {
        _agent = agent;
        if (_polling != null) return;
        _polling = new();
        _ = PollAsync(_polling.Token);
    }

    /// <summary>
    /// Faster polling while someone is actually watching the Walls pane, so
    /// the progress a wall reports about itself is not a number from twenty
    /// seconds ago. Counted, not flagged — two panes watching and one leaving
    /// must not blind the one still there.
    /// </summary>
    public void Watch(object who, bool watching)
    {
        // Add and Remove report a real change, and only a change touches _soon. A new watcher asks
        // for a poll at once.
        if (watching ? _watchers.Add(who) : _watchers.Remove(who)) _soon = watching;
    }

    private async Task PollAsync(CancellationToken ct)
    {
        var waited = 0;
        while (!ct.IsCancellationRequested)
        {
            // The counter only advances in 250 ms steps, so a request from _soon is served within
            // one step. The time a fetch takes is not counted.
            if (_soon || waited >= (_watchers.Count > 0 ? 2000 : 20_000))
            {
                _soon = false;
                waited = 0;
                try
                {
                    var agent = _agent?.Invoke();
                    if (agent is null) Apply(null);
                    else Apply(await agent.GetWallsAsync(ct));
                }
                catch (OperationCanceledException) { break; }
                // A machine that is down or mid-restart says nothing either —
                // the same as not having walls to say anything about.
                catch (Exception) { }
            }
            try { await Task.Delay(250, ct); }
            catch (OperationCanceledException) { break; }
            waited += 250;
        }
    }

    public void Apply(JsonNode? state)
    {
        // The poll repeats every few seconds — almost always unchanged, and
        // every change otherwise raises Changed and re-reads everything.
        // Comparing the text skips exactly the case that would not have
        // changed anything.
        var signature = state?.ToJsonString() ?? "";
        // A null state gives the same empty text the field starts with, so a first null does
        // nothing.
        if (signature == _signature) return;
        _signature = signature;
        var now = Environment.TickCount64;
        // Only an explicit true counts. A missing field reads as no walls.
        if (state is null || state["available"]?.GetValue<bool>() != true)
        {
            // No walls there: forget what was known, and say so if anything
            // was.
            var was = Available || Walls.Count > 0;
            // Only what the pane lists is cleared. Boards, pages, settings and MaxOutputs stay as
            // they were.
            Available = false;
            Ports = [];
            Walls = [];
            MainPort = null;
            _roles = new(StringComparer.Ordinal);
            if (was) Changed?.Invoke();
            return;
        }

        Available = true;
        // This is never below 1, even if the agent says 0.
        MaxOutputs = Math.Max(1, state["maxOutputs"]?.GetValue<int>() ?? 1);
        MainPort = state["main"]?.GetValue<string>();
        _settings = DisplaySettings.Parse(state["settings"]);
        var ports = new List<DisplayPort>();
        var roles = new Dictionary<string, DisplayRole>(StringComparer.Ordinal);
        foreach (var p in state["ports"] as JsonArray ?? [])
        {
            var id = p?["id"]?.GetValue<string>();
            if (string.IsNullOrEmpty(id)) continue;
            // The driver's list of modes comes over the wire too, so only
            // what the screen honours is offered.
            ports.Add(new(id, p!["connected"]?.GetValue<bool>() == true,
                p["monitor"]?.GetValue<string>(),
                p["width"]?.GetValue<int>() ?? 0, p["height"]?.GetValue<int>() ?? 0,
                ((p["modes"] as JsonArray ?? []).Select(m => m?.GetValue<string>() ?? "")
                    .Where(m => m.Length > 0)).ToArray()));
            // A missing or unknown role reads as Auto.
            roles[id] = p["role"]?.GetValue<string>() switch
            {
                "main" => DisplayRole.Main,
                "wall" => DisplayRole.Wall,
                "off" => DisplayRole.Off,
                _ => DisplayRole.Auto,
            };
        }
        var walls = new List<WallInfo>();
        var turned = new List<string>();
        var replaced = new List<string>();
        foreach (var w in state["walls"] as JsonArray ?? [])
        {
            var port = w?["port"]?.GetValue<string>();
            if (string.IsNullOrEmpty(port)) continue;
            walls.Add(new(port, w!["number"]?.GetValue<int>() ?? 0,
                w["connected"]?.GetValue<bool>() == true, w["monitor"]?.GetValue<string>()));
            var tile = w["page"]?.GetValue<int>() ?? 0;
            // Timed by this machine's clock, when the turn is first seen here.
            if (_pages.TryGetValue(port, out var was) && was != tile)
            {
                turned.Add(port);
                _turnedAt[port] = now;
            }
            _pages[port] = tile;
            // A board of our own still in flight is not overwritten.
            if (_sentAt.TryGetValue(port, out var sent) && now - sent < 3000) continue;
            var incoming = WallBoard.FromJson(state["boards"]?[port]);
            var key = incoming.Signature();
            // A first board for a port never counts as a replacement.
            if (_boardKeys.TryGetValue(port, out var prior) && prior != key)
                replaced.Add(port);
            _boards[port] = incoming;
            _boardKeys[port] = key;
        }
        Ports = ports;
        // Walls are listed by their number, not in the order the agent sent them.
        Walls = [.. walls.OrderBy(w => w.Number)];
        _roles = roles;
        Changed?.Invoke();
        // A board that was taken wholesale must be drawn again, whatever the
        // mode is; one that merely advanced must not be (see PageChanged).
        foreach (var port in replaced) BoardReplaced?.Invoke(port);
        // A port that was both replaced and turned raises only BoardReplaced.
        foreach (var port in turned.Except(replaced)) PageChanged?.Invoke(port);
    }

    private void Send(JsonObject command)
    {
        var agent = _agent?.Invoke();
        // With no agent the command is dropped. Otherwise it is not awaited.
        if (agent != null) _ = SendAsync(agent, command);
    }

    private async Task SendAsync(AgentClient agent, JsonObject command)
    {
        try { await agent.SendWallCommandAsync(command); }
        catch (Exception) { }
        // Ask again soon either way — the answer is what is applied, not
        // whether the command was taken, and waiting for the general poll
        // lags what was just clicked.
        _soon = true;
    }

    public DisplayRole EffectiveRole(string port) => _roles.GetValueOrDefault(port, DisplayRole.Auto);

    public bool WouldMoveMain(string port, DisplayRole role)
    {
        // The round trip through JSON gives a copy, so trying the role leaves _settings untouched.
        var plan = DisplaySettings.Parse(_settings.ToJson());
        plan.Set(port, role);
        return DisplayPlan.Resolve(plan, Ports, MaxOutputs, MainPort).Main != MainPort;
    }

    public void SetRole(string port, DisplayRole role) => Send(new JsonObject
    {
        ["op"] = "role", ["port"] = port,
        ["role"] = role switch { DisplayRole.Main => "main", DisplayRole.Wall => "wall",
                                 DisplayRole.Off => "off", _ => "auto" },
    });

    public string ModeOf(string port) => _settings.ModeOf(port);

    public void SetMode(string port, string mode) => Send(new JsonObject
    { ["op"] = "mode", ["port"] = port, ["mode"] = mode });

    public WallBoard Board(string port)
        => (_boards.TryGetValue(port, out var b) ? b : new WallBoard()).Clone();

    /// <summary>
    /// The whole board travels, however small the edit. Sending only what
    /// changed saves a few hundred bytes and opens a window where the agent's
    /// own copy can be put back underneath a newer one.
    /// </summary>
    public void SetBoard(string port, WallBoard board)
    {
        _boards[port] = board.Clone();
        // Storing the signature keeps the next poll carrying this same board from counting as a
        // replacement.
        _boardKeys[port] = board.Signature();
        // What this machine last told the agent is, until the agent confirms
        // otherwise, what it holds — kept honest by remembering we sent one,
        // so a poll under way can never put the older answer back.
        _pages[port] = board.Page;
        _sentAt[port] = Environment.TickCount64;
        Send(new JsonObject { ["op"] = "board", ["port"] = port,
            ["board"] = board.ToJson(asObject: true) });
    }

    public int PageOf(string port) => _pages.GetValueOrDefault(port);

    public double ProgressOf(string port)
    {
        if (!_boards.TryGetValue(port, out var board) || !board.Tour
            || !_turnedAt.TryGetValue(port, out var turned)) return 0;
        // Elapsed milliseconds / 10 / interval seconds gives a percent. For example, 15,000 ms
        // into a 30-second interval is 50. An interval below 1 counts as 1, and the result is held
        // to 0..100.
        return Math.Clamp((Environment.TickCount64 - turned) / 10.0 / Math.Max(1, board.IntervalSeconds),
            0, 100);
    }

    /// <summary>When a hold was last sent for each tile; marks within four
    /// seconds of it are not sent again.</summary>
    private Dictionary<string, long> _heldAt = new(StringComparer.Ordinal);

    /// <summary>
    /// Holds for at least eight seconds, renewed while someone keeps marking
    /// it; the agent's own timer ends things if they walk away.
    /// </summary>
    public void HoldTour(string port, TimeSpan time)
    {
        var now = Environment.TickCount64;
        // Marks within 4000 ms of the last sent hold are dropped. ResumeTour clears the mark, so
        // the next hold goes out at once.
        if (_heldAt.TryGetValue(port, out var last) && now - last < 4000) return;
        _heldAt[port] = now;
        Send(new JsonObject { ["op"] = "hold", ["port"] = port,
            ["seconds"] = Math.Max(8, (int)time.TotalSeconds) });
    }
    public void ResumeTour(string port)
    {
        _heldAt.Remove(port);
        Send(new JsonObject { ["op"] = "resume", ["port"] = port });
    }

    public void Identify(TimeSpan time) => Send(new JsonObject
        { ["op"] = "identify", ["seconds"] = (int)time.TotalSeconds });
}
