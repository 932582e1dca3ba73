/*
 * Turns a USB mouse's relative evdev motion, wheel and left-button events into Avalonia raw
 * pointer events for one top level. A background loop rescans /dev/input every two seconds for
 * nodes that have X/Y motion and a left button. For each new node it posts Hook to the UI thread
 * and starts a reader task. Hook replaces the platform's raw input sink with a wrapper that
 * forwards to the original, and that drops pointer events from other mouse devices while evdev
 * input is recent. Readers sum the deltas in each report and post Move, Button and Wheel, which
 * keep the shared position and button state on the UI thread and inject events through Send.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.Platform;
using Avalonia.Threading;

namespace Gallenia.Device.UI.Services;

/// <summary>
/// Drives a real Avalonia pointer from the USB mouse's relative motion, read from evdev and
/// injected into the top level's raw input sink.
/// </summary>
public static class EvdevMousePointer
{
    private const ushort EvKey = 0x01, EvRel = 0x02;
    private const ushort SynReport = 0x00;
    private const ushort RelX = 0x00, RelY = 0x01, RelWheel = 0x08, BtnLeft = 0x110;
    private const int InputEventSize = 24;
    private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    private static readonly HashSet<string> Open = new();
    /// <summary>
    /// This one mouse device is the source of every injected event, and the sink wrapper recognises
    /// injected events by comparing against it by reference.
    /// </summary>
    private static readonly object? Device = CreateDevice();
    /// <summary>
    /// Each is the first constructor of its args type that takes an event-type parameter or a
    /// wheel-delta parameter. Move, Button and Wheel pass their arguments in a fixed order that
    /// this constructor has to accept.
    /// </summary>
    private static readonly ConstructorInfo? PointerCtor = FindCtor(typeof(RawPointerEventArgs), typeof(RawPointerEventType));
    private static readonly ConstructorInfo? WheelCtor = FindCtor(typeof(RawMouseWheelEventArgs), typeof(Vector));
    private static readonly PropertyInfo? DeviceProperty = typeof(RawInputEventArgs).GetProperty("Device", All);

    private static PropertyInfo? _inputProperty;
    private static object? _impl;
    private static TopLevel? _top;
    /// <summary>
    /// Set after the first rejected injection. From then on Send does nothing, and the wrapper
    /// forwards every event without filtering.
    /// </summary>
    private static bool _broken;
    /// <summary>
    /// The pointer position in top-level coordinates, read and written only on the UI thread.
    /// </summary>
    private static Point _position;
    private static bool _leftDown;
    /// <summary>
    /// Counts the running reader tasks; the wrapper filters only while this is above zero.
    /// </summary>
    private static int _active;
    private static int _started;
    /// <summary>
    /// Starts far in the past so that the quiet window has expired until real input arrives.
    /// Halving MinValue keeps TickCount64 minus this value from overflowing.
    /// </summary>
    private static long _lastRelativeInput = long.MinValue / 2;
    /// <summary>
    /// How long, in milliseconds after the last evdev key or motion event, pointer events from
    /// other mouse devices stay muted.
    /// </summary>
    private const long BackendQuietMs = 1500;

    private static object? DeviceOf(RawInputEventArgs args) => DeviceProperty?.GetValue(args);

    private static object? CreateDevice()
    {
        try
        {
            // MouseDevice's constructor takes a single argument, passed as null here.
            return Activator.CreateInstance(typeof(MouseDevice), All, null, new object?[] { null }, null);
        }
        catch (Exception exception)
        {
            Console.Error.WriteLine($"Gallenia input: cannot create the mouse device: {exception.Message}");
            return null;
        }
    }

    private static ConstructorInfo? FindCtor(Type type, Type marker)
        => type.GetConstructors(All).FirstOrDefault(c => c.GetParameters().Any(p => p.ParameterType == marker));

    public static void Start(Func<TopLevel?> topLevel)
    {
        if (!OperatingSystem.IsLinux() || Interlocked.Exchange(ref _started, 1) == 1)
            return;
        _ = Task.Run(() => WatchDevicesAsync(topLevel));
    }

    private static async Task WatchDevicesAsync(Func<TopLevel?> topLevel)
    {
        for (;;)
        {
            try
            {
                if (Directory.Exists("/dev/input"))
                    foreach (var dev in Directory.EnumerateFiles("/dev/input", "event*"))
                    {
                        lock (Open) { if (Open.Contains(dev)) continue; }
                        if (!IsRelativeMouse(dev)) continue;
                        lock (Open) Open.Add(dev);
                        Console.WriteLine($"Gallenia input: relative mouse detected ({Path.GetFileName(dev)}); reading evdev.");
                        // Hook runs on the UI thread because it reads the top level's bounds and
                        // platform implementation. It is posted for every new node, but only the
                        // first successful call takes effect.
                        Dispatcher.UIThread.Post(() => Hook(topLevel()));
                        _ = Task.Run(() => ReadDevice(dev));
                    }
            }
            catch (IOException exception) { Console.Error.WriteLine($"Gallenia input: relative mouse discovery I/O error: {exception.Message}"); }
            catch (UnauthorizedAccessException exception) { Console.Error.WriteLine($"Gallenia input: relative mouse discovery permission error: {exception.Message}"); }
            await Task.Delay(TimeSpan.FromSeconds(2));
        }
    }

    // Capabilities words run MSB down to bit0: the last word holds rel 0-63 and the fifth word from
    // the end holds key 256-319, so BTN_LEFT (0x110) is bit 16 of that word.
    private static bool IsRelativeMouse(string dev)
    {
        try
        {
            string name = Path.GetFileName(dev);
            var rel = File.ReadAllText($"/sys/class/input/{name}/device/capabilities/rel").Trim().Split(' ');
            // Requires both REL_X (bit 0) and REL_Y (bit 1) in the lowest rel word, so wheel-only
            // or key-only nodes are skipped.
            if ((Convert.ToUInt64(rel[^1], 16) & 0b11) != 0b11) return false;
            var key = File.ReadAllText($"/sys/class/input/{name}/device/capabilities/key").Trim().Split(' ');
            // Fewer than five key words means no key code reaches 256, so the node cannot have
            // BTN_LEFT.
            int index = key.Length - 1 - 4;
            return index >= 0 && (Convert.ToUInt64(key[index], 16) & (1UL << (BtnLeft % 64))) != 0;
        }
        catch { return false; }
    }

    // Wraps the platform's input sink. Other pointer devices are ignored while evdev motion is
    // recent; a rejected injected event retires this fallback instead of stopping input.
    private static void Hook(TopLevel? top)
    {
        // Only the first top level that has a platform implementation is hooked; later calls
        // return as soon as _top is set.
        if (top is null || _top is not null || top.PlatformImpl is not { } impl) return;
        if (Device is null || PointerCtor is null || WheelCtor is null)
        {
            Console.Error.WriteLine("Gallenia input: this Avalonia build does not expose the raw pointer types; relative mouse disabled.");
            return;
        }
        // The Input property is looked up on the implementation's interfaces first, and then on
        // its own type.
        var property = impl.GetType().GetInterfaces()
                           .Select(i => i.GetProperty("Input", All))
                           .FirstOrDefault(p => p is not null)
                       ?? impl.GetType().GetProperty("Input", All);
        var captured = property?.GetValue(impl) as Action<RawInputEventArgs>;
        // The sink must be readable as an Action<RawInputEventArgs> and also writable, because the
        // wrapper replaces it while keeping the old delegate to forward to.
        if (captured is null || !property!.CanWrite)
        {
            Console.Error.WriteLine("Gallenia input: cannot reach the top level's raw input sink; relative mouse disabled.");
            return;
        }
        _inputProperty = property;
        _impl = impl;
        _top = top;
        // The pointer starts at the window centre, for example (400, 240) on an 800×480 top level.
        _position = new Point(top.Bounds.Width / 2, top.Bounds.Height / 2);
        property.SetValue(impl, new Action<RawInputEventArgs>(args =>
        {
            // An event is dropped only when every one of these holds: injection still works, a
            // reader is running, evdev input came within the last 1500 ms, the event is a pointer
            // event, and it comes from a mouse other than Device. Injected events pass because
            // their device is Device.
            if (!_broken && Volatile.Read(ref _active) > 0 &&
                Environment.TickCount64 - Interlocked.Read(ref _lastRelativeInput) < BackendQuietMs &&
                args is RawPointerEventArgs &&
                DeviceOf(args) is IMouseDevice mouse && !ReferenceEquals(mouse, Device)) return;
            captured(args);
        }));
        Console.WriteLine("Gallenia input: relative mouse pointer enabled.");
    }

    private static void ReadDevice(string dev)
    {
        // Incremented before the node is opened, so the wrapper's filter is on while this reader
        // exists and turns off once the finally block runs.
        Interlocked.Increment(ref _active);
        try
        {
            using var stream = new FileStream(dev, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1, false);
            byte[] buffer = new byte[InputEventSize];
            // A frame's relative motion arrives as several events; coalesce them into one move
            // dispatch so the UI thread is not flooded at the device's report rate.
            double dx = 0, dy = 0, wheel = 0;
            while (ReadEvent(stream, buffer))
            {
                ushort type = BitConverter.ToUInt16(buffer, 16);
                ushort code = BitConverter.ToUInt16(buffer, 18);
                int value = BitConverter.ToInt32(buffer, 20);
                // Any key or motion event marks the evdev mouse as the active pointer source.
                if (type is EvKey or EvRel) Interlocked.Exchange(ref _lastRelativeInput, Environment.TickCount64);
                if (type == EvRel)
                {
                    if (code == RelX) dx += value;
                    else if (code == RelY) dy += value;
                    else if (code == RelWheel) wheel += value;
                }
                else if (type == EvKey && code == BtnLeft && value != 2)
                {
                    // Value 2 (autorepeat) was excluded above, so 1 means down and 0 means up. The
                    // button is posted at once rather than held until the report.
                    bool down = value == 1;
                    Dispatcher.UIThread.Post(() => Button(down));
                }
                else if (type == SynReport)
                {
                    if (dx != 0 || dy != 0)
                    {
                        // Copies are captured because dx and dy are reset right after posting,
                        // before the UI thread runs Move.
                        double mx = dx, my = dy;
                        Dispatcher.UIThread.Post(() => Move(mx, my));
                    }
                    if (wheel != 0)
                    {
                        double w = wheel;
                        Dispatcher.UIThread.Post(() => Wheel(w));
                    }
                    // The sums restart for each report; for example, REL_X 3 and REL_X 2 before
                    // one report produce a single Move(5, 0).
                    dx = dy = wheel = 0;
                }
            }
        }
        catch (IOException exception)
        {
            Console.WriteLine($"Gallenia input: relative mouse {Path.GetFileName(dev)} disconnected: {exception.Message}");
        }
        catch (UnauthorizedAccessException exception)
        {
            Console.Error.WriteLine($"Gallenia input: cannot read relative mouse {Path.GetFileName(dev)}: {exception.Message}");
        }
        finally
        {
            // Decrementing the count and removing the path on every exit lets filtering stop and
            // lets the next scan pick up a reconnected node.
            Interlocked.Decrement(ref _active);
            lock (Open) Open.Remove(dev);
        }
    }

    /// <summary>
    /// The left button is the only modifier reported, taken from the state that Button last set.
    /// </summary>
    private static RawInputModifiers Modifiers => _leftDown ? RawInputModifiers.LeftMouseButton : 0;

    private static void Send(ConstructorInfo ctor, params object?[] arguments)
    {
        // The sink is read again on every send, so events go to whichever delegate the property
        // holds at that moment, normally the wrapper installed by Hook.
        if (_broken || _inputProperty?.GetValue(_impl) is not Action<RawInputEventArgs> sink) return;
        try
        {
            sink((RawInputEventArgs)ctor.Invoke(arguments));
        }
        catch (Exception exception)
        {
            // A mismatched event constructor must not break input: stop injecting after the
            // first rejection.
            _broken = true;
            Console.Error.WriteLine($"Gallenia input: relative mouse event rejected: {exception.Message}");
        }
    }

    private static void Move(double dx, double dy)
    {
        var top = _top;
        if (top is null) return;
        // The position is clamped to the top level's bounds: at width 800, an x of 795 plus a dx
        // of 10 gives 799, and a negative result gives 0. Math.Max keeps the upper limit at 0 when
        // the bounds are empty.
        _position = new Point(
            Math.Clamp(_position.X + dx, 0, Math.Max(0, top.Bounds.Width - 1)),
            Math.Clamp(_position.Y + dy, 0, Math.Max(0, top.Bounds.Height - 1)));
        // Arguments go in the order device, timestamp, root, event type, position, modifiers. A
        // constructor with a different signature throws, and Send then stops all injection.
        Send(PointerCtor!, Device, (ulong)Environment.TickCount64, top, RawPointerEventType.Move, _position, Modifiers);
    }

    private static void Button(bool down)
    {
        var top = _top;
        if (top is null) return;
        // The state is set before sending, so a down event already carries LeftMouseButton and an
        // up event does not.
        _leftDown = down;
        Send(PointerCtor!, Device, (ulong)Environment.TickCount64, top,
            down ? RawPointerEventType.LeftButtonDown : RawPointerEventType.LeftButtonUp, _position, Modifiers);
    }

    private static void Wheel(double clicks)
    {
        var top = _top;
        if (top is null) return;
        // Wheel clicks go on the vertical axis only, so a positive REL_WHEEL value becomes a
        // positive Y delta.
        Send(WheelCtor!, Device, (ulong)Environment.TickCount64, top, _position, new Vector(0, clicks), Modifiers);
    }

    /// <summary>
    /// Reads exactly one 24-byte event and returns false on end of stream, which ends this reader
    /// and runs its cleanup.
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
