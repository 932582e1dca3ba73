using Avalonia;
using Avalonia.Threading;
using Gallenia.Device.UI.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Gallenia.Device.UI.Windows.Media;

/// <summary>
/// Opens the NEXT slide's video behind the playing one, so the cut finds a picture already
/// playing.
///
/// A Hold is the whole live set: every slide video still ahead. Open ones outside it are
/// closed; ones still wanted are reused rather than dropped and reopened.
///
/// Scale: a stream is only held while the server's, the main-stream and this computer's
/// stream limits allow it.
///
/// If it cannot keep up, it switches OFF for the rest of the tour run (Hold then does nothing)
/// rather than adding stutter to the video on screen.
/// </summary>
internal sealed class TourPreload
{
    /// <summary>
    /// The largest width ratio, either way round, at which a held stream still counts as the right
    /// size.
    /// </summary>
    public const double SizeTolerance = 1.5;

    private readonly Dictionary<string, IHeldStream> _held = new(StringComparer.Ordinal);
    private readonly Dictionary<string, IHeldStream> _promoting = new(StringComparer.Ordinal);
    private readonly List<IHeldStream> _returned = [];
    private readonly List<Task> _stopping = [];
    private (string Source, int Channel)[] _requested = [];
    private HashSet<string> _wanted = new(StringComparer.Ordinal);
    private bool _aspect;
    private long _generation;
    private bool _settleQueued;
    private bool _settled = true;
    private int _opening;
    private int _misses;
    private bool _off;
    private int _limitAtOff;
    private IPreloadHost host;

    private long _roundStarted;
    private volatile bool _roundJudged;
    private volatile bool _overduePosted;
    private Thread? _watchdog;

    /// <summary>
    /// How long a round may run without being judged before the watchdog judges it.
    /// </summary>
    internal TimeSpan OverdueAfter { get; set; } = TimeSpan.FromSeconds(20);

    public bool PreloadOff => _off;
    public int Misses => _misses;
    public int Opened { get; private set; }
    public int Adopted { get; private set; }
    public string LastPlan { get; private set; } = "";
    public int HeldCount => _held.Count;

    public string State => string.Create(CultureInfo.InvariantCulture,
        $"gen={_generation} requested={_requested.Length} wanted={_wanted.Count} held={_held.Count} " +
        $"promoting={_promoting.Count} returned={_returned.Count} opening={_opening} settled={_settled} " +
        $"queued={_settleQueued} stopping={_stopping.Count(t => !t.IsCompleted)} " +
        $"opened={Opened} adopted={Adopted}");

    public TourPreload(IPreloadHost host)
    {
        this.host = host;
    }

    private static string Key(string source, int channel) => string.Create(CultureInfo.InvariantCulture, $"{channel}|{source}");
    private static string Key(IHeldStream s) => Key(s.Source, s.Channel);

    private static bool IsMain(string source) => source.StartsWith("web-main:", StringComparison.Ordinal);

    /// <summary>
    /// Whether a hold is live and preload is on.
    /// </summary>
    public bool Accepting => _requested.Length > 0 && !_off;

    /// <summary>
    /// Sets the streams the slides ahead want held open; an empty set releases everything.
    /// </summary>
    public void Hold(IEnumerable<(string Source, int Channel)> next, bool originalAspect,
        IEnumerable<(string Source, int Channel)>? current = null)
    {
        // Channels of 0 or below and blank sources are dropped, and a duplicate key keeps its
        // first entry.
        _requested = next.Where(s => s.Channel > 0 && !string.IsNullOrWhiteSpace(s.Source))
            .DistinctBy(s => Key(s.Source, s.Channel)).ToArray();
        _aspect = originalAspect;
        // A new generation makes a pending WaitAsync return false and stops a deferred open from
        // opening.
        _generation++;
        if (_requested.Length == 0)
        {
            ReleaseAll();
            return;
        }

        // held streams that are now on screen end their round: it is judged once at the
        // switch, and if that switches preload off, the rest is closed
        var shown = (current ?? []).Select(s => Key(s.Source, s.Channel)).ToHashSet(StringComparer.Ordinal);
        var old = _held.Where(p => shown.Contains(p.Key)).Select(p => p.Value).ToList();
        if (old.Count > 0)
        {
            // A round the watchdog already judged is not judged a second time at the switch.
            if (!_roundJudged && Judge(old, "at the switch"))
            {
                foreach (var p in old)
                {
                    var key = Key(p);
                    _held.Remove(key);
                    // These are moved into _promoting so that CloseHeld keeps them for the cut to
                    // adopt; the next Settle sees _off and drops whatever was not taken.
                    _promoting[key] = p;
                }

                CloseHeld("preload off", keepPromoting: true);
                QueueSettle();
                return;
            }

            NewRound();
        }

        // Checked again because resuming may have turned preload back on.
        if (_off)
            ResumeIfLimitChanged();
        if (_off) return;

        var requested = _requested.Select(s => Key(s.Source, s.Channel)).ToHashSet(StringComparer.Ordinal);
        foreach (var key in _held.Keys.Where(k => !requested.Contains(k)).ToArray())
        {
            // a new slide arrived while a promote was still waiting for its slot: the
            // newer one wins, and the one asked for earlier is closed rather than left
            // waiting to be picked up by a later uncertain moment
            if (_promoting.Remove(key, out var pending))
                Drop(pending, "replaced");
            // A stream no longer requested is kept for the cut in progress. Settle holds it again
            // if it fits the new plan, and drops it otherwise.
            _promoting[key] = _held[key];
            _held.Remove(key);
        }

        // WaitAsync keeps waiting until the queued settle has run.
        _settled = false;
        QueueSettle();
    }

    /// <summary>
    /// Hands over a stream already open for this cut: one held in this object, one still
    /// waiting for its slot to free, or one that came back from a player that was closed
    /// before its picture ever showed. Only a stream with the same aspect mode, orientation
    /// and a size within <see cref="SizeTolerance"/> is handed over; a wrong one is left in place.
    /// </summary>
    public IHeldStream? Adopt(string source, int channel, bool originalAspect, Gallenia.Device.Contracts.CameraOrientation orientation, Avalonia.PixelSize? size)
    {
        var key = Key(source, channel);
        foreach (var bag in new[] { _held, _promoting })
            if (bag.TryGetValue(key, out var s) && Fits(s))
            {
                bag.Remove(key);
                Adopted++;
                // Adopting from _held or _promoting leaves a gap, so a settle is queued to refill
                // it. Taking a returned stream needs none.
                if (Accepting) QueueSettle();
                return s;
            }

        var i = _returned.FindIndex(s => Key(s) == key && Fits(s));
        if (i < 0) return null;
        var r = _returned[i];
        _returned.RemoveAt(i);
        Adopted++;
        return r;

        bool Fits(IHeldStream s) => !s.Dead && s.OriginalAspect == originalAspect &&
            s.Orientation == orientation && (size is not { } want || Near(s.Size, want));
    }

    /// <summary>
    /// A player closed before its picture showed gives its stream back: hold it where a
    /// cut can adopt it.
    /// </summary>
    public bool GiveBack(IHeldStream stream)
    {
        // When this returns false the caller keeps the stream. When it returns true, this object
        // owns it and disposes it later.
        if (!Accepting || _misses > 0) return false;
        _returned.Add(stream);
        QueueSettle();
        return true;
    }

    /// <summary>
    /// The set of live views changed.
    /// </summary>
    public void Refresh()
    {
        if (_off)
            ResumeIfLimitChanged();
        if (Accepting) QueueSettle();
    }

    /// <summary>
    /// The daily tour ended: give the wall back, and preload may take a new run seriously.
    /// </summary>
    public void ReleaseAll()
    {
        _requested = [];
        CloseHeld("released");
        if (_off) RequestTrace.Note("tour preload on again (the tour run ended)");
        _off = false;
        _misses = 0;
    }

    private void CloseHeld(string why, bool keepPromoting = false)
    {
        // An empty wanted set makes ReadyNow return true at once.
        _wanted = new HashSet<string>(StringComparer.Ordinal);
        _generation++; // so a round in flight folds into nothing when it returns
        foreach (var s in _held.Values.Concat(keepPromoting ? [] : _promoting.Values).Concat(_returned))
            Drop(s, why);
        _held.Clear();
        _returned.Clear();
        if (!keepPromoting)
            _promoting.Clear();
        _settled = true;
        NewRound();
    }

    /// <summary>
    /// One round per slide, with its own clock and its own judgement.
    /// </summary>
    private void NewRound()
    {
        // Interlocked because the watchdog thread reads this value without the UI thread.
        Interlocked.Exchange(ref _roundStarted, 0);
        _roundJudged = false;
        _overduePosted = false;
    }

    private bool Judge(IReadOnlyCollection<IHeldStream> round, string when)
    {
        _roundJudged = true;
        var (ready, total) = Readiness(round, host.Online);
        if (total == 0)
            return false;
        // At least half ready passes: 2 of 4 passes, 1 of 3 is a miss. A round with nothing
        // countable returns before this and leaves the miss count as it is.
        if (ready * 2 >= total)
        {
            _misses = 0;
            return false;
        }

        _misses++;
        RequestTrace.Note(string.Create(CultureInfo.InvariantCulture,
            $"tour preload missed {when}: {ready} of {total} ready (miss {_misses})"));
        // Two missed rounds in a row switch preload off; any passing round resets the count to 0.
        if (_misses < 2)
            return false;
        _off = true;
        // Preload only comes back on when the total limit differs from this value, or when the run
        // ends.
        _limitAtOff = host.TotalLimit;
        LastPlan = string.Create(CultureInfo.InvariantCulture,
            $"tour preload off: could not keep up ({ready} of {total} ready)");
        RequestTrace.Note(LastPlan);
        return true;
    }

    /// <summary>
    /// How many of a round were ready; dead streams and channels that are offline are
    /// left out of the count.
    /// </summary>
    internal static (int Ready, int Total) Readiness(IEnumerable<IHeldStream> round, Func<int, bool> online)
    {
        // Dead streams and offline channels count neither as ready nor as missed.
        var judged = round.Where(s => !s.Dead && online(s.Channel)).ToList();
        return (judged.Count(s => s.Ready), judged.Count);
    }

    private void ResumeIfLimitChanged()
    {
        if (!_off || host.TotalLimit == _limitAtOff) return;
        _off = false;
        _misses = 0;
        RequestTrace.Note("tour preload on again (the stream limit changed)");
        if (_requested.Length > 0)
        {
            _settled = false;
            QueueSettle();
        }
    }

    /// <summary>
    /// Judges a round that has run longer than <see cref="OverdueAfter"/> without being judged.
    /// </summary>
    private void StartWatchdog()
    {
        if (_watchdog is not null) return;
        // A background thread, so it never keeps the process alive. It checks once a second, posts
        // at most once per round, and never exits.
        _watchdog = new Thread(() =>
        {
            while (true)
            {
                Thread.Sleep(1000);
                var started = Interlocked.Read(ref _roundStarted);
                if (started == 0) continue;
                if (_roundJudged || _overduePosted || _off) continue;
                // With the default 20 seconds, a round started 20,000 ms ago is overdue.
                if (Environment.TickCount64 - started < (long)OverdueAfter.TotalMilliseconds) continue;
                _overduePosted = true;
                Dispatcher.UIThread.Post(() =>
                {
                    // the round may have closed between the timestamp and this dispatch
                    if (_roundJudged || _off || Interlocked.Read(ref _roundStarted) == 0 || _held.Count == 0) return;
                    if (Judge(_held.Values.ToList(), "(slide overdue)"))
                        CloseHeld("preload off");
                }, DispatcherPriority.Send);
            }
        })
        { IsBackground = true, Name = "Gallenia tour preload guard" };
        _watchdog.Start();
    }

    /// <summary>
    /// Waits until every wanted slide has something to show: it is playing, or its stream
    /// is held open and ready. False when the wait times out or the hold changed meanwhile.
    /// </summary>
    public async Task<bool> WaitAsync(TimeSpan timeout, CancellationToken ct)
    {
        var generation = _generation;
        using var deadline = CancellationTokenSource.CreateLinkedTokenSource(ct);
        deadline.CancelAfter(timeout);
        try
        {
            while (true)
            {
                // 2 when the hold changed while waiting: the numbers then belong to the NEXT
                // slide, so this cut goes without waiting for a hold that has passed
                var state = await Dispatcher.UIThread.InvokeAsync(() =>
                    generation != _generation ? 2 : ReadyNow() ? 1 : 0);
                if (state == 2) return false;
                if (state == 1) return true;
                // This polls every 50 ms. Once the timeout passes, Task.Delay throws, and that
                // counts as not ready.
                await Task.Delay(50, deadline.Token);
            }
        }
        catch (OperationCanceledException) when (!ct.IsCancellationRequested)
        {
            return false;
        }
    }

    private bool ReadyNow()
    {
        // preload was switched off while this waited: holding back buys nothing
        if (_off)
            return true;
        // Not ready while a settle is queued or an open is still waiting for old streams to stop.
        if (!_settled || _settleQueued || _opening > 0)
            return false;
        if (_wanted.Count == 0) return true; // nothing watched: the cut is elsewhere
        var playing = host.Playing().Select(s => Key(s.Source, s.Channel)).ToHashSet(StringComparer.Ordinal);
        var ready = true;
        foreach (var key in _wanted)
        {
            if (playing.Contains(key))
                continue; // the picture on screen right now
            // A dead held stream does not keep the slide waiting; the queued settle drops it.
            if (_held.TryGetValue(key, out var s) && s.Dead)
                QueueSettle(); // the stream is dead; let go of it rather than keep the slide waiting
            else if (!_held.TryGetValue(key, out s))
                ready = false;
            else if (!s.Ready)
                ready = false;
        }

        return ready;
    }

    private void QueueSettle()
    {
        // Many requests fold into one Settle, which runs at ContextIdle after the UI has handled
        // its work.
        if (_settleQueued) return;
        _settleQueued = true;
        Dispatcher.UIThread.Post(Settle, DispatcherPriority.ContextIdle);
    }

    private void Drop(IHeldStream stream, string why)
    {
        RequestTrace.Note($"video ch{stream.Channel} held released ({why})");
        stream.Dispose();
        // The stop task is kept so the next opens can wait for it.
        _stopping.Add(stream.Stopped);
    }

    /// <summary>
    /// Only widths are compared, larger over smaller, so the order of the two sizes does not
    /// matter; Math.Max(1, ...) keeps a zero width from dividing by zero. With 1.5: 1280 against
    /// 1920 is 1.5 and counts as near, 1280 against 1921 does not.
    /// </summary>
    private static bool Near(PixelSize a, PixelSize b) =>
        Math.Max((double)a.Width / Math.Max(1, b.Width), (double)b.Width / Math.Max(1, a.Width)) <= SizeTolerance;

    private void Settle()
    {
        // Cleared first, so a call made during this Settle can queue the next one.
        _settleQueued = false;
        if (_off)
        {
            foreach (var s in _promoting.Values.Concat(_returned))
                Drop(s, "preload off");
            _promoting.Clear();
            _returned.Clear();
            _settled = true;
            return;
        }

        // Captured so that an open deferred behind stopping streams skips opening if Hold ran in
        // the meantime.
        var generation = _generation;
        var next = host.Playing();
        var grid = host.GridSize();
        var why = "";
        var plan = _requested.Length == 0
                ? []
                : !grid.HasValue
                    ? Skip("no live tile laid out", out why)
                    : Plan(_requested, next, host, out why);
        _wanted = plan.Select(s => Key(s.Source, s.Channel)).ToHashSet(StringComparer.Ordinal);
        var playingKeys = next.Select(s => Key(s.Source, s.Channel)).ToHashSet(StringComparer.Ordinal);

        // a promoted or given-back stream is held again when it fits the new plan,
        // otherwise it is closed
        foreach (var s in _promoting.Values.Concat(_returned))
            if (!Fits(s) || !_held.TryAdd(Key(s), s))
                Drop(s, "not taken over");
        _promoting.Clear();
        _returned.Clear();
        foreach (var (key, s) in _held.ToArray())
            if (!Fits(s))
            {
                _held.Remove(key);
                Drop(s, s.Dead ? "no route" : "not on the next slide");
            }

        _stopping.RemoveAll(t => t.IsCompleted);

        // Requires a laid-out grid. The orientation must match the one the host now gives for the
        // channel.
        bool Fits(IHeldStream s) =>
            _wanted.Contains(Key(s)) && !s.Dead && grid is { } g &&
            Near(s.Size, g) && s.OriginalAspect == _aspect &&
            s.Orientation == host.OrientationOf(s.Channel);

        var missing = plan.Where(s => !_held.ContainsKey(Key(s.Source, s.Channel)) &&
            !playingKeys.Contains(Key(s.Source, s.Channel))).ToArray();
        // the plan is logged only when it changes
        var current = _requested.Length == 0 ? "" : plan.Length == 0 ? "tour plan: hold nothing (" + why + ")" :
            string.Create(CultureInfo.InvariantCulture,
                $"tour plan: {(why.Length > 0 ? why : $"hold {plan.Length}")} (held {_held.Count}, opening {missing.Length}, playing {next.Count})");
        if (current != LastPlan && current.Length > 0)
            RequestTrace.Note(current);
        LastPlan = current;
        if (_held.Count > 0)
            StartRound();

        if (missing.Length == 0)
        {
            _settled = true;
            return;
        }

        // let the streams on the next tile positions finish shutting down first: opening
        // straight away would briefly hold a second stream on the same source
        var waitFor = _stopping.ToArray();
        // Counted before the open, which may be deferred, so ReadyNow stays false until
        // OpenMissing runs.
        _opening++;
        if (waitFor.Length == 0)
            OpenMissing(missing, generation, grid.Value);
        else
            Task.WhenAll(waitFor).WaitAsync(TimeSpan.FromSeconds(3)).ContinueWith(
                _ => Dispatcher.UIThread.Post(() => OpenMissing(missing, generation, grid.Value)),
                TaskScheduler.Default);
    }

    private void StartRound()
    {
        // Zero means "no round running", so the start time is stored as at least 1. Only the first
        // caller in a round sets it, and only that caller starts the watchdog.
        if (Interlocked.CompareExchange(ref _roundStarted, Math.Max(1, Environment.TickCount64), 0) == 0)
            StartWatchdog();
    }

    private void OpenMissing((string Source, int Channel)[] missing, long generation, PixelSize size)
    {
        _opening--;
        // Preload was switched off while the stops were awaited, so nothing is opened.
        if (_off)
        {
            _settled = true;
            return;
        }
        if (generation == _generation)
            foreach (var (source, channel) in missing)
            {
                var key = Key(source, channel);
                // Skips keys that a later settle removed from the plan or already holds.
                if (!_wanted.Contains(key) || _held.ContainsKey(key)) continue;
                _held[key] = host.Open(source, channel, size, _aspect, host.OrientationOf(channel));
                Opened++;
                RequestTrace.Note(string.Create(CultureInfo.InvariantCulture,
                    $"video ch{channel} held open {source} {size.Width}x{size.Height}"));
            }

        if (_held.Count > 0)
            StartRound();
        _settled = true;
    }

    private static (string Source, int Channel)[] Skip(string why, out string reason)
    {
        reason = why;
        return [];
    }

    /// <summary>
    /// Which of the wanted slides get a stream held open, and why the rest do not (the reason
    /// is for the plan log). Main streams beyond the main-stream limit fall back to live ones.
    /// None is held when the playing and held streams together would exceed this computer's
    /// limit or the main-stream limit.
    /// </summary>
    internal static (string Source, int Channel)[] Plan(IReadOnlyList<(string Source, int Channel)> next,
        IReadOnlyList<(string Source, int Channel)> playing, IPreloadHost host, out string reason)
    {
        var open = new List<(string Source, int Channel)>();
        var slots = 0;
        var mains = 0;
        var perServer = new Dictionary<int, int>();
        foreach (var (source, channel) in next)
        {
            if (!host.Online(channel))
                continue;
            var s = source;
            // Main streams beyond MainLimit become the live source of the same channel. With
            // MainLimit 1, a second main on channel 7 becomes "web-live:7".
            if (IsMain(s))
            {
                if (mains < host.MainLimit)
                    mains++;
                else
                    s = "web-live:" + channel.ToString(CultureInfo.InvariantCulture);
            }

            var slot = LiveChannels.Slot(channel);
            var onServer = perServer.GetValueOrDefault(slot);
            // This first pass caps by the total and per-server limits without counting what is
            // already playing.
            if (slots >= host.TotalLimit || onServer >= host.ServerLimit(channel))
                continue;
            slots++;
            perServer[slot] = onServer + 1;
            open.Add((s, channel));
        }

        var now = playing.DistinctBy(s => Key(s.Source, s.Channel)).ToList();
        var nowKeys = now.Select(s => Key(s.Source, s.Channel)).ToHashSet(StringComparer.Ordinal);
        // Only planned streams that are not already playing need new slots.
        var not = open.Where(s => !nowKeys.Contains(Key(s.Source, s.Channel))).ToList();
        var nowPerServer = now.GroupBy(s => LiveChannels.Slot(s.Channel)).ToDictionary(g => g.Key, g => g.Count());

        // what each server is shown (committed keeps first, then the rest) and what of it fits
        var keptPerServer = new Dictionary<int, int>();
        var perHost = new Dictionary<int, (int Fits, int Of, int Cap, string Access)>();
        var kept = new HashSet<string>(StringComparer.Ordinal);
        foreach (var s in not)
        {
            var slot = LiveChannels.Slot(s.Channel);
            var cap = host.ServerLimit(s.Channel);
            var keptHere = keptPerServer.GetValueOrDefault(slot);
            // The server cap counts playing streams on that server plus those kept so far. With
            // cap 4 and 3 playing, the first new one is kept and the second is not.
            var added = nowPerServer.GetValueOrDefault(slot) + keptHere < cap;
            if (added)
            {
                keptPerServer[slot] = keptHere + 1;
                kept.Add(Key(s.Source, s.Channel));
            }

            if (!perHost.TryGetValue(slot, out var h))
                h = (0, 0, cap, host.RouteOf(s.Channel));
            perHost[slot] = (h.Fits + (added ? 1 : 0), h.Of + 1, cap, h.Access);
        }

        // All or nothing: with 6 playing, 3 kept and a limit of 8, nothing is held.
        if (now.Count + kept.Count > host.TotalLimit)
            return Skip(string.Create(CultureInfo.InvariantCulture,
                $"this computer {now.Count} + {kept.Count} > {host.TotalLimit}"), out reason);
        var mainsHere = now.Count(s => IsMain(s.Source)) + not.Count(s => IsMain(s.Source) && kept.Contains(Key(s.Source, s.Channel)));
        if (mainsHere > host.MainLimit)
            return Skip(string.Create(CultureInfo.InvariantCulture,
                $"main streams {mainsHere} > {host.MainLimit}"), out reason);
        // A reason is given only when some server could not take every stream it was offered.
        reason = perHost.Any(c => c.Value.Fits < c.Value.Of)
            ? string.Create(CultureInfo.InvariantCulture,
                $"hold {kept.Count} of {not.Count} (partial: {string.Join(", ", perHost.Where(c => c.Value.Fits < c.Value.Of).Select(c => $"{c.Value.Access} cap {c.Value.Cap} on server slot {c.Key}: {c.Value.Fits} of {c.Value.Of}"))})")
            : "";
        // Keeps the order of the plan and includes streams already playing, so they are wanted but
        // not reopened.
        var hold = open.Where(s => nowKeys.Contains(Key(s.Source, s.Channel)) || kept.Contains(Key(s.Source, s.Channel))).ToArray();
        // When nothing fits because of server caps, the partial reason is kept as the reason for
        // skipping.
        return hold.Length == 0 && perHost.Any(c => c.Value.Fits < c.Value.Of) ? Skip(reason, out reason) : hold;
    }
}
