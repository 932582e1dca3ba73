namespace Gallenia.Device.UI.Walls;

/// <summary>
/// A still wall picture written as an uncompressed 32-bit bitmap.
/// </summary>
public static class WallBitmapFile
{
    public static void Write(string path, PixelImage image)
    {
        using var stream = File.Create(path);
        using var w = new BinaryWriter(stream);
        var pixels = image.Pixels.Length;
        w.Write((byte)'B'); w.Write((byte)'M');
        // The 54 bytes are the 14-byte file header plus the 40-byte info header. Pixels.Length is
        // taken as a byte count, so a 1920×1080 picture at four bytes each gives 8,294,400 + 54 =
        // 8,294,454.
        w.Write(54 + pixels);
        w.Write(0);
        w.Write(54);
        w.Write(40);
        w.Write(image.Width);
        w.Write(-image.Height); // rows as painted — top row first
        w.Write((short)1);
        w.Write((short)32);
        w.Write(0);             // uncompressed
        w.Write(pixels);
        w.Write(2835);
        w.Write(2835);
        w.Write(0);
        w.Write(0);
        w.Write(image.Pixels);
    }
}
