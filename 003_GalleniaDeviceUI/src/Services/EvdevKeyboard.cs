/*
 * Start runs one endless background loop that rescans /dev/input every two seconds, counts the
 * nodes whose key capabilities look like a keyboard, and starts a reader task for each node not
 * already open. A lock-guarded set of open nodes keeps one reader per node, and a reader removes
 * its node when it stops, so an unplugged and replugged keyboard is opened again. Readers decode
 * fixed-size events, track modifier and lock state, and post each resulting text or key to the UI
 * thread, where it is raised on the focused element. The layout choice and both events are static
 * and shared.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;

namespace Gallenia.Device.UI.Services;

// Reads attached keyboards from /dev/input directly and injects each press
// into whatever control currently holds keyboard focus: printable keys as
// text input, editing and navigation keys as KeyDown. Shift+Alt toggles
// between the Latin and the Persian layout.
public sealed class EvdevKeyboard
{
    /// <summary>
    /// EV_KEY: only key events are handled; sync and other event types are read and dropped.
    /// </summary>
    private const ushort EvKey = 1;
    /// <summary>
    /// Size of struct input_event with 64-bit timestamps: 16 bytes of time, then type, code and
    /// value at offsets 16, 18 and 20.
    /// </summary>
    private const int InputEventSize = 24;

    public static event Action<bool> LayoutChanged;
    public static event Action Activity;

    /// <summary>
    /// Reflects the most recent scan, including devices already being read; a discovery error sets
    /// it to zero.
    /// </summary>
    public static bool HasKeyboard => Volatile.Read(ref _deviceCount) > 0;

    private readonly Func<TopLevel> _topLevel;
    private readonly HashSet<string> _open = [];
    /// <summary>
    /// Modifier and lock state belongs to the instance, so every keyboard it reads shares it: Shift
    /// held on one device shifts keys typed on another. Num Lock starts on.
    /// </summary>
    private bool _shift, _caps, _numLock = true, _ctrl, _alt;
    private static bool _persian;
    private static int _deviceCount;

    private EvdevKeyboard(Func<TopLevel> topLevel) => _topLevel = topLevel;

    public static void Start(Func<TopLevel> topLevel)
    {
        if (!OperatingSystem.IsLinux())
        {
            return;
        }

        _ = Task.Run(new EvdevKeyboard(topLevel).WatchDevicesAsync);
    }

    // The device node numbering is not stable across boots (usbhid can land on
    // event0), so re-scan periodically and read each new keyboard once.
    private async Task WatchDevicesAsync()
    {
        while (true)
        {
            try
            {
                var keyboards = Directory.Exists("/dev/input")
                    ? Directory.GetFiles("/dev/input", "event*").Where(IsKeyboard).ToArray()
                    : [];
                Volatile.Write(ref _deviceCount, keyboards.Length);
                foreach (var dev in keyboards)
                {
                    // ReadDevice removes entries from its own task, so the check and the add
                    // happen under the lock to keep one reader per node.
                    lock (_open)
                    {
                        if (_open.Contains(dev))
                        {
                            continue;
                        }

                        _open.Add(dev);
                    }

                    Console.WriteLine($"Gallenia input: keyboard device detected ({Path.GetFileName(dev)}); reading evdev.");
                    _ = Task.Run(() => ReadDevice(dev));
                }
            }
            catch (IOException ex)
            {
                Volatile.Write(ref _deviceCount, 0);
                Console.Error.WriteLine($"Gallenia input: keyboard discovery I/O error: {ex.Message}");
            }
            catch (UnauthorizedAccessException ex)
            {
                Volatile.Write(ref _deviceCount, 0);
                Console.Error.WriteLine($"Gallenia input: keyboard discovery permission error: {ex.Message}");
            }

            // The next scan also reopens any node whose reader has ended.
            await Task.Delay(TimeSpan.FromSeconds(2));
        }
    }

    // A keyboard reports KEY_A (bit 30) and KEY_Z (bit 44) in the lowest word
    // of its key capability bitmap.
    private static bool IsKeyboard(string dev)
    {
        try
        {
            var name = Path.GetFileName(dev);
            var words = File.ReadAllText($"/sys/class/input/{name}/device/capabilities/key").Trim().Split(' ');
            // The capability file lists hex words with the lowest last, so words[^1] holds the
            // lowest key codes; a missing file or bad hex marks the device as not a keyboard.
            var keys = Convert.ToUInt64(words[^1], 16);
            return (keys & (1UL << 30)) != 0 && (keys & (1UL << 44)) != 0;
        }
        catch
        {
            return false;
        }
    }

    private void ReadDevice(string dev)
    {
        try
        {
            // A one-byte buffer leaves the FileStream unbuffered, so each read goes straight to
            // the device and returns events as they arrive.
            using var stream = new FileStream(dev, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            var buffer = new byte[InputEventSize];
            while (ReadEvent(stream, buffer))
            {
                var type = BitConverter.ToUInt16(buffer, 16);
                var code = BitConverter.ToUInt16(buffer, 18);
                var value = BitConverter.ToInt32(buffer, 20);
                if (type == EvKey)
                {
                    OnKey(code, value);
                }
            }
        }
        catch (IOException ex)
        {
            Console.WriteLine($"Gallenia input: keyboard {Path.GetFileName(dev)} disconnected: {ex.Message}");
        }
        catch (UnauthorizedAccessException ex)
        {
            Console.Error.WriteLine($"Gallenia input: cannot read keyboard {Path.GetFileName(dev)}: {ex.Message}");
        }
        finally
        {
            // A reconnect after unplug re-opens the device from scratch.
            lock (_open)
            {
                _open.Remove(dev);
            }
        }
    }

    /// <summary>
    /// A read may return part of an event, so this loops until all 24 bytes are in; end of stream
    /// returns false and drops any partial event.
    /// </summary>
    private static bool ReadEvent(Stream stream, byte[] buffer)
    {
        var read = 0;
        while (read < buffer.Length)
        {
            var n = stream.Read(buffer, read, buffer.Length - read);
            if (n == 0)
            {
                return false;
            }

            read += n;
        }

        return true;
    }

    private void OnKey(ushort code, int value)
    {
        // Value 1 is a press, 2 an autorepeat and 0 a release; only fresh presses count as
        // activity.
        if (value == 1)
        {
            Dispatcher.UIThread.Post(() => Activity?.Invoke());
        }

        switch (code)
        {
            // Codes 42 and 54 are the two Shift keys. The layout toggles when Shift goes down
            // while Alt is held, or Alt goes down while Shift is held, so either order works.
            case 42 or 54:
                if (value == 1 && !_shift && _alt)
                {
                    ToggleLayout();
                }

                _shift = value != 0;
                return;
            case 56 or 100:
                if (value == 1 && !_alt && _shift)
                {
                    ToggleLayout();
                }

                _alt = value != 0;
                return;
            case 29 or 97:
                _ctrl = value != 0;
                return;
            // Caps Lock and Num Lock toggle on press only; their release and repeat events fall
            // through and produce nothing.
            case 58 when value == 1:
                _caps = !_caps;
                return;
            case 69 when value == 1:
                _numLock = !_numLock;
                return;
        }

        // Releases stop here; autorepeats continue, so a held key repeats its text or key.
        if (value == 0)
        {
            return;
        }

        // Ctrl+V keeps its key so the focused control can paste.
        Key key = code switch
        {
            47 when _ctrl => Key.V,
            14 => Key.Back,
            15 => Key.Tab,
            28 or 96 => Key.Enter,
            1 => Key.Escape,
            111 => Key.Delete,
            103 => Key.Up,
            108 => Key.Down,
            105 => Key.Left,
            106 => Key.Right,
            // Num Lock off turns the keypad into its navigation cluster
            // (what real keyboards send; the locked-on digit path below stays
            // for keypad PINs).
            75 when !_numLock => Key.Left,
            77 when !_numLock => Key.Right,
            72 when !_numLock => Key.Up,
            80 when !_numLock => Key.Down,
            71 when !_numLock => Key.Home,
            79 when !_numLock => Key.End,
            73 when !_numLock => Key.PageUp,
            81 when !_numLock => Key.PageDown,
            83 when !_numLock => Key.Delete,
            102 => Key.Home,
            107 => Key.End,
            _ => Key.None,
        };
        // Text is produced only when no special key matched and neither Ctrl nor Alt is held, so
        // Ctrl+C (code 46) yields neither text nor key and is dropped.
        var text = key == Key.None && !_ctrl && !_alt ? CharFor(code) : null;
        if (key == Key.None && text is null)
        {
            return;
        }

        var modifiers = (_shift ? KeyModifiers.Shift : 0) | (_ctrl ? KeyModifiers.Control : 0);
        Dispatcher.UIThread.Post(() =>
        {
            // Focus is looked up when the post runs; with no focused interactive element the input
            // is dropped.
            if (_topLevel()?.FocusManager?.GetFocusedElement() is not Interactive focused)
            {
                return;
            }

            if (text is not null)
            {
                focused.RaiseEvent(new TextInputEventArgs { RoutedEvent = InputElement.TextInputEvent, Text = text });
                return;
            }

            focused.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, Key = key, KeyModifiers = modifiers });
        });
    }

    private static void ToggleLayout()
    {
        _persian = !_persian;
        // The value is copied so the posted handler reports this toggle even if another follows
        // first.
        var persian = _persian;
        Dispatcher.UIThread.Post(() => LayoutChanged?.Invoke(persian));
    }

    // Printable keys by evdev code: digits at 2..11, the Q row at 16..27, the
    // A row at 30..41, the Z row at 44..53; Space 57. Caps Lock flips the case
    // of letters only.
    private string CharFor(ushort code)
    {
        // Keypad digits and the point need Num Lock on; with it off most of these codes already
        // matched navigation keys, and keypad 0 and 5 (codes 82, 76) give nothing.
        var keypad = code switch
        {
            82 when _numLock => "0",
            79 when _numLock => "1",
            80 when _numLock => "2",
            81 when _numLock => "3",
            75 when _numLock => "4",
            76 when _numLock => "5",
            77 when _numLock => "6",
            71 when _numLock => "7",
            72 when _numLock => "8",
            73 when _numLock => "9",
            83 when _numLock => ".",
            55 => "*",   // numpad *
            74 => "-",   // numpad -
            78 => "+",   // numpad +
            98 => "/",
            117 => "=",  // XK_KP_Equal
            _ => null,
        };
        if (keypad is not null)
        {
            return keypad;
        }

        if (code == 57)
        {
            return _persian && _shift ? "\u200c" : " ";
        }

        // Codes past the Latin table or at its \0 holes yield null in both layouts, since the
        // Persian tables share its indexing.
        if (code >= Lower.Length || Lower[code] == '\0')
        {
            return null;
        }

        if (_persian)
        {
            return (_shift ? PersianUpper : PersianLower)[code].ToString();
        }

        var uppercase = _shift;
        // Caps inverts Shift for letters only: with Caps on, code 30 gives "A", Caps+Shift gives
        // "a", and code 2 stays "1".
        if (char.IsLetter(Lower[code]) && _caps)
        {
            uppercase = !uppercase;
        }

        return (uppercase ? Upper : Lower)[code].ToString();
    }

    /// <summary>
    /// Indexed by evdev code, covering codes 0 to 53, with \0 for codes that have no character.
    /// </summary>
    private const string Lower = "\0\01234567890-=\0\0qwertyuiop[]\0\0asdfghjkl;'`\0\\zxcvbnm,./";
    private const string Upper = "\0\0!@#$%^&*()_+\0\0QWERTYUIOP{}\0\0ASDFGHJKL:\"~\0|ZXCVBNM<>?";

    // Persian layout, indexed by the same evdev codes as the Latin tables.
    private const string PersianLower = "\0\0۱۲۳۴۵۶۷۸۹۰-=\0\0ضصثقفغعهخحجچ\0\0شسیبلاتنمکگپ\0پظطزرذدئو./";
    private const string PersianUpper = "\0\0!٬٫﷼٪×،*)(ـ+\0\0ًٌٍَُِّْ][}{\0\0ؤئيإأآة»«:؛÷\0|كٓژٰ\u200Cٔء><؟";
}
