using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Threading;
using LibVLCSharp.Shared;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Windows.Media;

// One VideoTile's media: libVLC decodes it and its I420 frames are converted to RGBA for the tile.
internal sealed class WindowsVideoEngine : IVideoEngine
{
    // The engines whose tile currently shows a live stream. A stream no tile shows any more is
    // either handed to the preload holder or disposed.
    private static readonly HashSet<WindowsVideoEngine> Showing = [];
    private ViewerPlatform _platform;
    private VideoTile? _tile;
    private string? _key;
    private PixelSize _size;
    private Player? _player;

    // A walkthrough's last frame, kept when its player was released while paused: the still stands
    // until the tile moves on.
    private WriteableBitmap? _frozen;
    private string? _frozenFile;
    // ...and goes once the tile's new player for the same file has presented a frame.
    private DispatcherTimer? _frozenWatch;

    public WindowsVideoEngine(ViewerPlatform platform) => _platform = platform;

    // The cameras currently decoding live; empty when none is.
    internal static IReadOnlyList<(string Source, int Channel)> PlayingLive() =>
        Showing.Where(e => e._player is { IsLive: true }).Select(e => (e._player!.Source, e._player.Channel)).ToArray();

    // The size most live streams are currently decoded at; null when none plays.
    internal static PixelSize? LiveGridSize() =>
        Showing.Where(e => e._player is { IsLive: true }).GroupBy(e => e._size)
            .MaxBy(g => g.Count())?.Key;

    public void Update(VideoTile tile)
    {
        _tile = tile;
        var channel = tile.Channel;
        // A source of the form "name:number" supplies the channel when the tile has none. A failed
        // parse leaves it at 0, which stops the tile below.
        if (channel <= 0 && tile.Source?.Split(':') is [_, var idText])
            int.TryParse(idText, out channel);
        var playback = !string.IsNullOrWhiteSpace(tile.PlaybackFile);
        bool connectionMissing() => _platform.ConnectionFor(channel, playback) is null;
        // A live tile whose source names another channel than the one it is bound to is waiting for
        // the layout to catch up; its player is left as it is until then.
        if (!playback && tile.Source?.Split(':') is [_, var sourceIdText]
            && int.TryParse(sourceIdText, out var sourceChannel) && channel != sourceChannel)
            return;
        var root = TopLevel.GetTopLevel(tile);
        // A paused walkthrough holds its last frame.
        if (playback && tile.PlaybackPlaying is false && root is not null
            && tile.IsEffectivelyVisible && channel > 0 && Freeze(tile)) return;
        // The pane is gone, hidden or has nothing to show: stop now, so a discarded pane cannot
        // keep decoding.
        if (root is null || !tile.IsEffectivelyVisible || channel <= 0 || (playback && !tile.PlaybackPlaying)
            || (!playback && string.IsNullOrEmpty(tile.Source)) || connectionMissing())
        { Stop(); return; }
        var laidOut = tile.Bounds.Width >= 2 && tile.Bounds.Height >= 2;
        var target = laidOut ? TargetSize(tile, root.RenderScaling) : default;
        // Offset and speed are formatted invariantly so the key does not change with the culture.
        // Zoom is not in the key: it is applied per frame in Draw and never restarts the stream.
        var key = string.Join('|', channel, tile.Source, tile.PlaybackFile,
            tile.PlaybackOffset.ToString(System.Globalization.CultureInfo.InvariantCulture),
            tile.PlaybackSpeed.ToString(System.Globalization.CultureInfo.InvariantCulture),
            tile.PlaybackReverse, tile.PlaybackAudio, tile.OriginalAspect, tile.Orientation.Rotation,
            tile.Orientation.Mirror, tile.Orientation.Flip);
        // Only a size change of more than 1.5× either way restarts the stream.
        var sizeChanged = laidOut && _player is not null
            && Math.Max((double)target.Width / Math.Max(1, _size.Width), (double)_size.Width / Math.Max(1, target.Width)) > 1.5;
        // Nothing needs doing for the current stream.
        if (_player is not null && key == _key && !sizeChanged) return;
        // A live tile coming to a channel the preload holder keeps decoding takes that stream over.
        if (!playback && key != _key
            && _platform.Preload.Adopt(tile.Source!, channel, tile.OriginalAspect, tile.Orientation,
                laidOut ? target : null) is Player adopted)
        { Stop(); _tile = tile; _key = key; _size = laidOut ? target : adopted.Size; _player = adopted;
          // Stop has removed this engine from Showing and reset the fields; they are set again for
          // the adopted player.
          adopted.Attach(tile, PresentClock.For(root), _size); Showing.Add(this); _platform.Preload.Refresh(); return; }
        // A tile without a layout yet has no size to decode at.
        if (!laidOut) return;
        // A frozen walkthrough whose file starts again keeps its still until the new player shows a frame.
        if (playback && _player is null && _frozen is not null && _frozenFile == tile.PlaybackFile)
            WatchFrozen();
        else Stop();
        _tile = tile; _key = key; _size = target;
        // Offset is floored at 0 and speed clamped to 1..30. Reverse and audio apply only to
        // playback.
        _player = new Player(_platform, tile, new(channel,
            tile.Source?.StartsWith("web-main:", StringComparison.Ordinal) == true, playback ? tile.PlaybackFile : null,
            Math.Max(0, tile.PlaybackOffset), Math.Clamp(tile.PlaybackSpeed, 1, 30), playback && tile.PlaybackReverse,
            playback && tile.PlaybackAudio,
            tile.OriginalAspect, tile.Orientation, target), PresentClock.For(root))
        { Source = playback ? "" : tile.Source! };
        // Playback players are never counted as showing, so they never reach the preload holder.
        if (!playback) { Showing.Add(this); _platform.Preload.Refresh(); }
    }

    private static PixelSize TargetSize(VideoTile tile, double scaling)
    {
        var raw = VideoSurfaceSize.Calculate(tile.Bounds.Width, tile.Bounds.Height, scaling);
        // Both sides are made even and clamped: 1921×1081 becomes 1920×1080, 50×20 becomes 64×36,
        // and 5000×3000 becomes 3840×2160. The bounds are even, so the result stays even.
        return new(Math.Clamp(raw.Width & ~1, 64, 3840), Math.Clamp(raw.Height & ~1, 36, 2160));
    }

    // A paused walkthrough keeps its current picture as a still and releases its player; a still
    // already held for the same file stays.
    private bool Freeze(VideoTile tile)
    {
        var file = tile.PlaybackFile!;
        var player = _player;
        // Without a player, a still for this file keeps holding; anything else returns false and
        // the caller stops.
        if (player is null) return _frozen is not null && _frozenFile == file;
        if (player.IsLive || player.File != file) return false;
        var snapshot = player.Snapshot();
        // No frame yet and no still for this file: there is nothing to hold.
        if (snapshot is null && (_frozen is null || _frozenFile != file)) return false;
        if (snapshot is not null)
        {
            var old = _frozen; _frozen = snapshot; _frozenFile = file;
            tile.PresentBrowserFrame(snapshot, false);
            // The replaced still is disposed later, at background priority, after the tile has
            // been given the new one.
            if (old is not null) Dispatcher.UIThread.Post(old.Dispose, DispatcherPriority.Background);
        }
        _frozenWatch?.Stop();
        // The player is disposed directly, not through Stop, so the tile is not blanked and the
        // still stays. No Showing bookkeeping is needed, as playback players are never in it.
        _player = null; _key = null; player.Dispose();
        return true;
    }

    // Drops the still once the tile's new player has presented a frame.
    private void WatchFrozen()
    {
        // The timer is created once per engine and reused by later freezes.
        _frozenWatch ??= new(TimeSpan.FromMilliseconds(100), DispatcherPriority.Background, (_, _) =>
        {
            // The still was dropped elsewhere, by Stop or an earlier tick; the watch ends itself.
            if (_frozen is null) { _frozenWatch!.Stop(); return; }
            // _player is read at each tick, so this is the tile's current player, not the one
            // present when the watch began.
            if (_player is { Presented: true }) { _frozenWatch!.Stop(); DropFrozen(); }
        });
        _frozenWatch.Start();
    }

    private void DropFrozen()
    {
        var old = _frozen; _frozen = null; _frozenFile = null;
        if (old is not null) Dispatcher.UIThread.Post(old.Dispose, DispatcherPriority.Background);
    }

    public void Stop()
    {
        var player = _player;
        _player = null; _key = null;
        _frozenWatch?.Stop();
        // A held still is leaving: the tile goes blank.
        if (_frozen is not null) { _tile?.PresentBrowserFrame(null!, false); DropFrozen(); }
        // Only a still was held, or nothing: there is no stream to clear or hand back.
        if (player is null) return;
        // The tile is cleared before anything else, so no frame of this stream shows under what replaces it.
        _tile?.PresentBrowserFrame(null!, false);
        if (_tile is not null) { _tile.BrowserMediaHint = ""; ToolTip.SetTip(_tile, null); }
        // The preload holder is refreshed only when this engine was counted as showing.
        if (Showing.Remove(this)) _platform.Preload.Refresh();
        // A live player goes to the preload holder when it still accepts one; anything it does not
        // keep is disposed.
        if (player.IsLive && _platform.Preload.Accepting)
        {
            // The player is detached before it is offered, so it no longer draws to this tile.
            // When the holder refuses it, it is disposed below.
            player.Detach();
            if (_platform.Preload.GiveBack(player)) return;
        }
        player.Dispose();
    }

    public void Dispose() => Stop();

    internal static IHeldStream OpenHeld(ViewerPlatform platform, string source, int channel, PixelSize size,
        bool originalAspect, CameraOrientation orientation) =>
        new Player(platform, null, new(channel, source.StartsWith("web-main:", StringComparison.Ordinal), null,
            0, 1, false, false, originalAspect, orientation, size), null)
        { Source = source };

    // One tile's stream: a stored recording (File set) or the channel's live stream, requested from
    // the device and decoded by libVLC.
    private sealed class Player : IDisposable, IHeldStream
    {
        private readonly ViewerPlatform _platform;
        private VideoTile? _tile;
        private readonly Request _request;
        private PixelSize _target;
        // The decoder description shown as the tile's tooltip, once the first frame is decoded.
        private Func<Avalonia.Controls.Control?>? _tip;

        public Player(ViewerPlatform platform, VideoTile? tile, Request request, PresentClock? clock)
        {
            _platform = platform;
            _tile = tile;
            _request = request;
            _clock = clock;
            _target = request.Size;
            // Counted once per live player. Detach or Dispose reports the stop.
            if (request.File is null) clock?.LiveTileStarted();
            _orientation = PictureOrientation.From(NativeVideoDecoder.Transform(request.Orientation));
            // Callbacks owned by this object so they outlive the native player.
            _format = Configure;
            // The planes belong to this player; libVLC's cleanup has nothing to release.
            _cleanup = Noop;
            _lock = Lock;
            // Releases the gate Lock entered. Monitor.Exit must run on the thread that entered it,
            // so unlock has to arrive on the thread that called Lock.
            _unlock = (_, _, _) =>
            {
                Monitor.Exit(_gate);
                _inLock = 0;
            };
            _display = Display;
            _run = Task.Run(RunAsync);
        }

        private static void Noop(ref nint opaque) { }

        /// <summary>
        /// Kept so a tile that later adopts this player can show the current problem at once.
        /// </summary>
        private string _hint = ""; // the reason of a problem, shown on the placeholder

        private void Hint(string text)
            // The decode task calls this on every retry, most of which say exactly what is
            // already there: write and invalidate only on an actual change.
            => Dispatcher.UIThread.Post(() => { _hint = text; if (_cts.IsCancellationRequested) return;
                if (_tile is { } tile && tile.BrowserMediaHint != text) { tile.BrowserMediaHint = text; tile.InvalidateVisual(); } });

        public string Source { get; init; } = "";
        public int Channel => _request.Channel;
        public bool IsLive => _request.File is null;
        public PixelSize Size => _target;
        public bool OriginalAspect => _request.OriginalAspect;
        public CameraOrientation Orientation => _request.Orientation;
        /// <summary>
        /// True after a frame decoded in the current attempt, with the last frame under 3 s old.
        /// </summary>
        public bool Ready => Interlocked.Read(ref _decoded) > Interlocked.Read(ref _attemptDecoded)
            && Environment.TickCount64 - Interlocked.Read(ref _lastFrame) < 3000;

        // The decode task has ended.
        public bool Dead => _run.IsCompleted;

        // Completes once the player has stopped and released its native resources.
        private readonly TaskCompletionSource _stopped = new(TaskCreationOptions.RunContinuationsAsynchronously);
        public Task Stopped => _stopped.Task;
        // The file this stream decodes.
        public string? File => _request.File;

        // At least one frame has been presented.
        public bool Presented => Interlocked.Read(ref _presented) > 0;

        // The current picture, copied out, for holding it still once this stream is released.
        public unsafe WriteableBitmap? Snapshot()
        {
            lock (_gate)
            {
                // _hasFrame is set only once a frame has been presented, so a configured but
                // never-shown canvas gives no still.
                if (!_hasFrame || _bitmap is not { } src) return null;
                var copy = new WriteableBitmap(src.PixelSize, new(96, 96), PixelFormat.Rgba8888, AlphaFormat.Opaque);
                using var from = src.Lock();
                using var to = copy.Lock();
                // Rows are copied up to the shorter stride; the destination stride bounds each
                // copy.
                var bytes = Math.Min(from.RowBytes, to.RowBytes);
                for (var y = 0; y < from.Size.Height; y++)
                    Buffer.MemoryCopy((byte*)from.Address + y * from.RowBytes, (byte*)to.Address + y * to.RowBytes, to.RowBytes, bytes);
                return copy;
            }
        }

        // A held stream taken over by a tile: the canvas is rebuilt for the tile's size and, when a
        // frame has been decoded, drawn and presented at once.
        public void Attach(VideoTile tile, PresentClock clock, PixelSize target)
        {
            WriteableBitmap? adopted = null;
            var view = (1.0, 0.0, 0.0);
            lock (_gate)
            {
                _tile = tile;
                _clock = clock;
                _target = target;
                // Only once the format callback has allocated planes. Otherwise the next Configure
                // builds the bitmap, since _tile is now set.
                if (_yuv != IntPtr.Zero && _width > 0)
                {
                    var intended = CanvasFor(target);
                    _bitmap = new(intended, new(96, 96), PixelFormat.Rgba8888, AlphaFormat.Opaque);
                    _barsDirty = true;
                    // Planes are drawn only when a frame was decoded in the current attempt.
                    if (Interlocked.Read(ref _decoded) > Interlocked.Read(ref _attemptDecoded))
                    { using (var frame = _bitmap.Lock()) view = Draw(frame, (tile.Zoom, tile.ZoomX, tile.ZoomY)); adopted = _bitmap; }
                }
            }
            if (IsLive) clock.LiveTileStarted();
            var held = Environment.TickCount64 - Interlocked.Read(ref _lastFrame);
            RequestTrace.Note($"video ch{Channel} adopted held player (ticket reused) picture={(adopted is not null ? "yes" : "no")} age={held} ms");
            // The frame was presented directly, so Presented and Snapshot must see it just as
            // after a normal present.
            if (adopted is not null) { _hasFrame = true; Interlocked.Increment(ref _presented); tile.PresentBrowserFrame(adopted, false, view); }
            if (_hint.Length > 0) { tile.BrowserMediaHint = _hint; tile.InvalidateVisual(); }
            if (_tip is { } tip) { ToolTip.SetTip(tile, tip()); ToolTip.SetShowDelay(tile, 1200); }
        }

        public void Detach()
        {
            WriteableBitmap[] bitmaps;
            lock (_gate)
            {
                _tile = null; // later frames are decoded but not drawn
                // The bitmaps are disposed later on the UI thread, outside the gate, after the
                // tile has let go of them.
                var held = _bitmap; var retired = _retired; bitmaps = [held, .. retired];
                _bitmap = null; _retired.Clear();
            }
            // Detach nulls the clock, so Dispose does not report the same live tile stopped a
            // second time.
            if (IsLive) _clock?.LiveTileStopped();
            _clock = null;
            Dispatcher.UIThread.Post(() => { foreach (var bitmap in bitmaps) bitmap?.Dispose(); }, DispatcherPriority.Background);
        }

        // The canvas the picture is drawn on: the picture's own size, or, with the original aspect
        // kept, widened or heightened to the tile's aspect with the picture centred in it.
        private PixelSize CanvasFor(PixelSize target)
        {
            var canvas = new PixelSize(_rotatedWidth, _rotatedHeight);
            if (_request.OriginalAspect)
            {
                // A 1280×720 picture on a 1000×1000 tile gives ratio 1 and a 1280×1280 canvas,
                // with _x0 0 and _y0 280.
                var ratio = (double)target.Width / target.Height;
                canvas = new(Math.Max(_rotatedWidth, Even((int)Math.Round(_rotatedHeight * ratio))),
                             Math.Max(_rotatedHeight, Even((int)Math.Round(_rotatedWidth / ratio))));
            }
            // Draw relies on these offsets; they are set on every canvas computation.
            _x0 = (canvas.Width - _rotatedWidth) / 2;
            _y0 = (canvas.Height - _rotatedHeight) / 2;
            return canvas;
        }

        private long _attemptDecoded;
        private readonly MediaPlayer.LibVLCVideoFormatCb _format;
        private readonly MediaPlayer.LibVLCVideoCleanupCb _cleanup;
        private readonly MediaPlayer.LibVLCVideoLockCb _lock;
        private readonly MediaPlayer.LibVLCVideoUnlockCb _unlock;
        private readonly MediaPlayer.LibVLCVideoDisplayCb _display;
        private nint _yuv;
        private int _width, _height;
        private int _yPitch, _cPitch, _yLines, _cLines;
        private bool _fullRange;
        private WriteableBitmap? _bitmap;
        private int _x0, _y0;
        private bool _barsDirty;
        private nint _scratch;
        private int _scratchBytes;
        private int _presentQueued;
        private long _lastFrame;
        private bool _hasFrame;
        private StreamProbe? _probe;
        private bool _software;
        private bool _hardwareAttempt;
        private long _attemptStarted;
        private PixelSize _sourceSize;
        private long _decoded;
        private long _presented;
        private ulong _lockedCycles;
        private ulong _copyCycles;
        private long _gateWaitTicks;
        private long _bitmapWaitTicks;
        private long _convertTicks;
        private readonly Task _run;
        private volatile int _inDisplay;
        private volatile int _inLock;
        private volatile FragmentPacer? _pacer;
        private volatile ReadAhead? _ahead;
        private PresentClock? _clock;
        private readonly CancellationTokenSource _cts = new();
        private readonly object _gate = new();
        private readonly List<WriteableBitmap> _retired = [];
        private string _sourceChroma = "";
        private volatile string _stage = "starting";

        // A reverse stream that ended restarts this many seconds earlier.
        private const double RestartOffsetBehind = 2;

        [DllImport("kernel32")]
        private static extern bool QueryThreadCycleTime(nint thread, out ulong cycles);

        [DllImport("kernel32")]
        private static extern nint GetCurrentThread();

        private static ulong ThreadCycles()
            => OperatingSystem.IsWindows() && QueryThreadCycleTime(GetCurrentThread(), out var cycles) ? cycles : 0;

        private async Task RunAsync()
        {
            var ct = _cts.Token;
            var offset = _request.Offset;
            // The failure count is reset after every attempt that reached playback, so backoff
            // grows only across consecutive errors.
            var failures = 0;
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    var connection = _platform.ConnectionFor(_request.Channel, !IsLive);
                    if (connection is null || DeviceMedia.Vlc is not { } vlc)
                    {
                        // Without a connection the hint is cleared and the task ends, and Dead
                        // becomes true.
                        Hint(DeviceMedia.Vlc is null ? "پخش تصویر در این رایانه در دسترس نیست." : "");
                        break;
                    }
                    var body = new JsonObject
                    {
                        ["channel"] = LiveChannels.Device(_request.Channel), ["file"] = _request.File, ["offset"] = offset,
                        ["main"] = _request.Main, ["speed"] = _request.Speed, ["reverse"] = _request.Reverse,
                        ["audio"] = _request.Audio && _request.File is not null,
                        ["mse"] = true, ["hevc"] = true,
                        ["targetWidth"] = 0, ["targetHeight"] = 0
                    };
                    MediaTicket ticket;
                    HttpResponseMessage response;
                    if (connection.Rung == Rung.Relay)
                    {
                        // The relay cannot play backwards.
                        if (_request.Reverse)
                        {
                            Hint("پخش رو به عقب از راه ابری در دسترس نیست.");
                            break;
                        }
                        ticket = await DeviceMedia.RequestRelayAsync(connection, LiveChannels.Device(_request.Channel),
                            _request.Main, _request.File, offset, ct);
                        response = await DeviceMedia.OpenRelayAsync(connection, ticket.Url, ct);
                    }
                    else
                    {
                        ticket = await DeviceMedia.RequestTicketAsync(connection, body, ct);
                        response = await DeviceMedia.OpenAsync(connection, ticket.Url, ct);
                    }
                    Hint(ticket.Transcoding ? "در حال تبدیل تصویر" : "");
                    using (response)
                    await using (var network = await response.Content.ReadAsStreamAsync(ct))
                    using (var input = new NetworkInput(network, _request.File is null
                        ? TimeSpan.FromSeconds(15) : TimeSpan.FromSeconds(30), ct))
                    {
                        // Whatever the outcome, the next attempt opens the stream again.
                        var outcome = await PlayAsync(vlc, input, ticket, ct);
                        _stage = "attempt ended";
                        failures = 0;
                        // A teardown during the attempt ends the task without the 2 s wait.
                        if (ct.IsCancellationRequested) return;
                        // Hardware showed no picture: decode in software from here on.
                        if (outcome == Outcome.HardwareStalled)
                        { _software = true; DeviceMedia.HardwareFailed();
                          RequestTrace.Note($"video ch{_request.Channel} hardware decoder showed no picture: software decoding"); continue; }
                        if (_request.File is not null)
                        {
                            // A reverse stream that ended restarts a little further back.
                            if (_request.Reverse && offset > RestartOffsetBehind)
                            { offset = Math.Max(0, offset - RestartOffsetBehind); continue; }
                            // The file played through: the tile keeps its last frame as the end of the walkthrough.
                            if (outcome == Outcome.Ended)
                            {
                                Dispatcher.UIThread.Post(() => { if (!_cts.IsCancellationRequested)
                                                                     _tile?.PresentBrowserFrame(_hasFrame ? _bitmap : null, true); });
                                return;
                            }
                        }
                        // A live stream, or a recording that failed, reopens after 2 s.
                        await Task.Delay(2000, ct);
                    }
                }
                catch (OperationCanceledException) when (ct.IsCancellationRequested) { break; }
                catch (Exception ex)
                {
                    Hint(ex is MediaException ? ex.Message : "دریافت تصویر انجام نشد.");
                    // The wait is 1 s plus 1 s per consecutive failure plus up to 1 s of jitter.
                    // The first failure waits 2–3 s, the eighth 9–10 s, and from the ninth on it
                    // is capped at 10 s.
                    failures++; try { await Task.Delay(Math.Min(10000, 1000 + failures * 1000 + Random.Shared.Next(1000)), ct); }
                    catch (OperationCanceledException) { break; } // torn down during backoff
                }
            }
        }

        private enum Outcome { Ended, Failed, HardwareStalled }

        // One attempt: the stream is fed to libVLC (paced for recordings) until it ends, fails, the
        // hardware decoder stalls, or a live stream stops producing frames.
        private async Task<Outcome> PlayAsync(LibVLC vlc, NetworkInput input, MediaTicket ticket, CancellationToken ct)
        {
            var decodedAtStart = Interlocked.Read(ref _decoded);
            // The attempt's baseline: Ready, Attach and the pacer count only frames decoded after
            // this point.
            Interlocked.Exchange(ref _attemptDecoded, decodedAtStart);
            using var attempt = CancellationTokenSource.CreateLinkedTokenSource(ct);
            // Live streams and recordings asked at more than 4× are fed at rate 1. Audio is
            // dropped for any other rate.
            var rate = _request.File is null || _request.Speed > 4 ? 1 : _request.Speed;
            using var ahead = _request.File is null ? null : ReadAhead.Create(input, attempt.Token);
            var paced = ahead is null ? null
                : new FragmentPacer(ahead, rate, () => Interlocked.Read(ref _decoded) > decodedAtStart, attempt.Token, 0);
            Stream stream = (Stream?)paced ?? input;
            _pacer = paced;
            _ahead = ahead;
            _stage = "playing";
            using var mediaInput = new StreamMediaInput(stream);
            using var media = new LibVLCSharp.Shared.Media(vlc, mediaInput, Array.Empty<string>());
            if (!ticket.Audio || !_request.Audio || rate != 1) media.AddOption(":no-audio");
            var hardware = _software ? null : DeviceMedia.HardwareDecoder;
            media.AddOption(":avcodec-hw=" + (hardware ?? "none"));
            lock (_gate)
            {
                _probe = input.Probe;
                _hardwareAttempt = hardware is not null;
                _sourceChroma = "";
            }
            using var player = new MediaPlayer(vlc);
            player.SetVideoFormatCallbacks(_format, _cleanup);
            player.SetVideoCallbacks(_lock, _unlock, _display);
            var finished = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            player.EndReached += (_, _) => finished.TrySetResult(true);
            player.EncounteredError += (_, _) => finished.TrySetResult(false);
            // Reset so the live no-frame limit counts from the start of this attempt, not from the
            // previous one.
            _lastFrame = Environment.TickCount64;
            var started = _attemptStarted = Environment.TickCount64;
            try
            {
                if (!player.Play(media)) return Outcome.Failed;
                if (_request.Audio) player.Volume = (int)Math.Round(_platform.Volume * 100);
                var volume = _platform.Volume;
                var windowStart = Environment.TickCount64;
                var windowDecoded = Interlocked.Read(ref _decoded);
                var windowPresented = Interlocked.Read(ref _presented);
                var described = false;
                var kind = _request.File is not null ? "playback" : _request.Main ? "main" : "sub";
                RequestTrace.Note($"video ch{_request.Channel} {kind} ticket codec={ticket.Codec} transcoding={ticket.Transcoding} speed={_request.Speed} reverse={_request.Reverse} hw={hardware ?? "none"} paced={stream is FragmentPacer}");
                var lastDecoded = decodedAtStart;
                var lastProgress = started;
                var bytesAtProgress = 0L;
                long BytesRead() => paced?.BytesRead ?? input.BytesRead;
                while (true)
                {
                    // Wakes at least once a second. A teardown cancels the delay, and the throw
                    // below is caught in RunAsync as a stop.
                    var done = await Task.WhenAny(finished.Task, Task.Delay(1000, ct));
                    if (done == finished.Task) return finished.Task.Result ? Outcome.Ended : Outcome.Failed;
                    ct.ThrowIfCancellationRequested();
                    var now = Environment.TickCount64;
                    var decoded = Interlocked.Read(ref _decoded);
                    // Progress time and byte mark move only when the decoded count changes.
                    if (decoded != lastDecoded) { lastDecoded = decoded; lastProgress = now; bytesAtProgress = BytesRead(); }
                    if (!described && decoded > decodedAtStart) { described = true; Describe(kind, media, ticket); }
                    // Bytes keep coming but the hardware decoder produces nothing.
                    if (hardware is not null && now - lastProgress > (_hasFrame ? 6000 : 10000)
                        && BytesRead() - bytesAtProgress > 32768)
                        return Outcome.HardwareStalled;
                    if (RequestTrace.Enabled && now - windowStart >= 10000)
                    {
                        var decodedNow = Interlocked.Read(ref _decoded);
                        var presentedNow = Interlocked.Read(ref _presented);
                        var seconds = (now - windowStart) / 1000d;
                        ulong copy; long gateWait, bitmapWait, convert;
                        lock (_gate)
                        {
                            // The counters are swapped out under the gate, since Lock and Display
                            // add to them there.
                            copy = _copyCycles; gateWait = _gateWaitTicks; bitmapWait = _bitmapWaitTicks; convert = _convertTicks;
                            _copyCycles = 0;
                            _gateWaitTicks = _bitmapWaitTicks = _convertTicks = 0;
                        }
                        double PerSecond(long ticks) => ticks * 1000d / Stopwatch.Frequency / seconds;
                        RequestTrace.Note(string.Create(CultureInfo.InvariantCulture,
                            $"video ch{_request.Channel} {kind} fps decoded={(decodedNow - windowDecoded) / seconds:0.0} presented={(presentedNow - windowPresented) / seconds:0.0} chroma={_sourceChroma} vlc-copy={copy / 1e6 / seconds:0.0} Mcycles/s, ms/s: lock-wait={PerSecond(gateWait):0.0} bitmap-wait={PerSecond(bitmapWait):0.0} convert={PerSecond(convert):0.0} ({YuvConverter.Path})"));
                        windowStart = now; windowDecoded = decodedNow; windowPresented = presentedNow;
                    }
                    if (_request.Audio && volume != _platform.Volume)
                    {
                        volume = _platform.Volume;
                        player.Volume = (int)Math.Round(volume * 100);
                    }
                    // A live stream without frames for too long is restarted.
                    if (_request.File is null && now - Interlocked.Read(ref _lastFrame) > (_hasFrame ? 8000 : 15000))
                        return Outcome.Failed;
                }
            }
            finally
            {
                _stage = "stop: libvlc";
                attempt.Cancel();
                // Stopping blocks until libVLC has wound down, so it runs on the thread pool.
                await Task.Run(player.Stop).ConfigureAwait(false);
                _stage = "stop: releasing";
                // The read-ahead is released only after libVLC has stopped reading from it.
                ahead?.Dispose();
            }
        }

        // Logs the decoder in use and sets the tile's tooltip describing it.
        private void Describe(string kind, LibVLCSharp.Shared.Media media, MediaTicket ticket)
        {
            string chroma; PixelSize source; bool fullRange; string codec;
            lock (_gate)
            {
                chroma = _sourceChroma;
                source = _sourceSize;
                fullRange = _fullRange;
                codec = _probe?.Codec ?? "";
            }
            var accelerator = DecoderInfo.Accelerator(chroma);
            if (accelerator is not null) DeviceMedia.HardwareWorked();
            if (codec.Length == 0) codec = DecoderInfo.Codec(TrackCodec(media), ticket.Codec);
            RequestTrace.Note(string.Create(CultureInfo.InvariantCulture,
                $"video ch{_request.Channel} {kind} decoder={DecoderInfo.Label(accelerator, codec)} chroma={chroma} source={source.Width}x{source.Height} output={_width}x{_height} orientation={_orientation} range={(fullRange ? "full" : "limited")} transcoding={ticket.Transcoding}"));
            var size = $"{source.Width}×{source.Height}";
            Dispatcher.UIThread.Post(() =>
            {
                // The tooltip factory is kept even without a tile, so a later Attach can set it.
                _tip = () => new TextBlock
                {
                    Text = Loc.Literal(DecoderInfo.Text(Loc.Language, accelerator, codec, size, ticket.Transcoding)),
                    TextWrapping = TextWrapping.Wrap,
                    MaxWidth = 360
                };
                if (_cts.IsCancellationRequested || _tile is not { } tile) return;
                ToolTip.SetTip(tile, _tip());
                ToolTip.SetShowDelay(tile, 1200);
            });
        }

        // The first video track's codec as its four-character code.
        private static string TrackCodec(LibVLCSharp.Shared.Media media)
        {
            try
            {
                foreach (var track in media.Tracks)
                {
                    if (track.TrackType != TrackType.Video) continue;
                    var fourcc = track.Codec;
                    // The four-character code is stored low byte first; Trim removes padding
                    // spaces.
                    return new string(new[]
                    {
                        (char)(fourcc & 255), (char)(fourcc >> 8 & 255), (char)(fourcc >> 16 & 255), (char)(fourcc >> 24 & 255)
                    }).Trim();
                }
            }
            catch (Exception) { }
            return "";
        }

        // The picture's mounting transform, applied when drawing.
        private readonly Mounting _orientation;
        private int _rotatedWidth, _rotatedHeight;

        /// <summary>
        /// 721 gives 720, and 1 or 0 give 2: never below 2.
        /// </summary>
        private static int Even(int value) => Math.Max(2, value & ~1);

        // libVLC's format callback: the output is fitted to the tile, forced to I420, and the
        // planes are allocated here.
        private unsafe uint Configure(ref nint opaque, nint chroma, ref uint width, ref uint height,
            ref uint pitches, ref uint lines)
        {
            try
            {
                lock (_gate)
                {
                    _sourceChroma = Marshal.PtrToStringAnsi(chroma, 4) ?? "";
                    var source = new PixelSize((int)width, (int)height);
                    _sourceSize = source;
                    // The stream's probe may describe the real picture inside a padded decoder frame.
                    if (_probe?.Size is (var probeWidth, var probeHeight) && probeWidth > 0 && probeHeight > 0
                        && probeWidth <= source.Width && probeHeight <= source.Height)
                        _sourceSize = source = new PixelSize(probeWidth, probeHeight);
                    var transform = _orientation;
                    var turned = transform is Mounting.Rotate90 or Mounting.Rotate270 or Mounting.Transpose or Mounting.AntiTranspose;
                    var mounted = turned ? new(source.Height, source.Width) : source;
                    var target = _target;
                    var fit = _request.OriginalAspect ? NativeVideoDecoder.Fit(mounted, target, true) : target;
                    // Never larger than the mounted picture: a 640×360 source in a 1280×720 tile
                    // stays 640×360.
                    _rotatedWidth = Even(Math.Min(fit.Width, mounted.Width));
                    _rotatedHeight = Even(Math.Min(fit.Height, mounted.Height));
                    (_width, _height) = turned ? (_rotatedHeight, _rotatedWidth) : (_rotatedWidth, _rotatedHeight);
                    var intended = CanvasFor(target);
                    _fullRange = _sourceChroma == "J420" || (_hardwareAttempt && _probe?.FullRange is true);
                    // Planes with 32-byte aligned pitches and 16-row aligned heights.
                    _yPitch = (_width + 31) & ~31; _yLines = (_height + 15) & ~15;
                    _cPitch = ((_width + 1) / 2 + 31) & ~31; _cLines = ((_height + 1) / 2 + 15) & ~15;
                    // An overflowing size throws; the catch below returns 0, which libVLC takes as
                    // a failed format.
                    var buffer = Marshal.AllocHGlobal(checked(_yPitch * _yLines + 2 * (_cPitch * _cLines)));
                    // The old planes are freed under the gate, so neither Lock nor Display can
                    // still be using them.
                    if (_yuv != IntPtr.Zero) Marshal.FreeHGlobal(_yuv);
                    _yuv = buffer;
                    // No bitmap for a tile this player no longer shows.
                    if (_tile is not null && (_bitmap is null || _bitmap.PixelSize != intended))
                    {
                        if (_bitmap is not null) _retired.Add(_bitmap);
                        _bitmap = new(intended, new(96, 96), PixelFormat.Rgba8888, AlphaFormat.Opaque);
                        _barsDirty = true;
                    }
                    var claim = "I420"u8;
                    // Writing I420 over the source chroma makes libVLC convert every picture to
                    // I420 before it reaches these planes.
                    Marshal.Copy(claim.ToArray(), 0, chroma, 4);
                    width = (uint)_width; height = (uint)_height;
                    var pitch = (uint*)Unsafe.AsPointer(ref pitches);
                    var rows = (uint*)Unsafe.AsPointer(ref lines);
                    pitch[0] = (uint)_yPitch; pitch[1] = pitch[2] = (uint)_cPitch;
                    rows[0] = (uint)_yLines; rows[1] = rows[2] = (uint)_cLines;
                    // The number of picture buffers set up; 0 means failure.
                    return 1;
                }
            }
            catch { return 0; }
        }

        private (int X, int Y) Unrotate(int rx, int ry) => PictureOrientation.Source(_orientation, _width, _height, rx, ry);

        // libVLC's lock callback: hands over this player's planes; the gate stays held until unlock.
        private unsafe nint Lock(nint opaque, nint planes)
        {
            // These steps show in the stop trace whether the decoder thread hangs before or inside
            // the gate.
            _inLock = 1;
            Monitor.Enter(_gate);
            _inLock = 2;
            _lockedCycles = ThreadCycles();
            Marshal.WriteIntPtr(planes, _yuv);
            Marshal.WriteIntPtr(planes, IntPtr.Size, _yuv + _yPitch * _yLines);
            Marshal.WriteIntPtr(planes, 2 * IntPtr.Size, _yuv + _yPitch * _yLines + _cPitch * _cLines);
            return IntPtr.Zero;
        }

        private void Display(nint opaque, nint picture)
        {
            // Checked before the try, so a torn-down player leaves _inDisplay untouched.
            if (_cts.IsCancellationRequested) return;
            try
            {
                _inDisplay = 1;
                var presentCycles = ThreadCycles();
                var gateQueued = Stopwatch.GetTimestamp();
                PresentClock? clock;
                VideoTile owner;
                WriteableBitmap target;
                WriteableBitmap[] retired;
                (double Zoom, double Left, double Top) view;
                lock (_gate)
                {
                    _inDisplay = 2;
                    _gateWaitTicks += Stopwatch.GetTimestamp() - gateQueued;
                    // The copy time is the thread's cycles between Lock and Display, counted only
                    // when the counter has not gone backwards.
                    if (_lockedCycles != 0 && presentCycles >= _lockedCycles)
                        _copyCycles += presentCycles - _lockedCycles;
                    if (_yuv == IntPtr.Zero || _cts.IsCancellationRequested) return;
                    // Simulated hardware failure: hardware frames are withheld after the configured time.
                    if (_hardwareAttempt && DeviceMedia.SimulateHardwareFailureAfter is { } after
                        && DecoderInfo.Accelerator(_sourceChroma) is not null
                        && Environment.TickCount64 - _attemptStarted >= after * 1000L) return;
                    // A held stream with no tile still counts the frame, so Ready and the live
                    // no-frame limit see progress.
                    if (_tile is not { } tile || _bitmap is not { } bitmap)
                    {
                        // No tile shows this stream: the frame only counts as decoded.
                        Interlocked.Exchange(ref _lastFrame, Environment.TickCount64); Interlocked.Increment(ref _decoded); return; }
                    owner = tile;
                    clock = _clock;
                    target = bitmap;
                    // Retired bitmaps are taken out under the gate and handed to the present,
                    // which disposes them after the new one is shown.
                    retired = _retired.Count > 0 ? _retired.ToArray() : Array.Empty<WriteableBitmap>();
                    _retired.Clear();
                    var waitedBitmap = Stopwatch.GetTimestamp();
                    using (var frame = target.Lock())
                    {
                        var converted = Stopwatch.GetTimestamp();
                        _bitmapWaitTicks += converted - waitedBitmap;
                        _inDisplay = 3;
                        view = Draw(frame, (owner.Zoom, owner.ZoomX, owner.ZoomY));
                        _convertTicks += Stopwatch.GetTimestamp() - converted;
                    }
                }
                _inDisplay = 4;
                Interlocked.Exchange(ref _lastFrame, Environment.TickCount64);
                Interlocked.Increment(ref _decoded);
                // Only one present per tile is queued at a time: a queued present shows the current
                // frame anyway. Retired bitmaps always get their present, which disposes them.
                if (Interlocked.Exchange(ref _presentQueued, 1) == 0 || retired.Length > 0)
                {
                    Action present = () =>
                    {
                        Interlocked.Exchange(ref _presentQueued, 0);
                        // A present queued for an earlier tile is not shown after Detach or Attach
                        // changed it; retired bitmaps are still disposed.
                        if (!_cts.IsCancellationRequested && ReferenceEquals(_tile, owner))
                        { _hasFrame = true; Interlocked.Increment(ref _presented); owner.PresentBrowserFrame(target, false, view); }
                        foreach (var bitmap in retired) bitmap.Dispose();
                    };
                    // Live tiles may be presented through the shared clock; everything else goes
                    // straight to the UI thread at render priority.
                    if (clock?.UseFor(IsLive) == true) clock.Present(present);
                    else Dispatcher.UIThread.Post(present, DispatcherPriority.Render);
                }
            }
            catch { /* skip this frame */ } finally { _inDisplay = 0; }
        }

        // Converts the current frame onto the canvas: unzoomed and untransformed straight into the
        // bitmap with black bars around it; otherwise through a scratch raster, with the zoom window
        // (zoom and normalised left/top) and the mounting transform applied per pixel.
        private unsafe (double Zoom, double Left, double Top) Draw(ILockedFramebuffer fb, (double Zoom, double Left, double Top) view)
        {
            var y = (byte*)_yuv; var u = y + _yPitch * _yLines; var v = u + _cPitch * _cLines;
            var size = fb.Size;
            var zoomed = view.Zoom > 1.001;
            // Zoom up to 1.001 counts as none.
            if (!zoomed) view = (1, 0.0, 0.0);
            if (!zoomed && _orientation == default)
            {
                // The bars are painted once per canvas change.
                if (_barsDirty)
                { for (var by = 0; by < size.Height; by++) new Span<uint>((byte*)fb.Address + by * fb.RowBytes, size.Width).Fill(0xFF000000); _barsDirty = false; }
                YuvConverter.I420ToRgba(y, _yPitch, u, _cPitch, v, _cPitch,
                    (byte*)fb.Address + _y0 * fb.RowBytes + _x0 * 4, fb.RowBytes, _width, _height, _fullRange);
                return view;
            }
            var scratchBytes = _width * _height * 4;
            // The scratch raster is kept and only grows.
            if (_scratchBytes < scratchBytes) { if (_scratch != IntPtr.Zero) Marshal.FreeHGlobal(_scratch); _scratch = Marshal.AllocHGlobal(scratchBytes); _scratchBytes = scratchBytes; }
            YuvConverter.I420ToRgba(y, _yPitch, u, _cPitch, v, _cPitch, (byte*)_scratch, _width * 4, _width, _height, _fullRange);
            var converted = (uint*)_scratch;
            for (var cy = 0; cy < size.Height; cy++)
            {
                var target = (uint*)((byte*)fb.Address + cy * fb.RowBytes);
                // With zoom 2, top 0.25 and a 1000 row canvas, rows 250 to 749 fill the tile.
                var sourceY = (zoomed ? (int)((view.Top + (double)cy / size.Height / view.Zoom) * size.Height) : cy) - _y0;
                // The unsigned compare also sends negative rows, above the picture, to black.
                if ((uint)sourceY >= _rotatedHeight) { new Span<uint>(target, size.Width).Fill(0xFF000000); continue; }
                for (var cx = 0; cx < size.Width; cx++)
                {
                    var sourceX = (zoomed ? (int)((view.Left + (double)cx / size.Width / view.Zoom) * size.Width) : cx) - _x0;
                    if ((uint)sourceX >= _rotatedWidth) { target[cx] = 0xFF000000; continue; }
                    var (px, py) = Unrotate(sourceX, sourceY);
                    target[cx] = converted[py * _width + px];
                }
            }
            // This path writes the whole canvas, so the direct path must repaint its bars next
            // time.
            _barsDirty = true;
            return view;
        }

        public void Dispose()
        {
            var asked = Environment.TickCount64;
            _stage = "stop requested";
            RequestTrace.Note($"video ch{_request.Channel} stop requested");
            _cts.Cancel();
            if (_request.File is null) _clock?.LiveTileStopped();
            _clock = null;
            // With tracing on, a stop that takes long is logged with the stage it hangs in.
            if (RequestTrace.Enabled)
                _ = Task.Run(async () =>
                {
                    // Each limit is measured from the stop request: 2, 5, 10 and 20 s.
                    foreach (var stage in new[] { 2000, 5000, 10000, 20000 })
                    { var remaining = stage - (Environment.TickCount64 - asked); if (await Task.WhenAny(_run, Task.Delay((int)Math.Max(0, remaining))) == _run) break;
                      RequestTrace.Note($"video ch{_request.Channel} still stopping after {stage / 1000} s: stage={_stage} display={_inDisplay} lock={_inLock} pacer={_pacer?.Where ?? "-"} readahead={_ahead?.Where ?? "-"}"); }
                });
            // Native memory and bitmaps are released only after the decode task has finished.
            _ = Task.Run(async () =>
            {
                // Teardown goes ahead whatever the decode task ended with.
                try { await _run.ConfigureAwait(false); } catch (Exception) { }
                RequestTrace.Note($"video ch{_request.Channel} stopped in {Environment.TickCount64 - asked} ms");
                WriteableBitmap?[] bitmaps;
                lock (_gate)
                {
                    // The decode task has ended and its libVLC player has stopped, so no Lock or
                    // Display can touch these any more.
                    if (_yuv != IntPtr.Zero) Marshal.FreeHGlobal(_yuv);
                    if (_scratch != IntPtr.Zero) Marshal.FreeHGlobal(_scratch);
                    _yuv = _scratch = IntPtr.Zero;
                    var retained = _bitmap; var retired = _retired;
                    bitmaps = [retained, .. retired];
                    _bitmap = null; _retired.Clear();
                }
                Dispatcher.UIThread.Post(() => { foreach (var bitmap in bitmaps) bitmap?.Dispose(); }, DispatcherPriority.Background);
                GC.KeepAlive(_format); GC.KeepAlive(_cleanup); GC.KeepAlive(_lock); GC.KeepAlive(_unlock); GC.KeepAlive(_display);
                _stopped.TrySetResult();
                // The token source is disposed last, after everything that checks it has run.
                _cts.Dispose();
            });
        }

        // What a player is asked to decode.
        public sealed record Request(int Channel, bool Main, string? File, double Offset, double Speed,
            bool Reverse, bool Audio, bool OriginalAspect, CameraOrientation Orientation, PixelSize Size);
    }
}
