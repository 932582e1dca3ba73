/*
 * Wraps a response stream as a read-only, non-seeking input for the player, where each read is
 * bounded by a stall timeout. Delivered bytes are counted and fed to a StreamProbe. Cancellation,
 * a timeout or a read error becomes a zero-byte read, so the consumer sees end of stream rather
 * than an exception.
 */
using System;
using System.IO;
using System.Threading;

namespace Gallenia.Device.UI.Windows.Media;

/// <summary>A response stream as the player's input. Each read waits at most the stall time; cancellation, a stall or a
/// failure ends the stream instead of throwing.</summary>
internal sealed class NetworkInput : Stream
{
    private readonly Stream _inner;
    private readonly TimeSpan _stall;
    private readonly CancellationToken _ct;
    private long _bytesRead;

    public NetworkInput(Stream inner, TimeSpan stall, CancellationToken ct)
    {
        _inner = inner; _stall = stall; _ct = ct;
        Probe = new StreamProbe();
    }

    /// <summary>Bytes read so far.</summary>
    public long BytesRead => Interlocked.Read(ref _bytesRead);

    /// <summary>Fed with every byte delivered here.</summary>
    public StreamProbe Probe { get; }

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

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (_ct.IsCancellationRequested) return 0;
        try
        {
            // A new linked source for each read joins the caller's token with a stall timer. For
            // example, with a 10 s stall, a read that gets no data for 10 s returns 0.
            using var linked = CancellationTokenSource.CreateLinkedTokenSource(_ct);
            linked.CancelAfter(_stall);
            // Blocks on the async read because Read is synchronous; the linked token is what lets
            // the wait give up.
            var done = _inner.ReadAsync(buffer.AsMemory(offset, count), linked.Token).AsTask().GetAwaiter().GetResult();
            Interlocked.Add(ref _bytesRead, done);
            // Only the done bytes actually delivered reach the probe; a zero read feeds an empty
            // span.
            Probe.Feed(buffer.AsSpan(offset, done));
            return done;
        }
        catch (Exception) { return 0; }
    }

    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();
    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        // Disposing this wrapper also disposes the response stream, and any error from that is
        // swallowed.
        if (disposing) { try { _inner.Dispose(); } catch (Exception) { } }
        base.Dispose(disposing);
    }
}
