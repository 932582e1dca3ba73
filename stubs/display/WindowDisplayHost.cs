// Stand-in for the device's display outputs: the video connectors (HDMI/DisplayPort) and the
// monitors on them, which the device drives directly and the UI reaches through IDisplayHost.
// Here the main screen is the UI's own window and each extra output is a plain window drawn from
// the wall's pixel buffer; the graphics-hardware helper is not stood in for (StartGpuWall stays
// null, as with GALLENIA_WALL_GPU=0). It is compiled into the device UI and installed by Program
// when GALLENIA_STUB_DISPLAYS names how many extra outputs to offer.
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Threading;
using Gallenia.Device.UI.Walls;

namespace Gallenia.Stubs.Display;

public sealed class WindowDisplayHost(int extra) : IDisplayHost
{
    public const string Main = "HDMI-A-1";

    /// <summary>Assigns the stand-in when GALLENIA_STUB_DISPLAYS is a count of extra outputs.</summary>
    public static void Install()
    {
        if (int.TryParse(Environment.GetEnvironmentVariable("GALLENIA_STUB_DISPLAYS"), out var count) && count >= 0)
            DisplayHost.Current = new WindowDisplayHost(count);
    }

    public IReadOnlyList<DisplayPort> Ports { get; } =
    [
        new(Main, true, "Stand-in main", 1280, 800, ["1280x800"]),
        .. Enumerable.Range(2, extra).Select(n => new DisplayPort($"HDMI-A-{n}", true, $"Stand-in wall {n - 1}", 640, 360, ["640x360"])),
    ];

    public string MainPort => Main;
    public int MaxOutputs => Ports.Count;

    // The outputs never change while the stand-in runs.
    public event Action PortsChanged { add { } remove { } }

    public IWallSurface OpenWall(string portId, string mode)
    {
        var port = Ports.First(p => p.Id == portId);
        return new WindowSurface(port, Ports.ToList().IndexOf(port));
    }

    public void RestartOnMain(string reason) => Console.Error.WriteLine("stand-in display: restart asked: " + reason);

    /// <summary>A window showing what the wall composes into two alternating buffers.</summary>
    private sealed class WindowSurface : IWallSurface
    {
        private readonly IntPtr[] _buffers = new IntPtr[2];
        private readonly WriteableBitmap _bitmap;
        private readonly Image _image;
        private readonly Window _window;
        private int _index;

        public WindowSurface(DisplayPort port, int number)
        {
            (Width, Height) = (port.Width, port.Height);
            for (var i = 0; i < 2; i++)
            {
                _buffers[i] = Marshal.AllocHGlobal(Width * Height * 4);
                unsafe { new Span<byte>((void*)_buffers[i], Width * Height * 4).Clear(); }
            }
            _bitmap = new WriteableBitmap(new PixelSize(Width, Height), new Vector(96, 96), PixelFormat.Bgra8888, AlphaFormat.Opaque);
            _image = new Image { Source = _bitmap, Stretch = Stretch.Fill };
            _window = new Window
            {
                Title = port.Monitor, Width = Width, Height = Height, CanResize = false, Content = _image,
                Background = Brushes.Black, WindowStartupLocation = WindowStartupLocation.Manual,
            };
            // At the screen's left edge, one under the other; the main window is centred.
            _window.Position = new PixelPoint(0, (number - 1) * (Height + 8));
            _window.Show();
        }

        public int Width { get; }
        public int Height { get; }
        public int RefreshHz => 25;

        public IntPtr Acquire(out int stride, out int index)
        {
            stride = Width * 4;
            index = _index;
            return _buffers[_index & 1];
        }

        public unsafe bool Present()
        {
            using (var frame = _bitmap.Lock())
                for (var row = 0; row < Height; row++)
                    Buffer.MemoryCopy((byte*)_buffers[_index & 1] + row * Width * 4, (byte*)frame.Address + row * frame.RowBytes, frame.RowBytes, Width * 4);
            _index++;
            Dispatcher.UIThread.Post(_image.InvalidateVisual, DispatcherPriority.Render);
            return true;
        }

        public void Dispose()
        {
            Dispatcher.UIThread.Post(_window.Close);
            foreach (var buffer in _buffers) Marshal.FreeHGlobal(buffer);
        }
    }
}
