using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Gallenia.Device.UI.Windows.Media;

/// <summary>Delays a fragmented MP4 response as it is read, so a recording plays at its own time rather than as fast as the
/// link delivers it. Each top-level box is read whole; moof boxes are held until their decode time has come, and everything
/// else, as well as any box that cannot be timed, passes through untimed. Reads come from the player's own thread.</summary>
internal sealed class FragmentPacer : Stream
{
    private readonly Stream _inner;
    private readonly Func<bool> _pictureShown;
    private readonly CancellationToken _ct;
    /// <summary>
    /// Subtracted from every due time. At 0, fragments go out exactly on time.
    /// </summary>
    private double _lead;
    private long _released;

    /// <summary>
    /// What the reading thread is blocked on, for others to read. It is volatile because that
    /// thread writes it.
    /// </summary>
    public volatile string Where = "";

    /// <summary>The longest the first timed fragment waits for a picture to appear.</summary>
    public const double StartupTimeoutSeconds = 5;
    public const double LeadSeconds = 0;
    /// <summary>
    /// A fragment due more than this far ahead restarts the clock instead of waiting that long.
    /// </summary>
    private const double MaxJumpSeconds = 10;
    private const double MaxLateSeconds = 3;
    /// <summary>
    /// Larger boxes are never buffered; they pass through untimed.
    /// </summary>
    private const int MaxBufferedBox = 16 * 1024 * 1024;

    private readonly double _speed;
    private readonly Stopwatch _clock;
    private readonly Dictionary<uint, uint> _timescales;
    private byte[] _pending;
    private int _pendingAt;
    private long _passLeft;
    private bool _passthrough;

    /// <summary>Bytes released to the reader.</summary>
    public long BytesRead => Interlocked.Read(ref _released);

    /// <param name="speed">The playback speed; timescales are scaled by it so decode time and wall time still meet.</param>
    /// <param name="pictureShown">Whether a frame is on screen yet; the clock starts once it is, or after the startup timeout.</param>
    public FragmentPacer(Stream inner, double speed, Func<bool> pictureShown, CancellationToken ct, double leadSeconds = LeadSeconds)
    {
        _inner = inner; _pictureShown = pictureShown; _ct = ct; _lead = leadSeconds; Where = "";
        // Zero, negative, NaN or infinite speed falls back to 1.
        _speed = speed > 0 && double.IsFinite(speed) ? speed : 1;
        _clock = Stopwatch.StartNew();
        _timescales = new();
        _pending = [];
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        while (!_ct.IsCancellationRequested)
        {
            // Bytes of a box already read are served before anything new is read.
            if (_pendingAt < _pending.Length)
            {
                var take = Math.Min(count, _pending.Length - _pendingAt);
                Array.Copy(_pending, _pendingAt, buffer, offset, take);
                _pendingAt += take;
                Interlocked.Add(ref _released, take);
                return take;
            }
            // _passthrough streams the rest unparsed. _passLeft is what remains of an mdat or
            // oversized box.
            if (_passthrough || _passLeft > 0)
            {
                Where = "reading";
                // Math.Min with count keeps the value within int.
                var done = _inner.Read(buffer, offset, _passthrough ? count : (int)Math.Min(count, _passLeft));
                Where = "";
                if (done > 0 && !_passthrough) _passLeft -= done;
                if (done > 0) Interlocked.Add(ref _released, done);
                return done;
            }
            // After a box is read, the loop goes round to serve its pending bytes.
            if (!NextBox()) return 0;
        }
        return 0;
    }

    /// <summary>Reads the next top-level box whole; moov and every moof are timed on the way, everything else passes on.</summary>
    private bool NextBox()
    {
        // 16 bytes leaves room for the 64-bit size that follows the type when the 32-bit size is
        // 1.
        var head = new byte[16];
        if (!Fill(head, 0, 8)) return false;
        long size = BinaryPrimitives.ReadUInt32BigEndian(head);
        var type = BinaryPrimitives.ReadUInt32BigEndian(head.AsSpan(4));
        var headLength = 8;
        if (size == 1)
        {
            if (!Fill(head, 8, 8)) return false;
            // A largesize above long.MaxValue turns negative here. It then fails the headLength
            // check and switches to passthrough.
            size = (long)BinaryPrimitives.ReadUInt64BigEndian(head.AsSpan(8));
            headLength = 16;
        }
        // mdat is streamed, not buffered. Size 0 means the box runs to the end, and a size below
        // its own header is malformed. Both end all parsing.
        if (type == Box("mdat") || size == 0 || size > MaxBufferedBox || size < headLength)
        {
            // The header already consumed is replayed first, so the reader sees the box unchanged.
            _pending = head[..headLength];
            _pendingAt = 0;
            if (size == 0 || size < headLength) _passthrough = true;
            else _passLeft = size - headLength;
            return true;
        }
        // At most MaxBufferedBox here, so the int cast below cannot overflow.
        var whole = new byte[size];
        head.AsSpan(0, headLength).CopyTo(whole);
        if (!Fill(whole, headLength, (int)size - headLength)) return false;
        try
        {
            // Timescales are rewritten before moov is released, so the player decodes with the
            // scaled values.
            if (type == Box("moov")) PrepareMovie(whole, headLength);
            else if (type == Box("moof"))
            {
                // Blocks before the moof is released, holding back that fragment and the mdat
                // after it.
                if (FragmentTime(whole, headLength) is { } decodeTime) Hold(decodeTime);
            }
        }
        catch (Exception error) when (error is ArgumentOutOfRangeException or IndexOutOfRangeException) { _passthrough = true; }
        _pending = whole;
        _pendingAt = 0;
        return true;
    }

    /// <summary>Scales the movie timescale and records each track's media timescale, scaled alike, by its track ID.</summary>
    private void PrepareMovie(byte[] moov, int start)
    {
        if (Child(moov, start, moov.Length, "mvhd") is { } movieHeader) Scale(moov, movieHeader);
        foreach (var track in Children(moov, start, moov.Length, "trak"))
        {
            if (Child(moov, track.At, track.End, "tkhd") is not { } trackHeader
                || Child(moov, track.At, track.End, "mdia") is not { } media
                || Child(moov, media.At, media.End, "mdhd") is not { } mediaHeader) continue;
            // tkhd version 1 has 64-bit creation and modification times. track_ID follows
            // version/flags at 4+8+8=20 bytes, or 4+4+4=12 in version 0.
            var trackID = BinaryPrimitives.ReadUInt32BigEndian(moov.AsSpan(trackHeader.At + (moov[trackHeader.At] == 1 ? 20 : 12)));
            _timescales[trackID] = Scale(moov, mediaHeader);
        }
    }

    private uint Scale(byte[] data, (int At, int End) box)
    {
        // Same layout in mvhd and mdhd: the timescale sits at 20 in version 1 and 12 in version 0.
        var at = box.At + (data[box.At] == 1 ? 20 : 12);
        var timescale = BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(at));
        if (_speed == 1 || timescale == 0) return timescale;
        // 90000 at speed 2 becomes 180000, so a sample of 90000 units lasts 0.5 s. The result is
        // kept between 1 and uint.MaxValue.
        var scaled = (uint)Math.Clamp(Math.Round(timescale * _speed), 1, uint.MaxValue);
        BinaryPrimitives.WriteUInt32BigEndian(data.AsSpan(at), scaled);
        return scaled;
    }

    /// <summary>A fragment's media decode time in seconds, or null when its timing cannot be had.</summary>
    private double? FragmentTime(byte[] moof, int start)
    {
        // Only the first traf is used to time a fragment.
        if (Child(moof, start, moof.Length, "traf") is not var (fragAt, fragEnd)
            || Child(moof, fragAt, fragEnd, "tfhd") is not var (trackAt, _)
            || Child(moof, fragAt, fragEnd, "tfdt") is not var (time, _)) return null;
        var trackID = BinaryPrimitives.ReadUInt32BigEndian(moof.AsSpan(trackAt + 4));
        // No moov seen yet, an unknown track or a zero timescale leaves the fragment untimed.
        if (!_timescales.TryGetValue(trackID, out var timescale) || timescale == 0) return null;
        var at = time + 4;
        // tfdt version 1 has a 64-bit baseMediaDecodeTime, version 0 a 32-bit one.
        var decode = moof[time] == 1 ? BinaryPrimitives.ReadUInt64BigEndian(moof.AsSpan(at)) : BinaryPrimitives.ReadUInt32BigEndian(moof.AsSpan(at));
        // Already in the scaled timescale, so these are wall seconds. 180000 units at 180000 gives
        // 1 s.
        return decode / (double)timescale;
    }

    /// <summary>Waits until the fragment's time has come. The first fragment goes out at once; the next one first waits for a
    /// picture, up to the startup timeout, and starts the clock. A fragment that goes back in time, lies too far ahead or is
    /// too late restarts the clock from itself.</summary>
    private void Hold(double decodeTime)
    {
        var now = _clock.Elapsed.TotalSeconds;
        // The first timed fragment sets the origin and goes out without waiting.
        if (_origin is not { } from) { _origin = decodeTime; _starting = true; return; }
        if (_starting)
        {
            var giveUp = now + StartupTimeoutSeconds;
            Where = "first picture";
            // Polls every 15 ms. WaitOne returns true on cancellation, which also ends the loop.
            while (!_pictureShown() && _clock.Elapsed.TotalSeconds < giveUp && !_ct.WaitHandle.WaitOne(15)) { }
            Where = "";
            _starting = false;
            // The clock counts from the moment the picture appeared or the wait gave up, not from
            // construction.
            now = _start = _clock.Elapsed.TotalSeconds;
        }
        // Origin 10, start 2, decode time 12.5 and lead 0 give due 4.5. At now 4 the fragment
        // waits 0.5 s.
        var due = _start + (decodeTime - from) - _lead;
        // The fragment goes out at once and becomes the new origin.
        if (decodeTime < from || due > now + MaxJumpSeconds || due < now - MaxLateSeconds) { _origin = decodeTime; _start = now; return; }
        var wait = due - now;
        if (wait <= 0) return;
        Where = "fragment time";
        // Returns early when cancelled.
        _ct.WaitHandle.WaitOne(TimeSpan.FromSeconds(wait));
        Where = "";
    }

    /// <summary>
    /// Null until the first timed fragment.
    /// </summary>
    private double? _origin;
    private double _start;
    private bool _starting;

    /// <summary>
    /// False on cancellation or end of stream. A partly read box is dropped and Read returns 0.
    /// </summary>
    private bool Fill(byte[] buffer, int at, int count)
    {
        while (count > 0)
        {
            if (_ct.IsCancellationRequested) return false;
            Where = "reading";
            var done = _inner.Read(buffer, at, count);
            Where = "";
            if (done <= 0) return false;
            at += done;
            count -= done;
        }
        return true;
    }

    /// <summary>
    /// Four ASCII characters packed big-endian, matching the type field as read.
    /// </summary>
    private static uint Box(string type) => (uint)type[0] << 24 | (uint)type[1] << 16 | (uint)type[2] << 8 | type[3];

    private static (int At, int End)? Child(byte[] data, int start, int end, string type)
    {
        // Only the first match of the type is returned.
        foreach (var child in Children(data, start, end, type)) return child;
        return null;
    }

    /// <summary>The child boxes of the given type between start and end, as their content ranges; stops at a malformed size.</summary>
    private static IEnumerable<(int At, int End)> Children(byte[] data, int start, int end, string type)
    {
        var wanted = Box(type);
        var at = start;
        while (at + 8 <= end)
        {
            // Sizes of 2 GiB and up turn negative here. Those, and the special sizes 0 and 1, stop
            // the walk at the check below.
            var size = (int)BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(at));
            if (size < 8 || at + size > end) yield break;
            if (BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(at + 4)) == wanted) yield return (at + 8, at + size);
            at += size;
        }
    }

    public override bool CanRead => true;
    public override bool CanSeek => false;
    public override bool CanWrite => false;
    public override long Length => throw new NotSupportedException();

    public override long Position
    {
        get => throw new NotSupportedException();
        set => throw new NotSupportedException();
    }

    public override void Flush() { }
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();
    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
}
