using System.IO;
using System.Linq;
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Gallenia.Device.Contracts;
using Gallenia.Device.Media;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Walls;

/// <summary>
/// One output drawing the wall tour on its own, for as long as the app is
/// open, switching pages by the board's own interval. The streams of the page
/// to come are held open so that it can show without waiting for them.
/// </summary>
internal sealed class WallRunner : IDisposable
{
    private readonly WallCameraFeed _feed;
    private readonly WallOutput _output;
    private readonly GpuWallLink _gpu;
    private readonly int _width;
    private readonly int _height;
    private int _serial;
    private WallBoard _board;
    private int _nextPage;
    private double _elapsed;
    private long _holdUntil;
    private long _badgeUntil;
    private string _badgeTitle;
    private string _badgeDetail;
    private string _note;
    private bool _disposed;
    private WallPreviewSession _preview;
    private const int AlarmMilliseconds = 6000;
    private const int BlinkMilliseconds = 2400;
    private const int BlinkStep = 400;

    public string Port { get; }
    /// <summary>The page on screen now.</summary>
    public int Page { get; private set; }

    public int PageCount { get; private set; } = 1;
    public double Progress
    {
        get
        {
            if (!_board.Tour || PageCount <= 1)
            {
                return 0;
            }
            // Percent of the interval gone by, capped at 100; Max(1, …) guards a zero interval.
            // Example: 4 s into a 10 s interval gives 40.
            return Math.Min(100, 100 * _elapsed / Math.Max(1, _board.IntervalSeconds));
        }
    }

    /// <summary>The cameras on screen now.</summary>
    public IReadOnlyCollection<Guid> Demand => _demand;

    /// <summary>Decoders this output shows, handed back when it leaves them.</summary>
    private Dictionary<LiveDecoder.Key, LiveDecoder> _shown = [];
    /// <summary>The page to come: prepared, shown when it is ready.</summary>
    private readonly Dictionary<LiveDecoder.Key, LiveDecoder> _held = [];
    /// <summary>What the screen shows now.</summary>
    private HashSet<Guid> _demand = [];
    private long _lastTick = Environment.TickCount64;
    /// <summary>How many callers hold the main screen's preview of this wall.</summary>
    private int _previewUsers;

    public WallRunner(string port, IWallSurface surface, WallCameraFeed feed, WallBoard board)
    {
        Port = port;
        _feed = feed;
        // A private copy, so later changes to the caller's board apply only through Apply.
        _board = board.Clone();
        Page = board.Page;
        _output = new WallOutput(surface, port);
        (_width, _height) = (_output.Width, _output.Height);
        Rebuild();
    }

    /// <summary>
    /// On this path _output stays null, so Snapshot returns null and SnapshotTo asks the renderer.
    /// </summary>
    public WallRunner(string port, GpuWallLink gpu, WallCameraFeed feed, WallBoard board)
    {
        Port = port;
        _feed = feed;
        _board = board.Clone();
        Page = board.Page;
        _gpu = gpu;
        (_width, _height) = (gpu.Width, gpu.Height);
        Rebuild();
    }

    public bool OnGpu => _gpu != null;

    public GpuWallLink Gpu => _gpu;

    /// <summary>A scaled-down copy of what the renderer draws, for the main
    /// screen; null when this wall is not drawn by the renderer or the copy
    /// cannot be set up.</summary>
    public IWallPreview OpenPreview()
    {
        if (_gpu == null || _disposed)
        {
            return null;
        }
        if (_preview == null)
        {
            try
            {
                double scale = Math.Min(1, 1280.0 / _width);
                // "& ~1" rounds down to an even size, with at least 16. Example: 1920x1080 scales
                // by 2/3 to 1280x720; walls narrower than 1280 keep their size.
                int width = Math.Max(16, (int)(_width * scale) & ~1);
                int height = Math.Max(16, (int)(_height * scale) & ~1);
                Directory.CreateDirectory(WallManager.RunDirectory);
                _preview = new WallPreviewSession(Path.Combine(WallManager.RunDirectory, "wall-preview-" + Port + ".bin"),
                    width, height, serial => _layouts.GetValueOrDefault(serial));
                _gpu.Preview(_preview.Path, width, height, 10);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or NotSupportedException)
            {
                Console.Error.WriteLine("Gallenia wall " + Port + ": no preview for the main screen: " + e.Message);
                return null;
            }
        }
        _previewUsers++;
        return _preview;
    }

    public void ClosePreview()
    {
        // Each successful OpenPreview must be matched by one call here. A zero count is ignored so
        // it never goes negative, and only the last user tears the session down.
        if (_previewUsers == 0 || --_previewUsers > 0 || _preview is not WallPreviewSession preview)
        {
            return;
        }
        _preview = null;
        // The renderer is told with an empty path and zero sizes before the session behind that
        // path is disposed.
        _gpu?.Preview("", 0, 0, 0);
        preview.Dispose();
    }

    internal WallPreviewSession PreviewSession => _preview;

    // -- Page turning ----------------------------------------------------------------

    public event Action PageChanged;
    public event Action DemandChanged;

    /// <summary>Where each tile sat on the wall (0..1 of the wall), by scene
    /// serial, so the preview can match a frame with its layout.</summary>
    private readonly Dictionary<int, WallPreviewLayout> _layouts = [];
    public void Apply(WallBoard board)
    {
        // An identical board on the same page is ignored, so the tour clock is not reset.
        if (board.Signature() == _board.Signature() && board.Page == Page)
        {
            return;
        }
        _board = board.Clone();
        Page = board.Page;
        _elapsed = 0;
        Rebuild();
    }

    /// <summary>
    /// Keeps the later of the two ends, so a short hold never cuts a longer one short; ResumeTour
    /// clears any hold.
    /// </summary>
    public void HoldTour(TimeSpan time) => _holdUntil = Math.Max(_holdUntil, Environment.TickCount64 + (long)time.TotalMilliseconds);
    public void ResumeTour() => _holdUntil = 0;
    public void ShowBadge(string title, string detail, TimeSpan time)
    {
        _badgeTitle = title;
        _badgeDetail = detail;
        _badgeUntil = Environment.TickCount64 + (long)time.TotalMilliseconds;
        Rebuild();
    }

    public void ShowNote(string text)
    {
        if (_note == text)
        {
            return;
        }
        _note = text;
        Rebuild();
    }

    /// <summary>The screen as last drawn by the software output.</summary>
    public PixelImage Snapshot() => _output?.Snapshot();
    public void SnapshotTo(string path)
    {
        if (_gpu != null)
        {
            _gpu.Snapshot(path);
            return;
        }
        PixelImage shot = _output?.Snapshot();
        if (shot != null)
        {
            WallBitmapFile.Write(path, shot);
        }
    }

    /// <summary>The stream a tile plays: the main one for a large tile, else the
    /// live one, each falling back to the other.</summary>
    private static string Stream(WallCamera camera, bool large) => large
        ? Third(camera.Main) ?? Third(camera.Live)
        : Third(camera.Live) ?? Third(camera.Main);

    // -- Rects -----------------------------------------------------------------------

    /// <summary>
    /// Which tiles play the main stream: all of them when there are at most
    /// four; else those at least 480 high, as long as no more than four are;
    /// else the four tallest, if they are taller than the smallest tile.
    /// </summary>
    private static bool[] LargeTiles((int X, int Y, int Width, int Height)[] rects)
    {
        if (rects.Length <= 4)
        {
            return rects.Select(_ => true).ToArray();
        }
        // Example: nine equal 360-high tiles have none at 480, so all play the live stream. Six
        // equal 1080-high tiles are all tall, but none is taller than the smallest, so none is
        // kept.
        bool[] tall = rects.Select(r => r.Height >= 480).ToArray();
        if (tall.Count(l => l) <= 4)
        {
            return tall;
        }
        HashSet<int> keep = rects.Select((r, i) => (r.Height, i)).OrderByDescending(t => t.Height)
            .Take(4).Where(t => t.Height > rects.Min(r => r.Height)).Select(t => t.i).ToHashSet();
        return rects.Select((_, i) => keep.Contains(i)).ToArray();
    }

    // -- Alarms and the clock badge --------------------------------------------------

    /// <summary>A camera's alarm, shown for 6 s from when it came.</summary>
    private readonly Dictionary<Guid, (string Severity, string Text, long At)> _alarms = [];

    /// <summary>
    /// Which alarms were lit at the last rebuild: the blink only changes every
    /// 400 ms, so the tick rebuilds only when this does.
    /// </summary>
    private string _alarmPhase = "";

    public void ShowAlarm(Guid camera, string severity, string text)
    {
        // Alarms for cameras not on screen are dropped.
        if (_disposed || !_demand.Contains(camera))
        {
            return;
        }
        _alarms[camera] = (severity, text, Environment.TickCount64);
        Rebuild();
    }

    /// <summary>
    /// Lists the lit cameras in sorted order, so the string changes only when some frame turns on
    /// or off, not when the dictionary order changes.
    /// </summary>
    private string AlarmPhase(long now) => string.Join(",", _alarms.Where(a => now - a.Value.At >= BlinkMilliseconds || (now - a.Value.At) / BlinkStep % 2 == 0).Select(a => a.Key.ToString("N")).Order());

    public void Rebuild()
    {
        if (_disposed)
        {
            return;
        }
        IReadOnlyList<WallCamera> cameras = _feed.Cameras;
        Guid[] ids = cameras.Where(c => c.Licensed).Select(c => c.Id).ToArray();
        Dictionary<Guid, WallCamera> byId = cameras.ToDictionary(c => c.Id);
        HashSet<Guid> known = byId.Keys.ToHashSet();

        (int cols, int rows, int size) = BoardMath.Shape(_board, ids.Length);
        PageCount = BoardMath.PageCount(_board, ids, known);
        // The page may have shrunk since the last rebuild. Math.Clamp throws if PageCount is below
        // 1.
        Page = Math.Clamp(Page, 0, PageCount - 1);
        Guid?[] page = BoardMath.Page(_board, ids, Page, known);
        (int X, int Y, int Width, int Height)[] rects =
            BoardMath.Rects(_width, _height, cols, rows, size, _board.Named == null ? _board.Big : 0, Loc.IsRtl);
        bool[] large = LargeTiles(rects);

        long now = Environment.TickCount64;
        // Expired alarms go before the phase is taken, so Tick compares against live alarms only.
        Guid[] deadAlarms = _alarms.Where(a => now - a.Value.At >= AlarmMilliseconds).Select(a => a.Key).ToArray();
        foreach (Guid lost in deadAlarms)
        {
            _alarms.Remove(lost);
        }
        _alarmPhase = AlarmPhase(now);

        Dictionary<LiveDecoder.Key, LiveDecoder> shown = [];
        HashSet<Guid> demand = [];

        var tiles = new WallTile[size];
        var sources = new (string Uri, CameraOrientation Orientation)?[size];
        for (int i = 0; i < size; i++)
        {
            (int x, int y, int width, int height) = rects[i];
            var tile = new WallTile { X = x, Y = y, Width = width, Height = height };
            tiles[i] = tile;
            // An empty slot or unknown camera gets a blank still and adds nothing to the demand.
            if (page[i] is not Guid id || !byId.TryGetValue(id, out WallCamera camera))
            {
                tile.Still = WallArt.Still(width, height);
                continue;
            }
            demand.Add(camera.Id);

            if (_alarms.TryGetValue(camera.Id, out (string Severity, string Text, long At) alarm))
            {
                // Banners go only on tiles at least 90 high, name chips only on those at least 120
                // high.
                if (height >= 90)
                {
                    tile.Banner = WallArt.AlarmBanner(alarm.Text, alarm.Severity, width, height);
                }
                // Blink rule, which must match AlarmPhase: lit for 0–399 ms, dark for 400–799 ms,
                // and so on, then steady from 2400 ms until the alarm expires at 6000 ms.
                if (now - alarm.At >= BlinkMilliseconds || ((now - alarm.At) / BlinkStep) % 2 == 0)
                {
                    tile.FrameColor = WallArt.AlarmColor(alarm.Severity);
                    // Example: a 540-high tile gets a 12 px frame, and tiles up to 135 high get 3.
                    tile.FrameThickness = Math.Max(3, height / 45);
                }
            }

            // An unavailable camera shows its state; a camera with neither stream shows
            // "no-stream".
            string source = camera.Unavailable ? null : Stream(camera, large[i]);
            if (source == null)
            {
                tile.Still = WallArt.Still(width, height, camera.Title, Loc.T(PersianDisplay.CameraState(camera.Unavailable ? camera.State : "no-stream")));
                continue;
            }
            var key = new LiveDecoder.Key(source, new PixelSize(width, height), _board.OriginalAspect,
                _feed.OrientationOf(camera));
            sources[i] = (source, key.Orientation);
            if (_gpu == null)
            {
                // Tiles sharing a key within one page share one decoder.
                if (!shown.TryGetValue(key, out LiveDecoder decoder))
                {
                    shown[key] = decoder = Take(key);
                }
                tile.Decoder = decoder;
            }
            tile.Still = WallArt.Still(width, height, camera.Title);
            if (height >= 120)
            {
                tile.Chip = WallArt.NameChip(camera.Title, width, height);
                int pad = Math.Max(6, height / 36);
                // In right-to-left layouts the chip sits at the tile's right edge.
                tile.ChipX = Loc.IsRtl ? width - tile.Chip.Width - pad : pad;
                tile.ChipY = height - tile.Chip.Height - pad;
            }
        }

        var scene = new WallScene { Tiles = tiles };
        // An unexpired badge takes the place of the note.
        if (_badgeTitle != null && Environment.TickCount64 < _badgeUntil)
        {
            scene.Badge = WallArt.Badge(_badgeTitle, _badgeDetail, _height);
            scene.BadgeX = (_width - scene.Badge.Width) / 2;
            scene.BadgeY = (_height - scene.Badge.Height) / 2;
        }
        else if (_note != null)
        {
            scene.Badge = WallArt.Note(_note, _height);
            scene.BadgeX = (_width - scene.Badge.Width) / 2;
            // The note sits above the bottom edge. Example: 1080 high gives a 27 px margin.
            scene.BadgeY = _height - scene.Badge.Height - Math.Max(12, _height / 40);
        }

        Dictionary<LiveDecoder.Key, bool> wanted = NextPageStreams(ids, known, byId, size, rects, large);
        if (_gpu != null)
        {
            HashSet<string> visible = sources.Where(s => s.HasValue).Select(s => Link(s.Value.Uri)).ToHashSet(StringComparer.Ordinal);
            // The layout is stored under the serial the frame gets just below (++_serial), so
            // preview frames can be matched to their tiles. Example: at _serial 10, key 11 is
            // added and keys below 4 are dropped, keeping about eight in flight.
            _layouts[_serial + 1] = new WallPreviewLayout(page,
                [.. rects.Select(r => (r.X / (double)_width, r.Y / (double)_height,
                    r.Width / (double)_width, r.Height / (double)_height))]);
            foreach (int dead in _layouts.Keys.Where(s => s < _serial - 6).ToArray())
            {
                _layouts.Remove(dead);
            }
            GpuScene frame = new()
            {
                Serial = ++_serial,
                Tiles = [.. tiles.Select((tile, i) => new GpuTile
                {
                    X = tile.X, Y = tile.Y, Width = tile.Width, Height = tile.Height,
                    Source = Link(sources[i]?.Uri), Rotation = sources[i]?.Orientation.Rotation ?? 0,
                    Mirror = sources[i]?.Orientation.Mirror ?? false, Flip = sources[i]?.Orientation.Flip ?? false,
                    OriginalAspect = _board.OriginalAspect, Still = tile.Still,
                    Chip = tile.Chip, ChipX = tile.ChipX, ChipY = tile.ChipY,
                    Banner = tile.Banner, FrameColor = tile.FrameColor, FrameThickness = tile.FrameThickness,
                })],
                Held = [.. wanted.Keys.Select(k => Link(k.Source)).Where(s => s.Length > 0 && !visible.Contains(s)).Distinct()],
                Badge = scene.Badge,
                BadgeX = scene.BadgeX,
                BadgeY = scene.BadgeY,
            };
            _gpu.Show(frame);
        }
        else
        {
            _output.SetScene(scene);

            // Take already removed reused decoders from _shown, so this releases only those that
            // left the screen. It runs after SetScene so the new scene never points at a released
            // decoder.
            foreach (LiveDecoder decoder in _shown.Values)
            {
                decoder.ReleaseFromWall();
            }
            _shown = shown;

            // Held decoders the next page no longer needs are released first, then missing ones
            // are acquired.
            foreach (LiveDecoder.Key key in _held.Keys.Where(k => !wanted.ContainsKey(k)).ToArray())
            {
                _held[key].ReleaseFromWall();
                _held.Remove(key);
            }
            foreach (LiveDecoder.Key key in wanted.Keys)
            {
                // A stream already on screen is not held twice.
                if (!_held.ContainsKey(key) && !_shown.ContainsKey(key))
                {
                    _held[key] = LiveDecoder.AcquireForWall(key);
                }
            }
        }

        // DemandChanged fires only when the set of cameras on screen changes.
        if (!demand.SetEquals(_demand))
        {
            _demand = demand;
            DemandChanged?.Invoke();
        }
    }

    /// <summary>
    /// A decoder for <paramref name="key"/>: the one this output was already
    /// showing or holding, else a fresh one. A camera moving between tiles
    /// keeps a decoder and a connection while it stays on screen.
    /// </summary>
    private LiveDecoder Take(LiveDecoder.Key key)
    {
        if (_shown.Remove(key, out LiveDecoder decoder) || _held.Remove(key, out decoder))
        {
            return decoder;
        }
        return LiveDecoder.AcquireForWall(key);
    }

    /// <summary>
    /// The streams of the next tour page that has an available camera (or no
    /// camera at all), to be held ready before that page shows.
    /// </summary>
    private Dictionary<LiveDecoder.Key, bool> NextPageStreams(Guid[] ids, HashSet<Guid> known,
        Dictionary<Guid, WallCamera> byId, int size, (int X, int Y, int Width, int Height)[] rects, bool[] large)
    {
        var wanted = new Dictionary<LiveDecoder.Key, bool>();
        _nextPage = Page;
        if (_board.Tour && PageCount > 1)
        {
            _nextPage = (Page + 1) % PageCount;
            // Skips pages whose cameras are all unavailable. If every other page is like that, the
            // plain next page set above is kept.
            for (int step = 1; step < PageCount; step++)
            {
                int candidate = (Page + step) % PageCount;
                WallCamera[] cameras = BoardMath.Page(_board, ids, candidate, known).Where(id => id.HasValue)
                    .Select(id => byId.GetValueOrDefault(id.Value)).OfType<WallCamera>().ToArray();
                // A page with no cameras counts as showable.
                if (cameras.Length == 0 || cameras.Any(c => !c.Unavailable))
                {
                    _nextPage = candidate;
                    break;
                }
            }

            Guid?[] page = BoardMath.Page(_board, ids, _nextPage, known);
            for (int i = 0; i < size; i++)
            {
                if (page[i] is not Guid id || !byId.TryGetValue(id, out WallCamera camera) || camera.Unavailable)
                {
                    continue;
                }
                if (Stream(camera, large[i]) is string source)
                {
                    wanted[new LiveDecoder.Key(source, new PixelSize(rects[i].Width, rects[i].Height),
                        _board.OriginalAspect, _feed.OrientationOf(camera))] = true;
                }
            }
        }
        return wanted;
    }

    // -- Tour clock ------------------------------------------------------------------

    public void Tick()
    {
        if (_disposed)
        {
            return;
        }
        long now = Environment.TickCount64;
        // _lastTick moves on every tick, including while held, so held time is never added to
        // _elapsed afterwards.
        double wait = (now - _lastTick) / 1000.0;
        _lastTick = now;

        // The expired badge is cleared once, so the note, if any, shows again.
        if (_badgeTitle != null && now >= _badgeUntil)
        {
            _badgeTitle = null;
            Rebuild();
        }
        if (_alarms.Count > 0)
        {
            // Rebuild only when an alarm has run out or the blink has changed.
            if (_alarms.Any(a => now - a.Value.At >= AlarmMilliseconds) || AlarmPhase(now) != _alarmPhase)
            {
                Rebuild();
            }
        }

        if (!_board.Tour || PageCount <= 1)
        {
            // The clock stays at zero while not touring, so turning the tour on starts a full
            // interval.
            _elapsed = 0;
            return;
        }
        if (now < _holdUntil)
        {
            return;
        }

        _elapsed += wait;

        if (_elapsed < _board.IntervalSeconds)
        {
            return;
        }
        // A board's streams take time to arrive. Only so long is waited;
        // past that the tour goes on without them.
        if ((_gpu != null ? _gpu.ShownSerial >= _serial && _gpu.HeldReady : _held.Values.All(d => d.IsLive)) || _elapsed >= _board.IntervalSeconds + 20)
        {
            Page = _nextPage;
            _elapsed = 0;
            Rebuild();
            PageChanged?.Invoke();
        }
    }

    // -- Disposal --------------------------------------------------------------------

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }
        _disposed = true;
        _output?.Dispose();
        // The preview is disposed and its count zeroed before the renderer, so a later
        // ClosePreview does nothing.
        WallPreviewSession preview = _preview;
        if (preview != null)
        {
            _preview = null;
            _previewUsers = 0;
            preview.Dispose();
        }
        _gpu?.Dispose();
        foreach (LiveDecoder decoder in _shown.Values)
        {
            decoder.ReleaseFromWall();
        }
        foreach (LiveDecoder decoder in _held.Values)
        {
            decoder.ReleaseFromWall();
        }
        _shown.Clear();
        _held.Clear();
        // Listeners learn once that this output no longer shows any camera.
        if (_demand.Count > 0)
        {
            _demand = [];
            DemandChanged?.Invoke();
        }
    }

    /// <summary>
    /// Empty is turned into null so the ?? in Stream falls back to the other stream.
    /// </summary>
    private static string Third(string value) => string.IsNullOrEmpty(value) ? null : value;

    /// <summary>
    /// The relay name the renderer reads a source from, or empty when there
    /// is no source or no relay name for it.
    /// </summary>
    private static string Link(string source)
    {
        if (source == null)
        {
            // An empty name means no source; Held and visible filter these out.
            return "";
        }
        try
        {
            return RelayClient.ForConsumer(source, "ui");
        }
        catch (InvalidOperationException)
        {
            return "";
        }
    }
}
