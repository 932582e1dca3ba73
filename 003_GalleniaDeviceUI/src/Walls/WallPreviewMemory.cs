/*
 * Maps a file holding a fixed header followed by width × height four-byte pixels and exposes raw
 * pointers to both. Open checks the size, creates or opens the file, then the private constructor
 * maps one view over header and pixels and pins a pointer into it. Dispose unpins it and closes
 * the view and file, after which no earlier pointer may be used.
 */
using System.IO.MemoryMappedFiles;

namespace Gallenia.Device.UI.Walls;

/// <summary>
/// The shared file a screen's picture travels through: a header, then the
/// pixels, four bytes each. It is made at its full size, so the helper maps
/// it once.
/// </summary>
public sealed unsafe class WallPreviewMemory : IDisposable
{
    /// <summary>Bytes of header before the pixels.</summary>
    public const int HeaderBytes = 512;
    public const int Magic = 0x56505750;      // "PWPV" in file order
    public const int MaxTiles = 256;
    public const int SequenceAt = 4;
    public const int SceneAt = 16;
    public const int TilesAt = 20;
    public const int CountAt = 24;
    public const int LiveAt = 32;

    private readonly MemoryMappedFile _file;
    private readonly MemoryMappedViewAccessor _view;
    private byte* _pointer;

    public int Width { get; }
    public int Height { get; }
    public byte* Pointer => _pointer;
    public byte* Pixels => _pointer + HeaderBytes;
    public int PixelBytes => Width * Height * 4;

    private WallPreviewMemory(MemoryMappedFile file, int width, int height)
    {
        _file = file;
        Width = width;
        Height = height;
        // One view covers header plus pixels; a 1920×1080 screen maps 512 + 8,294,400 bytes.
        _view = file.CreateViewAccessor(0, HeaderBytes + (long)width * height * 4);
        byte* base_ = null;
        _view.SafeMemoryMappedViewHandle.AcquirePointer(ref base_);
        // AcquirePointer gives the start of the mapped region, which can lie before the view's
        // offset; PointerOffset moves the pointer to the view's first byte.
        _pointer = base_ + _view.PointerOffset;
    }

    public static WallPreviewMemory Open(string path, int width, int height, bool create)
    {
        // Each side must be 16 to 4096, though the exception names width even when height is out
        // of range.
        if (width < 16 || height < 16 || width > 4096 || height > 4096)
            throw new ArgumentOutOfRangeException(nameof(width));
        var total = HeaderBytes + width * (long)height * 4;
        var mode = create ? FileMode.Create : FileMode.Open;
        var stream = new FileStream(path, mode, FileAccess.ReadWrite,
            FileShare.ReadWrite | FileShare.Delete);
        try
        {
            // A new file is sized exactly; an existing one only has to be at least as large.
            if (create) stream.SetLength(total);
            else if (stream.Length < total)
                throw new IOException("the preview file is smaller than its picture");
            // With leaveOpen false the map owns the stream, so disposing _file closes it.
            var file = MemoryMappedFile.CreateFromFile(stream, null, total,
                MemoryMappedFileAccess.ReadWrite, HandleInheritability.None, false);
            var memory = new WallPreviewMemory(file, width, height);
            if (create)
            {
                // A new file starts with its magic and its size.
                *(int*)memory._pointer = Magic;
                *(int*)(memory._pointer + 8) = width;
                *(int*)(memory._pointer + 12) = height;
            }
            return memory;
        }
        catch (Exception)
        {
            stream.Dispose();
            throw;
        }
    }

    public void Dispose()
    {
        // Clearing the pointer makes a second Dispose skip ReleasePointer.
        if (_pointer != null) { _pointer = null; _view.SafeMemoryMappedViewHandle.ReleasePointer(); }
        _view.Dispose();
        _file.Dispose();
    }
}
