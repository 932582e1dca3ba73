using System.Buffers;
using System.Buffers.Binary;

namespace System.Net.Sockets.Kcp;

/// <summary>Where a KCP conversation hands the datagrams it wants sent.</summary>
public interface IKcpCallback
{
    /// <summary>One datagram of <paramref name="avalidLength"/> bytes; the receiver disposes the buffer.</summary>
    void Output(IMemoryOwner<byte> buffer, int avalidLength);
}

/// <summary>
/// The part of the KCP ARQ protocol (the ikcp wire format: a 24-byte little-endian segment header with conv, cmd,
/// frg, wnd, ts, sn, una and len) that the P2P link uses: messages cut to the MTU and reassembled in order,
/// cumulative and selective acknowledgements, timed and fast retransmission, and the receive window.
/// </summary>
public static class SimpleSegManager
{
    public sealed class Kcp : IDisposable
    {
        private const byte CmdPush = 81, CmdAck = 82, CmdWask = 83, CmdWins = 84;
        private const int Overhead = 24;
        private const uint RtoMin = 30, RtoMax = 60000;

        private sealed class Segment
        {
            public byte Frg;
            public uint Sn, Ts, ResendTs, Rto, FastAck, Xmit;
            public byte[] Data = [];
        }

        private readonly uint _conv;
        private readonly IKcpCallback _output;
        private readonly LinkedList<Segment> _sndQueue = new(), _sndBuf = new(), _rcvQueue = new(), _rcvBuf = new();
        private readonly List<(uint Sn, uint Ts)> _acks = [];
        private int _mtu = 1400, _mss = 1400 - Overhead;
        private uint _sndUna, _sndNxt, _rcvNxt, _sndWnd = 32, _rcvWnd = 128, _rmtWnd = 128;
        private uint _rto = 200, _interval = 100, _current, _nextFlush;
        private int _fastResend;
        private bool _noDelay, _noCwnd, _probeWindow, _disposed, _started;

        public Kcp(uint conv, IKcpCallback output)
        {
            _conv = conv;
            _output = output;
        }

        /// <summary>Segments sent and not yet acknowledged, plus those still waiting for the window.</summary>
        public int WaitSnd => _sndBuf.Count + _sndQueue.Count;

        public void NoDelay(int nodelay, int interval, int resend, int nc)
        {
            _noDelay = nodelay != 0;
            if (_noDelay) _rto = RtoMin;
            _interval = (uint)Math.Clamp(interval, 10, 5000);
            _fastResend = resend;
            _noCwnd = nc != 0;
        }

        public void WndSize(int sndwnd, int rcvwnd)
        {
            if (sndwnd > 0) _sndWnd = (uint)sndwnd;
            if (rcvwnd > 0) _rcvWnd = (uint)Math.Max(rcvwnd, 128);
        }

        public void SetMtu(int mtu)
        {
            if (mtu < 50) return;
            _mtu = mtu;
            _mss = mtu - Overhead;
        }

        /// <summary>Queues one message, cut into fragments of at most one segment each.</summary>
        public int Send(ReadOnlySpan<byte> buffer)
        {
            if (buffer.IsEmpty) return -1;
            var count = (buffer.Length + _mss - 1) / _mss;
            if (count >= 255) return -2;
            for (var i = 0; i < count; i++)
            {
                var size = Math.Min(_mss, buffer.Length - i * _mss);
                _sndQueue.AddLast(new Segment { Data = buffer.Slice(i * _mss, size).ToArray(), Frg = (byte)(count - i - 1) });
            }
            return 0;
        }

        /// <summary>Size of the next whole message ready to read; negative when none is.</summary>
        public int PeekSize()
        {
            var first = _rcvQueue.First;
            if (first is null) return -1;
            if (first.Value.Frg == 0) return first.Value.Data.Length;
            if (_rcvQueue.Count < first.Value.Frg + 1) return -1;
            var length = 0;
            foreach (var segment in _rcvQueue)
            {
                length += segment.Data.Length;
                if (segment.Frg == 0) break;
            }
            return length;
        }

        public int Recv(Span<byte> buffer)
        {
            var size = PeekSize();
            if (size < 0) return -1;
            if (size > buffer.Length) return -3;
            var at = 0;
            while (_rcvQueue.First is { } node)
            {
                node.Value.Data.CopyTo(buffer[at..]);
                at += node.Value.Data.Length;
                _rcvQueue.RemoveFirst();
                if (node.Value.Frg == 0) break;
            }
            MoveReceived();
            return at;
        }

        public int Input(ReadOnlySpan<byte> data)
        {
            if (data.Length < Overhead) return -1;
            uint maxAck = 0;
            var sawAck = false;
            while (data.Length >= Overhead)
            {
                var conv = BinaryPrimitives.ReadUInt32LittleEndian(data);
                if (conv != _conv) return -1;
                var cmd = data[4];
                var frg = data[5];
                var wnd = BinaryPrimitives.ReadUInt16LittleEndian(data[6..]);
                var ts = BinaryPrimitives.ReadUInt32LittleEndian(data[8..]);
                var sn = BinaryPrimitives.ReadUInt32LittleEndian(data[12..]);
                var una = BinaryPrimitives.ReadUInt32LittleEndian(data[16..]);
                var len = (int)BinaryPrimitives.ReadUInt32LittleEndian(data[20..]);
                data = data[Overhead..];
                if (len < 0 || data.Length < len) return -2;
                if (cmd is not (CmdPush or CmdAck or CmdWask or CmdWins)) return -3;
                _rmtWnd = wnd;
                // Everything below una has arrived at the far end.
                while (_sndBuf.First is { } sent && (int)(una - sent.Value.Sn) > 0) _sndBuf.RemoveFirst();
                _sndUna = _sndBuf.First?.Value.Sn ?? _sndNxt;
                switch (cmd)
                {
                    case CmdAck:
                        if (_current >= ts) UpdateRto(_current - ts);
                        for (var node = _sndBuf.First; node is not null; node = node.Next)
                            if (node.Value.Sn == sn) { _sndBuf.Remove(node); break; }
                        _sndUna = _sndBuf.First?.Value.Sn ?? _sndNxt;
                        if (!sawAck || (int)(sn - maxAck) > 0) { maxAck = sn; sawAck = true; }
                        break;
                    case CmdPush:
                        if ((int)(sn - (_rcvNxt + _rcvWnd)) < 0)
                        {
                            _acks.Add((sn, ts));
                            if ((int)(sn - _rcvNxt) >= 0) Store(new Segment { Sn = sn, Frg = frg, Ts = ts, Data = data[..len].ToArray() });
                        }
                        break;
                    case CmdWask:
                        _probeWindow = true;
                        break;
                }
                data = data[len..];
            }
            // Segments sent before the newest acknowledged one were passed over: a fast-resend hint.
            if (sawAck)
                foreach (var segment in _sndBuf)
                    if ((int)(maxAck - segment.Sn) > 0) segment.FastAck++;
            return 0;
        }

        private void Store(Segment segment)
        {
            var node = _rcvBuf.Last;
            for (; node is not null; node = node.Previous)
            {
                if (node.Value.Sn == segment.Sn) return;
                if ((int)(segment.Sn - node.Value.Sn) > 0) break;
            }
            if (node is null) _rcvBuf.AddFirst(segment); else _rcvBuf.AddAfter(node, segment);
            MoveReceived();
        }

        private void MoveReceived()
        {
            while (_rcvBuf.First is { } node && node.Value.Sn == _rcvNxt && _rcvQueue.Count < _rcvWnd)
            {
                _rcvBuf.RemoveFirst();
                _rcvQueue.AddLast(node.Value);
                _rcvNxt++;
            }
        }

        private void UpdateRto(uint rtt) =>
            _rto = Math.Clamp((_rto * 7 + Math.Max(rtt * 2, _interval)) / 8, _noDelay ? RtoMin : 100, RtoMax);

        /// <summary>Drives the timers; sends what is due once every interval.</summary>
        public void Update(DateTimeOffset now)
        {
            _current = (uint)now.ToUnixTimeMilliseconds();
            if (!_started) { _started = true; _nextFlush = _current; }
            if ((int)(_current - _nextFlush) < 0) return;
            _nextFlush = _current + _interval;
            Flush();
        }

        private void Flush()
        {
            var buffer = MemoryPool<byte>.Shared.Rent(_mtu * 2);
            var used = 0;
            var window = (ushort)Math.Max(0, (int)_rcvWnd - _rcvQueue.Count);

            void Put(byte cmd, byte frg, uint ts, uint sn, ReadOnlySpan<byte> payload)
            {
                if (used + Overhead + payload.Length > _mtu && used > 0)
                {
                    _output.Output(buffer, used);
                    buffer = MemoryPool<byte>.Shared.Rent(_mtu * 2);
                    used = 0;
                }
                var span = buffer.Memory.Span[used..];
                BinaryPrimitives.WriteUInt32LittleEndian(span, _conv);
                span[4] = cmd;
                span[5] = frg;
                BinaryPrimitives.WriteUInt16LittleEndian(span[6..], window);
                BinaryPrimitives.WriteUInt32LittleEndian(span[8..], ts);
                BinaryPrimitives.WriteUInt32LittleEndian(span[12..], sn);
                BinaryPrimitives.WriteUInt32LittleEndian(span[16..], _rcvNxt);
                BinaryPrimitives.WriteUInt32LittleEndian(span[20..], (uint)payload.Length);
                payload.CopyTo(span[Overhead..]);
                used += Overhead + payload.Length;
            }

            foreach (var (sn, ts) in _acks) Put(CmdAck, 0, ts, sn, default);
            _acks.Clear();
            if (_probeWindow) { Put(CmdWins, 0, _current, 0, default); _probeWindow = false; }

            var limit = _noCwnd ? Math.Min(_sndWnd, _rmtWnd) : Math.Min(Math.Min(_sndWnd, _rmtWnd), 32u);
            while (_sndQueue.First is { } waiting && (int)(_sndNxt - (_sndUna + limit)) < 0)
            {
                _sndQueue.RemoveFirst();
                waiting.Value.Sn = _sndNxt++;
                _sndBuf.AddLast(waiting.Value);
            }
            if (_sndBuf.Count == 0) _sndUna = _sndNxt;

            foreach (var segment in _sndBuf)
            {
                var send = false;
                if (segment.Xmit == 0) { send = true; segment.Rto = _rto; }
                else if ((int)(_current - segment.ResendTs) >= 0) { send = true; segment.Rto += _noDelay ? segment.Rto / 2 : segment.Rto; }
                else if (_fastResend > 0 && segment.FastAck >= _fastResend) { send = true; segment.FastAck = 0; }
                if (!send) continue;
                segment.Xmit++;
                segment.Ts = _current;
                segment.ResendTs = _current + Math.Min(segment.Rto, RtoMax);
                Put(CmdPush, segment.Frg, segment.Ts, segment.Sn, segment.Data);
            }

            if (used > 0) _output.Output(buffer, used);
            else buffer.Dispose();
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _sndQueue.Clear(); _sndBuf.Clear(); _rcvQueue.Clear(); _rcvBuf.Clear();
        }
    }
}
