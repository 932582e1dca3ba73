using System.Diagnostics;
using System.Text;

namespace Gallenia.Device.UI.Walls;

/// <summary>
/// The live link to one screen's helper process. Orders go to it as framed
/// packets on its input. It answers with text lines: "READY width height"
/// once its window is up, and "S serial wall shown" as it draws.
/// </summary>
public sealed partial class GpuWallLink : IDisposable
{
    private readonly Stream _toHelper;
    private readonly TextReader _fromHelper;
    private readonly Func<bool> _exited;
    private readonly Action<bool> _stop;
    private readonly Action _released;
    private int _disposed;

    public string Port { get; }
    public int Width { get; private set; }
    public int Height { get; private set; }
    public int ShownSerial { get; private set; }
    public bool HeldReady { get; private set; }
    /// <summary>
    /// This is false once the link is disposed, even while the process is still alive.
    /// </summary>
    public bool Running => Volatile.Read(ref _disposed) == 0 && !_exited();

    /// <summary>The Environment.TickCount64 at which it last said it was
    /// ready.</summary>
    public long ReadyAt { get; private set; }

    /// <summary>Raised once, from the thread that reads the helper's answers,
    /// when its output ends while the link is still open. The screen is
    /// already released by then.</summary>
    public event Action? Exited;

    /// <summary>Used by production: the helper is a child process. Stopping
    /// it after it was asked to exit waits up to one and a half seconds
    /// before killing it; otherwise it is killed at once.</summary>
    public GpuWallLink(string port, Process process, Action released) : this(
        port, process.StandardInput.BaseStream, process.StandardOutput,
        () => { try { return process.HasExited; } catch (Exception) { return true; } },
        asked => {
            // Kill(true) takes the whole process tree. Errors are swallowed because the process
            // may already be gone or disposed.
            try { if (!process.HasExited) { if (!asked || !process.WaitForExit(1500)) process.Kill(true); } }
            catch (Exception) { }
            try { process.Dispose(); } catch (Exception) { }
        }, released)
    {
    }

    private readonly GpuWallProtocol.Writer _writer = new();
    private readonly object _gate = new();

    /// <summary>
    /// Continuations run asynchronously, so completing the task never runs a waiter's code on the
    /// reader thread.
    /// </summary>
    private readonly TaskCompletionSource<bool> _ready = new(
        TaskCreationOptions.RunContinuationsAsynchronously);

    public GpuWallLink(string port, Stream toHelper, TextReader fromHelper,
                       Func<bool> exited, Action<bool> stop, Action released)
    {
        Port = port;
        _toHelper = toHelper;
        _fromHelper = fromHelper;
        _exited = exited;
        _stop = stop;
        _released = released;
        // The reader starts here, before the constructor returns. It is a background thread, so a
        // helper that never closes its output does not keep this process alive.
        new Thread(ReadLines) { IsBackground = true, Name = "wall helper " + port }.Start();
    }

    /// <summary>Waits, briefly, for the helper to finish making its window and
    /// say how big it is. False when it did not, or when its output ended
    /// first.</summary>
    public bool WaitReady(TimeSpan timeout) => _ready.Task.Wait(timeout) && _ready.Task.Result;

    private void ReadLines()
    {
        try
        {
            while (true)
            {
                var line = _fromHelper.ReadLine();
                if (line == null) break;
                // Fields beyond those read are ignored, as are lines of any other shape.
                var p = line.Split(' ');
                if (p.Length >= 3 && p[0] == "READY"
                    && int.TryParse(p[1], out var rw) && int.TryParse(p[2], out var rh))
                {
                    Width = rw;
                    Height = rh;
                    ReadyAt = Environment.TickCount64;
                    // Only the first READY completes the wait. Later ones still update the size
                    // and ReadyAt.
                    _ready.TrySetResult(true);
                }
                else if (p.Length >= 4 && p[0] == "S"
                    && int.TryParse(p[1], out var serial)
                    && int.TryParse(p[2], out var wall)
                    && int.TryParse(p[3], out var shown))
                {
                    ShownSerial = serial;
                    // For example, wall 3 and shown 2 give true, while wall 1 and shown 2 give
                    // false.
                    HeldReady = wall >= shown;
                }
            }
        }
        catch (Exception) { }

        // This has no effect after a READY. Without a READY, WaitReady returns false.
        _ready.TrySetResult(false);
        // The helper went away on its own while the link was still open:
        // stop it without asking, give the screen back and tell the owner.
        if (Volatile.Read(ref _disposed) == 0)
        {
            _stop(false);
            Release();
            Exited?.Invoke();
        }
    }

    public void Show(GpuScene scene)
    {
        byte[] packet;
        // Only the encoding is done under the lock, because the writer is shared. Sending happens
        // outside it.
        lock (_gate) packet = _writer.Write(scene);
        // Held pictures are confirmed by the helper's next status line.
        HeldReady = scene.Held.Length == 0;
        Send(packet, false);
    }

    public void Preview(string path, int width, int height, int fps) => Send(
        GpuWallProtocol.PreviewMessage(path, width, height, fps), false);

    public void Snapshot(string path) => Send(
        GpuWallProtocol.Writer.Frame(2, Encoding.UTF8.GetBytes(path)), false);

    /// <summary>Closes the link once. A helper that is still running is asked
    /// to stop before it is stopped; then the screen is released.</summary>
    public void Dispose()
    {
        // The flag is set before anything else. If the helper's output then ends, the reader sees
        // the link as closed and does not stop or release it a second time.
        if (Interlocked.Exchange(ref _disposed, 1) == 1) return;
        var asked = false;
        try
        {
            if (!_exited())
            {
                // The exit frame is sent only to a live helper. If sending throws, asked stays
                // false and the helper is killed at once.
                Send(GpuWallProtocol.Writer.Frame(3, ReadOnlySpan<byte>.Empty), true);
                asked = true;
            }
        }
        catch (Exception) { }
        _stop(asked);
        Release();
    }

    private void Release()
    {
        // The reader thread and Dispose can both get here. The exchange makes the release callback
        // run once.
        if (Interlocked.Exchange(ref _releasedOnce, 1) != 0) return;
        try { _released(); }
        catch (Exception) { }
    }

    private int _releasedOnce;
}
