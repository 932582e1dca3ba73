/*
 * Watches Linux evdev input nodes for devices that report a right mouse button, and raises
 * RightButtonPressed on the Avalonia UI thread each time one is pressed. Start launches a
 * background loop that rescans /dev/input every two seconds. Each newly found node that qualifies
 * gets its own reader task. The shared Open set keeps a node from getting a second reader until
 * its current reader exits. On non-Linux systems, and on any call after the first, Start does
 * nothing.
 */
using System.Runtime.InteropServices;
using Avalonia.Threading;

namespace Gallenia.Device.UI.Services;

public static class EvdevMouseButtons
{
    private const ushort EvKey = 0x01;
    private const ushort BtnRight = 273;
    private const int InputEventSize = 24;

    /// <summary>
    /// Holds the paths of nodes that currently have a reader. It is guarded by locking on the set
    /// itself, because the discovery loop and the reader tasks use it from different threads.
    /// </summary>
    private static readonly HashSet<string> Open = new();
    /// <summary>
    /// The first Start call sets this to 1 through Interlocked.Exchange, so the watcher loop starts
    /// at most once.
    /// </summary>
    private static int _started;

    public static event Action? RightButtonPressed;

    public static void Start()
    {
        if (!OperatingSystem.IsLinux() || Interlocked.Exchange(ref _started, 1) == 1)
            return;
        _ = Task.Run(WatchDevicesAsync);
    }

    private static async Task WatchDevicesAsync()
    {
        for (;;)
        {
            try
            {
                if (Directory.Exists("/dev/input"))
                    foreach (var dev in Directory.EnumerateFiles("/dev/input", "event*"))
                    {
                        lock (Open)
                        {
                            if (Open.Contains(dev)) continue;
                        }
                        // Not every event node is a mouse; keyboards and power buttons lack BTN_RIGHT.
                        if (!HasRightButton(dev)) continue;
                        lock (Open) Open.Add(dev);
                        Console.WriteLine($"Gallenia input: mouse button device detected ({Path.GetFileName(dev)}); reading evdev.");
                        _ = Task.Run(() => ReadDevice(dev));
                    }
            }
            catch (IOException exception) { Console.Error.WriteLine($"Gallenia input: mouse discovery I/O error: {exception.Message}"); }
            catch (UnauthorizedAccessException exception) { Console.Error.WriteLine($"Gallenia input: mouse discovery permission error: {exception.Message}"); }
            // An I/O or permission error ends only the current scan; the delay still runs, so the
            // next pass retries two seconds later.
            await Task.Delay(TimeSpan.FromSeconds(2));
        }
    }

    // The attribute is the kernel's key bitmap as space-separated 64-bit hex words, most significant first:
    // the last word carries keys 0-63, so BTN_RIGHT (key 273) is bit 17 of the fifth word from the end.
    private static bool HasRightButton(string dev)
    {
        try
        {
            string attribute = $"/sys/class/input/{Path.GetFileName(dev)}/device/capabilities/key";
            var words = File.ReadAllText(attribute).Trim().Split(' ');
            // With fewer than five words, the device reports no key code at 256 or above, so the
            // index goes negative and the check returns false.
            int index = words.Length - 1 - 4;
            return index >= 0 && (Convert.ToUInt64(words[index], 16) & (1UL << (BtnRight % 64))) != 0;
        }
        catch { return false; }
    }

    private static void ReadDevice(string dev)
    {
        try
        {
            // A buffer size of 1 turns off FileStream buffering, so each Read returns events as
            // the device delivers them. FileShare.ReadWrite lets other processes keep the node
            // open.
            using var stream = new FileStream(dev, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1, false);
            byte[] buffer = new byte[InputEventSize];
            while (ReadEvent(stream, buffer))
            {
                // These offsets follow the 24-byte 64-bit input_event layout: 16 bytes of
                // timestamp, then the 16-bit type, the 16-bit code and the 32-bit value.
                ushort type = BitConverter.ToUInt16(buffer, 16);
                ushort code = BitConverter.ToUInt16(buffer, 18);
                int value = BitConverter.ToInt32(buffer, 20);
                // Only value 1 (a press) is used; releases (0) and autorepeats (2) are ignored.
                // Post moves the handler onto the UI thread because this loop runs on a pool
                // thread.
                if (type == EvKey && code == BtnRight && value == 1)
                    Dispatcher.UIThread.Post(() => RightButtonPressed?.Invoke());
            }
        }
        catch (IOException exception)
        {
            Console.WriteLine($"Gallenia input: mouse {Path.GetFileName(dev)} disconnected: {exception.Message}");
        }
        catch (UnauthorizedAccessException exception)
        {
            Console.Error.WriteLine($"Gallenia input: cannot read mouse {Path.GetFileName(dev)}: {exception.Message}");
        }
        finally
        {
            // Removing the path on every exit lets a later scan attach a new reader if the node
            // reappears.
            lock (Open) Open.Remove(dev);
        }
    }

    /// <summary>
    /// Fills the buffer with exactly one event, looping over short reads. It returns false when the
    /// stream ends before or during an event, which ends the reader loop.
    /// </summary>
    private static bool ReadEvent(Stream stream, byte[] buffer)
    {
        int total = 0;
        while (total < buffer.Length)
        {
            int n = stream.Read(buffer, total, buffer.Length - total);
            if (n <= 0) return false;
            total += n;
        }
        return true;
    }
}
