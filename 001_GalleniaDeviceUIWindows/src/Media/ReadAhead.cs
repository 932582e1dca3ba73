using System.Threading.Channels;

namespace Gallenia.Device.UI.Windows.Media;

/// <summary>
/// Keeps reading a recording's network stream into memory ahead of the pacer, so a slow moment on the network
/// does not become a stall in the picture. At most <see cref="Chunks"/> chunks wait unread.
/// </summary>
internal sealed class ReadAhead : Stream
{
    private const int Chunks = 64;
    private const int ChunkBytes = 64 * 1024;
    private readonly Channel<byte[]> _chunks = Channel.CreateBounded<byte[]>(new BoundedChannelOptions(Chunks) { SingleReader = true, SingleWriter = true });
    private readonly CancellationTokenSource _stop;
    private byte[]? _current;
    private int _offset;

    /// <summary>What the reader is doing, for the stop trace.</summary>
    public string Where { get; private set; } = "";

    private ReadAhead(Stream input, CancellationToken ct)
    {
        _stop = CancellationTokenSource.CreateLinkedTokenSource(ct);
        _ = Task.Run(() => FillAsync(input));
    }

    public static ReadAhead Create(Stream input, CancellationToken ct) => new(input, ct);

    private async Task FillAsync(Stream input)
    {
        try
        {
            while (!_stop.IsCancellationRequested)
            {
                var buffer = new byte[ChunkBytes];
                Where = "reading";
                var read = await input.ReadAsync(buffer, _stop.Token);
                if (read <= 0) break;
                Where = "queueing";
                await _chunks.Writer.WriteAsync(read == buffer.Length ? buffer : buffer[..read], _stop.Token);
            }
        }
        catch (Exception) { }
        finally { Where = "ended"; _chunks.Writer.TryComplete(); }
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        while (_current is null || _offset >= _current.Length)
        {
            try
            {
                if (!_chunks.Reader.WaitToReadAsync(_stop.Token).AsTask().GetAwaiter().GetResult()) return 0;
            }
            catch (OperationCanceledException) { return 0; }
            if (!_chunks.Reader.TryRead(out _current)) continue;
            _offset = 0;
        }
        var take = Math.Min(count, _current.Length - _offset);
        Array.Copy(_current, _offset, buffer, offset, take);
        _offset += take;
        return take;
    }

    public override bool CanRead => true;
    public override bool CanSeek => false;
    public override bool CanWrite => false;
    public override long Length => throw new NotSupportedException();
    public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    public override void Flush() { }
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();
    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        if (disposing) { _stop.Cancel(); _chunks.Writer.TryComplete(); }
        base.Dispose(disposing);
    }
}
