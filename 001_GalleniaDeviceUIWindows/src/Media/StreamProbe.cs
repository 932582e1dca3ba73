namespace Gallenia.Device.UI.Windows.Media;

/// <summary>
/// Reads what a fragmented MP4 stream carries from its first bytes: the codec of the video sample entry and the
/// picture size it declares. Only the head of the stream is looked at.
/// </summary>
internal sealed class StreamProbe
{
    /// <summary>How much of the stream's head is searched.</summary>
    private const int HeadBytes = 64 * 1024;
    private readonly byte[] _head = new byte[HeadBytes];
    private int _filled;
    private volatile string? _codec;
    private (int Width, int Height)? _size;

    /// <summary>"H.264" or "H.265" once the sample entry was seen; null before.</summary>
    public string? Codec => _codec;
    public (int Width, int Height)? Size => _size;
    /// <summary>The probe does not read the colour range; null leaves the decoder's word.</summary>
    public bool? FullRange => null;

    public void Feed(ReadOnlySpan<byte> bytes)
    {
        if (_codec is not null || _filled >= HeadBytes || bytes.IsEmpty) return;
        var take = Math.Min(bytes.Length, HeadBytes - _filled);
        bytes[..take].CopyTo(_head.AsSpan(_filled));
        _filled += take;
        var head = _head.AsSpan(0, _filled);
        foreach (var (tag, codec) in new[] { ("avc1"u8.ToArray(), "H.264"), ("avc3"u8.ToArray(), "H.264"), ("hvc1"u8.ToArray(), "H.265"), ("hev1"u8.ToArray(), "H.265") })
        {
            var at = head.IndexOf(tag);
            // A visual sample entry: type, 6 reserved, data reference index, 16 bytes of predefined and
            // reserved fields, then width and height (big-endian).
            if (at < 4 || at + 4 + 28 > head.Length) continue;
            var width = head[at + 28] << 8 | head[at + 29];
            var height = head[at + 30] << 8 | head[at + 31];
            if (width > 0 && height > 0) _size = (width, height);
            _codec = codec;
            return;
        }
    }
}
