/*
 * Keeps shared, reference-counted video decoders for camera tiles and wall views, so tiles showing
 * the same camera at about the same size share one stream. Each decoder either opens a hardware
 * stream through the GPU video host or runs a loop that draws frames into a bitmap. HoldStreams
 * and RefreshHeld keep one extra reference per wanted camera at the size most tiles report, so
 * streams stay open between layouts. Decoders that stop being held wait in Promoting until the UI
 * goes idle or a tile adopts them. The static maps have no locks.
 */
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Threading;
using Gallenia.Device.UI.Rendering;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Controls;

internal sealed class LiveDecoder
{
    /// <summary>
    /// Record equality makes any differing field a separate decoder; a default Size marks the GPU
    /// path.
    /// </summary>
    public readonly record struct Key(string Source, PixelSize Size, bool OriginalAspect, Gallenia.Device.Contracts.CameraOrientation Orientation);

    /// <summary>
    /// Every open decoder, keyed exactly; an entry leaves only when its last reference is released.
    /// </summary>
    static readonly Dictionary<Key, LiveDecoder> All = [];

    /// <summary>
    /// One decoder per wanted source, holding its own reference so the stream stays open with no
    /// tile showing it.
    /// </summary>
    static readonly Dictionary<string, LiveDecoder> Held = [];
    /// <summary>
    /// Set by HoldStreams with empty sources dropped and one entry per source; a positive Scale
    /// picks the orientation channel.
    /// </summary>
    static (string Source, int Scale)[] _wanted = [];
    /// <summary>
    /// Bumped by each HoldStreams so only the newest call's idle cleanup runs.
    /// </summary>
    static int _promotionVersion;

    /// <summary>
    /// Decoders that left Held but keep one reference, so a tile asking for the same key soon
    /// reuses the open stream.
    /// </summary>
    static readonly Dictionary<string, LiveDecoder> Promoting = [];

    /// <summary>
    /// Largest per-axis pixel difference Interchangeable accepts: wanting 320x180, an existing
    /// 330x176 qualifies (10 and 4).
    /// </summary>
    internal const int AdoptTolerance = 16;

    static bool _wantedAspect;

    /// <summary>
    /// Makes UseGpu subscribe to GpuVideo.Changed only once.
    /// </summary>
    static bool _gpuHooked;

    /// <summary>
    /// Fixed aspect and orientation make every tile of one source share one GPU stream.
    /// </summary>
    static Key GpuKey(string source) =>
        new(source, default, false, new Gallenia.Device.Contracts.CameraOrientation(0, false, false));

    internal static bool UseGpu(string source)
    {
        if (!_gpuHooked)
        {
            _gpuHooked = true;
            // When the host disappears or becomes unavailable, refused sources are forgotten so
            // they are tried again later; RefreshHeld then re-keys held decoders between the GPU
            // and bitmap paths.
            GpuVideo.Changed += () =>
            {
                var host = GpuVideo.Host;
                if (host is null or { Available: false }) _gpuRefused.Clear();
                RefreshHeld();
            };
        }

        var gpuHost = GpuVideo.Host;
        return gpuHost is { Available: true } && !_gpuRefused.Contains(source);
    }

    /// <summary>
    /// Non-null only when the key had a default size and the host opened a stream; Bitmap is
    /// assigned only on the other path.
    /// </summary>
    public IGpuVideoStream? Gpu { get; }

    public bool GpuFailed =>
        Gpu is { Failed: true };

    public WriteableBitmap Bitmap { get; }

    /// <summary>
    /// Total references; _wallRefs and _tileRefs count the subsets taken by walls and tiles.
    /// </summary>
    int _refs;

    int _wallRefs;
    int _tileRefs;

    /// Set when a frame is posted and cleared when the post is delivered,
    /// so successive decodes don't queue a notification apiece and get
    /// delivered late in a burst; only the newest one matters.
    int _posted;

    /// <summary>
    /// Cancelled on the last release, which ends the decode loop and turns pending posts into
    /// no-ops.
    /// </summary>
    readonly CancellationTokenSource _cts = new();

    /// <summary>
    /// The liveness Notify last posted, compared on each call to detect a change.
    /// </summary>
    volatile bool _reportedLive;

    long _frameSerial;

    /// The last liveness the display thread reported.
    public bool IsLive { get; private set; }

    public event Action? Changed;

    /// How many frames this decoder has published to its bitmap.
    public long FrameSerial => Interlocked.Read(ref _frameSerial);

    public PixelSize Size => _key.Size;

    public string Source => _key.Source;

    /// <summary>
    /// Walls take the exact key, with no adoption of similar decoders.
    /// </summary>
    public static LiveDecoder AcquireForWall(Key key)
    {
        var d = Acquire(key);
        d._wallRefs++;
        return d;
    }

    public void ReleaseFromWall()
    {
        _wallRefs--;
        Release();
    }

    public static int WallReferences => All.Values.Sum(d => d._wallRefs);

    /// Resolves when this decoder is live (see <see cref="IsLive"/>).
    public async Task<bool> WaitForFirstFrameAsync(CancellationToken ct)
    {
        if (IsLive) return true;

        var ready = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

        void OnChanged()
        {
            if (IsLive) ready.TrySetResult();
        }

        Changed += OnChanged;
        try
        {
            // Checked again after subscribing, in case liveness changed between the first check
            // and the subscription.
            if (IsLive) return true;
            await ready.Task.WaitAsync(ct);
            return true;
        }
        finally { Changed -= OnChanged; }
    }

    /// <summary>
    /// Polls every 50 ms, re-reading _wanted, until each wanted source has a held decoder, then
    /// waits for all first frames. Gives true when nothing is wanted and false on timeout;
    /// cancellation by the caller still throws.
    /// </summary>
    public static async Task<bool> WaitForHeldStreamsAsync(TimeSpan timeout, CancellationToken ct)
    {
        using var deadline = CancellationTokenSource.CreateLinkedTokenSource(ct);
        deadline.CancelAfter(timeout);

        try
        {
            LiveDecoder[] decoders;
            while (true)
            {
                deadline.Token.ThrowIfCancellationRequested();
                var wanted = _wanted.Select(s => s.Source).Distinct().ToArray();
                if (wanted.Length == 0) return true;
                if (wanted.All(Held.ContainsKey))
                {
                    decoders = wanted.Select(source => Held[source]).ToArray();
                    break;
                }

                await Task.Delay(50, deadline.Token);
            }

            await Task.WhenAll(decoders.Select(decoder => decoder.WaitForFirstFrameAsync(deadline.Token)));
            return true;
        }
        catch (OperationCanceledException) when (!ct.IsCancellationRequested)
        {
            return false;
        }
    }

    /// <param name="originalAspect">
    /// Letterbox inside the tile instead of filling it.
    /// </param>
    public static void HoldStreams(IEnumerable<(string Source, int Scale)> streams, bool originalAspect)
    {
        _wanted = streams.Where(s => s.Source.Length > 0).DistinctBy(s => s.Source).ToArray();
        _wantedAspect = originalAspect;

        // With nothing wanted, every held and promoting reference is dropped; the version bump
        // voids any pending idle cleanup.
        if (_wanted.Length == 0)
        {
            _promotionVersion++;
            foreach (var decoder in Held.Values.ToArray()) decoder.Release();
            Held.Clear();
            foreach (var decoder in Promoting.Values.ToArray()) decoder.Release();
            Promoting.Clear();
            return;
        }

        var wanted = _wanted.Select(s => s.Source).ToHashSet(StringComparer.Ordinal);

        // Unwanted promoting decoders go now; wanted ones stay so RefreshHeld can move them back
        // into Held.
        foreach (var source in Promoting.Keys.Where(source => !wanted.Contains(source)).ToArray())
        {
            Promoting[source].Release();
            Promoting.Remove(source);
        }

        RefreshHeld();

        // Once the UI is idle, tiles have had a chance to adopt promoting decoders; whatever is
        // left is released, unless a later call bumped the version.
        var version = ++_promotionVersion;
        Dispatcher.UIThread.Post(() =>
        {
            if (version != _promotionVersion) return;
            foreach (var decoder in Promoting.Values.ToArray()) decoder.Release();
            Promoting.Clear();
        }, DispatcherPriority.ContextIdle);
    }
    /// <summary>
    /// Sources whose GPU stream failed; UseGpu declines them until the host becomes unavailable.
    /// </summary>
    static readonly HashSet<string> _gpuRefused = new(StringComparer.Ordinal);

    private LiveDecoder(Key key)
    {
        _key = key;
        var ct = _cts.Token;
        var size = _key.Size;

        // A default size asks for the GPU; with no host or a null stream it falls back to a
        // 640x360 bitmap.
        if (size == default)
        {
            Gpu = GpuVideo.Host?.Open(_key.Source, live => Notify(live, ct));
            if (Gpu is not null)
            {
                return;
            }

            size = new(640, 360);
        }
        var bitmap = Bitmap = new WriteableBitmap(size, new Vector(96, 96), PixelFormat.Bgra8888, AlphaFormat.Premul);

        _ = Task.Run(async () =>
        {
            // The decode loop the platform supplies draws each frame at the bitmap's size, in the
            // key's orientation and aspect, and reports liveness; a stream that ends or fails is
            // opened again after a pause until the decoder is released.
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    // Without a platform decode loop, each pass only reports not live and waits 2
                    // s.
                    if (NativeVideoDecoder.RunAsync is { } run)
                        await run(new NativeVideoDecoder.Request(_key.Source, size, bitmap, false, 0, 1,
                            _key.OriginalAspect, _key.Orientation, live => Notify(live, ct), () => { }, _ => { }), ct);
                    if (ct.IsCancellationRequested) break;
                    Notify(false, ct);
                    await Task.Delay(2000, ct);
                }
                catch (OperationCanceledException) { }
                catch (Exception error)
                {
                    Console.Error.WriteLine($"Gallenia video: {error.Message}");
                    // The delay catches cancellation itself so the loop ends through its
                    // condition.
                    try { await Task.Delay(2000, ct); } catch (OperationCanceledException) { }
                }
            }
        });
    }

    /// <summary>
    /// Called from decode or GPU callbacks; each live frame bumps the serial. A liveness change
    /// always posts; an unchanged one posts only with a subscriber and no post pending, so three
    /// frames in a row give one post. Turning live posts at Render priority, anything else at
    /// Background.
    /// </summary>
    void Notify(bool live, CancellationToken ct)
    {
        if (live) Interlocked.Increment(ref _frameSerial);
        var change = live != _reportedLive;
        if (!change && Changed is null) return;
        if (!change && Interlocked.Exchange(ref _posted, 1) == 1) return;

        // Updated before posting so the next call compares against the new value.
        _reportedLive = live;

        // This only tells the subscribers. A change to liveness jumps the
        // queue ahead of ordinary decode posts.
        Dispatcher.UIThread.Post(() =>
        {
            // Cleared first, so a frame arriving while subscribers run posts again.
            Interlocked.Exchange(ref _posted, 0);
            if (ct.IsCancellationRequested) return;

            IsLive = live;
            // Add returns true only once per source, so the message prints once; afterwards UseGpu
            // sends that source to the bitmap path.
            if (!live && GpuFailed && _gpuRefused.Add(_key.Source))
                Console.Error.WriteLine(
                    $"Gallenia video: a camera is not decodable on the graphics hardware; its tile uses the ordinary decoder.");
            Changed?.Invoke();
        },
        change && live ? DispatcherPriority.Render : DispatcherPriority.Background);
    }

    internal static bool Interchangeable(Key wanted, Key existing) =>
        wanted.Source == existing.Source &&
        wanted.OriginalAspect == existing.OriginalAspect &&
        wanted.Orientation == existing.Orientation &&
        Math.Abs(wanted.Size.Width - existing.Size.Width) <= AdoptTolerance &&
        Math.Abs(wanted.Size.Height - existing.Size.Height) <= AdoptTolerance;

    /// <summary>
    /// For the GPU path all tiles share the GPU key. Otherwise, with no exact match, it prefers an
    /// interchangeable decoder, live first, then the smallest width plus height difference. Failing
    /// that, it takes a wall decoder at least as large and at most three times as wide: a 300x170
    /// tile accepts 640x360 but not 1280x720.
    /// </summary>
    public static LiveDecoder AcquireForTile(Key key)
    {
        if (UseGpu(key.Source))
        {
            key = GpuKey(key.Source);
        }
        else if (!All.ContainsKey(key))
        {
            var reuse = All.Values
                .Where(d => Interchangeable(key, d._key))
                .OrderByDescending(d => d.IsLive)
                .ThenBy(d => Math.Abs(d._key.Size.Width - key.Size.Width)
                    + Math.Abs(d._key.Size.Height - key.Size.Height))
                .FirstOrDefault();
            if (reuse is null)
                reuse = All.Values
                    .Where(d => d._wallRefs > 0
                        && d._key.Source == key.Source
                        && d._key.OriginalAspect == key.OriginalAspect
                        && d._key.Orientation == key.Orientation
                        && d._key.Size.Width >= key.Size.Width
                        && d._key.Size.Height >= key.Size.Height
                        && d._key.Size.Width <= key.Size.Width * 3)
                    .OrderByDescending(d => d.IsLive)
                    .ThenBy(d => Math.Abs(d._key.Size.Width - key.Size.Width))
                    .FirstOrDefault();
            if (reuse is not null) key = reuse._key;
        }
        var d = Acquire(key);
        d._tileRefs++;
        // The reference check matters because Promoting may hold a different key for this source;
        // on a match the tile's new reference replaces the promoting one.
        if (Promoting.TryGetValue(key.Source, out var promoting) && ReferenceEquals(promoting, d))
        {
            Promoting.Remove(key.Source);
            promoting.Release();
        }
        return d;
    }

    public void ReleaseFromTile()
    {
        _tileRefs--;
        Release();
    }

    /// Records that `tile` displays at `size` right now, or at no size at all
    /// (null), and refreshes the held readers if this changed anything.
    public static void ReportTile(object tile, PixelSize? size)
    {
        if (size is { } s)
        {
            if (TileSizes.TryGetValue(tile, out var existing) && existing == s) return;
            TileSizes[tile] = s;
        }
        else if (!TileSizes.Remove(tile)) return;

        RefreshHeld();
    }
    /// <summary>
    /// Entries stay until the tile reports a null size.
    /// </summary>
    static readonly Dictionary<object, PixelSize> TileSizes = [];

    readonly Key _key;

    static LiveDecoder Acquire(Key key)
    {
        if (!All.TryGetValue(key, out var decoder))
            All[key] = decoder = new(key);
        decoder._refs++;
        return decoder;
    }

    /// <summary>
    /// At zero the entry leaves All, so a later Acquire of the same key builds a new decoder; _cts
    /// is disposed here only for GPU decoders.
    /// </summary>
    void Release()
    {
        if (--_refs > 0) return;
        All.Remove(_key);

        try
        {
            _cts.Cancel();
        }
        catch (ObjectDisposedException) { }

        var gpu = Gpu;
        if (gpu is not null)
        {
            gpu.Dispose();
            _cts.Dispose();
        }
    }

    static void RefreshHeld()
    {
        // The tile size most tiles report.
        PixelSize? commonSize = TileSizes.Values
            .GroupBy(s => s)
            .MaxBy(g => g.Count())?.Key;

        // With no reported tile size nothing is kept, so every held decoder moves to Promoting.
        var keep = new HashSet<string>();
        if (commonSize is { } tileSize)
        {
            foreach (var (source, scale) in _wanted)
            {
                // A positive Scale selects the orientation channel directly; otherwise the channel
                // comes from the source.
                var orientation = Gallenia.Device.UI.Services.CameraDisplayOrientation.Get(
                    scale > 0 ? scale : Gallenia.Device.UI.Services.CameraDisplayOrientation.ChannelFor(source));
                var wantedKey = UseGpu(source)
                    ? GpuKey(source)
                    : new Key(source, tileSize, _wantedAspect, orientation);
                keep.Add(source);

                if (Held.TryGetValue(source, out var held) && held._key == wantedKey) continue;

                // A promoting decoder with exactly the wanted key returns to Held with its
                // existing reference; any other is released.
                if (Promoting.Remove(source, out var promoting))
                {
                    if (promoting._key == wantedKey)
                    {
                        Held[source] = promoting;
                        held?.Release();
                        continue;
                    }
                    promoting.Release();
                }

                Held[source] = Acquire(wantedKey);
                held?.Release();
            }
        }

        var dropped = Held.Keys.Where(s => !keep.Contains(s)).ToArray();
        foreach (var source in dropped)
        {
            // A decoder already promoting for this source is released first so its reference
            // doesn't leak when replaced.
            if (Promoting.Remove(source, out var reconnecting))
                reconnecting.Release();

            Promoting[source] = Held[source];
            Held.Remove(source);
        }
    }
}
