using System.Buffers.Binary;
using System.Net.Sockets;

namespace Gallenia.Device.UI.Windows.Remote;

internal sealed partial class P2pLink
{
    /// <summary>One datagram of the given type to the peer, carrying the session token; a link already torn down sends
    /// nothing.</summary>
    private void Send(byte type, ReadOnlySpan<byte> body = default)
    {
        if (_stop.IsCancellationRequested) return;
        var packet = Packet(type, _token, body);
        try
        {
            lock (_sendGate) _socket.SendTo(packet, SocketFlags.None, _remote);
        }
        catch (Exception exception) when (exception is SocketException or ObjectDisposedException) { }
    }

    /// <summary>A stream closed here leaves the link; the peer is told when <paramref name="notify"/> is set.</summary>
    private void Forget(KcpStream stream, bool notify)
    {
        if (!_streams.TryRemove(stream.Conv, out _) || !notify) return;
        Span<byte> conv = stackalloc byte[4];
        BinaryPrimitives.WriteUInt32LittleEndian(conv, stream.Conv);
        Send(Close, conv);
    }
}
