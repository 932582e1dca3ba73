/*
 * Defines the data shapes passed around for cameras, devices, nodes and cloud exports: small
 * enums, immutable records, and mutable classes whose string and list properties start as empty
 * values instead of null. CameraEndpoint derives a normalized key from its fields, and
 * ProtocolCanonical builds a newline-joined string from trimmed values. No type here holds shared
 * state or needs calls in a set order.
 */
using System.Text.Json;

namespace Gallenia.Device.Contracts;

public enum CameraProtocolType : byte { Rtsp, Onvif, Pelco }
public enum RtspTransport : byte { Auto, Udp, Tcp }

public readonly record struct CameraEndpoint(
    string Address,
    CameraProtocolType Protocol = CameraProtocolType.Rtsp,
    ushort ControlPort = 554,
    byte Channel = 1,
    RtspTransport Transport = RtspTransport.Auto)
{
    /// <summary>
    /// Invariant culture and lower-casing make the key independent of locale and casing, and
    /// trimming ignores padding around the address; Transport is left out, so endpoints differing
    /// only by transport share a key. Example: Address " Cam.Local " with defaults gives
    /// "rtsp:cam.local:554:1".
    /// </summary>
    public string IdentityKey => FormattableString.Invariant(
        $"{Protocol.ToString().ToLowerInvariant()}:{Address.Trim().ToLowerInvariant()}:{ControlPort}:{Channel}");
}

public readonly record struct GhostFeatures(bool GhostControlV1, bool NativeProtocol, bool IdleEnrollment);

public sealed record LockedNameRecord(string CameraId, string Name, int NameVersion, DateTimeOffset StampedAtUtc);

public sealed record RoleStateRecord(byte Role, ulong ReservationId, DateTimeOffset PromotedAtUtc);

public sealed record DeviceIdentityRecord(string DeviceUuid, string Hostname, string? TailscaleIp, string? TailscaleName, string Fingerprint, string SwVersion);

public sealed record NodeDescriptor(string NodeId, string Address, string Fingerprint, DateTimeOffset LastSeenUtc);

public sealed class CloudRecordingManifest
{
    public string ExportId { get; set; } = string.Empty;
    public string DeviceId { get; set; } = string.Empty;
    public Guid CameraId { get; set; }
    public DateTimeOffset FromUtc { get; set; }
    public DateTimeOffset UntilUtc { get; set; }
    public DateTimeOffset? RetentionUntilUtc { get; set; }
    public List<CloudManifestPackage> Packages { get; set; } = [];
}

public sealed class CloudManifestPackage
{
    public string Path { get; set; } = string.Empty;
    public string Sha256 { get; set; } = string.Empty;
    public DateTimeOffset StreamStartUtc { get; set; }
    public DateTimeOffset StreamEndUtc { get; set; }
    public List<string> MapLabels { get; set; } = [];
    public List<string> TxtLabels { get; set; } = [];
}

public sealed class CloudHardwareTicket
{
    public string TicketId { get; set; } = string.Empty;
    public string HardwareId { get; set; } = string.Empty;
    public string StickerSerial { get; set; } = string.Empty;
    public string NodeId { get; set; } = string.Empty;
    public string ClaimCodeHash { get; set; } = string.Empty;
    public DateTimeOffset ExpiresUtc { get; set; }
}

public static class ProtocolCanonical
{
    /// <summary>
    /// Each value is trimmed before joining, so outer whitespace never changes the output: Join("a
    /// ", " b") yields "a\nb".
    /// </summary>
    public static string Join(params string[] values) => string.Join('\n', values.Select(v => v.Trim()));
}
