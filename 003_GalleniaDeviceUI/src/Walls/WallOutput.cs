using System.Diagnostics;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Walls;

// A pixel grid handed from the decoders to a surface.
public sealed class PixelImage(int width, int height, byte[] pixels)
{
    public int Width { get; } = width;
    public int Height { get; } = height;
    public byte[] Pixels { get; } = pixels;
}

// A scene for each surface, swapped in whole; the outputs only read it while compositing.
internal sealed class WallTile
{
    public int X, Y, Width, Height;
    public LiveDecoder? Decoder;          // the physical camera for a live tile
    public PixelImage? Still;             // last remembered image
    public PixelImage? Chip;              // an "as of" chip
    public int ChipX, ChipY;
    public PixelImage? Banner;            // the tile's own clock, centred near its top edge
    public uint FrameColor;
    public int FrameThickness;
}

internal sealed class WallScene
{
    public WallTile[] Tiles = Array.Empty<WallTile>();
    public PixelImage? Badge;
    public int BadgeX, BadgeY;
}

// One physical surface, one thread, one frame loop that nothing else shares: tiles are
// scaled once per camera frame, composited into two alternating buffers, and presented
// only when something changed.
internal sealed class WallOutput : IDisposable
{
    private readonly object _gate = new();
    private readonly IWallSurface _surface;
    private readonly string _name;
    private readonly Thread _thread;
    /// <summary>
    /// There is one state per surface buffer, picked by index &amp; 1. Each buffer remembers its
    /// own scene and tile serials, because a buffer missed the frames drawn into the other one.
    /// </summary>
    private readonly BufferState[] _buffers = { new(), new() };
    private WallScene? _scene;
    private volatile bool _stop;

    // Default 25; an installation whose panels are slow can set GALLENIA_WALL_FPS.
    public static int TargetFps { get; } = int.TryParse(
        Environment.GetEnvironmentVariable("GALLENIA_WALL_FPS"), out int fps)
        ? Math.Clamp(fps, 5, 30) : 25;

    public int Width => _surface.Width;
    public int Height => _surface.Height;

    public WallOutput(IWallSurface surface, string name)
    {
        _surface = surface;
        _name = name;
        // The period is always between 33 and 200 ms because TargetFps is clamped to 5..30. At the
        // default 25 fps it is 1000 / 25 = 40 ms.
        _periodMs = 1000 / TargetFps;
        _thread = new Thread(Loop)
        {
            IsBackground = true,
            Name = "wall " + name,
            Priority = ThreadPriority.BelowNormal,
        };
        _thread.Start();
    }

    // The last one wins.
    public void SetScene(WallScene scene)
    {
        // A new scene reference makes each buffer clear and redraw every tile once, even if the
        // tiles are identical.
        lock (_gate) _scene = scene;
    }

    private readonly int _periodMs;

    public void Dispose()
    {
        _stop = true;
        // A thread cannot usefully join itself, so Dispose called from the loop skips the wait.
        // The 2 s bound keeps Dispose from hanging on a stuck frame.
        if (Thread.CurrentThread != _thread) _thread.Join(2000);
        // With the scene cleared, a loop still running composes nothing further.
        lock (_gate) _scene = null;
        _surface.Dispose();
    }

    // Composition happens under the gate and presentation does not. Between frames the
    // thread sleeps only the time left in the budget, measured — a fixed constant would
    // make a slow compositor run far below the target frame rate.
    private unsafe void Loop()
    {
        // After a present the thread waits at least one refresh period of the panel;
        // when nothing was shown it re-checks after 4 ms.
        int waitMs = 1000 / Math.Max(24, _surface.RefreshHz) + 3;

        // Once a minute at first, then every ten minutes, the loop logs the frame rate it
        // showed, how often the surface refused a present, and the time spent per frame.
        // A wall that falls apart should announce itself rather than wait to be asked.
        var since = Stopwatch.StartNew();
        var bucket = TimeSpan.FromSeconds(60);
        while (!_stop)
        {
            long started = Stopwatch.GetTimestamp();
            bool presented = false;
            try
            {
                bool compose;
                lock (_gate)
                {
                    WallScene? scene = _scene;
                    if (scene is null) compose = false;
                    else
                    {
                        // A null pointer means no buffer is free this pass. Nothing is composed
                        // then, and only a pending present can still lead to Present.
                        IntPtr pixels = _surface.Acquire(out int stride, out int index);
                        // A present the surface refused last time is retried even when
                        // nothing new was composed.
                        compose = pixels != IntPtr.Zero
                            && Compose((byte*)pixels, stride, _surface.Width, _surface.Height, scene, _buffers[index & 1])
                            || _pendingPresent;
                    }
                }
                if (compose)
                {
                    presented = _surface.Present();
                    // A refused present stays pending and forces Present on later passes until the
                    // surface accepts one. Each refusal counts as not ready.
                    _pendingPresent = !presented;
                    if (presented) _frames++;
                    else _busy++;
                }
            }
            catch (Exception error)
            {
                // A wall that has one bad frame is still a wall; keep the loop alive.
                if (Interlocked.Exchange(ref _errors, _errors + 1) < 3)
                    Console.Error.WriteLine($"Gallenia wall {_name}: frame failed: {error.Message}");
            }

            TimeSpan composed = Stopwatch.GetElapsedTime(started);
            _composeTicks += composed.Ticks;
            if (since.Elapsed >= bucket)
            {
                // Compose time is divided by the frame slots in the window, not by frames shown.
                // For example, 60 s at 25 fps gives 1500 slots.
                Console.Error.WriteLine($"Gallenia wall {_name}: {_frames / since.Elapsed.TotalSeconds:0.0} fps shown, {_busy} not ready, {TimeSpan.FromTicks(_composeTicks).TotalMilliseconds / Math.Max(1.0, since.Elapsed.TotalSeconds * TargetFps):0.0} ms per frame");
                // Counters reset with the stopwatch so each report covers only its own window.
                _frames = 0;
                _busy = 0;
                _composeTicks = 0;
                since.Restart();
                bucket = TimeSpan.FromMinutes(10);
            }

            // The thread sleeps for whichever is larger, the floor or what is left of the period.
            // With a 40 ms period, 12 ms composing and a 19 ms floor, it sleeps 28 ms. A frame
            // that overran sleeps the floor.
            Thread.Sleep(Math.Max(presented ? waitMs : 4, _periodMs - (int)composed.TotalMilliseconds));
        }
    }

    private bool _pendingPresent;
    private long _frames, _busy, _composeTicks, _errors;

    // A full composite of the current scene into a fresh image, or null without a scene.
    public unsafe PixelImage? Snapshot()
    {
        lock (_gate)
        {
            WallScene? scene = _scene;
            if (scene is null) return null;
            // The image is 4 bytes per pixel with rows packed, so the stride is width * 4.
            var pixels = new byte[_surface.Width * _surface.Height * 4];
            // A fresh state forces a full from-scratch composite and leaves the two presentation
            // buffers' state untouched.
            var state = new BufferState();
            fixed (byte* target = pixels)
                Compose(target, _surface.Width * 4, _surface.Width, _surface.Height, scene, state);
            return new PixelImage(_surface.Width, _surface.Height, pixels);
        }
    }

    // Returns whether anything was drawn, so an unchanged scene is not presented again.
    private static unsafe bool Compose(byte* target, int stride, int width, int height, WallScene scene, BufferState state)
    {
        // A buffer last used for another scene is cleared once and every tile redrawn, so
        // the gaps between tiles never show what the memory held before.
        bool fromScratch = !ReferenceEquals(state.Scene, scene);
        bool changed = fromScratch;
        if (fromScratch)
        {
            for (int y = 0; y < height; y++)
                new Span<byte>((void*)((IntPtr)target + y * stride), width * 4).Clear();
            state.Scene = scene;
            state.Serials = new long[scene.Tiles.Length];
            // -1 differs from every real serial and from the 0 used for tiles without a live
            // decoder, so every tile draws on the first pass.
            Array.Fill(state.Serials, -1L);
        }

        var badge = scene.Badge;
        bool badgeChanged = fromScratch;
        List<(int Left, int Top, int Width, int Height)>? badgeRects = null;
        for (int i = 0; i < scene.Tiles.Length; i++)
        {
            var tile = scene.Tiles[i];
            LiveDecoder? decoder = tile.Decoder;
            LiveDecoder? freshDecoder = decoder is { IsLive: true } ? decoder : null;

            // A tile without a live decoder has serial 0. It is drawn once from its still, or
            // cleared, and then skipped until a decoder goes live.
            long serial = freshDecoder?.FrameSerial ?? 0L;
            // An unchanged tile skips its chip, clock and frame too, since those are only drawn
            // along with a tile redraw.
            if (state.Serials[i] == serial) continue;

            int left = Math.Clamp(tile.X, 0, width);
            int top = Math.Clamp(tile.Y, 0, height);
            // A tile running past the right edge is cut. For example, X 1800 and width 200 on a
            // 1920-wide surface leaves 120.
            int clippedWidth = Math.Min(tile.Width, width - left);
            int clippedHeight = Math.Min(tile.Height, height - top);
            if (clippedWidth <= 0 || clippedHeight <= 0)
            {
                // A tile entirely off the surface records its serial so it is not re-examined
                // every pass. It does not count as a change.
                state.Serials[i] = serial;
                continue;
            }

            byte* tileTarget = (byte*)((IntPtr)target + top * stride + left * 4);
            if (freshDecoder is not null)
            {
                using (var frame = freshDecoder.Bitmap.Lock())
                    Scale((byte*)frame.Address, frame.RowBytes, frame.Size.Width, frame.Size.Height, tileTarget, stride, clippedWidth, clippedHeight);
            }
            else if (tile.Still is { } rememberedStill)
            {
                fixed (byte* stillPixels = rememberedStill.Pixels)
                    Scale(stillPixels, rememberedStill.Width * 4, rememberedStill.Width, rememberedStill.Height, tileTarget, stride, clippedWidth, clippedHeight);
            }
            else
            {
                for (int row = 0; row < clippedHeight; row++)
                    new Span<byte>((void*)((IntPtr)tileTarget + row * stride), clippedWidth * 4).Clear();
            }

            PixelImage? chip = tile.Chip;
            // Blend clips to the surface, not the tile, so a chip can spill onto neighbouring
            // tiles.
            if (chip is not null) Blend(chip, target, stride, width, height, left + tile.ChipX, top + tile.ChipY);

            // The tile's own clock, centred near its top edge. The frame is drawn last so
            // that neither clock nor chip ever overdraws it.
            PixelImage? banner = tile.Banner;
            // For a 400 px tile and a 120 px clock the offset is 140. The clock sits at least 4 px
            // down and 2 px below the frame.
            if (banner is not null) Blend(banner, target, stride, width, height, left + ((clippedWidth - banner.Width) / 2), top + Math.Max(4, tile.FrameThickness + 2));

            if (tile.FrameColor != 0 && tile.FrameThickness > 0)
                Frame(target, stride, left, top, clippedWidth, clippedHeight, Math.Min(tile.FrameThickness, Math.Min(clippedWidth, clippedHeight) / 2), tile.FrameColor);

            state.Serials[i] = serial;
            changed = true;
            // This is a half-open overlap test. A redrawn tile under the badge has painted over
            // part of it, so the badge must be drawn again within that tile.
            if (badge is not null
                && left < scene.BadgeX + badge.Width && scene.BadgeX < left + clippedWidth
                && top < scene.BadgeY + badge.Height && scene.BadgeY < top + clippedHeight)
                (badgeRects ??= new()).Add((left, top, clippedWidth, clippedHeight));
        }

        // The badge goes last so it stays above every tile.
        if (badge is not null && badgeChanged)
            Blend(badge, target, stride, width, height, scene.BadgeX, scene.BadgeY);
        else if (badge is not null && badgeRects is not null)
            foreach (var rect in badgeRects)
                Blend(badge, (byte*)((IntPtr)target + rect.Top * stride + rect.Left * 4), stride, rect.Width, rect.Height, scene.BadgeX - rect.Left, scene.BadgeY - rect.Top);

        return changed;
    }

    // Nearest-pixel scaling; a source of the target's size is copied row by row.
    private static unsafe void Scale(byte* source, int sourceStride, int sourceWidth, int sourceHeight, byte* target, int targetStride, int width, int height)
    {
        // An empty source leaves the target untouched.
        if (sourceWidth <= 0 || sourceHeight <= 0) return;
        if (sourceWidth == width && sourceHeight == height)
        {
            for (int y = 0; y < height; y++)
                Buffer.MemoryCopy(source + y * (long)sourceStride, target + y * (long)targetStride, width * 4L, width * 4L);
            return;
        }
        // Resample per destination pixel into the target row directly; the column lookup
        // is computed once per call.
        var columns = stackalloc int[width];
        // Long arithmetic avoids overflow. For a 1920 px source into 640 columns, columns[x] = 3x.
        // The stackalloc takes 4 bytes per target column.
        for (int x = 0; x < width; x++) columns[x] = (int)((long)x * sourceWidth / width);
        for (int y = 0; y < height; y++)
        {
            uint* sourceRow = (uint*)(source + (y * (long)sourceHeight / height) * sourceStride);
            uint* targetRow = (uint*)(target + y * (long)targetStride);
            for (int x = 0; x < width; x++) targetRow[x] = sourceRow[columns[x]];
        }
    }

    // An empty tile, or one whose frame width has been pushed past its size, becomes solid
    // colour. Left alone it would saw-tooth across the opposite edges instead of vanishing.
    private static unsafe void Frame(byte* target, int stride, int x, int y, int width, int height, int thickness, uint color)
    {
        for (int row = 0; row < height; row++)
        {
            var pixels = new Span<uint>((void*)((IntPtr)target + (y + row) * stride + x * 4), width);
            // Rows within the thickness of the top or bottom are filled across; the rest get a
            // strip on each side.
            if (row < thickness || row >= height - thickness) pixels.Fill(color);
            else
            {
                pixels[..thickness].Fill(color);
                pixels[^thickness..].Fill(color);
            }
        }
    }

    // Blends an image with premultiplied pixels over the target, clipped to the target's
    // bounds; fully transparent pixels are skipped and opaque ones copied.
    private static unsafe void Blend(PixelImage image, byte* target, int stride, int width, int height, int left, int top)
    {
        var source = image.Pixels;
        fixed (byte* imagePixels = source)
        {
        for (int row = 0; row < image.Height; row++)
        {
            int y = top + row;
            if (y < 0 || y >= height) continue;
            // Image rows are packed, Width * 4 bytes each.
            byte* sourceRow = imagePixels + row * image.Width * 4L;
            byte* targetRow = target + y * (long)stride;
            for (int col = 0; col < image.Width; col++)
            {
                int x = left + col;
                if (x < 0 || x >= width) continue;
                byte* pixel = sourceRow + col * 4;
                byte alpha = pixel[3];
                if (alpha == 0) continue;
                byte* dest = targetRow + x * 4;
                if (alpha == 255) { *(uint*)dest = *(uint*)pixel; continue; }
                int inv = 255 - alpha;
                // Premultiplied blend: for alpha 128, source 64 and target 200, the result is 64 +
                // 200 * 127 / 255 = 163. The target's alpha byte is left as it was.
                dest[0] = (byte)(pixel[0] + dest[0] * inv / 255);
                dest[1] = (byte)(pixel[1] + dest[1] * inv / 255);
                dest[2] = (byte)(pixel[2] + dest[2] * inv / 255);
            }
        }
        }
    }

    private sealed class BufferState
    {
        public WallScene? Scene;
        public long[] Serials = Array.Empty<long>();
    }
}
