using System.Diagnostics;
using System.Runtime.InteropServices;
using Avalonia;
using LibVLCSharp.Shared;

namespace Gallenia.Device.UI.Services;

/// <summary>
/// The console's decode loop behind <see cref="NativeVideoDecoder.RunAsync"/>: libVLC with the
/// options of <see cref="NativeVideoDecoder.BuildOptions"/>, its frames drawn as BGRA into the
/// request's bitmap, fitted when the original aspect is asked for and turned by the camera's
/// orientation. Recordings start at the offset and play at the speed, forward or in reverse.
/// </summary>
public static class VlcVideoLoop
{
    private static readonly object Gate = new();

    // libVLC takes the transform filter only as an instance option, so each orientation has its
    // own instance; "" is the plain one.
    private static readonly Dictionary<string, LibVLC> Instances = [];

    private static LibVLC Vlc(string transform)
    {
        lock (Gate)
        {
            if (Instances.TryGetValue(transform, out var vlc)) return vlc;
            Core.Initialize();
            var options = NativeVideoDecoder.BuildOptions();
            if (transform.Length > 0) options = [.. options, "--video-filter=transform", "--transform-type=" + transform];
            return Instances[transform] = new LibVLC(options);
        }
    }

    /// <summary>Runs until cancelled (true) or until the stream ends or fails (false).</summary>
    public static async Task<bool> RunAsync(NativeVideoDecoder.Request request, CancellationToken ct)
    {
        if (ct.IsCancellationRequested) return true;
        var transform = NativeVideoDecoder.Transform(request.Orientation) ?? "";
        LibVLC vlc;
        try { vlc = Vlc(transform); }
        catch (Exception error)
        {
            request.Failed("libVLC: " + error.Message);
            return false;
        }

        // Debian's libVLC has no RTSP client: ffmpeg receives the camera stream (as the live audio
        // does) and hands its video on as MPEG-TS, which libVLC decodes.
        var rtsp = request.Source.StartsWith("rtsp", StringComparison.OrdinalIgnoreCase);
        using var receiver = rtsp ? Receive(request.Source) : null;
        if (rtsp && receiver is null)
        {
            request.Failed("ffmpeg did not start");
            return false;
        }
        var file = request.Playback && !request.Source.Contains("://", StringComparison.Ordinal);
        using var media = receiver is not null
            ? new LibVLCSharp.Shared.Media(vlc, new StreamMediaInput(receiver.StandardOutput.BaseStream))
            : new LibVLCSharp.Shared.Media(vlc, request.Source, file ? FromType.FromPath : FromType.FromLocation);
        // A recording's sound plays when the request asks for it, at 1× forward only (as the viewer's engine); live has none.
        if (!request.Audio || request.Reverse || request.Speed != 1) media.AddOption(":no-audio");
        // Recordings are read with libavformat: libVLC's own MP4 reader starts a seek into a fragmented recording between
        // key frames (grey pictures), libavformat at the key frame before it. Reverse seeks to the offset itself
        // (StepBackAsync), so an offset past the file's end is not taken for its end. It starts paused: a player paused and
        // sought while libVLC was still handing its first pictures over from the start-up buffering kept one picture
        // whatever the later seeks asked.
        var reverse = request.Playback && request.Reverse;
        if (request.Playback) media.AddOption(":demux=avformat");
        if (reverse) media.AddOption(":start-paused");
        else if (request.Playback && request.Offset > 0)
            media.AddOption(":start-time=" + request.Offset.ToString(System.Globalization.CultureInfo.InvariantCulture));
        using var frames = new Frames(request, transform is "90" or "270" or "transpose" or "antitranspose");
        using var player = new MediaPlayer(media);
        player.SetVideoFormatCallbacks(frames.Format, frames.Cleanup);
        player.SetVideoCallbacks(frames.Lock, null, frames.Display);

        var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        player.EndReached += (_, _) => done.TrySetResult(false);
        player.EncounteredError += (_, _) =>
        {
            request.Failed("decoder error");
            done.TrySetResult(false);
        };
        using var registration = ct.Register(() => done.TrySetResult(true));

        if (!player.Play()) return false;
        var stepping = reverse ? StepBackAsync(player, request, done) : Task.CompletedTask;
        if (request.Playback && !reverse && request.Speed is > 0 and not 1) player.SetRate((float)request.Speed);
        var cancelled = await done.Task.ConfigureAwait(false);
        await stepping.ConfigureAwait(false);
        // Stop waits for the decoder threads, so it never runs on a libVLC event thread.
        await Task.Run(() =>
        {
            try { receiver?.Kill(); } catch (InvalidOperationException) { }
            player.Stop();
        }).ConfigureAwait(false);
        request.Live(false);
        if (!cancelled && request.Playback) request.Ended();
        return cancelled;
    }

    /// <summary>
    /// Reverse: libVLC decodes only forward, so the player, started paused, is stepped back from the offset (or
    /// the file's end, when that comes first), four pictures a second at the speed; the file's start
    /// ends it, as the end does going forward.
    /// </summary>
    private static async Task StepBackAsync(MediaPlayer player, NativeVideoDecoder.Request request,
        TaskCompletionSource<bool> done)
    {
        Stopwatch? clock = null;
        var from = request.Offset;
        while (!done.Task.IsCompleted)
        {
            await Task.WhenAny(done.Task, Task.Delay(clock is null ? 20 : 250)).ConfigureAwait(false);
            if (done.Task.IsCompleted) return;
            if (clock is null)
            {
                if (player.State != VLCState.Paused) continue;
                // Half a second before the end at the latest: a seek to the very end leaves the reader there.
                if (player.Length > 0) from = Math.Min(from, player.Length / 1000.0 - 0.5);
                clock = Stopwatch.StartNew();
            }
            var at = from - clock.Elapsed.TotalSeconds * (request.Speed > 0 ? request.Speed : 1);
            if (at <= 0)
            {
                done.TrySetResult(false);
                return;
            }
            player.Time = (long)(at * 1000);
        }
    }

    /// <summary>ffmpeg reading the RTSP stream over TCP and writing its video, unchanged, as MPEG-TS.</summary>
    private static Process? Receive(string url)
    {
        var start = new ProcessStartInfo("ffmpeg")
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
        };
        foreach (var argument in new[] { "-nostdin", "-loglevel", "error", "-rtsp_transport", "tcp", "-i", url,
                     "-map", "0:v:0", "-c", "copy", "-f", "mpegts", "pipe:1" })
            start.ArgumentList.Add(argument);
        try
        {
            return Process.Start(start);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>One player's frame buffer and the copy of each frame into the bitmap.</summary>
    private sealed class Frames(NativeVideoDecoder.Request request, bool quarterTurn) : IDisposable
    {
        private IntPtr _buffer;
        private int _width, _height, _pitch;
        private bool _cleared;

        public uint Format(ref IntPtr opaque, IntPtr chroma, ref uint width, ref uint height, ref uint pitches, ref uint lines)
        {
            // RV32 is B, G, R, X in memory: the bitmap's Bgra8888.
            Marshal.Copy("RV32"u8.ToArray(), 0, chroma, 4);
            // A quarter turn shows the picture's sides swapped.
            var source = quarterTurn
                ? new PixelSize((int)height, (int)width)
                : new PixelSize((int)width, (int)height);
            var fitted = NativeVideoDecoder.Fit(source, request.Size, request.OriginalAspect);
            _width = fitted.Width;
            _height = fitted.Height;
            _pitch = _width * 4;
            width = (uint)_width;
            height = (uint)_height;
            pitches = (uint)_pitch;
            lines = (uint)_height;
            if (_buffer != IntPtr.Zero) Marshal.FreeHGlobal(_buffer);
            _buffer = Marshal.AllocHGlobal(_pitch * _height);
            _cleared = false;
            return 1;
        }

        public void Cleanup(ref IntPtr opaque)
        {
        }

        public IntPtr Lock(IntPtr opaque, IntPtr planes)
        {
            Marshal.WriteIntPtr(planes, _buffer);
            return IntPtr.Zero;
        }

        public unsafe void Display(IntPtr opaque, IntPtr picture)
        {
            try
            {
                using var target = request.Bitmap.Lock();
                var width = Math.Min(_width, target.Size.Width);
                var height = Math.Min(_height, target.Size.Height);
                var left = (target.Size.Width - width) / 2;
                var top = (target.Size.Height - height) / 2;
                // A fitted picture leaves bars; they are cleared once per format.
                if (!_cleared)
                {
                    for (var y = 0; y < target.Size.Height; y++)
                        new Span<byte>((byte*)target.Address + y * target.RowBytes, target.Size.Width * 4).Clear();
                    _cleared = true;
                }
                for (var y = 0; y < height; y++)
                {
                    var from = new Span<uint>((byte*)_buffer + y * _pitch, width);
                    var to = new Span<uint>((byte*)target.Address + (top + y) * target.RowBytes + left * 4, width);
                    from.CopyTo(to);
                    // The padding byte of RV32 is not an alpha: every pixel is made opaque.
                    for (var x = 0; x < width; x++) to[x] |= 0xFF000000u;
                }
            }
            catch (Exception)
            {
                return;
            }
            request.Live(true);
        }

        public void Dispose()
        {
            if (_buffer == IntPtr.Zero) return;
            Marshal.FreeHGlobal(_buffer);
            _buffer = IntPtr.Zero;
        }
    }
}
