using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Threading;

namespace Gallenia.Device.UI.Walls;

internal sealed partial class WallPreviewSession : IWallPreview, IDisposable
{
    /// <summary>
    /// Ten per second matches the 100 ms timer.
    /// </summary>
    public const int FramesPerSecond = 10;

    private const int StaleMilliseconds = 1500;

    private readonly WallPreviewMemory _memory;
    private readonly Func<int, WallPreviewLayout?> _layoutOf;
    // The window reads the picture every 100 ms on the UI thread.
    private readonly DispatcherTimer _timer;
    private readonly WriteableBitmap _bitmap;
    private readonly string _path;
    /// <summary>
    /// This holds one flag per tile index, so a camera at index 256 or above is never found.
    /// </summary>
    private readonly byte[] _live = new byte[256];
    private WallPreviewLayout? _layout;
    private long _count = -1, _arrivedAt;
    private bool _hasPicture, _disposed;

    /// <summary>
    /// Picture is null before the first picture arrives and after disposal.
    /// </summary>
    public Bitmap? Picture => _hasPicture && !_disposed ? _bitmap : null;
    public bool Fresh { get; private set; }

    public event Action? Changed;
    public string Path => _path;
    public int Width => _memory.Width;
    public int Height => _memory.Height;

    public WallPreviewSession(string path, int width, int height, Func<int, WallPreviewLayout?> layoutOf)
    {
        _path = path;
        _layoutOf = layoutOf;
        _memory = WallPreviewMemory.Open(path, width, height, create: true);
        _bitmap = new WriteableBitmap(new PixelSize(width, height), new Vector(96, 96),
            Avalonia.Platform.PixelFormat.Rgba8888, Avalonia.Platform.AlphaFormat.Opaque);
        _timer = new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Background,
            (_, _) => Poll());
        _timer.Start();
    }

    public void Refresh() => Poll();

    // Fail-closed is the whole point: no trustworthy mapping means no camera border and no
    // navigation at all, rather than a confident focus rectangle drawn in the wrong place.
    public bool TryFind(Guid camera, out Rect source)
    {
        source = default;
        WallPreviewLayout? layout = Fresh ? _layout : null;
        if (layout is null || camera == Guid.Empty) return false;
        // If a camera appears in two tiles, the first one wins. Guid.Empty was ruled out above.
        int tile = Array.IndexOf(layout.Cameras, camera);
        if (tile is < 0 || tile >= _live.Length || _live[tile] == 0) return false;
        var (left, top, width, height) = layout.Tiles[tile];
        // Layout tiles are fractions of the picture. For example, (0.5, 0, 0.5, 0.5) on a
        // 1920×1080 picture gives Rect(960, 0, 960, 540).
        source = new Rect(left * _memory.Width, top * _memory.Height, width * _memory.Width, height * _memory.Height);
        // A tile that maps to less than one pixel is treated as not found.
        return source.Width >= 1 && source.Height >= 1;
    }

    // The window's image as an independent pixel grid with red and blue swapped. An absent
    // picture is absent, never an invented frame.
    public PixelImage? Copy()
    {
        if (!_hasPicture) return null;
        var pixels = new byte[_memory.PixelBytes];
        // Rows are copied one at a time because bitmap rows may be padded past Width * 4.
        using (var frame = _bitmap.Lock())
            for (int row = 0; row < _memory.Height; row++)
                Marshal.Copy(frame.Address + row * frame.RowBytes, pixels, row * _memory.Width * 4, _memory.Width * 4);
        // This turns the bitmap's RGBA bytes into BGRA order.
        for (int i = 0; i < pixels.Length; i += 4)
        {
            (pixels[i], pixels[i + 2]) = (pixels[i + 2], pixels[i]);
        }
        return new PixelImage(_memory.Width, _memory.Height, pixels);
    }

    // Stops the timer first so nothing ticks over unmapped memory.
    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        _timer.Stop();
        // A stopped session is no longer fresh, and listeners are told so.
        Fresh = false;
        Changed?.Invoke();
        // Memory is unmapped only after the timer has stopped.
        _memory.Dispose();
        _bitmap.Dispose();
        // A preview file that cannot be deleted is left behind and not reported.
        try { File.Delete(_path); } catch (Exception error) when (error is IOException or UnauthorizedAccessException) { }
    }
}

internal sealed record WallPreviewLayout(Guid?[] Cameras, (double Left, double Top, double Width, double Height)[] Tiles);
