/*
 * Shapes for saved live-view layouts and for phone decoder connections. ConnectedPhonesResponse
 * splits PhoneLog records into pairings and unpaired phones. Each pairing ties one PhoneLog to one
 * CameraInfo.
 */
namespace Gallenia.Device.Contracts;

/// <summary>A saved live-view layout: a column grid, one aspect-fit strip, or a middle-click loupe.</summary>
public sealed class SavedLiveView
{
    public string Layout { get; init; } = "grid";
    public int Columns { get; init; } = 2;
    public int SnapshotVersion { get; init; }
    public IReadOnlyList<Guid> CameraIds { get; init; } = [];
    /// <summary>
    /// Cameras nests further SavedLiveView objects and is null when absent, unlike CameraIds, which
    /// defaults to an empty list. A bare instance is a 2-column "grid".
    /// </summary>
    public IReadOnlyList<SavedLiveView>? Cameras { get; init; }
}

/// <summary>Connected phone decoders and private one-phone-per-camera pairings.</summary>
public sealed class ConnectedPhonesResponse
{
    public IReadOnlyList<PhonePairing> Pairings { get; init; } = [];
    public IReadOnlyList<PhoneLog> UnpairedPhones { get; init; } = [];
}

public sealed class PhonePairing
{
    /// <summary>
    /// Both members are required, so a pairing cannot be built without a phone and a camera.
    /// </summary>
    public required PhoneLog Phone { get; init; }
    public required CameraInfo Camera { get; init; }
}

public sealed class PhoneLog
{
    public string TcpConnectionId { get; init; } = string.Empty;
    public string DeviceId { get; init; } = string.Empty;
    public string? CameraHostAddress { get; init; }
    public int CameraRtspPort { get; init; }
    public int CameraStreamProfile { get; init; }
    public int CodecPreference { get; init; }
    public bool Paired { get; init; }
    public string State { get; init; } = string.Empty;
    public int ConnectPhase { get; init; }
    public int SelectedCodec { get; init; }
    public int DecoderStatus { get; init; }
    public string LastVideoMessage { get; init; } = string.Empty;
    /// <summary>
    /// The sequence and counters are plain ints, and FirstSeenUtc and LastSeenUtc default to the
    /// zero DateTimeOffset when they are not set.
    /// </summary>
    public int LastFrameSeq { get; init; }
    public int ConnectCount { get; init; }
    public int AuthFailures { get; init; }
    public int VideoStreamCount { get; init; }
    public int CloseCount { get; init; }
    public DateTimeOffset FirstSeenUtc { get; init; }
    public DateTimeOffset LastSeenUtc { get; init; }
}
