using System.Runtime.InteropServices;

namespace Gallenia.Device.UI.Walls;

internal sealed partial class WallPreviewSession
{
    /// <summary>
    /// Takes a new picture from the shared file when the helper's sequence moved on: the pixels,
    /// the scene it drew (its layout) and which tiles were live. A picture older than
    /// StaleMilliseconds is no longer fresh.
    /// </summary>
    private unsafe void Poll()
    {
        if (_disposed) return;
        var header = _memory.Pointer;
        var fresh = Fresh;
        if (*(int*)header == WallPreviewMemory.Magic)
        {
            long count = *(uint*)(header + WallPreviewMemory.SequenceAt);
            if (count != _count)
            {
                _count = count;
                using (var frame = _bitmap.Lock())
                    for (var row = 0; row < _memory.Height; row++)
                        Buffer.MemoryCopy(_memory.Pixels + (long)row * _memory.Width * 4,
                            (byte*)frame.Address + row * frame.RowBytes, frame.RowBytes, _memory.Width * 4);
                _layout = _layoutOf(*(int*)(header + WallPreviewMemory.SceneAt));
                var tiles = Math.Clamp(*(int*)(header + WallPreviewMemory.CountAt), 0, Math.Min(_live.Length, WallPreviewMemory.HeaderBytes - WallPreviewMemory.LiveAt));
                Array.Clear(_live);
                Marshal.Copy((IntPtr)(header + WallPreviewMemory.LiveAt), _live, 0, tiles);
                _arrivedAt = Environment.TickCount64;
                _hasPicture = true;
            }
        }
        Fresh = _hasPicture && Environment.TickCount64 - _arrivedAt < StaleMilliseconds;
        if (Fresh != fresh || Fresh) Changed?.Invoke();
    }
}
