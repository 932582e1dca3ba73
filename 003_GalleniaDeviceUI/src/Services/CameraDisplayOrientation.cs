using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Services;

/// <summary>
/// Cache of camera image orientation per channel and per camera, with the stream sources that map
/// to each channel and a revision counter that lets stale fetches be discarded.
/// </summary>
public static class CameraDisplayOrientation
{
    private static readonly Dictionary<int, Guid> Owners = [];
    private static readonly Dictionary<Guid, CameraOrientation> CameraValues = [];
    private static readonly Dictionary<int, CameraOrientation> Values = [];
    private static readonly Dictionary<int, int> Revisions = [];
    private static readonly Dictionary<string, int> Sources = [];

    public static event Action<int>? Changed;
    public static CameraOrientation Get(int channel) => Values.GetValueOrDefault(channel) ?? new CameraOrientation(0, false, false);
    /// Latest known truth for the card's identity, independent of whichever page is currently visible.
    public static CameraOrientation? ForCamera(Guid cameraId) => CameraValues.GetValueOrDefault(cameraId);

    /// <summary>Rebind a channel to the camera it will present, taking that camera's known orientation.</summary>
    public static void Bind(int channel, Guid cameraId)
    {
        // Rebinding the same camera keeps the revision, so fetches still in flight for it stay
        // valid. An unbound channel reads as Guid.Empty.
        if (Owners.GetValueOrDefault(channel) == cameraId) return;
        Owners[channel] = cameraId;
        Values[channel] = CameraValues.GetValueOrDefault(cameraId) ?? new CameraOrientation(0, false, false);
        // The bump makes SetFetched reject fetches that began for the previous camera.
        Revisions[channel] = Revision(channel) + 1;
        // These sources belonged to the previous camera. Removing them stops ChannelFor from
        // resolving them to this channel.
        foreach (var key in Sources.Where(p => p.Value == channel).Select(p => p.Key).ToArray())
            Sources.Remove(key);
        Changed?.Invoke(channel);
    }
    public static int Revision(int channel) => Revisions.GetValueOrDefault(channel);

    // A fetched orientation applies only if the channel has not changed since the fetch began.
    public static void SetFetched(int channel, CameraOrientation orientation, int revision)
    {
        if (Revision(channel) == revision) Set(channel, orientation);
    }

    public static int ChannelFor(string? source)
        => source is null ? 0 : Sources.GetValueOrDefault(source);

    public static void Register(int channel, params string[] sources)
    {
        // Register replaces the channel's source set: sources no longer listed are dropped, and
        // removals alone raise no event.
        foreach (var key in Sources.Where(p => p.Value == channel && !sources.Contains(p.Key)).Select(p => p.Key).ToArray())
            Sources.Remove(key);
        // Computed before writing. A source taken over from another channel counts as a change,
        // and null or empty sources are ignored.
        var changed = sources.Any(s => !string.IsNullOrEmpty(s) && Sources.GetValueOrDefault(s) != channel);
        foreach (var source in sources)
            if (!string.IsNullOrEmpty(source)) Sources[source] = channel;
        if (changed) Changed?.Invoke(channel);
    }

    // Noisy/unchanged reports are idempotent because Set compares before raising the event.
    public static void Set(int channel, CameraOrientation orientation)
    {
        if (Get(channel) == orientation) return;
        Values[channel] = orientation;
        // Only a channel bound to a non-empty camera id records the value for ForCamera.
        if (Owners.TryGetValue(channel, out var cameraId) && cameraId != Guid.Empty)
            CameraValues[cameraId] = orientation;
        // A local Set also bumps the revision, so a fetch begun before it cannot overwrite it.
        Revisions[channel] = Revision(channel) + 1;
        Changed?.Invoke(channel);
    }
}
