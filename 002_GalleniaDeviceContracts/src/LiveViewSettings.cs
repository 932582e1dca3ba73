namespace Gallenia.Device.Contracts;

/// <summary>Stream quality for one camera: Auto (sub when grid >2, else main) / High (main) / Low (sub).</summary>
public sealed class CameraStreamsResponse
{
    /// <summary>
    /// Defaults to "auto". The matching request has no default and requires Stream.
    /// </summary>
    public string Stream { get; init; } = "auto";
}

public sealed class CameraStreamsRequest
{
    public required string Stream { get; init; }
}
