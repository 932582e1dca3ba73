using System.Security.Cryptography;
using System.Text;

namespace Gallenia.Device.UI.Services;

/// <summary>
/// Live channels that are unique across all connected servers:
/// slot * <see cref="Span"/> + device channel.
/// </summary>
public static class LiveChannels
{
    public const int Span = 10_000;

    public static int Virtual(int slot, int deviceChannel)
    {
        if (slot < 1) throw new ArgumentOutOfRangeException(nameof(slot), slot, "live source slots start at 1");
        if (deviceChannel < 1 || deviceChannel >= Span)
            throw new ArgumentOutOfRangeException(nameof(deviceChannel), deviceChannel, $"device channel outside 1…{Span - 1}");
        // Example: slot 3, device channel 12 gives 30012. Slots large enough to pass int.MaxValue
        // throw OverflowException instead of wrapping.
        return checked(slot * Span + deviceChannel);
    }

    /// <summary>
    /// These invert Virtual: 30012 gives device 12 and slot 3.
    /// </summary>
    public static int Device(int channel) => channel % Span;
    public static int Slot(int channel) => channel / Span;

    /// <summary>
    /// Keys camera-specific state by a hash of (connection, device camera id), so the same camera id
    /// from two servers stays distinct.
    /// </summary>
    public static Guid CameraKey(string serverKey, Guid deviceCamera)
    {
        // Layout is the 16 Guid bytes followed by the UTF-8 server key. The buffer is sized for
        // the worst case, and used holds the real length.
        Span<byte> bytes = stackalloc byte[16 + Encoding.UTF8.GetMaxByteCount(serverKey.Length)];
        deviceCamera.TryWriteBytes(bytes);
        var used = 16 + Encoding.UTF8.GetBytes(serverKey.AsSpan(), bytes[16..]);
        Span<byte> hash = stackalloc byte[32];
        SHA256.HashData(bytes[..used], hash);
        // The first 16 bytes of the SHA-256 digest, so the same server key and camera always give
        // the same Guid.
        return new Guid(hash[..16]);
    }
}
