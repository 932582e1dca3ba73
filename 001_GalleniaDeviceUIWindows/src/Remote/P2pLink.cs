/*
 * Opens a direct UDP path to a device and carries reliable byte streams over it. OpenAsync binds
 * one socket, learns its public mapping from an echo server, swaps candidate address lists through
 * the caller's punch callback, and then punches until a datagram carrying the shared session token
 * arrives. Only then is the link built, and its constructor starts a receive loop and a tick loop.
 * The receive loop checks the token and routes KCP segments, by conversation id, to streams held
 * in a shared dictionary. The tick loop drives KCP timers and pings. When either loop ends, it
 * disposes the link and completes every open stream.
 */
using System.Buffers;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.Sockets.Kcp;
using System.Security.Cryptography;
using System.Threading.Channels;

namespace Gallenia.Device.UI.Windows.Remote;

internal sealed partial class P2pLink : IDisposable
{
    /// <summary>
    /// Packet type codes: the first byte of each datagram built by Packet, switched on in
    /// PunchThroughAsync and ReceiveLoop.
    /// </summary>
    private const byte Punch = 1, PunchAck = 2, KcpData = 3, Close = 4, Ping = 5, Pong = 6;
    private const int Header = 9; // type + session token
    private const int TokenSize = 8;

    //  Payload bytes per UDP datagram. Conservative so the path holds across
    // VPNs, LTE and PPPoE, where the usual 1500 assumption fails.
    private const int Mtu = 1200;
    /// <summary>
    /// Punching gives up after 8 s with no valid reply. The link counts as dead after 8 s without
    /// an authenticated inbound datagram. Pings every 2 s keep the peer's timer fed, so about three
    /// in a row must be lost before a healthy link is declared dead.
    /// </summary>
    private static readonly TimeSpan PunchWindow = TimeSpan.FromSeconds(8);
    private static readonly TimeSpan DeadAfter = TimeSpan.FromSeconds(8);
    private static readonly TimeSpan PingEvery = TimeSpan.FromSeconds(2);

    private readonly Socket _socket;
    private readonly byte[] _token;
    /// <summary>
    /// Keyed by KCP conversation id. ReceiveLoop and Close packets look streams up here, and
    /// TickLoop ticks every value.
    /// </summary>
    private readonly ConcurrentDictionary<uint, KcpStream> _streams = new();
    private readonly CancellationTokenSource _stop = new();
    private readonly object _sendGate = new();
    private IPEndPoint _remote;
    /// <summary>
    /// Set when the link is built and refreshed by each datagram whose token matches. Alive and
    /// TickLoop compare it with the current tick count.
    /// </summary>
    private long _lastInbound = Environment.TickCount64;
    /// <summary>
    /// Random start so ids from different links are unlikely to collide. OpenStream increments
    /// before use, so a seed of 1000 gives the first stream conversation 1001.
    /// </summary>
    private uint _nextConv = (uint)RandomNumberGenerator.GetInt32(1, (1 << 30) - 1);

    public IPEndPoint Remote => _remote;
    /// <summary>
    /// Both conditions must hold: the link has not been disposed, and a token-checked datagram
    /// arrived less than 8000 ms ago.
    /// </summary>
    public bool Alive => !_stop.IsCancellationRequested &&
        Environment.TickCount64 - Interlocked.Read(ref _lastInbound) < DeadAfter.TotalMilliseconds;

    private P2pLink(Socket socket, byte[] token, IPEndPoint remote)
    {
        _socket = socket;
        _token = token;
        _remote = remote;
        // Both loops start only after the handshake, because PunchThroughAsync and EchoAsync read
        // from the same socket and would otherwise compete for datagrams.
        _ = Task.Run(ReceiveLoop);
        _ = Task.Run(TickLoop);
    }

    /// <param name="punch">Posts our (token, candidates) and returns the
    /// device's candidates. Null means the device did not answer.</param>
    /// <remarks>Returns null when the device stops cooperating; throws only
    /// for failures the caller should surface rather than silently fall back.</remarks>
    public static async Task<P2pLink> OpenAsync(
        string echoHost, int echoPort,
        Func<string, IReadOnlyList<string>, CancellationToken, Task<IReadOnlyList<string>?>> punch,
        CancellationToken ct, Action<string>? log = null)
    {
        // IPv4 only. LocalAddresses, ParseCandidate and the echo reply all filter or decode to
        // InterNetwork to match.
        var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        try
        {
            socket.Bind(new IPEndPoint(IPAddress.Any, 0));
            // Suppress the ICMP port-unreachable that Windows otherwise
            // delivers as a connection reset on the next receive.
            if (OperatingSystem.IsWindows()) socket.IOControl((unchecked((int)0x9800000C)), new byte[4], null);
            // A null mapping is not fatal. The candidate list then holds only local interface
            // addresses, which can still work on a shared LAN.
            var mapped = await EchoAsync(socket, echoHost, echoPort, ct);
            var port = ((IPEndPoint)socket.LocalEndPoint!).Port;
            var mine = new List<string>();
            if (mapped is not null) mine.Add(Format(mapped));
            foreach (var address in LocalAddresses())
                mine.Add(Format(new IPEndPoint(address, port)));
            // The public mapping goes first, then one entry per up, non-loopback IPv4 address on
            // the bound port. Duplicates are removed and the list is capped at 8. Two NICs plus a
            // mapping gives three candidates.
            var candidates = mine.Distinct().Take(8).ToArray();

            var token = RandomNumberGenerator.GetBytes(TokenSize);
            // The token travels as hex through the callback's channel and must match the raw bytes
            // carried in every punch packet.
            var reply = await punch(Convert.ToHexString(token), candidates, ct);
            // Unparseable or unroutable entries become null in ParseCandidate and are dropped by
            // OfType, so a reply of only bad strings ends in the no-candidates path below.
            var peers = (reply ?? Array.Empty<string>())
                .Select(ParseCandidate).OfType<IPEndPoint>().Distinct().Take(8).ToArray();
            if (peers.Length == 0)
            {
                log?.Invoke("p2p: device gave no candidates");
                socket.Dispose();
                return null;
            }
            // Returns the first address a token-bearing Punch or PunchAck arrived from. That may
            // differ from every advertised candidate when the peer's NAT rewrites the port.
            var remote = await PunchThroughAsync(socket, token, peers, ct);
            if (remote is null)
            {
                log?.Invoke($"p2p: punch failed (mine {string.Join(",", candidates)}, device {string.Join(",", peers.Select(Format))})");
                socket.Dispose();
                return null;
            }
            log?.Invoke($"p2p: path open to {Format(remote)}");
            return new P2pLink(socket, token, remote);
        }
        catch (Exception exception) when (exception is SocketException or ObjectDisposedException)
        {
            // Socket and disposal failures are logged by type name only and fall back to null.
            // Anything else, including caller cancellation, is rethrown below after the socket is
            // released.
            log?.Invoke($"p2p: {exception.GetType().Name}");
            socket.Dispose();
            return null;
        }
        catch
        {
            socket.Dispose();
            throw;
        }
    }

    //  Learns our public UDP endpoint from the server's reply: the server
    // answers with the source address the probe arrived from.
    //  The reply is matched on the nonce, not on which datagram arrived:
    // until the handshake completes the receive loop is not running, so a
    // mismatched or stale datagram must just be skipped here.
    private static async Task<IPEndPoint?> EchoAsync(Socket socket, string host, int port, CancellationToken ct)
    {
        IPAddress[] addresses;
        // A DNS failure or an empty answer yields null, so the link goes ahead with local
        // candidates only.
        try { addresses = await Dns.GetHostAddressesAsync(host, AddressFamily.InterNetwork, ct); }
        catch (SocketException) { return null; }
        if (addresses.Length == 0) return null;
        var server = new IPEndPoint(addresses[0], port);

        // The 48-byte probe is the tag, a 12-byte random nonce, and 32 zero bytes.
        var nonce = RandomNumberGenerator.GetBytes(12);
        var probe = new byte[4 + 12 + 32];
        "PTKE"u8.CopyTo(probe);
        nonce.CopyTo(probe, 4);
        var buffer = new byte[128];

        // Four attempts with a 400 ms wait each, so an unresponsive server costs about 1.6 s
        // before returning null.
        for (var attempt = 0; attempt < 4; attempt++)
        {
            await socket.SendToAsync(probe, SocketFlags.None, server, ct);
            using var wait = CancellationTokenSource.CreateLinkedTokenSource(ct);
            wait.CancelAfter(400);
            try
            {
                while (true)
                {
                    // Loops within one attempt until the 400 ms timer fires. Datagrams that fail
                    // the check below are skipped and the wait continues.
                    var received = await socket.ReceiveFromAsync(buffer, SocketFlags.None,
                        new IPEndPoint(IPAddress.Any, 0), wait.Token);
                    var span = buffer.AsSpan(0, received.ReceivedBytes);
                    // Accepts at least 35 bytes with the reply tag, the same nonce at bytes 4 to
                    // 15, and a 4 at byte 16. The port is then read big-endian from bytes 17 and
                    // 18, and the four address bytes from 19 to 22.
                    if (span.Length >= 4 + 12 + 19 && span[..4].SequenceEqual("PTKR"u8)
                        && span[4..16].SequenceEqual(nonce) && span[16] == 4)
                    {
                        return new IPEndPoint(new IPAddress(span.Slice(19, 4)),
                            BinaryPrimitives.ReadUInt16BigEndian(span[17..]));
                    }
                }
            }
            catch (OperationCanceledException) when (!ct.IsCancellationRequested) { }
            catch (SocketException) { }
        }
        // Only the per-attempt timeout is swallowed. Cancellation of ct surfaces as
        // OperationCanceledException to OpenAsync.
        return null;
    }

    //  Every datagram leaves from the same local port, whatever the
    // destination, so the device sees the mapping we advertised.
    // First valid packet wins.
    private static async Task<IPEndPoint?> PunchThroughAsync(
        Socket socket, byte[] token, IPEndPoint[] peers, CancellationToken ct)
    {
        // Both packets are header only: the type byte followed by the 8 token bytes, 9 bytes in
        // all.
        var punch = Packet(Punch, token);
        var ack = Packet(PunchAck, token);
        var buffer = new byte[2048];
        var deadline = DateTime.UtcNow + PunchWindow;
        var nextSend = DateTime.MinValue;
        // Sending and receiving share one loop. Sends repeat every 150 ms, and each receive waits
        // at most 50 ms, so the deadline is checked often.
        while (DateTime.UtcNow < deadline)
        {
            ct.ThrowIfCancellationRequested();
            //  Re-punch every candidate periodically rather than relying on
            // one; any of them may silently drop datagrams.
            if (DateTime.UtcNow >= nextSend)
            {
                foreach (var candidate in peers)
                {
                    try { await socket.SendToAsync(punch, SocketFlags.None, candidate, ct); }
                    catch (SocketException) { }
                }
                nextSend = DateTime.UtcNow.AddMilliseconds(150);
            }
            using var wait = CancellationTokenSource.CreateLinkedTokenSource(ct);
            wait.CancelAfter(50);
            try
            {
                var result = await socket.ReceiveFromAsync(buffer, SocketFlags.None,
                    new IPEndPoint(IPAddress.Any, 0), wait.Token);
                // A datagram shorter than 9 bytes, or carrying another token, is ignored. The
                // compare takes constant time whatever bytes differ.
                if (result.ReceivedBytes < Header ||
                    !CryptographicOperations.FixedTimeEquals(buffer.AsSpan(1, TokenSize), token))
                    continue;
                var type = buffer[0];
                var from = (IPEndPoint)result.RemoteEndPoint!;
                // A Punch is acknowledged so the peer can finish even if it never sees one of our
                // Punch packets.
                if (type == Punch) await socket.SendToAsync(ack, SocketFlags.None, from, ct);
                if (type is Punch or PunchAck)
                {
                    //  Punch once more so the far side sees us, then commit:
                    // both ends may settle on different candidates, but any
                    // observed address is one the path actually uses.
                    await socket.SendToAsync(punch, SocketFlags.None, from, ct);
                    // Copies address and port into a fresh endpoint instead of keeping the
                    // received object.
                    return new IPEndPoint(from.Address, from.Port);
                }
            }
            catch (OperationCanceledException) when (!ct.IsCancellationRequested) { }
            catch (SocketException) { }
        }
        return null;
    }

    public Stream OpenStream()
    {
        if (!Alive) throw new IOException("P2P path is closed.");
        // Atomic, so concurrent callers always get distinct conversation ids.
        var conv = Interlocked.Increment(ref _nextConv);
        var stream = new KcpStream(conv, this);
        _streams[conv] = stream;
        return stream;
    }

    private static byte[] Packet(byte type, ReadOnlySpan<byte> token, ReadOnlySpan<byte> body = default)
    {
        // Layout: byte 0 is the type, bytes 1 to 8 are the token, and the body starts at byte 9. A
        // 24-byte KCP segment becomes a 33-byte datagram.
        var packet = new byte[Header + body.Length];
        packet[0] = type;
        token.CopyTo(packet.AsSpan(1, TokenSize));
        body.CopyTo(packet.AsSpan(Header));
        return packet;
    }

    private async Task ReceiveLoop()
    {
        var buffer = new byte[2048];
        while (!_stop.IsCancellationRequested)
        {
            SocketReceiveFromResult result;
            try
            {
                // Cancellation and disposal both end the loop. A SocketException is retried, since
                // Windows can still surface ICMP errors here.
                result = await _socket.ReceiveFromAsync(buffer, SocketFlags.None,
                    new IPEndPoint(IPAddress.Any, 0), _stop.Token);
            }
            catch (OperationCanceledException) { break; }
            catch (ObjectDisposedException) { break; }
            catch (SocketException) { continue; } // stray ICMP error

            var span = buffer.AsSpan(0, result.ReceivedBytes);
            if (span.Length < Header ||
                !CryptographicOperations.FixedTimeEquals(span.Slice(1, TokenSize), _token))
                continue;
            // Only token-matched datagrams count as liveness, whatever their type.
            Interlocked.Exchange(ref _lastInbound, Environment.TickCount64);
            var body = span[Header..];
            switch (span[0])
            {
                case Punch: // peer still signalling; keep them reachable
                    Send(PunchAck);
                    break;
                case Ping:
                    Send(Pong);
                    break;
                case Close:
                    // The body starts with the 4-byte conversation id, little-endian. Removing the
                    // stream before completing it means later KcpData for that id is dropped.
                    if (body.Length >= 4 &&
                        _streams.TryRemove(BinaryPrimitives.ReadUInt32LittleEndian(body), out var closed))
                        closed.RemoteClosed();
                    break;
                case KcpData:
                    // 24 bytes is the KCP segment header, whose first four bytes are the
                    // conversation id. Shorter bodies, or ids with no stream, are discarded.
                    if (body.Length >= 24 &&
                        _streams.TryGetValue(BinaryPrimitives.ReadUInt32LittleEndian(body), out var stream))
                        stream.Input(body);
                    break;
            }
        }
        // Ending here tears the whole link down, and TickLoop then stops on the cancelled token.
        Dispose();
    }

    private async Task TickLoop()
    {
        long nextPing = 0;
        try
        {
            while (!_stop.IsCancellationRequested)
            {
                var now = Environment.TickCount64;
                // Breaks once 8 s pass without inbound traffic. The Dispose call below then ends
                // the receive loop through the socket.
                if (now - Interlocked.Read(ref _lastInbound) > DeadAfter.TotalMilliseconds)
                    break;
                if (now >= nextPing)
                {
                    Send(Ping);
                    nextPing = now + (long)PingEvery.TotalMilliseconds;
                }
                var at = DateTimeOffset.UtcNow;
                // All streams share one 10 ms cadence, matching the interval passed to NoDelay.
                foreach (var stream in _streams.Values)
                    stream.Tick(at);
                await Task.Delay(10, _stop.Token);
            }
        }
        catch (OperationCanceledException) { }
        Dispose();
    }

    public void Dispose()
    {
        // Cancellation doubles as the disposed flag, so the teardown after it runs once per link
        // even though both loops and callers invoke Dispose.
        if (_stop.IsCancellationRequested) return;
        _stop.Cancel();
        // Each stream drains what KCP already reassembled and completes its channel, so readers
        // finish pending data and then read 0.
        foreach (var stream in _streams.Values)
            stream.RemoteClosed();
        _streams.Clear();
        // Disposing the socket also breaks any receive still pending in ReceiveLoop.
        try { _socket.Dispose(); } catch (Exception) { }
    }

    // ---- Candidate encoding -------------------------------------------------

    private static IEnumerable<IPAddress> LocalAddresses()
        => NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up &&
                        n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .SelectMany(n => n.GetIPProperties().UnicastAddresses)
            .Select(a => a.Address)
            .Where(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));

    // "ip:port" — the one shape ParseCandidate reads back, so a candidate
    // list survives the round trip unchanged.
    private static string Format(IPEndPoint endpoint) => $"{endpoint.Address}:{endpoint.Port}";

    private static IPEndPoint? ParseCandidate(string text)
    {
        // No valid IPv4 "ip:port" exceeds 21 characters, so 32 rejects oversized input before
        // parsing.
        if (string.IsNullOrWhiteSpace(text) || text.Length > 32) return null;
        var colon = text.LastIndexOf(':');
        if (colon <= 0 || !IPAddress.TryParse(text[..colon], out var address) ||
            address.AddressFamily != AddressFamily.InterNetwork ||
            !int.TryParse(text[(colon + 1)..], out var port) || port is < 1 or > 65535)
            return null;
        var bytes = address.GetAddressBytes();
        if (bytes[0] is 0 or 127 || bytes[0] >= 224) return null; // nothing routable to send to
        return new IPEndPoint(address, port);
    }

    // ---- KCP stream ---------------------------------------------------------

    // A reliable, ordered byte stream over the link: KCP holds written bytes
    // until the peer acknowledges them and hands back received bytes in order.
    // Retransmission timing is driven from TickLoop rather than a timer thread.
    private sealed class KcpStream : Stream, IKcpCallback
    {
        /// <summary>
        /// The limit on queued unacknowledged KCP segments before WriteAsync starts waiting.
        /// </summary>
        private const int MaxWaitSnd = 1024;
        private readonly P2pLink _link;
        private readonly SimpleSegManager.Kcp _kcp;
        private readonly object _gate = new();
        private readonly Channel<byte[]> _incoming = Channel.CreateUnbounded<byte[]>(
            new UnboundedChannelOptions { SingleReader = true });
        /// <summary>
        /// A reusable 256 KiB scratch buffer for Recv. It is safe to reuse because Drain copies
        /// each message out before the next Recv.
        /// </summary>
        private readonly byte[] _recv = new byte[256 * 1024];
        private byte[]? _pending;
        private int _pendingOffset;
        private bool _disposed;

        public uint Conv { get; }

        public KcpStream(uint conv, P2pLink link)
        {
            Conv = conv;
            _link = link;
            _kcp = new SimpleSegManager.Kcp(conv, this);
            // Interactive shaping: no-delay mode, 10 ms update interval,
            // fast resend and no congestion window.
            _kcp.NoDelay(nodelay: 1, interval: 10, resend: 2, nc: 1);
            // Send and receive windows of 512 segments. With a 1200-byte MTU, roughly 600 KB can
            // be in flight each way.
            _kcp.WndSize(512, 512);
            _kcp.SetMtu(Mtu);
        }

        public void Output(IMemoryOwner<byte> buffer, int avalidLength)
        {
            // KCP hands over a pooled buffer that this callback owns, so it is disposed right
            // after the datagram is sent.
            using (buffer)
                _link.Send(KcpData, buffer.Memory.Span[..avalidLength]);
        }

        public void Input(ReadOnlySpan<byte> segment)
        {
            lock (_gate)
            {
                // Input and Tick share _gate with WriteAsync, because the KCP instance is touched
                // from the receive loop, the tick loop and writers.
                if (_disposed) return;
                _kcp.Input(segment);
                Drain();
            }
        }

        public void Tick(DateTimeOffset now)
        {
            lock (_gate)
            {
                if (_disposed) return;
                _kcp.Update(now);
                Drain();
            }
        }

        // Moves every message KCP has reassembled into the reader's queue, in order.
        private void Drain()
        {
            int size;
            while ((size = _kcp.PeekSize()) > 0)
            {
                // Messages larger than the scratch buffer get their own array, so PeekSize never
                // outruns what Recv can fill.
                var buffer = size <= _recv.Length ? _recv : new byte[size];
                var count = _kcp.Recv(buffer);
                if (count <= 0) break;
                // The channel is unbounded, so TryWrite succeeds until the channel is completed.
                // After that, messages are dropped.
                _incoming.Writer.TryWrite(buffer.AsSpan(0, count).ToArray());
            }
        }

        public void RemoteClosed()
        {
            // Flushes anything KCP has already assembled before completion, so the last bytes sent
            // before Close still reach the reader.
            lock (_gate) if (!_disposed) Drain();
            _incoming.Writer.TryComplete();
        }

        public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken ct = default)
        {
            if (_pending is null)
            {
                try
                {
                    // Returns 0 (end of stream) once the channel is completed and empty, the usual
                    // Stream end-of-data signal.
                    if (!await _incoming.Reader.WaitToReadAsync(ct) || !_incoming.Reader.TryRead(out var next))
                        return 0;
                    _pending = next;
                    _pendingOffset = 0;
                }
                catch (ChannelClosedException) { return 0; }
            }
            // A message larger than the caller's buffer is handed out over several reads. A
            // 100-byte message read into 64 bytes returns 64, then 36.
            var count = Math.Min(buffer.Length, _pending.Length - _pendingOffset);
            _pending.AsMemory(_pendingOffset, count).CopyTo(buffer);
            _pendingOffset += count;
            if (_pendingOffset >= _pending.Length) _pending = null;
            return count;
        }

        public override async ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken ct = default)
        {
            var offset = 0;
            // Large writes are split into 16 KiB pieces so each passes the window check
            // separately. A 40 KiB write goes as 16, 16 and 8 KiB.
            const int chunk = 16 * 1024;
            while (offset < buffer.Length)
            {
                var take = Math.Min(chunk, buffer.Length - offset);
                //  Bounded send window: without the wait, a burst outruns both
                // the congestion window and the send buffer. WaitSnd only
                // drops as ACKs return, so this paces to the peer's drain rate.
                while (true)
                {
                    lock (_gate)
                    {
                        if (_disposed || !_link.Alive) throw new IOException("P2P stream closed.");
                        // WaitSnd counts segments, not bytes. The check and the Send share the
                        // lock so the tick loop cannot interleave between them.
                        if (_kcp.WaitSnd < MaxWaitSnd)
                        {
                            _kcp.Send(buffer.Span.Slice(offset, take));
                            break;
                        }
                    }
                    // Polls every 5 ms outside the lock so Input and Tick can keep processing
                    // ACKs, which brings WaitSnd down.
                    await Task.Delay(5, ct);
                }
                offset += take;
            }
        }

        /// <summary>
        /// The synchronous overloads block the calling thread on the async paths.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) =>
            ReadAsync(buffer.AsMemory(offset, count)).AsTask().GetAwaiter().GetResult();
        public override void Write(byte[] buffer, int offset, int count) =>
            WriteAsync(buffer.AsMemory(offset, count)).AsTask().GetAwaiter().GetResult();

        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken ct) =>
            ReadAsync(buffer.AsMemory(offset, count), ct).AsTask();
        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken ct) =>
            WriteAsync(buffer.AsMemory(offset, count), ct).AsTask();

        public override bool CanRead => true;
        public override bool CanWrite => true;
        public override bool CanSeek => false;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override Task FlushAsync(CancellationToken ct) => Task.CompletedTask;
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                bool first;
                // The flag flips under the lock so Input and Tick stop touching KCP, and only the
                // first caller runs the teardown.
                lock (_gate) { first = !_disposed; _disposed = true; }
                if (first)
                {
                    _link.Forget(this, true);
                    _incoming.Writer.TryComplete();
                    _kcp.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
