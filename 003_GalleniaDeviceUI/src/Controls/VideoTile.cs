using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// A host's own video pipeline for tiles (the viewer's); null from
/// <see cref="IUiPlatform.CreateVideoEngine"/> means the tile decodes itself.
/// </summary>
public interface IVideoEngine : IDisposable
{
    /// <summary>Brings the stream in line with the tile's properties, size and visibility.</summary>
    void Update(VideoTile tile);

    void Stop();
}

/// <summary>
/// One camera picture: a live stream (Source) or a recording (PlaybackFile). With no engine from the
/// platform, live streams come from the shared <see cref="LiveDecoder"/> pool and recordings from
/// <see cref="NativeVideoDecoder.RunAsync"/>.
/// </summary>
public sealed class VideoTile : Control
{
    public static readonly StyledProperty<string?> SourceProperty =
        AvaloniaProperty.Register<VideoTile, string?>(nameof(Source));
    public static readonly StyledProperty<int> ChannelProperty =
        AvaloniaProperty.Register<VideoTile, int>(nameof(Channel));
    public static readonly StyledProperty<string?> PlaybackFileProperty =
        AvaloniaProperty.Register<VideoTile, string?>(nameof(PlaybackFile));
    public static readonly StyledProperty<double> PlaybackOffsetProperty =
        AvaloniaProperty.Register<VideoTile, double>(nameof(PlaybackOffset));
    public static readonly StyledProperty<double> PlaybackSpeedProperty =
        AvaloniaProperty.Register<VideoTile, double>(nameof(PlaybackSpeed), 1);
    public static readonly StyledProperty<bool> PlaybackReverseProperty =
        AvaloniaProperty.Register<VideoTile, bool>(nameof(PlaybackReverse));
    public static readonly StyledProperty<bool> PlaybackPlayingProperty =
        AvaloniaProperty.Register<VideoTile, bool>(nameof(PlaybackPlaying), true);
    public static readonly StyledProperty<bool> PlaybackAudioProperty =
        AvaloniaProperty.Register<VideoTile, bool>(nameof(PlaybackAudio));
    public static readonly StyledProperty<bool> OriginalAspectProperty =
        AvaloniaProperty.Register<VideoTile, bool>(nameof(OriginalAspect));
    public static readonly StyledProperty<double> ZoomProperty =
        AvaloniaProperty.Register<VideoTile, double>(nameof(Zoom), 1);
    public static readonly StyledProperty<double> ZoomXProperty =
        AvaloniaProperty.Register<VideoTile, double>(nameof(ZoomX));
    public static readonly StyledProperty<double> ZoomYProperty =
        AvaloniaProperty.Register<VideoTile, double>(nameof(ZoomY));
    public static readonly DirectProperty<VideoTile, bool> IsLiveProperty =
        AvaloniaProperty.RegisterDirect<VideoTile, bool>(nameof(IsLive), tile => tile.IsLive);

    public string? Source { get => GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public int Channel { get => GetValue(ChannelProperty); set => SetValue(ChannelProperty, value); }
    public string? PlaybackFile { get => GetValue(PlaybackFileProperty); set => SetValue(PlaybackFileProperty, value); }
    public double PlaybackOffset { get => GetValue(PlaybackOffsetProperty); set => SetValue(PlaybackOffsetProperty, value); }
    public double PlaybackSpeed { get => GetValue(PlaybackSpeedProperty); set => SetValue(PlaybackSpeedProperty, value); }
    public bool PlaybackReverse { get => GetValue(PlaybackReverseProperty); set => SetValue(PlaybackReverseProperty, value); }
    public bool PlaybackPlaying { get => GetValue(PlaybackPlayingProperty); set => SetValue(PlaybackPlayingProperty, value); }
    public bool PlaybackAudio { get => GetValue(PlaybackAudioProperty); set => SetValue(PlaybackAudioProperty, value); }
    public bool OriginalAspect { get => GetValue(OriginalAspectProperty); set => SetValue(OriginalAspectProperty, value); }
    // An engine reads the zoom on its decode thread, so the values are kept readable from any thread.
    private double _zoom = 1, _zoomX, _zoomY;
    public double Zoom { get => Volatile.Read(ref _zoom); set => SetValue(ZoomProperty, value); }
    public double ZoomX { get => Volatile.Read(ref _zoomX); set => SetValue(ZoomXProperty, value); }
    public double ZoomY { get => Volatile.Read(ref _zoomY); set => SetValue(ZoomYProperty, value); }

    private bool _isLive;
    public bool IsLive
    {
        get => _isLive;
        private set => SetAndRaise(IsLiveProperty, ref _isLive, value);
    }

    /// <summary>The camera's display orientation, kept per channel.</summary>
    public CameraOrientation Orientation => CameraDisplayOrientation.Get(Channel);

    /// <summary>A short reason an engine shows while it has no picture.</summary>
    public string BrowserMediaHint { get; set; } = "";

    /// <summary>Raised when a recording played to its end, so the player can go on to the next one.</summary>
    public event EventHandler? Ended;

    private IVideoEngine? _engine;
    private bool _engineAsked;
    private WriteableBitmap? _frame;
    private (double Zoom, double Left, double Top) _frameView = (1, 0, 0);

    private LiveDecoder? _decoder;
    private LiveDecoder.Key _decoderKey;
    private CancellationTokenSource? _playback;
    private WriteableBitmap? _playbackBitmap;
    private string? _playbackKey;

    private static int _batch;
    private static readonly HashSet<VideoTile> Deferred = [];

    static VideoTile()
    {
        AffectsRender<VideoTile>(ZoomProperty, ZoomXProperty, ZoomYProperty);
        CameraDisplayOrientation.Changed += channel =>
            Dispatcher.UIThread.Post(() =>
            {
                foreach (var tile in Shown.Where(tile => tile.Channel == channel).ToArray()) tile.Restart();
            });
        // A tile hidden or shown with its page (an ancestor's visibility, at the same size) stops or starts with it.
        IsVisibleProperty.Changed.AddClassHandler<Visual>((visual, _) =>
        {
            foreach (var tile in Shown.Where(tile => tile != visual && visual.IsVisualAncestorOf(tile)).ToArray()) tile.Restart();
        });
    }

    private static readonly HashSet<VideoTile> Shown = [];

    // A camera picture is never mirrored by a right-to-left page.
    public VideoTile() => FlowDirection = FlowDirection.LeftToRight;

    /// <summary>Waits until the streams the page holds for its next page show pictures.</summary>
    public static Task<bool> WaitForHeldStreamsAsync(TimeSpan timeout, CancellationToken ct)
        => UiPlatform.Current.WaitForHeldStreamsAsync(timeout, ct);

    /// <summary>
    /// Groups the stream restarts of one page change: on hosts that batch them, tiles wait until the
    /// batch is disposed and then restart together.
    /// </summary>
    public static IDisposable BeginRestartBatch()
    {
        if (!UiPlatform.Current.BatchesTileRestarts) return new Batch(false);
        _batch++;
        return new Batch(true);
    }

    private sealed class Batch(bool counted) : IDisposable
    {
        private bool _done;
        public void Dispose()
        {
            if (_done || !counted) return;
            _done = true;
            if (--_batch > 0) return;
            var tiles = Deferred.ToArray();
            Deferred.Clear();
            foreach (var tile in tiles) tile.Restart();
        }
    }

    /// <summary>An engine's frame; null clears the picture. <paramref name="ended"/> marks a recording's last frame.</summary>
    public void PresentBrowserFrame(WriteableBitmap? frame, bool ended, (double Zoom, double Left, double Top) view = default)
    {
        _frame = frame;
        _frameView = view == default ? (1, 0, 0) : view;
        IsLive = frame is not null && !ended;
        InvalidateVisual();
        if (ended) Ended?.Invoke(this, EventArgs.Empty);
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property == ZoomProperty) Volatile.Write(ref _zoom, change.GetNewValue<double>());
        else if (change.Property == ZoomXProperty) Volatile.Write(ref _zoomX, change.GetNewValue<double>());
        else if (change.Property == ZoomYProperty) Volatile.Write(ref _zoomY, change.GetNewValue<double>());
        if (change.Property == SourceProperty || change.Property == ChannelProperty
            || change.Property == PlaybackFileProperty || change.Property == PlaybackOffsetProperty
            || change.Property == PlaybackSpeedProperty || change.Property == PlaybackReverseProperty
            || change.Property == PlaybackPlayingProperty || change.Property == PlaybackAudioProperty
            || change.Property == OriginalAspectProperty || change.Property == IsVisibleProperty
            || change.Property == BoundsProperty)
            Restart();
    }

    protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnAttachedToVisualTree(e);
        Shown.Add(this);
        Restart();
    }

    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnDetachedFromVisualTree(e);
        Shown.Remove(this);
        Deferred.Remove(this);
        _engine?.Stop();
        ReleaseDecoder();
        StopPlayback();
        LiveDecoder.ReportTile(this, null);
        _frame = null;
        IsLive = false;
    }

    private void Restart()
    {
        if (_batch > 0) { Deferred.Add(this); return; }
        if (!_engineAsked)
        {
            _engineAsked = true;
            _engine = UiPlatform.Current.CreateVideoEngine();
        }
        if (_engine is not null)
        {
            _engine.Update(this);
            return;
        }

        var root = TopLevel.GetTopLevel(this);
        var shown = root is not null && IsEffectivelyVisible && Bounds.Width >= 2 && Bounds.Height >= 2;
        var size = shown ? VideoSurfaceSize.Calculate(Bounds.Width, Bounds.Height, root!.RenderScaling) : default;
        var playback = !string.IsNullOrWhiteSpace(PlaybackFile);

        // Live: a tile reports its size so the pool can hold neighbours at it, and takes a decoder.
        if (shown && !playback && !string.IsNullOrEmpty(Source))
        {
            LiveDecoder.ReportTile(this, size);
            var key = new LiveDecoder.Key(Source!, size, OriginalAspect, Orientation);
            // A new source, aspect or orientation, or a size past the tolerance, takes another decoder.
            if (_decoder is null || !LiveDecoder.Interchangeable(key, _decoderKey))
            {
                var next = LiveDecoder.AcquireForTile(key);
                ReleaseDecoder();
                _decoder = next;
                _decoderKey = key;
                _decoder.Changed += DecoderChanged;
            }
            DecoderChanged();
        }
        else
        {
            LiveDecoder.ReportTile(this, null);
            ReleaseDecoder();
        }

        if (shown && playback && PlaybackPlaying) StartPlayback(size);
        // A paused recording keeps its last picture.
        else if (!playback || !PlaybackPlaying) StopPlayback(playback && _playbackKey?.StartsWith(PlaybackFile + '|') == true);
        if (_decoder is null && _playback is null && _playbackBitmap is null) IsLive = false;
        InvalidateVisual();
    }

    private void DecoderChanged()
    {
        IsLive = _decoder?.IsLive == true;
        InvalidateVisual();
    }

    private void ReleaseDecoder()
    {
        if (_decoder is null) return;
        _decoder.Changed -= DecoderChanged;
        _decoder.ReleaseFromTile();
        _decoder = null;
    }

    private void StartPlayback(PixelSize size)
    {
        var key = string.Join('|', PlaybackFile, PlaybackOffset, PlaybackSpeed, PlaybackReverse, PlaybackAudio, OriginalAspect, Channel, size);
        if (_playback is not null && key == _playbackKey) return;
        StopPlayback();
        if (NativeVideoDecoder.RunAsync is not { } run) return;
        _playbackKey = key;
        var cts = _playback = new CancellationTokenSource();
        var bitmap = _playbackBitmap = new WriteableBitmap(size, new Vector(96, 96), PixelFormat.Bgra8888, AlphaFormat.Premul);
        var request = new NativeVideoDecoder.Request(PlaybackFile!, size, bitmap, true, Math.Max(0, PlaybackOffset),
            PlaybackSpeed <= 0 ? 1 : PlaybackSpeed, OriginalAspect, Orientation,
            live => Dispatcher.UIThread.Post(() =>
            {
                if (cts.IsCancellationRequested) return;
                IsLive = live;
                InvalidateVisual();
            }, DispatcherPriority.Background),
            () => Dispatcher.UIThread.Post(() =>
            {
                if (cts.IsCancellationRequested) return;
                IsLive = false;
                Ended?.Invoke(this, EventArgs.Empty);
            }),
            reason => Dispatcher.UIThread.Post(() =>
            {
                if (cts.IsCancellationRequested) return;
                IsLive = false;
                BrowserMediaHint = reason;
            }), PlaybackReverse, PlaybackAudio);
        _ = run(request, cts.Token);
    }

    private void StopPlayback(bool keepPicture = false)
    {
        if (!keepPicture) (_playbackKey, _playbackBitmap) = (null, null);
        _playback?.Cancel();
        _playback = null;
    }

    public override void Render(DrawingContext context)
    {
        var bounds = new Rect(Bounds.Size);
        var zoom = Zoom > 1 ? new Rect(ZoomX, ZoomY, 1 / Zoom, 1 / Zoom) : (Rect?)null;
        if (_decoder?.Gpu is { } gpu)
        {
            context.Custom(gpu.Draw(bounds, zoom, Orientation, OriginalAspect));
            return;
        }
        var bitmap = _frame ?? _playbackBitmap ?? _decoder?.Bitmap;
        if (bitmap is null || !IsLive) return;
        var size = bitmap.Size;
        var source = new Rect(size);
        // An engine's frame may already show a zoom window; only the rest is applied here.
        var frameZoom = ReferenceEquals(bitmap, _frame) ? _frameView.Zoom : 1;
        if (zoom is { } window && Zoom > frameZoom)
            source = new Rect(window.X * size.Width, window.Y * size.Height,
                size.Width * frameZoom / Zoom, size.Height * frameZoom / Zoom);
        context.DrawImage(bitmap, source, bounds);
    }
}
